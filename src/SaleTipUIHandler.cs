/*
 * Polls the store every half second to show a sale's remaining time and to open or close the
 * "SaleTip" tutorial message as an offer starts or ends.
 */
using UnityEngine;
using System.Collections;

public class SaleTipUIHandler : MonoBehaviour {
    
    bool tipShowed;

    public UILabel timeLabel;
    string leftStr;
    
    // Use this for initialization
    void Start () {
        StartCoroutine(CheckForSale());
        leftStr = Localization.Localize("tutorial_mainmenu_sale_left");
    }
    
    // Update is called once per frame
    void Update () {
      
    }

    IEnumerator CheckForSale() {
        
        // Nothing is read from the store until it reports ready; it is checked every 0.1 seconds.
        while(!TASingleton<StoreManager>.Instance.storeReady) {
            yield return new WaitForSeconds(0.1f);
        }

        // Unity's equality check becomes false once this component is destroyed, which ends the
        // loop.
        while(this != null) {

            ActiveSpecialOffer specialOffer = TASingleton<StoreManager>.Instance.ActiveSpecialOffer;
            bool isSpecialOfferActive = (specialOffer != null && specialOffer.IsActive());

            if(timeLabel != null && isSpecialOfferActive) {

                System.TimeSpan ts = specialOffer.GetRemainingTime();

                if(ts.Ticks > 0) {

                    // Example: 1.5 hours left prints "01h:30m" plus the suffix; 45 minutes 10
                    // seconds prints "45m:10s".
                    if(ts.TotalHours > 1) {
                        timeLabel.text = string.Format("{0:00h}:{1:00m} {2}" , System.Math.Floor(ts.TotalHours), ts.Minutes, leftStr);
                    } else {
                        timeLabel.text = string.Format("{0:00m}:{1:00s} {2}" , ts.Minutes, ts.Seconds, leftStr);
                    } 
                }
            }

            // The message is shown or ended only when the offer state changes, so tipShowed keeps
            // it from repeating.
            if(!tipShowed && isSpecialOfferActive) {
                TASingleton<TutorialManager>.Instance.ShowMessage("SaleTip");
                tipShowed = true;
            }
            else if(tipShowed && !isSpecialOfferActive) {
                TASingleton<TutorialManager>.Instance.EndMessage("SaleTip");
                tipShowed = false;
            }
            
            yield return new WaitForSeconds(0.5f);
        }
    }
}
