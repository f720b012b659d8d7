/// <summary>
/// Holds an integer rectangle as minimum and maximum x and y, each readable and writable through a
/// property, with no check that the minimum stays below the maximum.
/// </summary>
public class BoundMapRegion
{
    protected int minx;
    protected int miny;
    protected int maxy;
    protected int maxx;

    public int Minx
    {
        get { return minx; }
        set { minx = value; }
    }

    public int Miny
    {
        get { return miny; }
        set { miny = value; }
    }

    public int Maxx
    {
        get { return maxx; }
        set { maxx = value; }
    }

    public int Maxy
    {
        get { return maxy; }
        set { maxy = value; }
    }

    /// <summary>
    /// Takes max y before max x, so arguments (0, 0, 5, 9) give Maxy 5 and Maxx 9.
    /// </summary>
    public BoundMapRegion(int iminx, int iminy, int imaxy, int imaxx)
    {
        this.minx = iminx;
        this.miny = iminy;
        this.maxy = imaxy;
        this.maxx = imaxx; 
    }

    public override string ToString()
    {
        return "min " + minx + "," + miny + " max " + maxx + "," + maxy;
    }
}
