/*
 * Shows one child page at a time, chosen by a one-based index. An index of 0, or any index past
 * the child count, shows nothing. The static singleton is the last instance to wake.
 */
using UnityEngine;

public class codex : MonoBehaviour {
    public static codex singleton; 
    private int currentIndex; 


    void Awake(){
        singleton = this; 
    }
    public void closeCodex(){
        if (currentIndex>0 && currentIndex <= gameObject.transform.childCount)
      {
         gameObject.transform.GetChild(currentIndex - 1).gameObject.SetActive(false);
      }
    }

    public void backPage(int index){
        if (currentIndex > 0 && currentIndex <= gameObject.transform.childCount)
        {
            gameObject.transform.GetChild(currentIndex - 1).gameObject.SetActive(false);
        }
        // For example, backPage(2) hides the current page and shows child 1. An out-of-range index
        // is still stored, so the next call hides nothing.
        currentIndex = index; 
      if (currentIndex > 0 && currentIndex <= gameObject.transform.childCount)
      {
         gameObject.transform.GetChild(currentIndex - 1).gameObject.SetActive(true);
      }


    }


}
