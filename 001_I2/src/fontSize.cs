/*
 * Picks a maximum font size from the screen width in three bands, with separate values for cards
 * and for other text.
 */
using UnityEngine;
using UnityEngine.UI; 

public static class fontSize {
    static int dial800p = 20;
    static int dial1080p = 32;
    static int dial1500p = 50;

    static int card800p = 14;
    static int card1080p = 26;
    static int card1500p = 40;

    public static int getFontSize(bool card = false){
        // Both bounds are exclusive. A screen exactly 1600 pixels wide falls in the middle band,
        // giving 26 for cards or 32 otherwise.
        if (Screen.width > 1600)
        {
            return card ? card1500p : dial1500p;
        }
        else if (Screen.width > 1000)
        {
            return card ? card1080p : dial1080p;
        }
        else
            return card ? card800p : dial800p;


    }
}
