/*
 * Configures a player's deployment area: one of seventeen zone shapes, a random-border flag, a
 * special spot object and integer zone depth and width.
 */
using UnityEngine;

public class deployment : MonoBehaviour {

    public enum deploymentType {radius,
    allBorders,
    southBorder,
    northBorder,
    eastBorder,
    westBorder,
    angleSW,
    angleSE,
    angleNW,
    angleNE,
    allBordersMinusSouth,
    allBordersMinusNorth,
    allBordersMinusEast,
    allBordersMinusWest,
    bothEW,
    bothNS,
    rectangle}

    public deploymentType playerDeployment;

    public bool randomBorder;

    public GameObject specialSpot;

    public int zoneDepth;
    public int zoneWidth;
}
