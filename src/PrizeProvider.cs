/*
 * Grants a prize item and returns the sprite name used to show it.
 */
using UnityEngine;

public interface PrizeProvider {
    void GivePrize(PrizeItem prizeItem);
    string GetSpriteName(PrizeItem prizeItem);
}
