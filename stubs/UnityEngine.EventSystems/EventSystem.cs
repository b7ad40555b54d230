// Stands in for UnityEngine.EventSystems.EventSystem: the current event system and the selected object.
// The stand-in engine has no UI raycaster, so no pointer is ever over a UI object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        private GameObject selected;

        // The first enabled event system, like Unity's.
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            this.selected = selected;
        }

        // The mouse pointer (id -1) or a touch's finger id. No raycaster finds UI objects under a
        // pointer in the stand-in engine.
        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }

        protected void OnEnable()
        {
            if (!systems.Contains(this))
            {
                systems.Add(this);
            }
        }

        protected void OnDisable()
        {
            systems.Remove(this);
        }
    }
}
