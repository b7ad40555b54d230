/*
 * Fills the attached line with a quarter-circle arc of the given radius around this position, in
 * the XY plane.
 */
using UnityEngine;

[ExecuteInEditMode]
public class orbitalLine : MonoBehaviour {

	public float radius;
	public float angleStart = -90;

	private void Start()
	{
		var gcLine = this.gameObject.GetComponent<GCLineRenderer>();

		float angleStep = 0.01f;
		int stepsNumber;
		Vector3 position = transform.position;
		// A step of 0.01 gives (int)(π/2/0.01) = 157 steps, plus one, for 158 points; with
		// angleStart -90 the arc runs from -45° to about 45°.
		stepsNumber = (int)(((Mathf.PI / 2) / angleStep));
		stepsNumber++;

		gcLine.points.Clear();
		Vector3 pos;
		float angle = (Mathf.PI / 4f)-angleStep+ Mathf.Deg2Rad * angleStart;
		for (int i = 0; i < stepsNumber; i++)
		{
			angle += angleStep;
			float x = radius * Mathf.Cos(angle);
			float y = radius * Mathf.Sin(angle);

			x += position.x;
			y += position.y;

			pos = new Vector3(x, y, 0);

			gcLine.points.Add(pos);
		}
	}
}
