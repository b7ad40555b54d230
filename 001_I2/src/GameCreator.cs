/*
 * Prepares a battle scene when it wakes. It makes sure a Photon room exists, joining an offline
 * one if needed, so network instantiation works. Unless a battle is already loaded, it loads a
 * random preset deployment for each player. It then makes sure the shared scene objects exist, and
 * resizes the table walls and borders when the configured size differs from the 180 by 120
 * default.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameCreator : MonoBehaviour
{
    public static GameCreator singleton;
    public Material fadedMat;
    public List<string> armyDepP1 = new List<string>();
    public List<string> armyDepP2 = new List<string>();
    public int TableWidth = 180;
    public int TableHeight = 120;

    void Awake()
    {
        singleton = this;
        // Without a room, offline mode and a local room let PhotonNetwork.Instantiate, used here
        // and by ArmyDepGen.loadArmyDep, create objects without a server.
        if (PhotonNetwork.room == null)
        {
            PhotonNetwork.InstantiateInRoomOnly = false;
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.JoinOrCreateRoom("fakeRoom", null, TypedLobby.Default);
        }

        if (!nextLevelName.battleLoaded)
        {
            if (armyDepP1.Count > 0)
            {
                string name = armyDepP1[Random.Range(0, armyDepP1.Count)];

                // A copy of the resource is loaded and destroyed after use, so loading never
                // changes the asset itself. One name is picked at random per player list, and an
                // empty list is skipped.
                ArmyDep challengeDep = Instantiate<ArmyDep>(Resources.Load<ArmyDep>("ArmyDep/" + name));
                ArmyDepGen.loadArmyDep(challengeDep);
                Destroy(challengeDep);
            }

            if (armyDepP2.Count > 0)
            {
                string name = armyDepP2[Random.Range(0, armyDepP2.Count)];

                ArmyDep challengeDep = Instantiate<ArmyDep>(Resources.Load<ArmyDep>("ArmyDep/" + name));
                ArmyDepGen.loadArmyDep(challengeDep);
                Destroy(challengeDep);
            }
        }
        if (GameObject.Find("tempSpace") == null)
        {
            GameObject tempSpace = Instantiate(Resources.Load("BASE/tempSpace") as GameObject);
            tempSpace.name = "tempSpace";
        }

        GameObject baseGame = GameObject.Find("Base_Game");
        if (baseGame == null)
        {
            baseGame = PhotonNetwork.Instantiate("Base_Game", Vector3.zero, Quaternion.identity, 0);
            baseGame.name = "Base_Game";
        }

        // At the default 180 by 120 the table prefab is left as it is; any other size moves the
        // colliders and border pieces.
        if(TableWidth != 180 || TableHeight != 120)
        {
            baseGame.transform.Find("Grid").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(TableWidth, TableHeight);

            BoxCollider[] walls = baseGame.transform.Find("TableLimit").gameObject.GetComponents<BoxCollider>();
            // Each wall is 20 thick and centred 10 beyond the edge, so its inner face lies on the
            // table edge. For example, with height 120 the first wall is centred at z = -70 and
            // spans -80 to -60.
            walls[0].center = new Vector3(0, 0, TableHeight / 2f * -1 - 10);
            walls[0].size = new Vector3(TableWidth, 3, 20);
            walls[1].center = new Vector3(0, 0, TableHeight / 2f + 10);
            walls[1].size = new Vector3(TableWidth, 3, 20);
            walls[2].center = new Vector3(TableWidth / 2f + 10, 0, 0);
            walls[2].size = new Vector3(20, 3, TableHeight);
            walls[3].center = new Vector3(TableWidth / 2f * -1 - 10, 0, 0);
            walls[3].size = new Vector3(20, 3, TableHeight);

            GameObject corner3 = GameObject.Find("Border_Table_Corner (3)");
            // Corners sit 1 unit inside each edge. For width 200 and height 120 this puts the
            // corner at x = -99, z = 59.
            corner3.transform.localPosition = new Vector3((TableWidth / 2f - 1) * -1, 0, TableHeight / 2f - 1);

            GameObject corner2 = GameObject.Find("Border_Table_Corner (2)");
            corner2.transform.localPosition = new Vector3((TableWidth / 2f - 1) * -1, 0, (TableHeight / 2f - 1) * -1);

            GameObject corner1 = GameObject.Find("Border_Table_Corner (1)");
            corner1.transform.localPosition = new Vector3(TableWidth / 2f - 1, 0, (TableHeight / 2f - 1) * -1);

            GameObject corner = GameObject.Find("Border_Table_Corner");
            corner.transform.localPosition = new Vector3(TableWidth / 2f - 1, 0, TableHeight / 2f - 1);

            GameObject border1 = GameObject.Find("Border_Table");
            border1.transform.localPosition = new Vector3(0, 0, TableHeight / 2f - 1);
            // Each border piece is 4 shorter than its side, leaving room for the corners. For
            // width 200 the long borders are 196 long.
            border1.transform.localScale = new Vector3(TableWidth - 4, 1, 2);

            GameObject border2 = GameObject.Find("Border_Table (2)");
            border2.transform.localPosition = new Vector3(TableWidth / 2f - 1, 0, 0);
            border2.transform.localScale = new Vector3(TableHeight - 4, 1, 2);

            GameObject border3 = GameObject.Find("Border_Table (3)");
            border3.transform.localPosition = new Vector3((TableWidth / 2f - 1) * -1, 0, 0);
            border3.transform.localScale = new Vector3(TableHeight - 4, 1, 2);

            GameObject border = GameObject.Find("Border_Table (1)");
            border.transform.localPosition = new Vector3(0, 0, (TableHeight / 2f - 1) * -1);
            border.transform.localScale = new Vector3(TableWidth - 4, 1, 2);
        }
    }
}
