/*
 * Fills one room row from a RoomInfo's custom properties, and joins that room through
 * roomMaking.singleton when launched.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkGame : MonoBehaviour
{

    public RoomInfo room;

    void Awake()
    {
        // Each row takes a seventh of the screen height.
        GetComponent<LayoutElement>().preferredHeight = Screen.height / 7f;
    }

    public void LaunchRoom()
    {
        if (roomMaking.singleton != null)
        {
            // The points value "pt" is cast to int, and "ps" is passed as text.
            roomMaking.singleton.joinBFGRoom(room.name, (int)room.customProperties["pt"], room.customProperties["ps"].ToString());
        }
    }

    public void UpdateDisplay()
    {
        transform.GetChild(0).GetComponent<Text>().text = room.customProperties["ms"].ToString();
        transform.GetChild(1).GetComponent<Text>().text = "created by " + room.name;
        transform.GetChild(2).GetComponent<Text>().text = room.customProperties["pt"].ToString() + " pts";
        transform.GetChild(3).GetComponent<Text>().text = room.customProperties["ts"].ToString() + " turns";
        // The fifth child is shown only when "ps" is not empty.
        transform.GetChild(4).gameObject.SetActive(room.customProperties["ps"].ToString() != string.Empty);
    }

}
