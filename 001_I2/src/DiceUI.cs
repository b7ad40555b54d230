/*
 * Shows dice rolls as 3D dice that drop onto a board position. It reuses this component's child
 * objects as a pool and instantiates the prefab when no inactive child remains. Each public show
 * method runs its routine locally and, when not offline, sends the same results to other clients
 * over Photon RPC, whose receivers check the faces first. The routines clear and refill the shared
 * diceToMove and diceSuccesses lists through placeDice, then diceFallAll starts staggered falls
 * that recolor each die on landing. fadeAllDice shrinks and deactivates every active child, which
 * returns it to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DiceUI : MonoBehaviour {
    public GameObject dicePrefab;
    public AnimationCurve moveCurve;
    private GameObject diceUI;
    /// <summary>
    /// Local rotation for each face, indexed by roll value minus one, so a roll of 1 to 6 maps to
    /// entries 0 to 5; the y angle is replaced by a random spin in placeDice and replaceDice.
    /// </summary>
    private List<Vector3> eulerForFace = new List<Vector3>() {
        new Vector3(0,0,0),
        new Vector3(0,0,-90), 
        new Vector3(-90,0,0), 
        new Vector3(90, 0, 0),
        new Vector3(0, 0, 90),
        new Vector3(180, 0, 0)
    };
    /// <summary>
    /// Back colors: entry 0 while a die falls, entry 1 when it lands as a success, entry 2 when it
    /// lands as a failure.
    /// </summary>
    private Color[] diceColors = new Color[4] { Color.black, new Color(0.27f, 0.42f, 0.96f, 1), new Color(0.95f, 0.3f, 0.01f, 1), new Color(0.11f, 0.57f, 0.21f, 1) };

    /// <summary>
    /// Parallel lists filled by placeDice and replaceDice, so the die at index i lands with the
    /// success flag at index i in diceFallAll.
    /// </summary>
    private List<GameObject> diceToMove = new List<GameObject>();
    private List<bool> diceSuccesses = new List<bool>();
    /// <summary>
    /// Dice collected by fadeRPC and shrunk together by diceFadeAll; the list is cleared when the
    /// fade ends.
    /// </summary>
    private List<GameObject> fadingDice = new List<GameObject>();

    //SINGLETON
    public static DiceUI singleton { get; private set; }
    /// <summary>
    /// The last instance to run Awake becomes the singleton.
    /// </summary>
    public void Awake() {
        singleton = this;
    }

    /// <summary>
    /// Starts 150 units above basePos. When a die is already there, checkPos returns it, and the
    /// position jumps a unit-length random horizontal step from that die, scaled by 4 in strategic
    /// zoom or 2 otherwise, until a free spot is found. Example: basePos (10,0,10) gives
    /// (10,150,10); if that is taken, with normal zoom and direction (1,0) the next try is the hit
    /// die's position plus (2,0,0).
    /// </summary>
    public void placeDice(Vector3 basePos, GameObject die, int face, bool success) {
        Vector3 pos = basePos + Vector3.up * 150;
        GameObject hit = checkPos(pos);
        while(hit != null) {
            Vector2 spreadOffset = UnityEngine.Random.insideUnitCircle.normalized;
            pos = hit.transform.position + new Vector3(spreadOffset.x,0, spreadOffset.y) * (GameManager.singleton.zoomLevel == GameManager.cameraZoom.strategic ? 4 : 2);
            hit = checkPos(pos);
        }
        die.transform.position = pos;

        // Dice are drawn twice as large in strategic zoom, matching the wider spread step used
        // above.
        float scale = GameManager.singleton.zoomLevel == GameManager.cameraZoom.strategic ? 2 : 1;
        die.transform.localScale = new Vector3(scale, scale, scale);
        // The face comes from the table while the y spin is random, so the same face shows with a
        // varied spin.
        die.transform.Find("Dice").localEulerAngles = new Vector3(eulerForFace[face].x, UnityEngine.Random.Range(-180f, 180f), eulerForFace[face].z);
        // Resets the die to the falling color; oneDieFall sets the result color on landing.
        die.transform.Find("Dice").gameObject.GetComponent<MeshRenderer>().material.SetColor("_Back_color", diceColors[0]);
        die.transform.Find("trail").gameObject.SetActive(true);
        die.SetActive(true);

        diceToMove.Add(die);
        diceSuccesses.Add(success);
    }
    public void replaceDice(GameObject die, int face, bool success)
    {
        // Lifts an already placed die 150 units straight up from where it lies, without the
        // overlap search and at scale 1 whatever the zoom; the relaunch routine uses it to reroll
        // failed dice in place.
        Vector3 pos = die.transform.position + Vector3.up * 150;
        die.transform.position = pos;

        die.transform.localScale = new Vector3(1, 1, 1);
        die.transform.Find("Dice").localEulerAngles = new Vector3(eulerForFace[face].x, UnityEngine.Random.Range(-180f, 180f), eulerForFace[face].z);
        die.transform.Find("Dice").gameObject.GetComponent<MeshRenderer>().material.SetColor("_Back_color", diceColors[0]);
        die.transform.Find("trail").gameObject.SetActive(true);
        die.SetActive(true);

        diceToMove.Add(die);
        diceSuccesses.Add(success);
    }
    /// <summary>
    /// True only for a non-null array whose values all lie in 1 to 6, the face table size; an empty
    /// array passes. RPC receivers call it before the routines index eulerForFace with value minus
    /// one.
    /// </summary>
    bool validFaces(int[] results) {
        if (results == null) return false;
        foreach (int r in results) {
            if (r < 1 || r > eulerForFace.Count) return false;
        }
        return true;
    }
    /// <summary>
    /// True only for a non-null collection with index in 0 to Count-1; it guards the stats arrays
    /// indexed by RPC arguments.
    /// </summary>
    private static bool inRange(System.Collections.ICollection items, int index) {
        return items != null && index >= 0 && index < items.Count;
    }
    /// <summary>
    /// Tests a sphere of radius 0.5 at pos and returns the parent object of the first collider
    /// found, which placeDice treats as the occupying die; returns null when the spot is empty.
    /// </summary>
    GameObject checkPos(Vector3 pos) {
        Collider[] hitList = Physics.OverlapSphere(pos, 0.5f);
        if(hitList.Length > 0) {
            return hitList[0].gameObject.transform.parent.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Starts one fall for each queued die, 0.15 s apart. It finishes after the last start plus one
    /// wait, not when the last die lands, and it reads the shared lists at each step rather than a
    /// copy.
    /// </summary>
    IEnumerator diceFallAll() {
        for(int i = 0; i < diceToMove.Count; i++) {
            StartCoroutine(oneDieFall(diceToMove[i], diceSuccesses[i]));
            yield return new WaitForSeconds(0.15f);
        }
    }

    /// <summary>
    /// timer grows by 2 per second, so a fall lasts about half a second. moveCurve maps elapsed
    /// time to a 0..1 blend between y 150 and y 0; for example, if the curve gives 0.5 at timer
    /// 0.5, y is 75.
    /// </summary>
    IEnumerator oneDieFall(GameObject die, bool success) {
        float timer = 0;
        while (timer <= 1) {
            timer += Time.deltaTime * 2;
            float height = moveCurve.Evaluate(timer);
            die.transform.position = new Vector3(die.transform.position.x, Mathf.Lerp(150, 0, height), die.transform.position.z);
            yield return null;
        }
        // The last step can overshoot timer 1, so y is snapped to exactly 0 before the impact
        // effect plays and the result color is set.
        die.transform.position = new Vector3(die.transform.position.x, 0, die.transform.position.z);
        die.transform.Find("Dice_Impact").gameObject.SetActive(true);
        die.transform.Find("Dice_Impact").gameObject.GetComponent<ParticleSystem>().Play();
        if (success)
            die.transform.Find("Dice").gameObject.GetComponent<MeshRenderer>().material.SetColor("_Back_color", diceColors[1]);
        else
            die.transform.Find("Dice").gameObject.GetComponent<MeshRenderer>().material.SetColor("_Back_color", diceColors[2]);
    }
    /// <summary>
    /// Fades locally; other clients fade too only when online and forceSync is set.
    /// </summary>
    public void fadeAllDice(bool forceSync)
    {
        fadeRPC();
        if(!PhotonNetwork.offlineMode && forceSync)
            gameObject.GetPhotonView().RPC("fadeRPC", PhotonTargets.Others);
    }
    [PunRPC]
    void fadeRPC()
    {
        // Only active children are faded, since inactive ones are already in the pool.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                fadingDice.Add(transform.GetChild(i).gameObject);
            }
        }
        StartCoroutine(diceFadeAll());
    }
    IEnumerator diceFadeAll() {
        float timer = 0;
        // All fading dice shrink from the x scale of child 0, so the object needs at least one
        // child. Example: firstScale 2 at timer 0.25 gives scale 1.5; the fade lasts about half a
        // second.
        float firstScale = gameObject.transform.GetChild(0).gameObject.transform.localScale.x;
        while (timer <= 1) {
            timer += Time.deltaTime * 2;
            float scale = Mathf.Lerp(firstScale, 0, timer);
            foreach (GameObject die in fadingDice){
                die.transform.Find("trail").gameObject.SetActive(false);
                die.transform.localScale = new Vector3(scale, scale, scale);
            }
            yield return null;
        }
        foreach (GameObject die in fadingDice) {
            die.transform.Find("Dice_Impact").gameObject.SetActive(false);
            // Deactivated dice become free slots for firstInactiveIndex.
            die.SetActive(false);
        }
        fadingDice.Clear();
    }

    /// <summary>
    /// Returns the index of the first inactive child, or childCount when every child is active,
    /// which makes the routines instantiate a new die.
    /// </summary>
    int firstInactiveIndex() {
        for(int i=0; i<transform.childCount; i++) {
            if (!transform.GetChild(i).gameObject.activeSelf) return i;
        }
        return transform.childCount;
    }

    public void showDiceCumulated(int[] results, Vector3 basePos) {
        // Nothing is shown, locally or remotely, unless an object named diceUI exists in the
        // scene.
        diceUI = GameObject.Find("diceUI");
        if (diceUI != null)
        {
            routineDiceCumulated(results, basePos);
            if (!PhotonNetwork.offlineMode)
                gameObject.GetPhotonView().RPC("RPCshowDiceCumulated", PhotonTargets.Others, results, basePos);
        }
    }
    [PunRPC]
    void RPCshowDiceCumulated(int[] results, Vector3 basePos) {
        diceUI = GameObject.Find("diceUI");

        if (diceUI != null && validFaces(results))
        {
            routineDiceCumulated(results, basePos);
        }
    }
    void routineDiceCumulated(int[] results, Vector3 basePos) {
        // Drops the previous roll's queue so diceFallAll starts only these dice.
        diceToMove.Clear();
        diceSuccesses.Clear();
        int index = firstInactiveIndex();
        // Each result becomes one die, all marked as successes. When index reaches childCount, a
        // new prefab is made and placed first among the children; childCount and index then both
        // grow by one, so the later dice are instantiated too.
        for(int i=0; i<results.Length; i++) {
            if(transform.childCount > index) {
                placeDice(basePos, transform.GetChild(index).gameObject, results[i] - 1, true);
            } else {
                GameObject data = Instantiate(dicePrefab);
                data.transform.SetParent(transform);
                data.transform.SetAsFirstSibling();
                placeDice(basePos, data, results[i] - 1, true);
            }
            index++;
        }
        StartCoroutine(diceFallAll());
    }

    public void showDiceGlobalTest(int[] results, bool success, Vector3 basePos)
    {
        diceUI = GameObject.Find("diceUI");

        if (diceUI != null)
        {
            routineDiceGlobalTest(results, success, basePos);
            if (!PhotonNetwork.offlineMode)
                gameObject.GetPhotonView().RPC("RPCshowDiceGlobalTest", PhotonTargets.Others, results, success, basePos);
        }
    }
    [PunRPC]
    public void RPCshowDiceGlobalTest(int[] results, bool success, Vector3 basePos)
    {
        diceUI = GameObject.Find("diceUI");

        if (diceUI != null && validFaces(results))
        {
            routineDiceGlobalTest(results, success, basePos);
        }
    }
    /// <summary>
    /// Same flow as the cumulated routine, except every die takes the single success flag it is
    /// given.
    /// </summary>
    void routineDiceGlobalTest(int[] results, bool success, Vector3 basePos)
    {
        diceToMove.Clear();
        diceSuccesses.Clear();
        int index = firstInactiveIndex();
        for (int i = 0; i < results.Length; i++)
        {
            if (transform.childCount > index)
            {
                placeDice(basePos, transform.GetChild(index).gameObject, results[i] - 1, success);
            }
            else
            {
                GameObject data = Instantiate(dicePrefab);
                data.transform.SetParent(transform);
                data.transform.SetAsFirstSibling();
                placeDice(basePos, data, results[i] - 1, success);
            }
            index++;
        }
        StartCoroutine(diceFallAll());
    }

    public void showDiceMultiple(int[] results, int toSucceed, Vector3 basePos) {
        diceUI = GameObject.Find("diceUI");

        if (diceUI != null)
        {
            routineDiceMultiple(results, toSucceed, basePos);
            if (!PhotonNetwork.offlineMode)
                gameObject.GetPhotonView().RPC("RPCshowDiceMultiple", PhotonTargets.Others, results, toSucceed, basePos);
        }
    }
    [PunRPC]
    public void RPCshowDiceMultiple(int[] results, int toSucceed, Vector3 basePos) {
        diceUI = GameObject.Find("diceUI");

        if (diceUI != null && validFaces(results))
        {
            routineDiceMultiple(results, toSucceed, basePos);
        }
    }

    void routineDiceMultiple(int[] results, int toSucceed, Vector3 basePos) {
        diceToMove.Clear();
        diceSuccesses.Clear();
        int index = firstInactiveIndex();
        for (int i = 0; i < results.Length; i++) {
            if (transform.childCount > index) {
                bool success = false;
                // A die succeeds when its roll reaches toSucceed; with toSucceed 4, a 3 lands as a
                // failure and a 5 as a success.
                if (results[i] >= toSucceed)
                    success = true;
                placeDice(basePos, transform.GetChild(index).gameObject, results[i] - 1, success);
            } else {
                bool success = false;
                if (results[i] >= toSucceed)
                    success = true;
                GameObject data = Instantiate(dicePrefab);
                data.transform.SetParent(transform);
                data.transform.SetAsFirstSibling();
                placeDice(basePos, data, results[i] - 1, success);
            }
            index++;
        }
        StartCoroutine(diceFallAll());
    }

    public void showDiceMultipleRelaunch(int[] results, int toSucceed, List<int> newResults, Vector3 basePos) {
        diceUI = GameObject.Find("diceUI");

        // The list is copied into an int array, the form taken by both the routine and the RPC.
        int[] newArray = new int[newResults.Count];
        for (int i = 0; i < newResults.Count; i++)
            newArray[i] = newResults[i];

        if (diceUI != null)
        {
            StartCoroutine(routineDiceMultipleRelaunch(results, toSucceed, newArray, basePos));
            if (!PhotonNetwork.offlineMode)
                gameObject.GetPhotonView().RPC("RPCshowDiceMultipleRelaunch", PhotonTargets.Others, results, toSucceed, newArray, basePos);
        }
    }
    [PunRPC]
    public void RPCshowDiceMultipleRelaunch(int[] results, int toSucceed, int[] newResults, Vector3 basePos) {
        diceUI = GameObject.Find("diceUI");

        if (diceUI != null && validFaces(results) && validFaces(newResults))
        {
            StartCoroutine(routineDiceMultipleRelaunch(results, toSucceed, newResults, basePos));
        }
    }

    /// <summary>
    /// Rolls the first wave while remembering the failed dice, then rerolls only those dice in
    /// place.
    /// </summary>
    IEnumerator routineDiceMultipleRelaunch(int[] results, int toSucceed, int[] newResults, Vector3 basePos) {
        diceToMove.Clear();
        diceSuccesses.Clear();
        List<GameObject> relaunchIndex = new List<GameObject>();
        int index = firstInactiveIndex();
        for (int i = 0; i < results.Length; i++) {
            if (gameObject.transform.childCount > index) {
                bool success = false;
                if (results[i] >= toSucceed)
                    success = true;
                placeDice(basePos, gameObject.transform.GetChild(index).gameObject, results[i] - 1, success);
                if (!success)
                    relaunchIndex.Add(gameObject.transform.GetChild(index).gameObject);
            } else {
                bool success = false;
                if (results[i] >= toSucceed)
                    success = true;
                GameObject data = Instantiate(dicePrefab);
                data.transform.SetParent(gameObject.transform);
                data.transform.SetAsFirstSibling();
                placeDice(basePos, data, results[i] - 1, success);
                if (!success)
                    relaunchIndex.Add(data);
            }
            index++;
        }
        // Waits until every fall has been started, then one more second before the reroll.
        yield return StartCoroutine(diceFallAll());
        if (relaunchIndex.Count > 0) {
            yield return new WaitForSeconds(1);
            diceToMove.Clear();
            diceSuccesses.Clear();
            // Failed dice and new results are paired in order, up to the shorter count. Example:
            // results {2,5,1} with toSucceed 4 fail the first and third dice; newResults {6,3}
            // then lift the first die to land as 6, a success, and the third as 3, a failure.
            for (int i = 0; i < relaunchIndex.Count && i < newResults.Length; i++) {
                bool success = false;
                if (newResults[i] >= toSucceed)
                    success = true;
                replaceDice(relaunchIndex[i], newResults[i] - 1, success);
            }
            StartCoroutine(diceFallAll());
        }
    }

    /// <summary>
    /// Sent only to other clients; this method does not update the local stats.
    /// </summary>
    public void ShareDiceStats(int playernb, int needed, int number, int result)
    {
        gameObject.GetPhotonView().RPC("RPCShareDiceStats", PhotonTargets.Others, playernb, needed, number, result);
    }
    [PunRPC]
    public void RPCShareDiceStats(int playernb, int needed, int number, int result)
    {
        // Ignores a playernb or needed index outside the stored arrays. Otherwise it adds number
        // to diceThrown and result to diceSuccesses, both in the slot indexed by needed.
        if (!inRange(GameManager.singleton.statsData.playersData, playernb))
            return;
        if (!inRange(GameManager.singleton.statsData.playersData[playernb].diceThrown, needed)
            || !inRange(GameManager.singleton.statsData.playersData[playernb].diceSuccesses, needed))
            return;
        GameManager.singleton.statsData.playersData[playernb].diceThrown[needed] += number;
        GameManager.singleton.statsData.playersData[playernb].diceSuccesses[needed] += result;
    }
}
