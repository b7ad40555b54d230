/*
 * Scrolls this credits panel upward at a framerate-independent speed until it has moved 80% of its
 * own height, showing a campaign-specific image instead of the logo for campaigns 2 and 3.
 */
using UnityEngine;

public class credits : MonoBehaviour
{
	private float decalageY;
	private float currentDecalage;
	public float speed = 10;
	
	void Start ()
	{
		decalageY = gameObject.GetComponent<RectTransform> ().rect.size.y * 0.800f;
		if (nextLevelName.campaign == 2)
		{
			transform.Find("Logo").gameObject.SetActive(false);
			transform.Find("Flesh").gameObject.SetActive(true);
		}
		else if (nextLevelName.campaign == 3)
		{
			transform.Find("Logo").gameObject.SetActive(false);
			transform.Find("Necron").gameObject.SetActive(true);
		}
	}

	void Update ()
	{

		// The final frame can overshoot the target by up to one step.
		if (currentDecalage <= decalageY)
		{
			float decalage = Time.deltaTime * speed;
			gameObject.GetComponent<RectTransform> ().anchoredPosition += new Vector2(0, decalage);
			currentDecalage += decalage;
		}
	}
}
