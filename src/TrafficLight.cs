/*
 * Drives a pooled traffic light with red, green and yellow child lights. Setting State turns on
 * the child matching the state and hides the others; ScheduleGreenLight turns a red light green
 * after the level's red duration and records when that will happen. On preparation from the pool
 * the light starts red if the level has a positive red duration and green otherwise, and on return
 * any pending switch is cancelled.
 */
using UnityEngine;

public class TrafficLight : MonoBehaviour, IGameObjectLifecycleListener
{
    [SerializeField]
    private TrafficLightState state;

    void Awake()
    {
        labelTransform = transform.FindChild("LabelPosition");

        // The RedLight, GreenLight and YellowLight children must exist, or reading gameObject from
        // a missing one throws.
        redLight = this.transform.FindChild("RedLight").gameObject;
        greenLight = this.transform.FindChild("GreenLight").gameObject;
        yellowLight = this.transform.FindChild("YellowLight").gameObject;
    }

    private float greenLightTargetTime;

    private Transform labelTransform;

    private GameObject redLight;
    private GameObject greenLight;
    private GameObject yellowLight;

    #region public interface
    public TrafficLightState State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
            UpdateUI();
        }
    }

    private void UpdateUI()
    {
        redLight.SetActive(state == TrafficLightState.RED);
        greenLight.SetActive(state == TrafficLightState.GREEN);
        yellowLight.SetActive(state == TrafficLightState.YELLOW);
    }

    public Vector3 GetLabelPosition()
    {
        return labelTransform.position;
    }

    public void ScheduleGreenLight()
    {
        // Ignored unless the light is red and no switch is pending, so repeated calls don't push
        // the green time back.
        if (state == TrafficLightState.RED && !IsGreenLightScheduled())
        {
            var wait = TASingleton<LevelManager>.Instance.GetRedTrafficLightDuration();
            // Example: called at time 30 with a red duration of 5 gives a target time of 35.
            greenLightTargetTime = Time.time + wait;
            Invoke("SetGreen", wait);
        }
    }

    public bool IsGreenLightScheduled()
    {
        return IsInvoking("SetGreen");
    }

    private void SetGreen()
    {
        State = TrafficLightState.GREEN;
    }

    public float GreenLightTargetTime
    {
        get
        {
            return greenLightTargetTime;
        }
    }
    #endregion

    #region IGameObjectLifecycleListener methods
    public void OnResetGameObject()
    {
    }

    public void OnPrepareGameObject()
    {
        State = TASingleton<LevelManager>.Instance.GetRedTrafficLightDuration() > 0 ? TrafficLightState.RED : TrafficLightState.GREEN;
        greenLightTargetTime = 0;
    }

    public void OnReturnGameObject()
    {
        CancelInvoke();
    }
    #endregion

    void OnEnable()
    {
        // Refreshes the child lights on re-enable so they match the stored state.
        UpdateUI();
    }
}
