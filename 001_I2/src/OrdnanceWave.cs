using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// OrdnanceWave configure a wave of ordnances 
/// </summary>
public class OrdnanceWave : MonoBehaviour
{

    /// <summary>
    /// Element zero decides the wave's kind in several places, so the list must not be empty.
    /// </summary>
    public List<GameObject> ordnances = new List<GameObject>(); // list of ordnances gameobjects launched in the same time, in the wave
    public float maxTurn = 45.0f; // the angle max a wave can turn
    [HideInInspector]
    public GCPlayer owner;  // the player that created or is controlling the wave

    public bool torpedoeWave; //if true the wave contains torpedoes
    [HideInInspector]
    public bool isDying;

    [HideInInspector]
    public int speed; // for this turn : the smallest speed value between the ordnance elements in the wave 
    [HideInInspector]
    public bool actionTaken;
    [HideInInspector]
    public bool canTurn; //if false, the wave can't turn
    [HideInInspector]
    public float movedThisTurn; //to keep track of the distance moved this turn
    [HideInInspector]
    public bool hasTurned; //bool stating that all the wave has turn

    [HideInInspector]
    public bool goneThroughBlastMarker; //has already gone through a blast marker

    [HideInInspector]
    public GameObject target; // gameobject targetted
    [HideInInspector]
    public GameObject creator; // creator : a launcher

    [HideInInspector]
    public float distanceToTarget;

    [HideInInspector]
    public List<GameObject> targettedBy = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> targettedByShips = new List<GameObject>();

    [HideInInspector]
    public bool beingTargeted;
    public bool existForPlayer1;
    public bool reinforcement;
    [HideInInspector]
    public List<GameObject> objectAlreadyEncountered = new List<GameObject>();


    /// <summary>
    /// Initialization of the wave
    /// </summary>
    public void Awake()
    {
        // No actions taken yet
        actionTaken = false;
        actionTaken = false;
        // Can turn
        canTurn = true;
        hasTurned = false;
        goneThroughBlastMarker = false;
        movedThisTurn = 0;

        // A start value above any ordnance speed, so the first element's speed always replaces it
        // in the slowest speed search.
        speed = 100;
    }

    /// <summary>
    /// Unselect the unit means your reticules UI disapear
    /// </summary>

    public void Unselect()
    {
        deleteReticule();
    }

    // to set the reticule near this orduance wave
    public void setReticule(Color color)
    {
        // set the reticules
        GameObject currentReticule;
        // Child indices are tied to the structure of the reticule prefab.
        currentReticule = (GameObject)Instantiate(Resources.Load("UI/reticule"));
        // link the reticule to this wave
        currentReticule.GetComponent<reticule>().owningShip = gameObject;
        // set the reticule's color
        currentReticule.transform.GetChild(0).gameObject.GetComponent<Image>().color = color;
        currentReticule.transform.GetChild(1).GetChild(0).GetComponent<Image>().color = color;
        currentReticule.transform.GetChild(1).GetChild(1).GetComponent<Image>().color = color;
        currentReticule.transform.SetParent(GameManager.singleton.shipUI.gameObject.transform, false);
        currentReticule.transform.SetAsFirstSibling();
        currentReticule.transform.GetChild(0).gameObject.GetComponent<reticuleButton>().linkedObject = gameObject;
    }

    // to destroy the reticule
    public void deleteReticule()
    {
        List<GameObject> reticules = new List<GameObject>();
        reticules.AddRange(GameObject.FindGameObjectsWithTag("reticule"));
        // Only the first reticule owned by this wave is removed.
        GameObject reticuleToDestroy = reticules.Find(ret => ret.GetComponent<reticule>().owningShip == this.gameObject);
        if (reticuleToDestroy != null) { Destroy(reticuleToDestroy); }
    }

    public void resetOrdnancesPosition()
    {
        if (torpedoeWave)
        {
            torpPosition();
        }
        else { craftPosition(); }
    }

    /// <summary>
    /// Torpedoes are laid out in one row centred on the wave, each size apart.
    /// </summary>
    private void torpPosition()
    {

        // Get the slowest speed of the wave
        foreach (GameObject ordnance in ordnances)
        {
            if (speed > ordnance.GetComponent<OrdnanceProfile>().speed)
            {
                speed = ordnance.GetComponent<OrdnanceProfile>().speed;
            }
        }
        float size = ordnances[0].GetComponent<OrdnanceProfile>().size;
        // Start of the row: 4 elements of size 1 give -1*2 + 0.5*1 = -1.5, so they sit at -1.5,
        // -0.5, 0.5, 1.5; 3 give -1*1 + 0 = -1, so -1, 0, 1.
        float currentOffset = 0 - size * (ordnances.Count / 2) + size / 2 * (1 - ordnances.Count % 2);
        for (int i = 0; i < ordnances.Count; i++)
        {
            ordnances[i].transform.localPosition = new Vector3(currentOffset + (size * i), 0, 0);
        }

        // Change its line's size


        if (ordnances[0].GetComponent<OrdnanceProfile>().type != OrdnanceProfile.ordnanceType.mine)
        {
            GCLineRenderer line = gameObject.GetComponent<GCLineRenderer>();
            line.points.Clear();
            // Half the row width: 4 elements of size 1 give 2, 3 give 1.5, used for the outline
            // rectangle.
            float width = size * (ordnances.Count / 2) + size / 2 * (ordnances.Count % 2);
            line.points.Add(new Vector3(width, 0, 0.5f));
            line.points.Add(new Vector3(width, 0, -0.5f));
            line.points.Add(new Vector3(-width, 0, -0.5f));
            line.points.Add(new Vector3(-width, 0, 0.5f));
            line.points.Add(new Vector3(width, 0, 0.5f));
            line.enabled = true;
        }
    }

    /// <summary>
    /// Craft are laid out in a near square grid with spacing 2; the torpedo outline is removed
    /// first.
    /// </summary>
    private void craftPosition()
    {
        // First remove this wave's outline
        if (gameObject.GetComponent<GCLineRenderer>() != null)
        {
            gameObject.GetComponent<GCLineRenderer>().enabled = false;
            Destroy(gameObject.GetComponent<GCLineRenderer>().line.m_go);
            Destroy(gameObject.GetComponent<GCLineRenderer>());
        }



        int currentUnit = 0;
        // 5 craft give width ceil(sqrt 5) = 3 and length ceil(5/3) = 2, so a row of 3 and a row of
        // 2.
        float width = Mathf.Ceil(Mathf.Sqrt(ordnances.Count));
        float length = Mathf.Ceil(ordnances.Count / width);

        // Get the slowest speed of the wave
        foreach (GameObject ordnance in ordnances)
        {
            if (speed > ordnance.GetComponent<OrdnanceProfile>().speed)
            {
                speed = ordnance.GetComponent<OrdnanceProfile>().speed;
            }

        }

        for (int i = 0; i < length; i++)
        {

            // Rows are centred on z: with length 2, row 0 sits at z 1 and row 1 at z -1.
            float lineOffset = length - 1 - i * 2;
            float currentOffset = 0 - width + 1;
            int j = 0;
            // A short last row is centred again: 2 remaining start at x -1, placing them at -1 and
            // 1.
            if (i == length - 1 && ordnances.Count - currentUnit < width)
            {
                currentOffset = -(ordnances.Count - currentUnit) + 1;
            }
            while (j < width)
            {
                ordnances[currentUnit].transform.localPosition = new Vector3(currentOffset + j * 2, 0, lineOffset);
                currentUnit++; j++;
                // Stops once every craft is placed, so a partial last row does not overrun the
                // list.
                if (currentUnit >= ordnances.Count) { return; }
            }
        }
    }

    //Get all fighters in this wave
    public List<GameObject> getFighters()
    {
        return ordnances.FindAll(ord =>
        {
            if (ord == null) { return false; }
            else
            {
                return ord.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.fighter;
            }
        });
    }

    //Get all bombers in this wave
    public List<GameObject> getBombers()
    {
        return ordnances.FindAll(ord =>
        {
            if (ord == null) { return false; }
            else { return ord.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.bomber; }
        });
    }

    //Get all assaults in this wave
    public List<GameObject> getAssaults()
    {
        return ordnances.FindAll(ord =>
        {
            if (ord == null) { return false; }

            else { return ord.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.assault; }
        });
    }

    //Get all thunderhawks in this wave
    public List<GameObject> getThunderhawks()
    {
        return ordnances.FindAll(ord =>
        {
            if (ord == null) { return false; }
            else return ord.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.thunderhawk;
        });
    }

    //Get all torpedoes in this wave
    public List<GameObject> getTorpedoes()
    {
        return ordnances.FindAll(ord =>
        {
            if (ord == null) { return false; }
            return ord.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.torpedoe;
        });
    }

    //Get all boardingTorpedoes in this wave
    public List<GameObject> getBoardingTorp()
    {
        return ordnances.FindAll(ord =>
        {
            if (ord == null) { return false; }
            return ord.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.boardingTorpedoe;
        });
    }

    //Called at the begining of each turn, reinit the wave's movement, and its turning capabilities
    public void resetOrdnances()
    {
        actionTaken = false;
        goneThroughBlastMarker = false;
        movedThisTurn = 0;
        objectAlreadyEncountered.Clear();
        foreach (GameObject ordnance in ordnances)
        {
            ordnance.GetComponent<OrdnanceProfile>().goneThroughBlastMarker = false;
            // canTurn takes the value from the last element in the loop, so a wave that ends with
            // a torpedo cannot turn.
            if (ordnance.GetComponent<OrdnanceProfile>().type != OrdnanceProfile.ordnanceType.torpedoe)
            {
                canTurn = true;
            }
            else
            {
                canTurn = false;
            }
        }
    }

    //At least one of the ordnance in the wave went through a Blast Marker
    public void encounterBlast()
    {
        foreach (GameObject ordnance in ordnances)
        {
            ordnance.GetComponent<OrdnanceProfile>().goneThroughBlastMarker = true;
        }
        // One blast marks every element in the wave, so the whole wave is settled together.
        GameManager.singleton.calculateCollision(gameObject);
    }

    //At least one of the ordnance in the wave encountered an asteroid
    public void encounterAsteroid()
    {
        // Torpedoes hitting a black hole or minefield are removed as if they had left the table;
        // other ordnance gets the normal collision roll.
        if (torpedoeWave)
        {
            goOutOfTable();
        }
        else
        {
            GameManager.singleton.calculateCollision(gameObject);
        }
    }

    //Called when the wave went out of the play zone
    public void goOutOfTable()
    {
        // isDying makes sure removal happens only once, even if several elements reach the edge in
        // the same step.
        if (!isDying)
        {
            isDying = true;
            GameManager.singleton.outOfTable(gameObject);
        }
    }


    /// <summary>
    /// Manage the collisions between an ordnance wave and an object ( all Mines have the same target (the Mines ordnance instance ) , all torpedoes, all craft)
    /// </summary>
    /// <param name="target">the object to compute the collision from </param>
    public void encounterObject(GameObject target)
    {
        // The kind is taken from the first element only, so each wave should hold one type.
        if (ordnances[0].GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.mine)
        {
            GameManager.singleton.mineCollide(target, gameObject);
        }
        else if (ordnances[0].GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.torpedoe)
        {
            GameManager.singleton.torpedoeWaveCollide(target, gameObject);
        }
        else if (ordnances[0].GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.boardingTorpedoe)
        {
            GameManager.singleton.boardingTorpedoeCollide(target, gameObject);
        }
        else
        {

            GameManager.singleton.craftCollide(target, gameObject);
        }
    }
}
