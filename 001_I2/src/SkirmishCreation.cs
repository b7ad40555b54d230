using UnityEngine;

/// <summary>
/// Settings of a skirmish, hot-seat or network battle, on the object "GameSettings". Fleets are
/// zero-based: 0 imperium, 1 space marines, 2 tyranids, 3 flesh tearers, 4 necrons, 5 chaos.
/// </summary>
public class SkirmishCreation : MonoBehaviour
{
    public int ArmyPoints = 1000;
    // Scene of the mission to play.
    public string Mission = "destruction";
    public int P1Fleet = 0;
    public int P2Fleet = 0;
    public int Turns = 6;

    /// <summary>
    /// Kept across scene loads: the battle scene reads the number of turns.
    /// </summary>
    public void Start()
    {
        DontDestroyOnLoad(gameObject);
    }
}
