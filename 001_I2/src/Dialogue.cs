/*
 * Describes one scripted dialogue as an ID plus an ordered list of passes, all marked serializable
 * so Unity stores them with the component. Each pass pairs a pass type with characters, a target
 * object, two positions, a camera zoom level, a flag, a timer and string keys.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Dialogue : MonoBehaviour
{
    // pass types and character names go here
    public enum IDialoguePassType
    {
        /// <summary>
        /// dialogue is the first member, so a newly created pass defaults to this type.
        /// </summary>
        dialogue,
        pointage,
        surbrillance,
        mouvementMain,
        carteOnOff,
        zoom,
        special,
        victory
    }
    
    public enum ICharacters
    {
        /// <summary>
        /// noOne is the first member and therefore the default for both character and
        /// otherCharacter in a new pass.
        /// </summary>
        noOne,
        G3C3,
        Vanhammer,
        VonKlein,
        Aerlig,
        Theodora,
        Bellerophon,
        Abraxes,
        Dhrost,
        Dymetrin,
        Jenst,
        Grace,
        Strengel,
        Dante,
        Mephiston,
        Corbulo,
        Aphael,
        Karlaen,
        Flax,
        Alberichus,
        Cassandra,
        Amity,
        Seth,
        Anrakyr
    }

    [SerializeField]
    public string dialogueID;
    [SerializeField]
    public List<dialoguePass> dialoguePasses = new List<dialoguePass>();

    /// <summary>
    /// Every instance carries all of these fields whatever its passType, so each pass type reads
    /// only the fields it uses.
    /// </summary>
    [System.Serializable]
    public class dialoguePass
    {
        [SerializeField]
        public IDialoguePassType passType;
        [SerializeField]
        public ICharacters character;
        [SerializeField]
        public ICharacters otherCharacter;
        [SerializeField]
        public GameObject target;
        [SerializeField]
        public Vector2 positionInitiale;
        [SerializeField]
        public Vector2 positionFinale;
        [SerializeField]
        public GameManager.cameraZoom zoomLevel;
        [SerializeField]
        public bool onOff;
        [SerializeField]
        public float timer;
        [SerializeField]
        public string helperKey;
        /// <summary>
        /// Holds strings, not numbers, and starts empty rather than null.
        /// </summary>
        [SerializeField]
        public List<string> phrasesIndex = new List<string>();
    }
}
