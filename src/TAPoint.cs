/*
 * Holds integer x and y coordinates plus an optional MapPoint. ToString gives "x,y#" and appends
 * the map point only when it reports Initialized, so (3,4) with none prints "3,4#".
 */
using UnityEngine;

public struct TAPoint
{
    public int x;
    public int y;

    public MapPoint geop;

    public  TAPoint(int inpx, int inpy, MapPoint p)
    {
        x = inpx;
        y = inpy;

        geop = p;
    }

    public TAPoint(int inpx, int inpy)
    {
        x = inpx;
        y = inpy;

        geop = MapPoint.DEFAULT;
    }

    public void SetMapLoc(MapPoint p)
    {
        geop = p;
    }

    public override string ToString()
    {
        string str =  x + "," + y + "#";

        if (geop.Initialized)
            str += geop.ToString();

        return str;
    }
}
