/*
 * Draws a ring of line points on the ground plane around the parent ship, with radius baseSize
 * from its ShipProfile. The ring is one color normally and another when the ship is marked
 * outOfSquadron. updatePos draws it from angle zero, while Rotate adds to a running angular offset
 * and draws from there. Both rebuild the whole point list of the GCLineRenderer on each call.
 */
using UnityEngine;

public class squadronCircle : MonoBehaviour {


    /// <summary>
    /// Accumulated offset in radians, changed only by Rotate.
    /// </summary>
    float m_currentRotation;
    public void updatePos()
    {
        GameObject ship = transform.parent.gameObject;
        GCLineRenderer lr = gameObject.GetComponent<GCLineRenderer>();

        Color color = up;
        if (ship.GetComponent<ShipProfile>().outOfSquadron)
            color = down;
        lr.color = color;
        int vertCount;

        const float resolution = .25f;
        const float circleRange = Mathf.PI * 2f;
        float size = ship.GetComponent<ShipProfile>().baseSize;
        float x, z;

        // 2π / 0.25 is about 25.13, so 26 points are made. They run from 0.25 to 6.5 radians,
        // which passes a full turn and closes the ring.
        vertCount = (int)(circleRange / resolution) + 1;

        lr.points.Clear();
        Vector3 AV = ship.transform.position;

        float cp = 0f;
        for (int i = 0; i < vertCount; i++)
        {
            cp += resolution;
            x = size * Mathf.Cos(cp);
            z = size * Mathf.Sin(cp);

            x += AV.x;
            z += AV.z;

            // Y is always 0, so the ring lies flat at world height zero whatever the ship's
            // height.
            lr.points.Add(new Vector3(x, 0f, z));
        }
    }

    Color up = new Color(0.46f, 0.89f, 1f, 1f);
    Color down = new Color(0.95f, 0.3f, 0.01f, 1f);
    public void Rotate(float rotation)
    {
        m_currentRotation += rotation;
        GameObject ship = transform.parent.gameObject;
        GCLineRenderer lr = gameObject.GetComponent<GCLineRenderer>();

        Color color = up;
        if (ship.GetComponent<ShipProfile>().outOfSquadron)
            color = down;
        lr.color = color;
        int vertCount;

        const float resolution = .25f;
        const float circleRange = Mathf.PI * 2f;
        float size = ship.GetComponent<ShipProfile>().baseSize;
        float x, z;

        vertCount = (int)(circleRange / resolution) + 1;

        lr.points.Clear();
        Vector3 AV = ship.transform.position;

        float cp = m_currentRotation;
        for (int i = 0; i < vertCount; i++)
        {
            cp += resolution;
            x = size * Mathf.Cos(cp);
            z = size * Mathf.Sin(cp);

            x += AV.x;
            z += AV.z;

            lr.points.Add(new Vector3(x, 0f, z));
        }
    }
}
