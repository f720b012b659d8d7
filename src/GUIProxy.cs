/*
 * Runs the in-game HUD as a singleton. It keeps references to the scene's UI widgets and reacts to
 * game, task, health, score-submission and store events, which it subscribes to in OnEnable. It
 * keeps input off until the game-ready event. On success, failure or running out of health it
 * blocks touches, dims the screen and moves the camera, and after five seconds it cleans the world
 * and waits until no score is left unsubmitted before changing scene. Running out of health can
 * first open a save-me dialog with a real-time countdown. Paying in gems, or buying gems through
 * the store while the dialog waits, restores the player.
 */
using UnityEngine;
using System;
using System.Collections;

public class GUIProxy : TASingleton<GUIProxy>{
	
	public UILabel scoreLabel;	
	public UISlider healthSlider;	
	public UILabel coinsLabel;
	public UILabel diamondsLabel;
	
	public UITexture FailedTexture;
	public GameObject successTexture;
	
	public UICamera uiCamera;
	public UIPanel splashPanel;
	public UIPanel hudPanel;
	
	public GameObject taskPopup;
	public UISlider taskProgress;
	public UILabel taskTitleLabel;
	public UILabel rankLabel;
	public UILabel waveLabel;
	public UISprite coinsSprite;
	
	public GameObject[] heartPanels;
	
	public UILabel healthText;
	
	public UIAnchor centerAnchor;
	
	/// <summary>
	/// Cached once in Start from the center anchor's world position and exposed read-only through
	/// ScreenUICenter.
	/// </summary>
	private Vector3 screenUICenter;
	
	public GameObject dimmer;
	
	public UILabel warningText;
	
	public GameObject shortMessagePrefab;
	public UIButton soundButton;
    public ScoreSubmitErrorDialog scoreSubmitErrorDialog;
    public BuyGemsDialog buyGemsDialog;
	
	public UISprite puAwardPrefab;
	
	public UISlider carProgressSlider;
	public UISlider preGameSlider;
	public UILabel carProgressLabel;
	
	/// <summary>
	/// Set by On_TaskCanceled and consumed once in LateUpdate, so the cleanup and lobby transition
	/// run outside the event callback.
	/// </summary>
	private bool forceQuit = false;
	
	public GameObject cameraControlPanel;
	/// <summary>
	/// Filled in Start, so both arrays are null until Start has run.
	/// </summary>
	private CameraControlButton[] cameraControlButtons;
	private WarningSign[] warningSigns;
	
	public UILabel clockLabel;
	public UILabel speedLabel;
	public UILabel distanceLabel;
	public UILabel pauseLabel;
	public UILabel debugLabel;
	
	public GUIDialog saveMeDialog;
    public UILabel saveMeBalanceLabel;
	public UISprite saveMeRemainingTimeSprite;
	/// <summary>
	/// Keeps the save-me countdown loop alive; ApplySaveMe clears it when the gems are paid, which
	/// ends the loop without a timeout.
	/// </summary>
	private bool waitingForSaveMe=false;
	
	public GameObject comboLabel2, comboLabel3, comboLabel4, comboLabelSuper;
	
	public WeaponsPanel weaponsPanel;
	public GameObject activeWeaponPanel;
	public GameObject powerupStatusPanel;
	public GameObject powerupIndicators;
	
	public GameObject cameraRightButton, cameraLeftButton;
	
	public UISprite trafficLightSprite;
	public UILabel trafficLightLabel;
	public UISprite trafficLightTimeIcon;
	
	public GameObject friendPanel;
	public UITexture friendImage;
	public UISprite friendGoodImage, friendEvilImage;
	public GameObject friendBubble;
	public UILabel bubbleLabel;
	public UILabel friendNameLabel;
	
	public GameObject weaponsShade;

	/// <summary>
	/// Reset to zero in Start and set to Time.time when the game-ready event arrives.
	/// </summary>
	protected float starttime;

    protected static bool created = false;

	protected override void Start(){
		base.Start();

		// Touch input and UI camera input both stay off until On_GameReady turns them on, so
		// nothing reacts during setup.
		EasyTouch.SetEnabled(false);

		TASingleton<GameDirector>.Instance.register("GameSettings");
		
		uiCamera.useTouch=false;
		uiCamera.useMouse=false;
		
		screenUICenter=centerAnchor.transform.position;
		
		starttime=0;
		
		forceQuit=false;
		
		waitingForSaveMe=false;
		
		// Passing true also collects components on inactive children, so buttons and signs hidden
		// at startup are still found.
		cameraControlButtons=cameraControlPanel.GetComponentsInChildren<CameraControlButton>(true);
		warningSigns=cameraControlPanel.GetComponentsInChildren<WarningSign>(true);
		
		
		DeactivateAllCameraControlButtons();
		DeactivateAllWarningSigns();
		
		// In debug no-GUI mode, every UIAnchor sibling of the center anchor is hidden; under
		// Anchor-TopRight only the children other than StatsPanel are hidden, so the stats stay
		// visible.
		if (TASingleton<DebugManager>.Instance.disableGUI){
			Transform p0=centerAnchor.transform.parent;
			int count=p0.childCount;
			for (int i=0;i<count;i++){
				Transform t1=p0.GetChild(i);
				if (t1.GetComponent<UIAnchor>()!=null){
					if (t1.name=="Anchor-TopRight"){
						int count2=t1.childCount;
						for (int j=0;j<count2;j++){
							Transform t2=t1.GetChild(j);
							if (t2.name!="StatsPanel"){
								t2.gameObject.SetActive(false);
							}
						}
					}else{
						t1.gameObject.SetActive(false); //disable even when children are active
					}
				}
			}
		}
		
		debugLabel.gameObject.SetActive(TASingleton<DebugManager>.Instance.countFPS);
		UpdateSoundButton();
	}
	
	/// <summary>
	/// The flag is cleared before the work, so one cancel produces exactly one world cleanup and
	/// one lobby transition.
	/// </summary>
	protected void LateUpdate(){
		if (forceQuit){
			
			forceQuit=false;
			
			TASingleton<WorldSetupManager>.Instance.CleanWorld();
			
			ReturnToLobby();
		}
	}
	
	protected void Update(){
		
		if (TASingleton<DebugManager>.Instance.countFPS){
			float fps=TASingleton<DebugManager>.Instance.fps;
			// Thresholds: 45 fps shows green, 30 shows yellow and 15 shows red.
			debugLabel.color=fps>=40?Color.green:(fps>=20?Color.yellow:Color.red);
			debugLabel.text=fps.ToString("f2")+" FPS";
		}
		
	}

	
	/// <summary>
	/// The message is parented to the UI camera and put on its layer so that camera renders it,
	/// scaled by 40, and destroyed after 1.5 seconds by GameManager. The returned label is only
	/// usable until then.
	/// </summary>
	public UILabel CreateShortMessage (string message, Vector3 screenPosition) {
		GameObject msg = Utility.NewInstance (shortMessagePrefab.gameObject, screenPosition);
        msg.transform.parent=uiCamera.transform;
        msg.GetComponent<UILabel>().text=message;
        
        msg.SetLayer(uiCamera.gameObject.layer);
        
        int mysize=40;
        
        msg.transform.localScale=Vector3.one*mysize;
        
        TASingleton<GameManager>.Instance.WaitAndKill(msg, 1.5f);
        
        return msg.GetComponent<UILabel>();
	}
	
	
	/// <summary>
	/// Waits one frame, then puts the sprite back at its start point and moves it toward a point
	/// 1000 units above at 0.65 units per second, so it rises only about 1.1 units in 1.7 seconds.
	/// Alpha is min(remaining, 1), so the sprite stays opaque until the last second and then fades
	/// linearly. It spins 270 degrees per second about Y and is destroyed at the end.
	/// </summary>
	private IEnumerator DoMoveAwardSprite (UISprite sprite, Vector3 fromPostion) {
		var fromTransform = sprite.transform;
		var targetPosition = fromPostion + Vector3.up * 1000;

		yield return null;

		fromTransform.position = fromPostion;
		float duration = 1.7f;
		float speed = 0.65f;
		float endTime=Time.time + duration;
		while (Time.time < endTime) {
			fromTransform.position = Vector3.MoveTowards (fromTransform.position, targetPosition, Time.deltaTime * speed);
			sprite.alpha = Mathf.Min(endTime - Time.time, 1.0f);
			sprite.transform.Rotate(Vector3.up*270*Time.deltaTime);
			yield return null;
		}
		Destroy (sprite.gameObject);
	}
	
	public void ShowPowerupAward (string spriteName, Vector3 worldPosition) {
		var screenPosition = WorldPointToGUICameraPoint(worldPosition,0);
		
		UISprite sprite = Utility.NewInstance (puAwardPrefab.gameObject, screenPosition).GetComponent<UISprite>();
		sprite.transform.parent=uiCamera.transform;
		// Reparenting changes the local scale, so the prefab's local scale is applied again
		// afterwards.
		sprite.transform.localScale = puAwardPrefab.transform.localScale;
		sprite.GetComponent<UISprite>().spriteName = spriteName;
		
		sprite.gameObject.SetLayer(uiCamera.gameObject.layer);
		
		StartCoroutine(DoMoveAwardSprite(sprite, screenPosition));
	}
	
	
	/// <summary>
	/// Same mapping as WorldPointToGUICameraPoint, but it keeps the label's current z so its depth
	/// in the UI is unchanged.
	/// </summary>
	private Vector3 GetTrafficLightLabelPosition (TrafficLight trafficLight){
		Vector3 p0 = trafficLight.GetLabelPosition();
		Vector3 point = Camera.main.WorldToViewportPoint( p0 );
		Vector3 twoDim = UICamera.mainCamera.ViewportToWorldPoint(point);
		return new Vector3(twoDim.x, twoDim.y, trafficLightLabel.transform.position.z);
	}
	
	public void ShowTrafficLightUI (TrafficLight trafficLight){
	
		// The label is shown only for a red light; if the light is not red, the coroutine below
		// exits at once and hides it again.
		trafficLightLabel.gameObject.SetActive(trafficLight.State==TrafficLightState.RED);
		
		
    	trafficLightLabel.transform.position = GetTrafficLightLabelPosition(trafficLight);
		
		StartCoroutine(UpdateTrafficLightUI(trafficLight));
	}
	
	/// <summary>
	/// Refreshes every 0.2 seconds with the rounded-up seconds left, so 2.1 seconds shows "3" and a
	/// passed target time shows "0". It stops and hides the label once the light leaves red or the
	/// player is no longer alive.
	/// </summary>
	IEnumerator UpdateTrafficLightUI (TrafficLight trafficLight){
		while (trafficLight.State==TrafficLightState.RED && TASingleton<HealthManager>.Instance.IsAlive()){
			float remainingTime=Mathf.Max(trafficLight.GreenLightTargetTime-Time.time,0);
			trafficLightLabel.text=Mathf.CeilToInt(remainingTime).ToString();
			yield return new WaitForSeconds(0.2f);
		}
		trafficLightLabel.gameObject.SetActive(false);
    }
    
    
    /// <summary>
    /// The evil flag picks the image, its sound and the localized bubble text. Alpha is set back to
    /// 1 because the hide path fades the panel out, and the position tween is reset so it slides in
    /// from its start each time. A duration of zero or less, the default, schedules no auto-hide,
    /// so the caller must call HideFriendTexture.
    /// </summary>
    public void ShowFriendTexture(bool evil,Action puActivateCallback, float duration=-1){
    	friendEvilImage.gameObject.SetActive(evil);
    	friendGoodImage.gameObject.SetActive(!evil);
    	
    	var tp=friendPanel.GetComponent<TweenPosition>();
    	
    	UIPanel p=friendPanel.GetComponent<UIPanel>();
    	p.alpha=1;
		tp.Reset();
		
		friendPanel.SetActive(true);
		tp.Play(true);
		
		
		if (evil){
			friendEvilImage.GetComponent<AudioSource>().Play();
			C4Localization.LocalizeLabel(bubbleLabel, "gamescene_trick_popup");
		}else{
			friendGoodImage.GetComponent<AudioSource>().Play();
			C4Localization.LocalizeLabel(bubbleLabel, "gamescene_treat_popup");
		}
		// The bubble appears half a second after the slide-in tween's duration.
		StartCoroutine(ShowFriendBubble(evil, tp.duration+0.5f, puActivateCallback));
		
		if (duration>0){
			Invoke("HideFriendTexture", duration);
		}
	}
	
	/// <summary>
	/// The callback is invoked without a null check, so callers must pass a non-null action; it
	/// fires only after the bubble appears.
	/// </summary>
	private IEnumerator ShowFriendBubble(bool evil, float wait, Action puActivateCallback){
		yield return new WaitForSeconds(wait);
		
    	TASingleton<SoundManager>.Instance.PlayBlopSound();
		friendBubble.SetActive(true);
		
		friendBubble.GetComponent<UITweener>().Play(true);
		
		puActivateCallback();
	}
	
	public void HideFriendTexture(){
		StartCoroutine(DoHideFriendTexture());
	}
	
	/// <summary>
	/// Plays the panel's alpha tween forward, waits its duration, then deactivates the bubble, both
	/// images and the panel, so the next show starts hidden.
	/// </summary>
	private IEnumerator DoHideFriendTexture(){
		var tp=friendPanel.GetComponent<TweenAlpha>();
		tp.Play(true);
		
		yield return new WaitForSeconds(tp.duration);

		friendBubble.SetActive(false);
		friendEvilImage.gameObject.SetActive(false);
		friendGoodImage.gameObject.SetActive(false);
		friendPanel.SetActive(false);
	}
	
	public CameraControlButton[] GetAllCameraControlButtons(){
		return cameraControlButtons;
	}
	
	public WarningSign[] GetAllWarningSigns(){
		return warningSigns;
	}
	
	public void UpdateSoundButton(){
		// Expects a child named "Background" holding a UISprite under the sound button.
		UISprite background=soundButton.transform.FindChild("Background").GetComponent<UISprite>();
		background.spriteName=TASingleton<GameSettings>.Instance.IsSoundOn?"sound_on":"sound_off";
		
	}
	
	/// <summary>
	/// Returns the first sign that is not active, or null when every sign is in use.
	/// </summary>
	public WarningSign GetNonActiveWarningSign(){
		WarningSign warning=null;
		foreach (WarningSign s in warningSigns){
			if (!s.IsActive()){
				warning=s;
				break;
			}
		}
		
		return warning;
	}
	
	public void DeactivateAllCameraControlButtons(){
		foreach (CameraControlButton c in cameraControlButtons){
			c.SetButtonActive(false);
		}
	}

	public void DeactivateAllWarningSigns(){
		foreach (WarningSign w in warningSigns){
			w.DeactivateWarning();
		}
	}
	
	/// <summary>
	/// Goes through the viewport: the main camera maps the world point to 0..1 coordinates, which
	/// the UI camera maps back to its own world space. A point at the center of the game view
	/// therefore lands at the UI camera's center. The z is replaced by guiZ.
	/// </summary>
	public Vector3 WorldPointToGUICameraPoint(Vector3 worldPoint, float guiZ=0) {
		Vector3 point = Camera.main.WorldToViewportPoint ( worldPoint );
		Vector3 twoDim = UICamera.mainCamera.ViewportToWorldPoint(point);
	
		return new Vector3(twoDim.x, twoDim.y, guiZ);
	}
	
	/// <summary>
	/// Keeps the z that the UI camera derives from the viewport depth instead of overriding it.
	/// </summary>
	public Vector3 WorldPointToGUICameraPointNoZ(Vector3 worldPoint) {
		Vector3 point = Camera.main.WorldToViewportPoint ( worldPoint );
		Vector3 twoDim = UICamera.mainCamera.ViewportToWorldPoint(point);
	
		return new Vector3(twoDim.x, twoDim.y, twoDim.z);
	}
	
	/// <summary>
	/// Uses the UI camera directly on pixel coordinates; the screen point's z is taken as the
	/// distance from that camera, and the result's z is zeroed.
	/// </summary>
	public Vector3 ScreenPointToGUICameraPoint(Vector3 screenPoint) {
		Vector3 twoDim = UICamera.mainCamera.ScreenToWorldPoint(screenPoint);
		
		return new Vector3(twoDim.x, twoDim.y,0);
	}
	
	public Vector3 ScreenUICenter {
		get {return screenUICenter;}
	}
	
	/// <summary>
	/// Pauses gestures and audio and sets the camera to ignore time scale so it can still move to
	/// the closer position. It waits 1.5 real seconds, then runs a 3.5-second real-time countdown.
	/// The fill goes from 1 to 0, for example 0.5 after 1.75 seconds.
	/// </summary>
	IEnumerator SuggestSaveMe(){
		
		
		TASingleton<GestureManager>.Instance.SilentPause(false);
		
		
		AudioListener.pause = true;
		TASingleton<SoundManager>.Instance.inGameMusic.Pause();
		TASingleton<SoundManager>.Instance.PlayFailureSound();

		Camera.main.transform.parent.GetComponent<CameraPositioning>().IgnoreTimeScale=true;

		Camera.main.transform.parent.GetComponent<CameraPositioning>().SendToCloserGamePosition();
		yield return StartCoroutine (Utility.WaitForRealSeconds (1.5f));
		
		saveMeBalanceLabel.text = TASingleton<BalanceManager>.Instance.GetGems().ToString();
		saveMeDialog.ShowDialog(false);
		float duration=3.5f;
		float endTime = Time.realtimeSinceStartup + duration;
		waitingForSaveMe=true;
		bool timePassed=false;
		while (waitingForSaveMe) {
			var remainingTime = Mathf.Max (0, endTime - Time.realtimeSinceStartup);
			// Expiry is ignored while the buy-gems dialog is open, so the loop keeps waiting for
			// the purchase result even after the time has run out.
			if (remainingTime <= 0 && !this.IsInGemBuying()) { // Time's up! Force game failure!
				timePassed = true;
				break;
			}
			saveMeRemainingTimeSprite.fillAmount = remainingTime / duration;
			yield return null;
		}
		
		waitingForSaveMe=false;
		// The dialog may already be closed by ApplySaveMe's insufficient-gems branch, so it is
		// closed only if still active.
		if (saveMeDialog.gameObject.activeSelf) {
			saveMeDialog.CloseDialog(false);
		}
		if (timePassed) {
			TASingleton<SoundManager>.Instance.inGameMusic.Play();
			AudioListener.pause = false;
			TASingleton<GestureManager>.Instance.ResumeFromSilentPause();
			
			Camera.main.transform.parent.GetComponent<CameraPositioning>().IgnoreTimeScale=false;
			
			ForceStageFailure();
		} else {
			AudioListener.pause = false;
			yield return StartCoroutine (Utility.WaitForRealSeconds (3f));
			TASingleton<SoundManager>.Instance.inGameMusic.Play();
			
			Camera.main.transform.parent.GetComponent<CameraPositioning>().IgnoreTimeScale=false;
			
			TASingleton<GestureManager>.Instance.ResumeFromSilentPause();
		}
	}
	
	public bool IsInGemBuying() {
		return buyGemsDialog.gameObject.activeSelf;
	}
	
	/// <summary>
	/// When the balance covers the price, clearing waitingForSaveMe ends the countdown, the gems
	/// are deducted, the profile is saved and DoSaveMe runs. Otherwise the save dialog closes and
	/// the buy dialog opens. The countdown then keeps running but cannot expire until that dialog
	/// is gone. A completed purchase calls this method again, which rechecks the balance.
	/// </summary>
	public void ApplySaveMe() {
		if(TASingleton<BalanceManager>.Instance.GetGems() >= TASingleton<GameSettings>.Instance.saveMePriceInGems)
		{
			waitingForSaveMe=false;
			TASingleton<BalanceManager>.Instance.ReduceGems(TASingleton<GameSettings>.Instance.saveMePriceInGems);
			
			TASingleton<PlayerController>.Instance.SaveMyProfile();
			
			StartCoroutine("DoSaveMe");
		} else {
			saveMeDialog.CloseDialog(false);
			buyGemsDialog.Show();
			
			return;
		}
	}
	
	/// <summary>
	/// Restores full health, refreshes the car's damage skin, gives a 5-unit shield when the
	/// current wave allows it, and returns the camera to the wave's position.
	/// </summary>
	private IEnumerator DoSaveMe () {
	
		TASingleton<HealthManager>.Instance.FillUpHealth(true);
		
		TASingleton<SoundManager>.Instance.PlaySaveMeSound();
		
		var car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
		var carSkin=car.GetComponent<CarSkin>();
		carSkin.UpdateDamageSkin();
		
		if (TASingleton<WaveManager>.Instance.CurrentWaveSupportsShield()) {
			TASingleton<PUManager>.Instance.ActivatePowerup(TASingleton<PUManager>.Instance.powerupShield, 5);
		}
		
		TASingleton<WaveManager>.Instance.ApplyCurrentWaveCameraPosition();
		
		Analytics.SaveMeActivated (TASingleton<LevelManager>.Instance.AttemptsInCurrentStage);
		
		yield return null;
	}
	

	/// <summary>
	/// Marks the stage failed and runs the same end sequence as a failed task: touches off, failure
	/// image, music stopped, end-of-game camera and dimmer. GameOver follows five seconds later.
	/// </summary>
	private void ForceStageFailure() {
		TASingleton<GameManager>.Instance.StageFailed();
		
		// let's not allow anything from the touches
		EasyTouch.SetEnabled(false);
        
        Analytics.StageFailed();
        
        FailedTexture.gameObject.SetActive(true);
        
        TASingleton<SoundManager>.Instance.StopInGameMusic();
        
        Camera.main.transform.parent.GetComponent<CameraPositioning>().SendToEndOfGamePosition();
        
        dimmer.SetActive(true);
        
        Invoke("GameOver", 5);
	}
	
	
	/// <summary>
	/// With save-me disabled, running out of health fails the stage at once.
	/// </summary>
	public void On_OutOfHealth() {
		if (TASingleton<GameSettings>.Instance.saveMeEnabled) {
			StartCoroutine("SuggestSaveMe");
		} else {
			ForceStageFailure();
		}
	}
	
	
	/// <summary>
	/// Cleans the world before LeaveScene, which may still wait for score submission.
	/// </summary>
	private void GameOver() {
		TASingleton<WorldSetupManager>.Instance.CleanWorld();
		
		StartCoroutine(LeaveScene(false));
	}
	
	/// <summary>
	/// Same end sequence as ForceStageFailure, without notifying GameManager of the stage failure.
	/// </summary>
	public void On_TaskFailed(int taskid)
	{
		// let's not allow anything from the touches
		EasyTouch.SetEnabled(false);
        
        Analytics.StageFailed();
        
        FailedTexture.gameObject.SetActive(true);
        
        TASingleton<SoundManager>.Instance.StopInGameMusic();
        
        Camera.main.transform.parent.GetComponent<CameraPositioning>().SendToEndOfGamePosition();
        
        dimmer.SetActive(true);
        
        Invoke("GameOver", 5);
	}
	
	/// <summary>
	/// Only blocks touches and raises the flag; the cleanup and return to the lobby happen in
	/// LateUpdate.
	/// </summary>
	public void On_TaskCanceled(int taskid)
	{
		// let's not allow anything from the touches
		EasyTouch.SetEnabled(false);
        
        forceQuit = true;
	}
	
	private void ReturnToLobby() {
		TASingleton<GameDirector>.Instance.GoLobbyFromGame();
	}
	
	
	/// <summary>
	/// Success path: TaskCompleted runs five seconds after the result screen is shown.
	/// </summary>
	public void On_TaskComplete(int taskid){
		// let's not allow anything from the touches
		EasyTouch.SetEnabled(false);
		
        Analytics.StageCompleted();
		TASingleton<SoundManager>.Instance.StopInGameMusic();
		dimmer.SetActive(true);
		successTexture.SetActive(true);
		Camera.main.transform.parent.GetComponent<CameraPositioning>().SendToEndOfGamePosition();

		Invoke("TaskCompleted", 5);
	}
	
    /// <summary>
    /// Turns UI camera input back on so the error dialog can be used, and hides both result images.
    /// The race-over check picks which message to show.
    /// </summary>
    private void OnSubmitScoreTimeout()
    {
		uiCamera.useMouse = true;
		uiCamera.useTouch = true;
	    
		successTexture.SetActive(false);
		FailedTexture.gameObject.SetActive(false);
			    
    	if (TASingleton<ContestManager>.Instance.IsRaceOver())
    	{
    		scoreSubmitErrorDialog.ShowRaceOverMessage();
    	}
	    else
	    {
	    	scoreSubmitErrorDialog.ShowErrorMessage();
	    }	
    }

    private bool CanLeaveScene()
    {
		return !TASingleton<ContestManager>.Instance.HasUnsubmittedScore();
    }

	/// <summary>
	/// Polls once per frame until ContestManager reports no unsubmitted score, so the scene change
	/// waits for submission. On success, the bonus scene is chosen over the finished screen when
	/// LevelManager says so.
	/// </summary>
	private IEnumerator LeaveScene (bool success) {
		
		while (!CanLeaveScene()) 
		{
			yield return null;
		}

		if (!success){
			TASingleton<GameDirector>.Instance.GoGameOverFailed();
		}else{
			if (TASingleton<LevelManager>.Instance.ShouldGetBonus()){
				TASingleton<GameDirector>.Instance.GoBonusScene();
			}else{
				TASingleton<GameDirector>.Instance.GoGameOverFinished();
			}
		}
	}
	
	private void TaskCompleted () {
		
		var message = TASingleton<LevelManager>.instance.GetStageCompletionUserMessageText ();
		// A completion message is queued only when the text is non-empty.
		if (!string.IsNullOrEmpty (message)) {
			TASingleton<MessageManager>.Instance.AddNewSimpleMessage(message);
        }
    	TASingleton<WorldSetupManager>.Instance.CleanWorld();
    	
    	StartCoroutine(LeaveScene(true));
	}

	/// <summary>
	/// Walks the subtree depth-first and marks every UIPanel found, including the root's own, as
	/// having static widgets.
	/// </summary>
	private void MakeAllPanelsStatic (Transform transform) {
		var panel = transform.GetComponent <UIPanel>();
		if (panel != null) {
			panel.widgetsAreStatic = true;
		}
		int count = transform.childCount;
		for (int i=0; i<count; i++) {
			var t = transform.GetChild(i);
			MakeAllPanelsStatic (t);
		}
	}

	public void On_GameReady(){
		
		uiCamera.useTouch=true;
		uiCamera.useMouse=true;
		
		EasyTouch.SetEnabled(true);
       		
		// For round 3, level 2 with 5 levels per round, this gives the localized day word followed
		// by " 3  (2/5)".
		taskTitleLabel.text=Localization.Localize("general_day")+" "+TASingleton<LevelManager>.Instance.GetCurrentRound()+"  ("+TASingleton<LevelManager>.Instance.GetCurrentLevel()+"/"+TASingleton<LevelManager>.Instance.numberOfLevelsPerRound+")";
		rankLabel.text=TASingleton<RankManager>.Instance.GetRank().ToString();
		
		dimmer.SetActive(false);
		starttime = Time.time;
		
		UpdateCounters();
	}
	
	/// <summary>
	/// Pulls the score, coins, health fraction and health number fresh from their managers; it runs
	/// on game ready and on every state change.
	/// </summary>
	public void UpdateCounters() {
		scoreLabel.text=GetScoreDisplayString(TASingleton<ScoreManager>.Instance.GetScore());
		coinsLabel.text=TASingleton<CollectableManager>.Instance.getTotalCoins().ToString();
		
		healthSlider.sliderValue=TASingleton<HealthManager>.Instance.GetHealthFloat();
		healthText.text=TASingleton<HealthManager>.Instance.GetHealth().ToString();
	}

	public void On_StateChange(StateChangeType change) {
		UpdateCounters ();
	}

	public void On_GameStop() {
		
		// let's not allow anything from the touches
		EasyTouch.SetEnabled(false);
		
		uiCamera.useTouch=false;
		uiCamera.useMouse=false;
	}
	
	public void PausePressed(bool state){
		// The bool prints as "True" or "False", giving "Pause True" or "Pause False".
		pauseLabel.text="Pause " + state; 
	}
    
    /// <summary>
    /// Each call schedules its own HideWarning, so a pending hide from an earlier call also hides a
    /// newer warning.
    /// </summary>
    public void WarnPlayer (string text, float duration){
    	warningText.text=text;
    	warningText.gameObject.SetActive(true);
    	Invoke("HideWarning", duration);
    }
    
    private void HideWarning (){
    	warningText.gameObject.SetActive(false);
    }

    private void OnTaskPopupEnd () {
    	taskPopup.SetActive(false);
    }
    
    public void UpdateCarProgress(float progress,string text) {
		// The slider is inverted: progress 0.25 shows 0.75.
		carProgressSlider.sliderValue = 1.0f-progress;
		carProgressLabel.text=text;
	}

    public void On_TaskProgress (int progress) {
    }
    
    public void On_TaskTimeProgress (int timeleft) {
    } 
    
    private static string GetScoreDisplayString(int score)
    {
    	return score.ToString();
    }
    
    /// <summary>
    /// Weapons can be dragged only while the active-weapon panel is hidden.
    /// </summary>
    public bool IsDraggableWeapons() {
    	return !activeWeaponPanel.activeSelf;
    }
    
    void OnPurchaseCompleted (CoinPackStoreItem item)
    {
   		// Store events are handled only while the buy-gems dialog is open, so purchases made
   		// elsewhere do not touch the save-me flow.
   		if (IsInGemBuying()) {
   			
   			buyGemsDialog.Hide();
	   		Analytics.PurchasedGemsForSaveMe (TASingleton<LevelManager>.Instance.AttemptsInCurrentStage);
	   		
   			ApplySaveMe();
   		}
    }
    
    void OnPurchaseCancelled (CoinPackStoreItem item)
    {
   		// After the dialog hides, the countdown loop can end on its next frame if its time has
   		// already run out.
   		if (IsInGemBuying()) {
	   		Analytics.CancelledGemPurchaseForSaveMe (true);
   			buyGemsDialog.Hide();
   		}
    }
    
    void OnPurchaseFailed (string message)
    {
   		// The dialog stays open and shows the store error, so the countdown keeps waiting.
   		if (IsInGemBuying()) {
	   		Analytics.FailedGemPurchaseForSaveMe ();
			buyGemsDialog.ShowStoreError();
   		}
    }
    
    /// <summary>
    /// Each subscription here has a matching removal in OnDisable. OnDestroy removes them again;
    /// removing a handler that is not attached does nothing for C# events.
    /// </summary>
    void OnEnable()
	{
		HealthManager.On_OutOfHealth += On_OutOfHealth;
		GameTaskMonitor.On_TaskComplete += On_TaskComplete;
		GameTaskMonitor.On_TaskFailed += On_TaskFailed;
		GameWorldController.On_GameReady += On_GameReady;
        StateChangeEventManager.On_StateChange += this.On_StateChange;
        GameManager.On_GameStop += On_GameStop;
        GameTaskMonitor.On_TaskProgress+= On_TaskProgress;
        GameTaskMonitor.On_TaskTimeProgress+= On_TaskTimeProgress;
        GameTaskMonitor.On_TaskCanceled+=On_TaskCanceled;
        ContestManager.OnSubmitScoreTimeout += OnSubmitScoreTimeout;
        StoreManager.OnPurchaseCompleted += OnPurchaseCompleted;
        StoreManager.OnPurchaseCancelled += OnPurchaseCancelled;
        StoreManager.OnPurchaseFailed += OnPurchaseFailed;
	}
	
	void OnDisable()
	{
		HealthManager.On_OutOfHealth -= On_OutOfHealth;
		GameTaskMonitor.On_TaskComplete -= On_TaskComplete;
		GameTaskMonitor.On_TaskFailed -= On_TaskFailed;
		GameWorldController.On_GameReady -= On_GameReady;
        StateChangeEventManager.On_StateChange -= this.On_StateChange;
        GameManager.On_GameStop -= On_GameStop;
        GameTaskMonitor.On_TaskProgress-= On_TaskProgress;
        GameTaskMonitor.On_TaskTimeProgress-= On_TaskTimeProgress;
        GameTaskMonitor.On_TaskCanceled-=On_TaskCanceled;
        ContestManager.OnSubmitScoreTimeout -= OnSubmitScoreTimeout;
        StoreManager.OnPurchaseCompleted -= OnPurchaseCompleted;
        StoreManager.OnPurchaseCancelled -= OnPurchaseCancelled;
        StoreManager.OnPurchaseFailed -= OnPurchaseFailed;
	}
	
	void OnDestroy()
	{
		HealthManager.On_OutOfHealth -= On_OutOfHealth;
		GameTaskMonitor.On_TaskFailed -= On_TaskFailed;
		GameTaskMonitor.On_TaskComplete -= On_TaskComplete;
		GameWorldController.On_GameReady -= On_GameReady;
        StateChangeEventManager.On_StateChange -= this.On_StateChange;
        GameManager.On_GameStop -= On_GameStop;
        GameTaskMonitor.On_TaskProgress-= On_TaskProgress;
        GameTaskMonitor.On_TaskTimeProgress-= On_TaskTimeProgress;
        GameTaskMonitor.On_TaskCanceled-=On_TaskCanceled;
        ContestManager.OnSubmitScoreTimeout -= OnSubmitScoreTimeout;
        StoreManager.OnPurchaseCompleted -= OnPurchaseCompleted;
        StoreManager.OnPurchaseCancelled -= OnPurchaseCancelled;
        StoreManager.OnPurchaseFailed -= OnPurchaseFailed;
	}
}
