using UnityEngine;

/// <summary>
/// Base of the cards. cardID is the key of the card's localized texts ("cardName/" + cardID)
/// and the name a saved fleet keeps it under.
/// </summary>
public class Card : MonoBehaviour
{
    public string cardID;
}
