/*
 * Lifts one of two overlapping objects off the other while their triggers keep touching. It skips
 * pieces of the same ordnance wave and moves only the object with the lower PhotonView ID. Any
 * "Compass" line under the same parent is stretched to match the lift.
 */
using UnityEngine;

public class BoxAvoider : MonoBehaviour
{
    [HideInInspector]
    public Vector3 originalPos;
    [HideInInspector]
    public bool avoid;
    // Use this for initialization
    void Awake ()
    {
        originalPos = this.gameObject.transform.localPosition;
        avoid = false;
    }
    public void OnTriggerStay(Collider collider)
    {
        // Objects in the same ordnance wave are meant to stay stacked together, so touching them
        // is not an overlap.
        if ((gameObject.transform.parent.gameObject.GetComponent<OrdnanceProfile>() != null && gameObject.transform.parent.gameObject.GetComponent<OrdnanceProfile>().wave != null && gameObject.transform.parent.gameObject.GetComponent<OrdnanceProfile>().wave.GetComponent<OrdnanceWave>().ordnances.Contains(collider.gameObject.transform.parent.gameObject)))
        {
            return;
        }
        // Only the lower view ID of the pair moves, so the two objects do not both rise. Each stay
        // callback adds another 0.3, so the climb goes on until the overlap ends.
        if (gameObject.transform.parent.gameObject.GetPhotonView().viewID < collider.gameObject.transform.parent.gameObject.GetPhotonView().viewID)
        {
            avoid = true;
            this.gameObject.transform.localPosition += this.gameObject.transform.up.normalized * 0.3f;
            if(this.gameObject.transform.parent.Find("Compass") != null)
            {
                // The second line point is set to the negated local height, so the line reaches
                // back down to the base level.
                this.gameObject.transform.parent.Find("Compass").GetComponent<GCLineRenderer>().points[1] = new Vector3(0.0f, 0.0f, this.gameObject.transform.localPosition.y*(-1.0f));
            }
        }
    }
}
