using UnityEngine;

public class rotateCylinder : MonoBehaviour {

	// Update is called once per frame
	void Update () {

        // Turns 5 degrees per second about its local up axis, independent of frame rate.
        transform.Rotate(Vector3.up, 5 * Time.deltaTime);

    }
}
