using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Classe CardsComparer.
/// Comparateur à utiliser de maniere a comparer les points de value de différentes carte (ShipCard uniquement)
/// </summary>

public class CardsComparer : IComparer<GameObject>
{
    /// <summary>
    /// Sorts ship cards by descending point value, with nulls placed first; both non-null objects
    /// must carry a ShipCard.
    /// </summary>
    public int Compare(GameObject lhs, GameObject rhs)
    {
        // Equal references, including two nulls, count as equal before any component lookup.
        if (lhs == rhs)
        {
            return 0;
        }
        else if (lhs == null && rhs == null)
        {
            return 0;
        }
        if (lhs == null)
        {
            return -1;
        }
        if (rhs == null)
        {
            return 1;
        }

        if (lhs.GetComponent<ShipCard>().pointValue == rhs.GetComponent<ShipCard>().pointValue)
        {
            return 0;
        }
        else
        {
            // Reversed on purpose: a lower value returns 1 so higher-value cards come first, e.g.
            // 5 versus 3 gives -1 and 5 sorts ahead.
            if (lhs.GetComponent<ShipCard>().pointValue < rhs.GetComponent<ShipCard>().pointValue)
                return 1;
            else
                return -1;
        }
    }
}
