/*
 * Plain data holder: one lead object, its ships, four vectors, an integer.
 */
using UnityEngine; using System.Collections; using System.Collections.Generic;
public class CustomArmy{
	public GameObject chief;
	/// <summary>
	/// Starts as an empty list, so it is non-null after construction.
	/// </summary>
	public List<GameObject> ships = new List<GameObject>();
	public Vector3 objective, forward, left, right;
	public int value;
}
