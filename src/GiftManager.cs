/*
 * Keeps a first-in, first-out queue of incoming trick or treat gifts and releases them one per
 * navigation start. Gifts enter from the debug gift list at Start, or by name, where the PUManager
 * lookup picks a Trick or a Treat. Scene init and restart prepare the gift at the head of the
 * queue. A navigation start outside the tutorial schedules that head gift to activate after a
 * randomized delay. A game stop cancels the pending activation, so the gift stays queued.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GiftManager : TASingleton<GiftManager>
{
	Queue<TrickOrTreat> trickOrTreatQueue = new Queue<TrickOrTreat>();
	
	/// <summary>
	/// Static, so the first instance survives scene loads and any later copy destroys itself in
	/// Awake.
	/// </summary>
	static bool created = false;

	void Awake()
	{
		if (!created) {
			DontDestroyOnLoad(gameObject);
			created = true;
		} else {
			Destroy(gameObject);
		}
	}

	void Start()
	{
		foreach (Gift gift in TASingleton<DebugManager>.Instance.gifts) {
			if (gift is TrickOrTreat) {
				AddIncomingTrickOrTreat((TrickOrTreat)gift);
			}
		}
	}
	
	public void Init4GameScene()
	{
		Reset();
	}
	
	public void RunAfterRestartGameScene()
	{
		Reset();
	}
	
	void Reset()
	{
		if (trickOrTreatQueue.Count > 0) {
			TrickOrTreat trickOrTreat = trickOrTreatQueue.Peek();
			trickOrTreat.PrepareForGame();
		}
	}
	
	public void AddIncomingTrickOrTreat(TrickOrTreat tot)
	{
		trickOrTreatQueue.Enqueue(tot);
	}
	
	public void AddIncomingTrickOrTreat(String name, String from)
	{
		PUObject obj = TASingleton<PUManager>.Instance.FindByName(name);
		if (obj.isBad) {
			AddIncomingTrick(name, from);
		} else {
			AddIncomingTreat(name, from);
		}
	}
	
	/// <summary>
	/// Returns null when there is no leaderboard or the friend id isn't on it. That leaves
	/// fromDisplayName empty, so FlushToFileAsString skips it.
	/// </summary>
	String GetFriendFirstName(String friendId)
	{
		String firstName = null;
		Leaderboard leaderboard = TASingleton<LeaderboardManager>.Instance.GetLeaderboard();
		if (leaderboard != null) {
			Leader leader = leaderboard.FindLeaderById(friendId);
			if (leader != null) {
				firstName = leader.firstName;
			}
		}
		return firstName;
	}
	
	public void AddIncomingTrick(String name, String from)
	{
		Trick trick = new Trick();
		trick.giftName = name;
		trick.from = from;
		trick.fromDisplayName = GetFriendFirstName(from);
		trick.to = null;
		trickOrTreatQueue.Enqueue(trick);
	}
	
	public void AddIncomingTreat(String name, String from)
	{
		Treat treat = new Treat();
		treat.giftName = name;
		treat.from = from;
		treat.fromDisplayName = GetFriendFirstName(from);
		treat.to = null;
		trickOrTreatQueue.Enqueue(treat);
	}
	
	void ActivateNextTrickOrTreat()
	{
		// Invoked by name from On_StartNavigation, so renaming this method stops activation
		// without any compile error.
		trickOrTreatQueue.Dequeue().Activate();
	}
	
	public void FlushToFileAsString(TextWriter output)
	{
		// Writes a #Gifts# header line, then one line per gift such as
		// :type=Trick;from=id;giftName=name; where from, fromDisplayName and to are left out when
		// null or empty.
		output.Write("#" + "Gifts" + "#");
		output.WriteLine();
		foreach (TrickOrTreat gift in trickOrTreatQueue) {
			output.Write(":");
			output.Write("type");
			output.Write("=");
			output.Write(gift.GetType().Name);
			output.Write(";");
			if (!String.IsNullOrEmpty(gift.from)) {
				output.Write("from");
				output.Write("=");
				output.Write(gift.from);
				output.Write(";");
			}
			if (!String.IsNullOrEmpty(gift.fromDisplayName)) {
				output.Write("fromDisplayName");
				output.Write("=");
				output.Write(gift.fromDisplayName);
				output.Write(";");
			}
			if (!String.IsNullOrEmpty(gift.to)) {
				output.Write("to");
				output.Write("=");
				output.Write(gift.to);
				output.Write(";");
			}	
			output.Write("giftName");
			output.Write("=");
			output.Write(gift.giftName);
			output.Write(";");
			output.WriteLine();			
		}
	}
	
	void On_StartNavigation()
	{
		if (trickOrTreatQueue.Count > 0 && !TASingleton<TutorialManager>.Instance.IsInTutorial()) {
			TrickOrTreat trickOrTreat = trickOrTreatQueue.Peek();
			float delayTime = trickOrTreat.RandomizeDelayTime();
			Invoke("ActivateNextTrickOrTreat", delayTime);
		}
	}
	
	void On_GameStop()
	{
		// Cancels every Invoke pending on this component, so a scheduled activation is dropped and
		// the gift stays at the head of the queue.
		CancelInvoke();
	}

	void OnEnable()
	{
		Navigator.On_StartNavigation += On_StartNavigation;
		GameManager.On_GameStop += On_GameStop;
	}
	
	void OnDisable()
	{
		Navigator.On_StartNavigation -= On_StartNavigation;
		GameManager.On_GameStop -= On_GameStop;
	}
	
	void OnDestroy()
	{
		Navigator.On_StartNavigation -= On_StartNavigation;
		GameManager.On_GameStop -= On_GameStop;
	}

}
