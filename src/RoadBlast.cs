/*
 * Sets fire along the road network. SetLocation snaps to the closest road segment within 50 units,
 * and arming without such a segment sends the object back to the pool. ExplodeNow does not use the
 * base Explode. It hides the visuals, plays the sound, and starts two coroutines that walk from
 * the start point toward both ends of the segment. They drop armed InfernoFire bombs at steps and
 * branch into unvisited connected segments at each endpoint. All fires share one new ComboAttack,
 * and the RoadBlast returns to the pool after 3 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class RoadBlast : Bomb
{
	public float timeInterval = 0.2f;
	
	public float distanceInterval = 50f;
	
	private float maxDistance;
	
	public GameObject bombPrefab;
	
	private PointOnSegment startingPoint;
	
	private HashSet<Segment> blasted;
	
	private AudioSource audio;

	protected override void InitBomb()
	{

	}

	public void SetStartingPoint(PointOnSegment startingPoint)
	{
		// This sets the position directly and skips the segment search done by the override below.
		base.SetLocation(startingPoint.point);
		this.startingPoint = startingPoint;
	}

	public override bool SetLocation(Vector3 location)
	{
		startingPoint = TASingleton<TrafficManager>.Instance.RoadMap.FindClosestSegment(location, 50f);
		if (startingPoint != null)
		{
			return base.SetLocation(startingPoint.point);
		}
		// With no segment found, the bomb is placed at the origin but still reports success;
		// SetArmed then sends it back to the pool.
		base.SetLocation(Vector3.zero);
		return true;
	}

	private void BlastPoint(Vector3 location)
	{
		GameObject bomb = GameServerProxy.getPoolManager().GetGameObject(bombPrefab.name, location, 0, null, 0, 0);
		InfernoFire fire = bomb.GetComponent<InfernoFire>();
		fire.SetLocation(location);
		// Each fire shares this blast's ComboAttack, so kills from all fires add to one combo.
		fire.comboAttack = this.comboAttack;
		// The fire is a TimeBomb, so it explodes after its default burn duration.
		fire.SetArmed();
		fire.Fire();
	}

	public override void SetArmed()
	{
		if ((this.startingPoint != null))
		{
			base.SetArmed();
		}
		else
		{
			this.Invoke("ReturntoPool", 0.001f);
		}
	}

	public override void ExplodeNow()
	{
		if ((this.startingPoint != null))
		{
			base.HideAllVisuals();
			if (!audio.isPlaying)
			{
				audio.Play();
			}
			maxDistance = TASingleton<UpgradeManager>.Instance.GetRoadBlastMaxDistance();
			comboAttack = new ComboAttack();
			blasted = new HashSet<Segment>();
			// The start segment is marked first, so branches never walk back over it.
			blasted.Add(startingPoint.segment);
			StartCoroutine(BlastFromTo(startingPoint.point, startingPoint.segment.GetP1()));
			StartCoroutine(BlastFromTo(startingPoint.point, startingPoint.segment.GetP2()));
			Invoke("ReturntoPool", 3f);
		}
	}

	private IEnumerator BlastFromTo(Vector3 fromPoint, Vector3 toPoint)
	{
		// The limit is the straight-line distance from the start point, not the distance along the
		// road.
		if (Vector3.Distance(fromPoint, this.startingPoint.point) < this.maxDistance)
		{
			BlastPoint(fromPoint);
			// MoveTowards returns the target exactly once it is within one step, so reaching the
			// endpoint ends the walk here.
			if (fromPoint == toPoint)
			{
				ICollection<RouteConnection> connections = TASingleton<TrafficManager>.Instance.RoadMap.GetConnections(toPoint);
				foreach (RouteConnection con in connections)
				{
					Segment segment = con.Segment;
					if (segment == null || blasted.Contains(segment))
					{
						continue;
					}
					blasted.Add(segment);
					// Because fromPoint equals toPoint here, this picks the end of the connected
					// segment away from the shared endpoint.
					Vector3 otherEndpoint = segment.GetP1() == fromPoint ? segment.GetP2() : segment.GetP1();
					// Branches are started, not awaited, so several branches burn at the same
					// time.
					StartCoroutine(BlastFromTo(toPoint, otherEndpoint));
				}
			}
			else
			{
				Vector3 nextPoint = Vector3.MoveTowards(fromPoint, toPoint, distanceInterval);
				yield return new WaitForSeconds(timeInterval);
				// Example: from 0 to 120 with steps of 50, fires appear at 0, 50, 100 and 120,
				// each 0.2 seconds after the one before.
				yield return StartCoroutine(BlastFromTo(nextPoint, toPoint));
			}
		}
	}

	protected override void UpdateVisuals()
	{
		base.UpdateVisuals();
		// The visual is turned to face the main camera whenever the visuals update.
		visual.transform.LookAt(Camera.main.transform.position);
	}

	public override void OnPrepareGameObject()
	{
		base.OnPrepareGameObject();
		// The audio source is cached once here, and ExplodeNow plays it.
		audio = base.GetComponent<AudioSource>();
	}
}
