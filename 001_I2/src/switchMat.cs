/*
 * Swaps an object's renderer between its own materials and a faded material. Awake copies the
 * renderer's materials into originalMat and fills a same-length array with fadedMat from
 * GameManager.singleton, or from GameCreator.singleton when the first is null; switchAvailableMat
 * then assigns one array or the other.
 */
using UnityEngine;

public class switchMat : MonoBehaviour {

    [HideInInspector]
    public Material[] originalMat;

    Material[] fadeMat;

    private void Awake()
    {
        originalMat = new Material[gameObject.GetComponent<Renderer>().materials.Length];
        fadeMat = new Material[gameObject.GetComponent<Renderer>().materials.Length];
        for(int i = 0; i < gameObject.GetComponent<Renderer>().materials.Length; i++)
        {
            originalMat[i] = gameObject.GetComponent<Renderer>().materials[i];
            // If both singletons are null, the faded slots stay null.
            if (GameManager.singleton != null)
                fadeMat[i] = GameManager.singleton.fadedMat;
            else if (GameCreator.singleton != null)
                fadeMat[i] = GameCreator.singleton.fadedMat;
        }
    }

    public void switchAvailableMat(bool available)
    {
        if (available == true)
        {
            gameObject.GetComponent<Renderer>().materials = originalMat;
        }
        else
        {
            gameObject.GetComponent<Renderer>().materials = fadeMat;
        }
    }
}
