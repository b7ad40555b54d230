// Stand-in for Photon's ExitGames.Client.Photon.Hashtable (room and player properties: a dictionary
// of object keys that answers null for a missing key) and its GizmoType (the shapes that the game's
// own ExitGames.Client.GUI.GizmoTypeDrawer draws).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }
    }

    public enum GizmoType
    {
        WireSphere,
        Sphere,
        WireCube,
        Cube
    }
}
