/*
 * Holds one saved army's data, which child buttons read to load or delete it.
 */
using UnityEngine;

public class armySave : MonoBehaviour {
    public saveArmyDescription.ArmiesSaved.armySavedData saveData; 
}
