/*
 * Lets events be set in the Unity inspector. Each event pairs a trigger kind with a target object,
 * a turn, a turn phase, a turn player and a dialogue, and all of them sit in one serialized list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



    [System.Serializable]
    public class EventsManager : MonoBehaviour
    {
        public enum IDeclencheur
        {
            death,
            objective,
            turnPhase,
            selection,
            target,
            start,
            mapBattle
        };

        [System.Serializable]
        public class BFGEvent
        {
            [SerializeField]
            public IDeclencheur declencheur;
            [SerializeField]
            public UnityEngine.GameObject targetObject;
            [SerializeField]
            public int turn;
            [SerializeField]
            public int turnPhase;
            [SerializeField]
            public Dialogue dialogue;
            /// <summary>
            /// Starts at 1 for new events unless changed in the inspector.
            /// </summary>
            [SerializeField]
            public int turnPlayer = 1;
        }

        [SerializeField]
        public List<BFGEvent> BFGEvents = new List<BFGEvent>();
    }
