/*
 * Builds and spins the bonus wheel. Start picks a WheelConfig by the player's rank, and FillUI
 * spaces its items evenly around a circle using each type's material and image angle.
 * StartSpinning enables the Spin component and starts a coroutine that drives its speed from
 * spinCurve over a random 5 to 6 s and plays tick sounds. When time runs out, StopSpinning
 * disables Spin and raises OnStoppedSpinning. GetSelectedItem returns the item whose object lies
 * nearest the arrow.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class BonusWheelItemUI {
    public BonusWheelItemType itemType;
    public Material material;
    public float imageRotation;
}

[Serializable]
public class BonusWheelItem {
    public BonusWheelItemType itemType;
    public int amount;
}

[Serializable]
public class WheelConfig {
    public int maxRank;
    public BonusWheelItem[] items;
}

public class BonusWheel : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty delegate, so it can be invoked without a null check even when nobody has
    /// subscribed.
    /// </summary>
    public static Action OnStoppedSpinning = delegate { };

    public GameObject itemPrefab;
    public BonusWheelItemUI[] uiRegistry;
    public float itemY;
    public float itemDistanceFromCenter;
    public AnimationCurve spinCurve;
    public WheelConfig[] wheelConfigs;
    
    private WheelConfig wheelConfig;

    public AudioSource spinSound;
    private ExtCoroutine spinTask;
    private float spinDuration;
    private GameObject wheel;
    private GameObject arrow;
    
    /// <summary>
    /// Set to the spin duration when a spin starts, then to spinCurve's value on each tick; DoSpin
    /// also uses it for the tick rate.
    /// </summary>
    public float currentSpeed = 0f;

    private bool isSpinning = false;
    
    private float spinStartTime;
    private float spinEndTime;
    
    private List<BonusWheelItemObj> itemGameObjects;
    
    private void Awake() {
        wheel = this.gameObject.FindChild("Wheel").gameObject;
        arrow = this.gameObject.FindChild("Arrow").gameObject;
    }
    
    private void Start(){
        currentSpeed = 0f;

        int rank = TASingleton<RankManager>.Instance.GetRank ();
        foreach (WheelConfig tmpConfig in wheelConfigs) {
            // Configs are tried in array order and the first match wins. Example: rank 7 against
            // maxRanks 5, 10 and 0 picks the second; rank 12 reaches the 0 entry, which matches
            // any rank.
            if(rank <= tmpConfig.maxRank || tmpConfig.maxRank <= 0) {
                wheelConfig = tmpConfig;
                break;
            }
        }

        FillUI ();

        this.isSpinning = false;
    }

    private BonusWheelItemUI FindUI(BonusWheelItemType itemType) {
        foreach (BonusWheelItemUI ui in this.uiRegistry) {
            if (ui.itemType == itemType) {
                return ui;
            }
        }

        // FillUI uses the result without a check, so every item type placed on the wheel needs an
        // entry in uiRegistry.
        return null;
    }

    private void FillUI() {
        this.itemGameObjects = new List<BonusWheelItemObj>(); 

        float itemRotation = 0f;
        // Example: 8 items give a 45° step, placing items at 0°, 45° and so on up to 315°.
        float itemRotationStep = 360f / this.wheelConfig.items.Length;

        float itemAngle;
        float itemX;
        float itemZ;

        Quaternion rotation;
        GameObject itemObject;
        Quaternion imageRotation;

        Transform itemsHolder = this.gameObject.FindChild("Items").transform;

        foreach (BonusWheelItem item in this.wheelConfig.items) {
            itemAngle = Mathf.Deg2Rad * itemRotation;
            // Converts the angle to a point on a circle in the XZ plane; at 90° the item sits at
            // (0, itemY, itemDistanceFromCenter).
            itemX = this.itemDistanceFromCenter * Mathf.Cos(itemAngle);
            itemZ = this.itemDistanceFromCenter * Mathf.Sin(itemAngle);

            // Turns each item about the down axis by its own angle, so its facing follows its
            // place around the circle.
            rotation = Quaternion.AngleAxis(itemRotation, Vector3.down);

            itemObject = (GameObject) GameObject.Instantiate(this.itemPrefab);
            itemObject.transform.parent = itemsHolder;
            itemObject.transform.localPosition = new Vector3(itemX , this.itemY, itemZ);
            itemObject.transform.localRotation = rotation;

            BonusWheelItemUI itemUI = FindUI(item.itemType);

            // A fixed (90°, 90°) base rotation plus the per-type imageRotation added on the Y
            // angle.
            imageRotation = Quaternion.Euler(90f, 90f + itemUI.imageRotation, 0f);
            itemObject.FindChild("Image").renderer.material = itemUI.material;
            itemObject.FindChild("Image").transform.localRotation = imageRotation;
            itemObject.FindChild("Text").GetComponent<TextMesh>().text = item.amount + "x";

            itemObject.GetComponent<BonusWheelItemObj>().item = item;

            this.itemGameObjects.Add(itemObject.GetComponent<BonusWheelItemObj>());

            itemRotation += itemRotationStep;
        }
    }

    private void Update () {
    }

	public void StartSpinning() {
        // With float bounds, Random.Range returns a value from 5 to 6 inclusive.
        float spinDuration = UnityEngine.Random.Range(5f, 6f);

        spinStartTime = Time.time;
        this.spinDuration = spinDuration;
        this.spinEndTime = spinStartTime + this.spinDuration;
        currentSpeed = spinDuration;


        this.wheel.GetComponent<Spin>().enabled = true;

		this.isSpinning = true;

        // Wrapping DoSpin in ExtCoroutine keeps a handle that StopSpinning can abort.
        this.spinTask = new ExtCoroutine(DoSpin());
        this.spinTask.Start ();
    }

    private void StopSpinning() {
        if(this.spinTask != null) {
            this.spinTask.Abort();
            this.spinTask = null;
        }

        this.isSpinning = false;

        this.wheel.GetComponent<Spin>().enabled = false;

        // Raised after Spin is disabled, so the wheel has stopped turning when listeners call
        // GetSelectedItem.
        OnStoppedSpinning();
    }

    private IEnumerator DoSpin() {        
        float soundLength = spinSound.clip.length;

        while (true) {
            if (this.isSpinning) {
                // Time left until spinEndTime. t runs from 0 at the start to 1 at spinEndTime, so
                // spinCurve is sampled over 0 to 1.
                float deltaTime = spinEndTime - Time.time;
                float t = (Time.time - spinStartTime) / spinDuration;

                if (deltaTime > 0f) {
                    this.currentSpeed = this.spinCurve.Evaluate(t);
                    this.wheel.GetComponent<Spin>().rotationsPerSecond.y = this.currentSpeed;
                } else {
                    this.StopSpinning();
                }
            }

            spinSound.Play();
            // 12 ticks per rotation, but never more than one per clip length. E.g. 2 rps gives 24
            // ticks per second, capped at 10 for a 0.1 s clip. The wait never runs past the spin
            // end time.
            float ticksPerSecond = Mathf.Min(this.currentSpeed * 12f, 1f / soundLength);
            yield return new WaitForSeconds(Mathf.Min(1f / ticksPerSecond, Mathf.Max(spinEndTime - Time.time, 0f)));            
        }
    }

    public BonusWheelItem GetSelectedItem() {
        // int.MaxValue acts as an unreachable starting distance; the result is null only when
        // there are no item objects.
        float minDistance = int.MaxValue;
        BonusWheelItem selectedItem = null;

        foreach (BonusWheelItemObj itemObj in itemGameObjects) {
            float distance = Vector3.Distance(this.arrow.transform.position, itemObj.transform.position);
            if (distance < minDistance) {
                minDistance = distance;
                selectedItem = itemObj.item;
            }
        }

        return selectedItem;
    }
}
