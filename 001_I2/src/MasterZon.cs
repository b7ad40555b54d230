/*
 * Tints a zone's material according to which original player has living units standing on it. Once
 * two or more players exist, Update rechecks at random intervals of 1 to 2 seconds. checkMaster
 * casts a ray down from each unit onto layer 10 and compares the first hit with this object. The
 * tint is blue for player one alone, yellow for player two alone, red for both, and whiteColorA
 * for neither.
 */
using UnityEngine;

public class MasterZon : MonoBehaviour {

    [HideInInspector]
    public Color blueColorA=new Color(0f,0.8f,0.88f,0.85f);
    [HideInInspector]
    public Color yellowColorA=new Color(1f,0.95f,0f,0.85f);
    [HideInInspector]
    public Color whiteColorA=new Color(0.16f,0.8f,0.64f,0.65f);
    [HideInInspector]
    public Color redColorA=new Color(0.76f,0.15f,0.18f,0.85f);
    

    private int deploymentLayer;
    /// <summary>
    /// Seconds until the first check; after each check it is reset to a random 1 to 2 seconds.
    /// </summary>
    private float timer = 1f;


    void Start(){


        // Mask with only bit 10 set, so the raycasts consider layer 10 colliders only.
        deploymentLayer=(1<<10);
    }
    void Update () {
	 
        timer-=Time.deltaTime;
        if (timer <= 0 && GameManager.singleton && GameManager.singleton.players.Count>=2){
            checkMaster();
            timer=Random.Range(1f ,2f);
        }
    }

    public void checkMaster()
    {
        bool firstPlayerPresent = false;
        bool secondPlayerPresent = false;

        // When turnPhase equals 666, the tint is left as it is.
        if (GameManager.singleton.turnPhase == 666)
            return;

        foreach(GameObject go in GameManager.singleton.originalP1.units)
        {
            RaycastHit hit;
            // The ray starts 2 units above the unit and runs 5 down, reaching 3 units below it.
            // Null entries and units with zero HP are skipped.
            if (go != null && go.GetComponent<ShipProfile>().currentHP > 0 && Physics.Raycast(go.transform.position + Vector3.up * 2f, Vector3.up * -1, out hit, 5, deploymentLayer))
            {
                // Only the nearest layer-10 collider is compared, so an overlapping zone above
                // this one blocks detection.
                if (hit.collider.gameObject == this.gameObject)
                {
                    firstPlayerPresent = true;
                    // One living unit is enough to mark the player present.
                    break;
                }
            }
        }
        foreach (GameObject go in GameManager.singleton.originalP2.units)
        {
            RaycastHit hit;
            if (go != null && go.GetComponent<ShipProfile>().currentHP > 0 && Physics.Raycast(go.transform.position + Vector3.up * 2f, Vector3.up * -1, out hit, 5, deploymentLayer))
            {
                if (hit.collider.gameObject == this.gameObject)
                {
                    secondPlayerPresent = true;
                    break;
                }
            }
        }

        if (firstPlayerPresent && !secondPlayerPresent)
        {
            // Reading .material gives this renderer its own material instance, so other zones
            // sharing the material keep their tint.
            this.gameObject.GetComponent<MeshRenderer>().material.SetColor("_TintColor", blueColorA);
        }
        else if (!firstPlayerPresent && secondPlayerPresent)
        {
            this.gameObject.GetComponent<MeshRenderer>().material.SetColor("_TintColor", yellowColorA);
        }
        else if (firstPlayerPresent && secondPlayerPresent)
        {
            this.gameObject.GetComponent<MeshRenderer>().material.SetColor("_TintColor", redColorA);
        }
        else
        {
            this.gameObject.GetComponent<MeshRenderer>().material.SetColor("_TintColor", whiteColorA);
        }


    }

}
