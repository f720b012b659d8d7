/*
 * Fires missiles at enemies when the bomb explodes. ExplodeNow hides the bomb's visuals and starts
 * one ComboAttack that every missile shares. It then fires one missile from the main camera at
 * each enemy under the "ENEMIES" object that is active, has a matching tag, can be seen and is
 * alive. A second volley one second later only hits targets found since then, because
 * attackedTargets remembers who was already attacked. After three seconds the bomb goes back to
 * the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class AirStrike : Bomb
{
	public GameObject missilePrefab;

	HashSet<GameObject> attackedTargets;

	private static GameObject enemiesParent;
	private List<GameObject> allTargets = new List<GameObject>(20);
	private AudioSource audio;

	/// <summary>
	/// attackedTargets is only created in OnPrepareGameObject, so that must run before this Clear.
	/// </summary>
	protected override void InitBomb() {
		attackedTargets.Clear ();
		allTargets.Clear ();

	}
	
	public override void OnPrepareGameObject()
	{
		base.OnPrepareGameObject();
		
		// The enemies parent is static, so it is looked up once and shared by every AirStrike.
		if (enemiesParent == null)
			enemiesParent = GameObject.Find("ENEMIES");
		
		audio = GetComponent<AudioSource>();
		attackedTargets = new HashSet<GameObject>();
	}

	// Use this for initialization
	void Start () {
	}

	void Update()
	{
		if (gameObject != null) {
			Vector3 direction = Camera.main.transform.forward;
			// Dropping the vertical part keeps the rotation a pure turn around the up axis, with
			// no pitch.
			direction = new Vector3(direction.x, 0, direction.z);
			transform.rotation = Quaternion.LookRotation(direction);	
		}
	}

	void SendMissile(GameObject target)
	{
		attackedTargets.Add (target);
		Vector3 gameCameraPosition = Camera.main.transform.position;
		GameObject gameObject = GameServerProxy.getPoolManager().GetGameObject(missilePrefab.name, gameCameraPosition, 0, null);
		Missile missile = gameObject.GetComponent<Missile>();
		missile.SetLocation(gameCameraPosition);
		missile.target = target;
		missile.comboAttack = comboAttack;
		
		missile.SetArmed();
	}

	void SendMissilesToAllTargets() {
		GetAllTargets ();
		
		// The sound starts only if there is something to hit and it is not already playing, so the
		// second volley does not restart it.
		if (allTargets.Count > 0 && !audio.isPlaying)
			audio.Play();
		
		foreach (GameObject t in allTargets)
			SendMissile(t);
	}

	public override void ExplodeNow()
	{
		HideAllVisuals ();
		comboAttack = new ComboAttack ();
		SendMissilesToAllTargets();
		Invoke ("SendMissilesToAllTargets", 1);
		Invoke ("ReturntoPool", 3);
	}
	
	void GetAllTargets()
	{
		allTargets.Clear ();
		int childCount = enemiesParent.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			GameObject obj = enemiesParent.transform.GetChild(i).gameObject;
			
			if (obj.activeInHierarchy) 
			{
				if (obj.tag == "general_car" ||
			    	obj.tag == "roof_shooter" ||
			    	obj.tag == "enemyexplosives")
        		{
					
					// Each target is attacked at most once per explosion; dead or off-screen
					// enemies are skipped.
					if (!attackedTargets.Contains(obj) && 
							Utility.IsVisibleFromMainCamera(obj) &&
							! (obj.GetComponent<Enemy>().IsDead())) {
						
						
						allTargets.Add(obj);
						
					}
        		}
			}
		}
	}
}
