/// <summary>
/// Describes a site by sequence number, level count, route, display-name key and location text.
/// siteID is "Site" followed by seq, so seq 3 gives Site3, and locked starts false.
/// </summary>
public class SiteDef {
    public int seq, numOfLevels;
    public RouteEnum route;
    public string displayNameKey;
    public string fullLocationText;
    public string siteID;
    private bool locked;
    
    
    public SiteDef(int iseq,int inumoflavels, RouteEnum iroute, string idisplayName, string ifullLocationText)
    {
        seq=iseq;
        siteID = "Site" + seq;
        numOfLevels = inumoflavels;
        route = iroute;
        displayNameKey = idisplayName;
        fullLocationText= ifullLocationText;
        locked=false;
    } 
}
