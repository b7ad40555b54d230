using UnityEngine;

/// <summary>
/// Upgrade card put on a ship. Its prefab is Resources "BoostCards/" + cardID; cardEffect is the
/// effect the ship gets in battle, and cardType the slot of the ship card it takes.
/// </summary>
public class BoostCard : Card
{
    public enum boostCardType { Leadership, Crew, Ship, Engine, Weaponry }

    public boostCardType cardType;
    public ShipProfile.EBoostCard cardEffect;
}
