/*
 * A sliced sprite variant that always reports its type as tiled.
 */
using UnityEngine;
using System;


[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite
{
    public override UISprite.Type type
    {
        get { return UISprite.Type.Tiled; }
    }
}
