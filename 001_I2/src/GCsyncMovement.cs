/*
 * Smooths the movement of a networked object. The owner sends its position and rotation on each
 * Photon serialization. Other clients move from where the object stood when the data arrived
 * toward the received pose, spread over the measured gap between updates. Interpolation runs only
 * in turn phases 0 and 2 while a current player exists. In offline mode the component removes
 * itself.
 */
using UnityEngine;
public class GCsyncMovement : Photon.MonoBehaviour {

    private float lastSynchronizationTime = 0f;
    private float syncDelay = 0f;
    private float syncTime = 0f;

    public Vector3 syncStartPosition;
    public Vector3 syncEndPosition;
    public Quaternion syncStartRotation = Quaternion.identity;
    public Quaternion syncEndRotation = Quaternion.identity;

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }
        else
        {
            syncEndPosition = (Vector3)stream.ReceiveNext();
            syncEndRotation = (Quaternion)stream.ReceiveNext();

            syncStartPosition = transform.position;
            syncStartRotation = transform.rotation;

            syncTime = 0f;
            // syncDelay is the time between the last two received updates. At 10 updates a second
            // it is 0.1 s, so the object reaches the target as the next update is due. The first
            // update measures from time zero.
            syncDelay = Time.time - lastSynchronizationTime;
            lastSynchronizationTime = Time.time;
        }
    }

    // Use this for initialization
    void Start()
    {
        syncStartPosition = transform.position;
        syncEndPosition = transform.position;
        syncStartRotation = transform.rotation;
        syncEndRotation = transform.rotation;

        if (PhotonNetwork.offlineMode)
            Destroy(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.singleton != null && GameManager.singleton.currentPlayer != null)
        {
            if (GameManager.singleton.turnPhase == 0 || GameManager.singleton.turnPhase == 2)
            {
                if (syncStartPosition != syncEndPosition || syncStartRotation != syncEndRotation)
                    SyncedMovement();
            }
        }
    }

    void SyncedMovement()
    {
        syncTime += Time.deltaTime;
        // Lerp clamps t to 1, so once syncTime passes syncDelay the object rests at the target
        // until the next update.
        transform.position = Vector3.Lerp(syncStartPosition, syncEndPosition, syncTime / syncDelay);
        transform.rotation = Quaternion.Lerp(syncStartRotation, syncEndRotation, syncTime / syncDelay);

        // Members of a squadron also move their circle marker and redraw the squadron lines on
        // each step.
        if (gameObject.GetComponent<ShipProfile>() != null && gameObject.GetComponent<ShipProfile>().squadron != null)
        {
            gameObject.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
            gameObject.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
        }

        // The range display follows the moving object only when it is the current unit in phase 0.
        if (GameManager.singleton.currentUnit == gameObject && GameManager.singleton.turnPhase == 0)
        {
            GameManager.singleton.rangeLinesObject.GetComponent<rangeManager>().updatePosition();
        }
    }
}
