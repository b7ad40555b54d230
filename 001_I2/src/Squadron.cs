/*
 * Keeps a squadron of ships together on screen. It draws dotted lines between neighbouring ships
 * and, about once a second while one of its ships is the current unit, regroups the ships by
 * distance to flag which are out of formation. Ships within 15 units of each other form connected
 * groups; the largest group counts as in formation, and the rest are marked out and take the down
 * colour. The object destroys itself once its ship list is empty. createLines must run after ships
 * is filled, since it creates one line per gap between consecutive ships.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Squadron : MonoBehaviour {

	/// <summary>
	/// Order matters: updateLines joins ships[i] to ships[i+1], and refreshSquadron re-sorts this
	/// list.
	/// </summary>
	public List<GameObject> ships = new List<GameObject>();
	public List<GameObject> targettedShips = new List<GameObject>();

    public int originalNumberOfShips;
    public int totalPointValue;

    public List<GameObject> lines = new List<GameObject>();
    public bool orderGiven;
    public bool movementStarted;

	float timer;

    public float maxDistance;

    [HideInInspector]
    public bool instinctiveDone;
    [HideInInspector]
    public bool instinctiveCalculated;
    [HideInInspector]
    public string calculatedInstinctive;

    [HideInInspector]
    public bool firstInSquad = true;

    /// <summary>
    /// Colours for ships and lines in formation (up) and out of it (down).
    /// </summary>
    Color up = new Color(0.46f, 0.89f, 1f, 1f);
    Color down = new Color(0.95f, 0.3f, 0.01f, 1f);
    
    /// <summary>
    /// Turned off once only one ship remains, which stops the periodic refresh for good.
    /// </summary>
    bool continueUpdate = true;


	// Use this for initialization
	public void Start () {
        orderGiven = false;
        movementStarted = false;
        timer = 0f;
    }

    public void createLines() {
        // Starts at 1 so there is one line fewer than ships: 4 ships give 3 lines. Lines start
        // hidden, and updateLines shows the ones it uses.
        for (int i = 1; i < ships.Count; i++)
        {
            GameObject newline = GameObject.Instantiate(Resources.Load("UI/squadronLine") as GameObject);
            newline.SetActive(false);
            newline.transform.SetParent(this.gameObject.transform);
            lines.Add(newline);
        }
        updateLines();
    }

    void Update() {
        if (ships.Count <= 0)
        {
            Destroy(this.gameObject);
        } else {
            if (GameManager.singleton.currentUnit != null) {
                if (ships.Contains(GameManager.singleton.currentUnit)) {

                    timer += Time.deltaTime;
                    // The timer only advances while a ship of this squadron is the current unit,
                    // so the refresh runs at most about once per second of that time.
                    if (timer >= 1 && continueUpdate) {
                        //refresh squadron
                        timer = 0;
                        refreshSquadron();
                    }
                }
            }
        }
    }

    public void refreshSquadron() {
        // A lone ship is always in formation, and this case also stops further periodic refreshes.
        if (ships.Count == 1) {
            this.continueUpdate = false;
            ships[0].GetComponent<ShipProfile>().outOfSquadron = false;
            ships[0].transform.Find("squadronCircle").GetComponent<GCLineRenderer>().color = up;
        } else {
            // Sorting by x before grouping makes the order in which ships join groups, and later
            // the line order, follow their horizontal positions.
            ships.Sort(delegate (GameObject ship1, GameObject ship2) { return ship1.transform.position.x.CompareTo(ship2.transform.position.x); });

            List < List<GameObject> > squadGroups = new List<List<GameObject>>();
            foreach (GameObject squadShip in ships) {
                List<GameObject> orderedList = new List<GameObject>();
                orderedList.AddRange(ships);
                orderedList.Remove(squadShip);
                // Leaves orderedList holding the other ships within 15 units, compared squared
                // against 225 to avoid a square root.
                orderedList.RemoveAll(delegate (GameObject shipTooFar) { return (squadShip.transform.position - shipTooFar.transform.position).sqrMagnitude > 15f *15f; });
                if (orderedList.Count == 0) {
                    squadShip.GetComponent<ShipProfile>().outOfSquadron = true;
                    squadShip.transform.Find("squadronCircle").GetComponent<GCLineRenderer>().color = down;
                    squadGroups.Add(new List<GameObject>() { squadShip });

                } else {
                    // Finds the groups sharing any of those neighbours. One group means join it;
                    // several mean this ship bridges them, so they merge; none means a new group
                    // of this ship plus its neighbours.
                    List<List<GameObject>> groupsConnectToShip = squadGroups.FindAll(delegate (List<GameObject> squadGroup) { return squadGroup.Intersect(orderedList).Any(); });
                    //if connected to an actual group
                    if (groupsConnectToShip.Count == 1 && !groupsConnectToShip[0].Contains(squadShip)) {
                        groupsConnectToShip[0].Add(squadShip);
                    } else if (groupsConnectToShip.Count > 1) {
                        List<GameObject> newGroup = new List<GameObject>();
                        foreach (List<GameObject> group in groupsConnectToShip) {
                            foreach (GameObject shipOfGroup in group) {
                                if (!newGroup.Contains(shipOfGroup)) {
                                    newGroup.Add(shipOfGroup);
                                }
                            }
                            squadGroups.Remove(group);
                        }
                        if (!newGroup.Contains(squadShip)) {
                            newGroup.Add(squadShip);
                        }
                        squadGroups.Add(newGroup);

                    } else if (groupsConnectToShip.Count == 0) {
                        orderedList.Add(squadShip);
                        squadGroups.Add(new List<GameObject>(orderedList));
                    }
                    squadShip.GetComponent<ShipProfile>().outOfSquadron = false;
                    squadShip.transform.Find("squadronCircle").GetComponent<GCLineRenderer>().color = up;
                }
            }


            //if there is more than one group
            if (squadGroups.Count > 1) {
                squadGroups.Sort(delegate (List<GameObject> group1, List<GameObject> group2) { return group1.Count.CompareTo(group2.Count); });
                squadGroups.Reverse();
                for (int i = 0; i < squadGroups.Count; i++) {
                    foreach (GameObject ship in squadGroups[i]) {
                        ship.GetComponent<ShipProfile>().outOfSquadron = !(i == 0 && squadGroups[0].Count != squadGroups[1].Count);
                        Color col = (i == 0 && squadGroups[0].Count != squadGroups[1].Count) ? up : down;
                        ship.transform.Find("squadronCircle").GetComponent<GCLineRenderer>().color = col;
                    }
                }
            } else {
                foreach (GameObject ship in ships) {
                    ship.GetComponent<ShipProfile>().outOfSquadron = false;
                    ship.transform.Find("squadronCircle").GetComponent<GCLineRenderer>().color = up;
                }
            }

            // Ships outside the largest group sort first, since false compares below true, and the
            // largest group ends the list. List.Sort is not stable, so order within each side may
            // change.
            if (squadGroups.Count > 1) {
                ships.Sort(delegate (GameObject ship1, GameObject ship2) { return (squadGroups[0].Contains(ship1)).CompareTo(squadGroups[0].Contains(ship2)); });
            }
        }

        updateLines();
        
    }

    /// <summary>
    /// Shows one line per consecutive pair and hides lines with no pair. A line is coloured down if
    /// either end is out of formation.
    /// </summary>
    public void updateLines() {
        for (int i = 0; i < lines.Count; i++ ) {
            if (ships.Count > i + 1) {
                lines[i].SetActive(true);
                // Each end is pulled toward the other by the first ship's baseSize, so the line
                // starts outside the ship. Dot spacing is 0.8 at zoom level 0, 0.4 when close,
                // otherwise 0.6.
                setLine(ships[i].transform.position + (ships[i + 1].transform.position - ships[i].transform.position).normalized * ships[i].GetComponent<ShipProfile>().baseSize, ships[i+1].transform.position + (ships[i].transform.position - ships[i+1].transform.position).normalized * ships[i].GetComponent<ShipProfile>().baseSize, lines[i].GetComponent<GCLineRenderer>(), GameManager.singleton.zoomLevel == 0 ? 0.8f : GameManager.singleton.zoomLevel == GameManager.cameraZoom.close ? 0.4f : 0.6f);

                if (ships[i].GetComponent<ShipProfile>().outOfSquadron || ships[i+1].GetComponent<ShipProfile>().outOfSquadron) {
                    lines[i].GetComponent<GCLineRenderer>().color = down;
                } else {
                    lines[i].GetComponent<GCLineRenderer>().color = up;
                }
            } else {
                lines[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the line as points spaced ecart apart from start toward end. A length of 2 with
    /// spacing 0.5 gives points at 0, 0.5, 1, 1.5 and 2. ecart must be above zero for the loop to
    /// end.
    /// </summary>
    public void setLine(Vector3 start, Vector3 end, GCLineRenderer line, float ecart = 0.5f) {
        line.points.Clear();

        Vector3 direction = (end - start);
        float length = direction.magnitude;
        direction = direction.normalized;
        for (float i = 0; i <= length; i += ecart) {
            line.points.Add(start + direction * i);
        }
    }


    /// <summary>
    /// Uses the same grouping as refreshSquadron, but with a reach of twice the first ship's
    /// baseSize. It returns false as soon as a ship has no neighbour in reach, or when more than
    /// one group remains. ships must not be empty.
    /// </summary>
    public bool everyoneClose() {
        // Squared to match sqrMagnitude: a baseSize of 3 gives a reach of 6 and a threshold of 36.
        float ecart = (ships[0].GetComponent<ShipProfile>().baseSize * 2) * (ships[0].GetComponent<ShipProfile>().baseSize * 2);
        List<List<GameObject>> squadGroups = new List<List<GameObject>>();
        foreach (GameObject squadShip in ships) {
            List<GameObject> orderedList = new List<GameObject>();
            orderedList.AddRange(ships);
            orderedList.Remove(squadShip);
            orderedList.RemoveAll(delegate (GameObject shipTooFar) { return (squadShip.transform.position - shipTooFar.transform.position).sqrMagnitude > ecart; });
            if (orderedList.Count == 0) {

                return false;
            } else {
                List<List<GameObject>> groupsConnectToShip = squadGroups.FindAll(delegate (List<GameObject> squadGroup) { return squadGroup.Intersect(orderedList).Any(); });
                //if connected to an actual group
                if (groupsConnectToShip.Count == 1 && !groupsConnectToShip[0].Contains(squadShip)) {
                    groupsConnectToShip[0].Add(squadShip);
                } else if (groupsConnectToShip.Count > 1) {
                    List<GameObject> newGroup = new List<GameObject>();
                    foreach (List<GameObject> group in groupsConnectToShip) {
                        foreach (GameObject shipOfGroup in group) {
                            if (!newGroup.Contains(shipOfGroup)) {
                                newGroup.Add(shipOfGroup);
                            }
                        }
                        squadGroups.Remove(group);
                    }
                    if (!newGroup.Contains(squadShip)) {
                        newGroup.Add(squadShip);
                    }
                    squadGroups.Add(newGroup);
                } else if (groupsConnectToShip.Count == 0) {
                    orderedList.Add(squadShip);
                    squadGroups.Add(new List<GameObject>(orderedList));
                }
            }
        }

        if (squadGroups.Count > 1) {
            return false;
        }

        return true;
    }
	
}
