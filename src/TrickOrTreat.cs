using UnityEngine;

/// <summary>
/// A gift that sets off a friend's power-up during a run; a subclass decides whether it hurts
/// (trick) or helps (treat).
/// </summary>
public abstract class TrickOrTreat : Gift
{
	private PUObject pu;
	abstract protected bool IsEvil();

	public PUObject GetPU() {
		// Looks the power-up up again when none is cached or the gift name has changed.
		if(pu == null || pu.name != giftName) {
			pu = TASingleton<PUManager>.Instance.FindByName(giftName);
		}
		return pu;
	}
	// This happens in the lobby so that we are sure we have everything loaded
	// We can grab textures and save them as members so that they are ready
	// to use in the game scene without disk accesses.
	public void PrepareForGame()
	{
		// Read the name they sent this player
		if (from != null) {
            string friendName = TASingleton<FacebookManager>.Instance.GetFriendFirstName(from);

            if (string.IsNullOrEmpty(friendName) && fromDisplayName != null)
            {
                friendName = fromDisplayName;
            }
            TASingleton<GUIProxy>.Instance.friendNameLabel.text = friendName;


			TASingleton<FacebookManager>.Instance.AssignPlayerPictureToTexture(from, TASingleton<GUIProxy>.Instance.friendImage);
		}
	}

	// Do not set this to a fixed value as the player may change the type of ride and top
	// speed might change.
	public float RandomizeDelayTime() {
		float racelenth = TASingleton<Navigator>.Instance.GetStageTotalDistance(); // in meters
		float carspeed = TASingleton<GameStaticConfigurator>.Instance.GetCar().GetComponent<Car>().topSpeed / TASingleton<GameSettings>.Instance.PixelToMeter;// in meters/sec
		
		float racetime = 3600 * racelenth / carspeed; // in sec
		
		float mindelaytime = 10;
		float maxdelay = racetime - GetPU().lifetime;
		if (maxdelay < mindelaytime) {
			maxdelay = mindelaytime + 1;
		}
		float howlong = Random.Range(mindelaytime, maxdelay);
		return howlong;		
	}
	public void Activate() {	    

		PUObject pu = GetPU();
		float lifeTime = pu.lifetime;

		TASingleton<GUIProxy>.Instance.ShowFriendTexture(IsEvil(), delegate {
			TASingleton<PUManager>.Instance.ActivatePowerup(GetPU());
		}, lifeTime);
		// Only helpful gifts play the collect sound.
		if(!IsEvil()) TASingleton<SoundManager>.Instance.PlayCollectAwardSound();
	}
}
