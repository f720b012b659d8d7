/*
 * Moves a SmoothFollow camera between preset distance, height and yaw values. The yaw goes through
 * the CameraAnchor on the follow target. SendTo either snaps to a preset or stores targets and
 * speeds that Update closes in about 1.5 seconds. It also lowers the rotation damping for that
 * move and schedules the Awake value to be restored. Awake needs a SmoothFollow on this object
 * whose target carries a CameraAnchor.
 */
using UnityEngine;

[System.Serializable]
public class CameraPosition{
	public float distance;
	public float height;
	public float angle;
}

public class CameraPositioning : MonoBehaviour {
	
	private SmoothFollow sf;
	private CameraAnchor anchor;
	
	private float targetDistance;
	private float targetHeight;
	
	private float speedHeight;
	private float speedDistance;
	
	private bool changing;
	
	private float defaultRotationDamping;

	
	// only used in the indexed fut style game
	public CameraPosition initialPosition1;
	public CameraPosition initialPosition2;
	
	// regular game style camera positions
	public CameraPosition defaultGamePosition;
	public CameraPosition defaultFrontCameraPosition;
	public CameraPosition airStrikePosition;
	public CameraPosition closerGamePosition;
	public CameraPosition gameOverPosition;
	public CameraPosition chasersPosition;
	public CameraPosition combinedInterceptionPosition;
	/// <summary>
	/// The last preset passed to SendTo or SendToCloserGamePosition, used to find the next preset
	/// in the cycle.
	/// </summary>
	private CameraPosition currentPosition;
	
	private bool ignoreTimeScale;
	
	private CameraPosition[] predefinedPositions;
								  
	
	void Awake( )
	{
		sf = GetComponent<SmoothFollow>();				
		anchor = sf.target.GetComponent<CameraAnchor>();
		
		defaultRotationDamping = sf.rotationDamping;
		
		changing = false;
		
		// Holds the four serialized presets by reference, in the order
		// SwitchToNextPredefinedPosition cycles through them.
		predefinedPositions = new CameraPosition[4] { defaultGamePosition, defaultFrontCameraPosition, closerGamePosition, chasersPosition };
	}
	
	void Start( )
	{
		changing = false;
		ignoreTimeScale = false;
	}
	
	void Update( )
	{
		
		// Cleared each frame and set again only while distance or height still differs.
		// MoveTowards returns the target exactly once it is within a step, so the loop ends.
		if ( changing == true )
		{
			float deltaTime = ( ( ignoreTimeScale == false ) ? ( Time.deltaTime ) : ( GameManager.realDeltaTime ) );
			
			changing = false;
			if ( sf.distance != targetDistance )
			{
				changing = true;
				sf.distance = Mathf.MoveTowards( sf.distance, targetDistance, speedDistance * deltaTime );
			}
			
			if ( sf.height != targetHeight )
			{
				changing = true;
				sf.height = Mathf.MoveTowards( sf.height, targetHeight, speedHeight * deltaTime );
			}
		}
		
	}
		
	public bool IgnoreTimeScale
	{
		get
		{
			return ( ignoreTimeScale );
		}
		set
		{
			// Also forwards the setting to SmoothFollow, so following and preset moves use the
			// same time source.
			ignoreTimeScale = value;
			GetComponent<SmoothFollow>( ).SetIgnoreTimeScale ( ignoreTimeScale );
		}
	}
	

	// -1 if not found
	private int IndexOfPredefinedPosition ( CameraPosition pos )
	{
		// Compares by reference, so only the exact preset objects match, not copies with equal
		// values.
		int posIndex = 0;
		foreach ( CameraPosition listedPos in predefinedPositions )
		{
			if ( pos == listedPos )
			{
				return posIndex;
			}
			posIndex++;
		}
		return ( - 1 );
	}
	
	public void SwitchToNextPredefinedPosition ()
	{
		int currentPosIndex = IndexOfPredefinedPosition ( currentPosition );
		int nextPosIndex = 0;
		if ( currentPosIndex >= 0 )
		{
			// From the last preset, or from a current position not in the list, the next preset is
			// index 0. For example closerGamePosition (2) leads to chasersPosition (3), then to
			// defaultGamePosition (0).
			nextPosIndex = ( ( currentPosIndex < ( predefinedPositions.Length - 1 ) ) ? ( currentPosIndex + 1 ) : 0 );
		}
		SendTo ( predefinedPositions [ nextPosIndex ], false, false );
	}
	
	public void SendToInitialPosition ()
	{
		// Snaps distance, height and yaw at once, with no eased move.
		SendTo ( initialPosition2, true, false );
	}
	public void SendToMassiveAttackPosition()
	{
		SendTo ( airStrikePosition, false, false );
	}
	public void SendToEndOfGamePosition()
	{
		// Flips the stored preset's angle by 180 on every call, so 30 becomes 210 on one call and
		// 30 again on the next.
		gameOverPosition.angle = ( ( gameOverPosition.angle + 180.0f ) % 360.0f );
		SendTo ( gameOverPosition, false, false );
	}
	public void SendToGamePosition()
	{
		SendTo ( defaultGamePosition, false, false );
	}
	public void SendToAerialBombingPosition()
	{
		SendTo ( airStrikePosition, false, false );
	}
	
	public void SendToCombinedInterceptionPosition()
	{
		SendTo ( combinedInterceptionPosition, false, false );
	}
	
	public void SendToFrontPosition ()
	{
		SendTo ( defaultFrontCameraPosition, false, false );
	}
	
	public void SendToCloserGamePosition()
	{
		// Behaves like a non-immediate SendTo but leaves the anchor's yaw alone and schedules no
		// damping restore.
		currentPosition = closerGamePosition;
		
		targetDistance = closerGamePosition.distance;
		targetHeight = closerGamePosition.height;
		
		// Speed is chosen so the remaining gap closes in 1.5 seconds, so moving distance from 10
		// to 16 gives 4 units per second.
		speedDistance = Mathf.Abs ( targetDistance - sf.distance ) /  1.5f;
		speedHeight = Mathf.Abs ( targetHeight - sf.height ) /  1.5f;
		
		sf.rotationDamping = 1.0f;
		
		changing = true;
	}
	
	public void SendToChasersPosition()
	{
		SendTo ( chasersPosition, false, false );
	}
	
	public void RotateSideways(float degrees, bool immediate = false, float damping = 1.0f)
	{
		sf.rotationDamping = damping;
		anchor.Rotate( degrees, immediate );
	}
	
	public float GetSidewaysRotation()
	{
		// The C# remainder keeps the sign, so 450 gives 90 and -90 stays -90.
		return anchor.TargetAngle%360;
	}
	
	public void StopRotatingCamera ()
	{
		anchor.StopRotating();
	}
	
	public void RotateSidewaysTo( float angle, bool immediate = false, float damping = 1.0f, float speed = 120.0f, bool world = false)
	{
		sf.rotationDamping = damping;
		anchor.RotateTo(angle, immediate, speed, world);
	}
	
	private void SendTo ( CameraPosition pos, bool immediate = false, bool ignoreRotation = false )
	{
		currentPosition = pos;
		
		if ( immediate == true )
		{
			sf.distance = pos.distance;
			sf.height = pos.height;
			
			if ( ignoreRotation == false )
			{
				// A very high damping makes SmoothFollow adopt the snapped yaw without lag.
				sf.rotationDamping = 360f;
				anchor.RotateTo( pos.angle, true );
			}
		}
		else
		{
			targetDistance = pos.distance;
			targetHeight = pos.height;
			
			speedDistance = Mathf.Abs ( targetDistance - sf.distance ) /  1.5f;
			speedHeight = Mathf.Abs ( targetHeight - sf.height ) /  1.5f;
			
			if ( ignoreRotation == false )
			{
				sf.rotationDamping = 1.0f;
				anchor.RotateTo( pos.angle );
			}
			
			changing = true;
		}
		
		// Restores the damping captured in Awake after 1.5 seconds, matching the eased move
		// duration. This runs for both immediate and eased moves.
		Invoke( "ApplyDefaultRotationDamping", 1.5f );
	}
	
	private void ApplyDefaultRotationDamping ()
	{
		sf.rotationDamping = defaultRotationDamping;
	}   
	
}
