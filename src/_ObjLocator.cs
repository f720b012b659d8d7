/*
 * Exposes the scene's layer containers and a score popup label through one singleton for other
 * code to reach.
 */
using UnityEngine;


public class _ObjLocator : TASingleton<_ObjLocator>
{
    public GameObject topLayer;
    public GameObject obstacleLayer;
    public GameObject treesLayer;
    public GameObject coinsLayer;
    public GameObject carScreenLayer;
    public GameObject buildingLayer;
    public GameObject scorePopupLabel;
}
