/*
 * Draws a single Unity gizmo of the chosen shape at a point in the given color, setting the shared
 * Gizmos.color before the draw call.
 */
namespace ExitGames.Client.GUI
{
    using ExitGames.Client.Photon;
    using UnityEngine;



    public class GizmoTypeDrawer
    {
        public static void Draw(Vector3 center, GizmoType type, Color color, float size)
        {
            Gizmos.color = color;
            switch (type)
            {
                case GizmoType.Cube: Gizmos.DrawCube(center, Vector3.one * size); break;
                // Size acts as a diameter for spheres, so size 2 gives radius 1 and matches a cube
                // of edge 2.
                case GizmoType.Sphere: Gizmos.DrawSphere(center, size * 0.5f); break;
                case GizmoType.WireCube: Gizmos.DrawWireCube(center, Vector3.one * size); break;
                case GizmoType.WireSphere: Gizmos.DrawWireSphere(center, size * 0.5f); break;
            }
        }
    }

}
