/*
 * Represents one numbered map point. Awake caches the label, icon and route sprites. SetStatus
 * recolors them and picks a flag sprite for the point's state and side. DrawRouteFrom places,
 * scales and rotates the route sprite between a source point and this one, using positions offset
 * toward the flag's tip.
 */
using UnityEngine;

public class MapPointMarker : MonoBehaviour {
	
	private static readonly Color GRAY = new Color(0.85f, 0.85f, 0.85f, 1);
	private static readonly Color CURRENT_LOCATION_COLOR = Color.yellow;
	private static readonly Color NEXT_LOCATION_COLOR = Color.yellow;
	private static readonly Color LOCKED_COLOR = new Color32(200, 200, 200, 255);
	private static readonly Color COMPLETED_COLOR = new Color(0f, 0.75f, 0f, 1);

	private static readonly Color ROUTECOLOR = Color.yellow;
	
	/// <summary>
	/// Names are read as Point followed by an index, so Point12 gives GetPointIndex() 12.
	/// </summary>
	private static readonly int NAME_PREFIX_LENGTH = "Point".Length;
	
    public FlagDirection flagDirection;
	
    private MapPointMarkerStatus status;
    private int difficulty;
	
	UILabel label;
    UILabel num;
    UISprite sprite;
    UISprite numSprite;
    TweenScale tweenScale;
    TweenColor tweenColor;

    UISprite route;
    
    void Awake() {
        label = GameObjectExtensionMethods.FindChild(gameObject, "Text").GetComponent<UILabel>();
        // The Num and IconNum children are optional. Without IconNum, numSprite stays null, which
        // is why SetStatus checks it.
        if (GameObjectExtensionMethods.FindChild(gameObject, "Num") != null) {
            num = GameObjectExtensionMethods.FindChild(gameObject, "Num").GetComponent<UILabel>();
        }
        if (GameObjectExtensionMethods.FindChild(gameObject, "IconNum") != null) {
            numSprite = GameObjectExtensionMethods.FindChild(gameObject, "IconNum").GetComponent<UISprite>();
        }
        sprite = GameObjectExtensionMethods.FindChild(gameObject, "Icon").GetComponent<UISprite>();
        route = GameObjectExtensionMethods.FindChild(gameObject, "Route").GetComponent<UISprite>();
        tweenScale = label.GetComponent<TweenScale>();
        tweenScale.enabled = false;
        tweenColor = label.GetComponent<TweenColor>();        
    }

	public int GetPointIndex() {
		return int.Parse(name.Substring(NAME_PREFIX_LENGTH));
	}
	
    public void SetStatus(MapPointMarkerStatus status, int difficulty) {
		// Does nothing on an inactive marker, and the status and difficulty are not stored in that
		// case.
		if (!active) return;
		
        this.status = status;
        this.difficulty = difficulty;
		
        // Flag sprite names end in _left or _right by the marker's side, for example
        // dest_flag_left.
        string side = (flagDirection == FlagDirection.LEFT) ? "_left" : "_right";

		tweenColor.Reset();
        switch (status) {
        // Only the current and next locations pulse their label color. The current location also
        // gets a fully opaque route at depth -1 and the car icon.
        case MapPointMarkerStatus.CURRENT_LOCATION:
            label.color = CURRENT_LOCATION_COLOR;
            route.color = CURRENT_LOCATION_COLOR;
            route.alpha = 1f;
            route.depth = -1;
            if (numSprite != null) {
                numSprite.color = CURRENT_LOCATION_COLOR;
            }
            sprite.spriteName = "car";
			tweenColor.enabled = true;
            break;
        case MapPointMarkerStatus.LOCKED:
            label.color = LOCKED_COLOR;
            route.color = LOCKED_COLOR;
            if (numSprite != null) {
                numSprite.color = LOCKED_COLOR;
            }
            route.alpha = 0.8f;
            sprite.spriteName = "point_flag" + side;
			tweenColor.enabled = false;
            break;
        case MapPointMarkerStatus.NEXT_LOCATION:
            label.color = NEXT_LOCATION_COLOR;
            route.color = LOCKED_COLOR;
            if (numSprite != null) {
                numSprite.color = NEXT_LOCATION_COLOR;
            }
            route.alpha = 0.8f;
            sprite.spriteName = "dest_flag" + side;
			tweenColor.enabled = true;
            break;
        case MapPointMarkerStatus.COMPLETED:
            label.color = COMPLETED_COLOR;
            route.color = COMPLETED_COLOR;
            if (numSprite != null) {
                numSprite.color = COMPLETED_COLOR;
            }
            route.alpha = 0.8f;
            sprite.spriteName = "finished_flag" + side + "_1";
			tweenColor.enabled = false;
            break;
        }
    }
    
	public Vector2 GetPointLocalPhysicalLocation() {
		// Offsets the point 12.5 units toward the flag and 26 units down in local space. A left
		// flag at local (100, 50) gives (112.5, 24).
		float yoffset = -26;
		float xoffset = (flagDirection == FlagDirection.LEFT) ? 12.5f : -12.5f;
		
		return new Vector2(transform.localPosition.x + xoffset, transform.localPosition.y + yoffset);
	}
	
	public Vector2 GetPointAbsolutePhysicalLocation() {
		// The world-space variant scales the offsets by the lossy scale and uses 20 instead of 26
		// downward.
		float yoffset = transform.lossyScale.y * -20;
		float xoffset = transform.lossyScale.x * ((flagDirection == FlagDirection.LEFT) ? 12.5f : -12.5f);
		
		return new Vector2(transform.position.x + xoffset, transform.position.y + yoffset);
	}
	
	public void DrawRouteFrom(MapPointMarker source) {
		
		if(route==null) return;
		
		Vector2 hereInLocal = source.GetPointLocalPhysicalLocation();
		Vector2 thereInLocal = this.GetPointLocalPhysicalLocation();
		
		Vector2 hereInWorld = source.GetPointAbsolutePhysicalLocation();
		Vector2 thereInWorld = this.GetPointAbsolutePhysicalLocation();

		// The route sits at the world midpoint at z = -3. It is 8 units wide and as long as the
		// local distance between the points, and it is rotated so its up axis points from the
		// source to this marker.
		route.transform.position = new Vector3((hereInWorld.x+thereInWorld.x)/2,(hereInWorld.y+thereInWorld.y)/2,-3);

		float distancePixels = Vector2.Distance(hereInLocal, thereInLocal);
			
		route.transform.localScale = new Vector3(8f,distancePixels,1f);
		
		route.transform.rotation = Quaternion.LookRotation(Vector3.forward,
            new Vector3(thereInWorld.x - hereInWorld.x, thereInWorld.y - hereInWorld.y, 0));
		
		route.gameObject.SetActive(false);
	}
}
