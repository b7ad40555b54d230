/*
 * Stores the chosen game mode on an object kept across scene loads.
 */
using UnityEngine;

public class gameMode : MonoBehaviour {

    public enum EGameMode{campaign, hotseatbattle, networkbattle, examen, skirmish, challenge}

    public EGameMode gameModeVar;

    public void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
