/*
 * Drives the loading screen while the world is built: each frame it updates the globe's location,
 * an elapsed-time counter and the progress bar, and spins the earth and cross. On game ready it
 * hides the widgets, fades the globe and resets the builder's progress, then after the background
 * tween's duration disables itself and moves the camera to its game position.
 */
using UnityEngine;
using System;

public class Splash : MonoBehaviour {

    public UILabel msgLabel;
    public UILabel counterLabel;
    private UITweener backTween;
    private UITweener earthTween;
    private UITweener progressTween;
    private TweenPosition crossTween;
    private string[] msg = { "Identifying location...", "Building world...", "Preparing car...", "Preparing track...", "Get ready!" };
    public Globe globe;
    public TipPanel tipPanel;
    public UISlider progressBar;
    private float sliderPos = 0;
    private float sliderSpeed = 0;
    void Awake() {

        startTime = Time.time;
        // Children are found by the names Earth, BackGround and Cross, so renaming them breaks
        // startup.
        earthTween = transform.FindChild("Earth").gameObject.GetComponent<UITweener>();
        backTween = transform.FindChild("BackGround").gameObject.GetComponent<UITweener>();
        crossTween = transform.FindChild("Cross").gameObject.GetComponent<TweenPosition>();
        CrossMoved();
    }

    private void UpdateGlobe() {
        // Shows the location once known, unless the globe already has one or is fading out.
        if(LocationManager.Instance.initialLocation.Initialized && !globe.IsLocationSet() && !globe.IsFadingOut()) {
            globe.ShowLocationImmediate(LocationManager.Instance.initialLocation);
        }
    }
    void Start() {
        Camera.main.transform.parent.GetComponent<CameraPositioning>().SendToInitialPosition();
        tipPanel.RandomizeTip();
        globe.Freeze();

    }

    private void UpdateSlider() {
        progressBar.sliderValue = PreGameWorldBuilder.Instance.GetSetupProgress();
    }

    private string curMsg;
    private float startTime = 0;
    void Update() {
        MapPoint ip = LocationManager.Instance.initialLocation;
        if(!globe.IsLocationSet()) {
            UpdateGlobe();
        }
        if(ip.Initialized && ip.displayText != globe.GetLocationText()) {
            globe.UpdateLocationText(ip.displayText);
        }

        counterLabel.text = Utility.TimeSince(startTime);
        earthTween.gameObject.transform.Rotate(0, 0, 4 * Time.deltaTime);
        // The cross turns at half its local x in degrees per second, e.g. 50 at x = 100, reversing
        // for negative x.
        crossTween.gameObject.transform.Rotate(0, 0, crossTween.gameObject.transform.localPosition.x / 2 * Time.deltaTime);
        UpdateSlider();
    }


    public void CrossMoved() {
        crossTween.from = crossTween.gameObject.transform.localPosition;
        // Integer Random.Range excludes the upper bound, so x falls in -76..199 and y in -98..338.
        crossTween.to = new Vector3(UnityEngine.Random.Range(-76, 200), UnityEngine.Random.Range(-98, 339), -5f);
        crossTween.Reset();
        crossTween.Play(true);

    }



    #region EventHandlers

    private void On_GameReady() {
        progressBar.sliderValue = 1;
        // UpdateSlider overwrites the 1 with the builder's progress, read before ResetProgress
        // below.
        UpdateSlider();
        backTween.enabled = true;
        earthTween.enabled = true;
        progressBar.transform.parent.gameObject.SetActive(false);
        crossTween.gameObject.active = false;
        counterLabel.gameObject.active = false;
        tipPanel.gameObject.active = false;
        globe.FadeOut();
        PreGameWorldBuilder.Instance.ResetProgress();
        // Both run by name after the tween's duration; disabling the object also unsubscribes it
        // through OnDisable.
        Invoke("SetDisable", backTween.duration);
        Invoke("SendCameraInPosition", backTween.duration);
    }
    #endregion //EventHandlers

    void SendCameraInPosition() {
        Camera.main.transform.parent.GetComponent<CameraPositioning>().SendToGamePosition();
    }
    void SetDisable() {
        this.gameObject.SetActive(false);
    }
    #region SubscriptionManagement
    void OnEnable() {
        GameWorldController.On_GameReady += On_GameReady;
    }
    void OnDisable() {
        GameWorldController.On_GameReady -= On_GameReady;
    }
    void OnDestroy() {
        GameWorldController.On_GameReady -= On_GameReady;
    }
    #endregion //SubscriptionManagement
}
