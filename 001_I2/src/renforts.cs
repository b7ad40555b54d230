/*
 * Lists ship objects together with a turn number and a forTyranid flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class renforts : MonoBehaviour {

    public List<GameObject> shipsRenforts = new List<GameObject>();

    public int turn;
    public bool forTyranid;
}
