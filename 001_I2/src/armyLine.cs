/*
 * Component holding a single card GameObject reference and no behaviour of its own.
 */
using UnityEngine;

public class armyLine : MonoBehaviour
{
	public GameObject card;
}
