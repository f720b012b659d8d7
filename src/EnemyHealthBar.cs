/*
 * Positions a two-part health bar over an enemy in UI space. Awake finds the "fg" and "bg"
 * children, records the background's full scale and left edge, and hides both. Initialize binds
 * the enemy and its rendered object's renderer. LateUpdate shows the bar only while that renderer
 * is visible, placing it over a point above the enemy. UpdateHealth sets the foreground width from
 * a health fraction.
 */
using UnityEngine;

public class EnemyHealthBar : MonoBehaviour
{	
	public string enemyName;
	
	private Enemy enemy;
	private Renderer myrenderer;
	
	
	private float health;
	private GameObject fg;
	private GameObject bg;
	private Vector3 maxScale;
	
	private float leftPointX;
	
	
	void Awake( )
	{
		fg = GameObjectExtensionMethods.FindChild( gameObject, "fg" );
		bg = GameObjectExtensionMethods.FindChild( gameObject, "bg" );
		
		maxScale = bg.transform.localScale;
		// The left edge is the background centre minus half its width. The foreground is kept
		// flush to this point.
		leftPointX = bg.transform.localPosition.x - maxScale.x / 2.0f;
		
		fg.SetActive( false );
		bg.SetActive( false );
	}
	
	
	public void Initialize ( Enemy enemy )
	{
		this.enemy = enemy;
		
		enemyName = this.enemy.name;
		myrenderer = enemy.RenderedObject.renderer;
	}
	
	void LateUpdate( )
	{
		UpdateUI ( );
	}
	
	private void UpdateUI ( )
	{
		//moved to show bar above all objects (enemies here)
		if ( enemy != null  &&  myrenderer != null )
		{
			if ( myrenderer.isVisible == true )
			{
				Vector3 enemyPosition = ( ( enemy != null ) ? ( enemy.GetVisualPosition ( ) ) : ( enemy.transform.position ) );
				// Aims 20 units above the enemy, converts to main-camera viewport coordinates,
				// then maps that into the UI camera's world space.
				Vector3 enemyPositionUpHigher =  enemyPosition + Vector3.up * 20;
				
				Vector3 cameraViewpoint = Camera.main.WorldToViewportPoint ( enemyPositionUpHigher );
				Vector3 targetViewpoint = UICamera.mainCamera.ViewportToWorldPoint ( cameraViewpoint );
				
				// Depth is fixed at 5 in UI space, whatever the enemy's distance.
				transform.position = new Vector3( targetViewpoint.x , targetViewpoint.y, 5 );
				
				if ( fg.activeSelf == false )
				{
					fg.SetActive( true );
					bg.SetActive( true );
				}
			}
			else
			{
				if ( fg.activeSelf == true )
				{
					fg.SetActive( false );
					bg.SetActive( false );
				}
			}
			
		}
	}
	
	public void UpdateHealth ( float health )
	{
		this.health = health;
		fg.transform.localScale = new Vector3( maxScale.x * health, maxScale.y, maxScale.z );
		// The foreground is re-centred so its left edge stays put. With background width 2 at x 0,
		// leftPointX is -1, and health 0.5 gives width 1 centred at -0.5.
		fg.transform.localPosition = new Vector3( leftPointX + fg.transform.localScale.x / 2.0f, fg.transform.localPosition.y, fg.transform.localPosition.z );
	}
	
}
