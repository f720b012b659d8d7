/*
 * Keeps one persistent set of audio sources and plays them on request. The first instance survives
 * scene loads and later copies destroy themselves. Volumes come from UpdateSettings, which
 * combines the sound setting with the effects switch and runs at start, on settings change and on
 * SetSoundEffectsEnabled. Game-ready and game-stop events swap the title theme for the background
 * loop, and the subscriptions follow the enabled state.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : TASingleton<SoundManager> {

	// sounds
	public AudioSource mainAudioSource;
	public AudioSource mainThemeSound;
	public AudioSource gameBackground;
	public AudioSource coinCollectionSound;
    public AudioSource surpriseCollectionSound;
    public AudioSource badSurpriseCollectionSound;
    public AudioSource bigBoomSound;
    public AudioSource smallBoomSound;
    public AudioSource bounceSound;
    public AudioSource bird1Sound;
    public AudioSource bird2Sound;
    public AudioSource collectAwardSound;
    public AudioSource rankPromotionSound;
    public AudioSource unavailableItemSound;
    public AudioSource notEnoughCoinsSound;
    public AudioSource simpleShotSound;

	public AudioClip collectionClip;
	public AudioClip sirenClip;
    public AudioClip interceptionClip;
    public AudioClip bigInterceptionClip;
    public AudioSource inGameMusic;
    public AudioSource blopSound;
    public AudioSource trickBkgMusic;
    public AudioSource failedSound;
    public AudioSource saveMeSound;
	
	// private variables
	private float lastCollectionSoundTime;
    private bool soundEffectsDisabled;

    // Singleton Pattern
    protected static bool created = false;
    /// <summary>
    /// created is static, so it is shared by every instance across scene loads.
    /// </summary>
    void Awake() {
		// This allows us to place the object in several scenes, but not
		// have it be created multiple times when we navigate between scenes.
		if(!created) {
			created = true;
			DontDestroyOnLoad(gameObject);
		}
		else {
			// Destroy copies of this object
			Destroy(gameObject);
		}
	}
	void Start () {
		soundEffectsDisabled = false;
        // These ignore AudioListener.volume, so disabling effects in UpdateSettings silences the
        // rest while music keeps its own volume.
        mainThemeSound.ignoreListenerVolume = true;
        inGameMusic.ignoreListenerVolume = true;
        // The failure sound still plays while the listener is paused.
        failedSound.ignoreListenerPause = true;
        UpdateSettings();
		mainThemeSound.loop = true;
		mainThemeSound.Play();
	}

	void Update () {
	}

    IEnumerator Wait(float secs) {
        yield return new WaitForSeconds(secs);
    }

	/// <summary>
	/// Skips while a coin sound is playing, so rapid pickups don't restart it.
	/// </summary>
	public void PlayCoinCollectionSound() {
		if(!coinCollectionSound.isPlaying)
			coinCollectionSound.Play();
	}

    /// <summary>
    /// PlayOneShot layers each call over those still playing.
    /// </summary>
    public void PlayManyCoinsCollectionSound() {
        coinCollectionSound.PlayOneShot(coinCollectionSound.clip);
	}

	public void PlaySirenSound(float duration) {
		StartCoroutine(PlayForSeconds(mainAudioSource, sirenClip, duration));
	}
    public void PlayCollectAwardSound() {
        collectAwardSound.Play();
    }
    public void PlayBlopSound() {
        blopSound.Play();
    }
    public void PlayRankPromotionSound() {
        rankPromotionSound.Play();
    }
    public void PlayFailureSound() {
        failedSound.Play();
    }
    public void PlaySaveMeSound() {
        saveMeSound.Play();
    }

	/// <summary>
	/// Stop halts the whole source, cutting off any other clip on it when the duration ends.
	/// </summary>
	private IEnumerator PlayForSeconds(AudioSource source, AudioClip clip, float duration) {
		source.PlayOneShot(clip);
		yield return new WaitForSeconds(duration);
		source.Stop();
	}

    public void PlaySurpriseCollectionSound() {
        surpriseCollectionSound.PlayOneShot(surpriseCollectionSound.clip);
    }

    public void PlayBadSurpriseCollectionSound() {
        badSurpriseCollectionSound.Play();
    }
    
    private void ResetCollectionSound() {
    }
    #region EventHandlers
    private void On_GameReady() {
        mainThemeSound.Stop();
        if(gameBackground != null) {
            gameBackground.Play();
        }
    }
    private void On_GameStop() {
        if(gameBackground != null) {
            gameBackground.Stop();
        }
    }
    #endregion //EventHandlers

    public void PlayThemeSound() {
        mainThemeSound.Play();
    }

    /// <summary>
    /// Playing music is stopped, its clip swapped and the new one started 0.5 seconds later;
    /// otherwise it starts at once.
    /// </summary>
    public void PlayInGameMusic(AudioClip clip) {
        if(inGameMusic.isPlaying) {
            StopInGameMusic();
            inGameMusic.clip = clip;
            // Invoke finds the method by name, so renaming DoPlayInGameMusic breaks the delayed
            // start.
            Invoke("DoPlayInGameMusic", 0.5f);
        } else {
            inGameMusic.clip = clip;
            DoPlayInGameMusic();
        }
    }

    private void DoPlayInGameMusic() {
        inGameMusic.loop = true;
        inGameMusic.Play();
    }

    public void StopInGameMusic() {
        inGameMusic.Stop();
    }

    public void PlayTrickBkgMusic() {
        // The in-game music is paused, not stopped, and StopTrickBkgMusic calls Play on it again.
        inGameMusic.Pause();
        trickBkgMusic.Play();
    }

    public void StopTrickBkgMusic() {
        trickBkgMusic.Stop();
        inGameMusic.Play();
    }

    public void PlayUnavailableItemSound() {
        unavailableItemSound.Play();
    }

    public void PlaySimpleShotSound() {
        simpleShotSound.Play();
    }

    private void UpdateSettings() {
        bool soundOn = GameSettings.Instance.IsSoundOn;
        // E.g. sound on with effects disabled gives listener 0, in-game music 0.6 and theme 1;
        // sound off zeroes all three.
        float vol = soundOn ? 1f : 0f;
        AudioListener.volume = soundEffectsDisabled ? 0f : vol;
        inGameMusic.volume = soundOn ? 0.6f : 0f;
        mainThemeSound.volume = vol;
    }
    public void SetSoundEffectsEnabled(bool on) {
        soundEffectsDisabled = !on;
        UpdateSettings();
    }
    public void On_SettingsChange() {
        UpdateSettings();
    }

    #region SubscriptionManagement
    void OnEnable() {
        GameWorldController.On_GameReady += On_GameReady;
        GameManager.On_GameStop += On_GameStop;
        GameSettings.On_SettingsChange += On_SettingsChange;
    }
    /// <summary>
    /// Handlers are removed on disable and on destroy; removing one that is not attached does
    /// nothing.
    /// </summary>
    void OnDisable() {
        GameWorldController.On_GameReady -= On_GameReady;
        GameManager.On_GameStop -= On_GameStop;
        GameSettings.On_SettingsChange -= On_SettingsChange;
    }
    void OnDestroy() {
        GameWorldController.On_GameReady -= On_GameReady;
        GameManager.On_GameStop -= On_GameStop;
        GameSettings.On_SettingsChange -= On_SettingsChange;
    }
    #endregion //SubscriptionManagement
}
