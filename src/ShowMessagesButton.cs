/*
 * Drives a messages button. A once-per-second poll of the message manager shows or hides the count
 * badge and raises or ends a gift tip. The first time unread messages exist with auto-open on, it
 * flies an envelope and opens the dialog by sending itself OnClick. Awake caches the child objects
 * that every later step uses, so children with those names must exist. The envelope plays at most
 * once per component, because playedOpenEnvelope is never cleared.
 */
using UnityEngine;

public class ShowMessagesButton : MonoBehaviour {

	private UILabel countLabel;
	private GameObject countBG;
	private GameObject flyEnvelope;
	private UITweener[] tweeners;
	private bool playedOpenEnvelope;
	private bool showedGiftTip;

	void Awake() {
		countLabel = gameObject.FindChild("CountLabel").GetComponent<UILabel>();
		countBG = gameObject.FindChild("CountBG");
		flyEnvelope = gameObject.FindChild("FlyEnvelope");
		tweeners = flyEnvelope.GetComponents<UITweener>();
	}

	void Start() {
		// Update messages
		if (TASingleton<FacebookManager>.Instance.IsLoggedIn()) {
			TASingleton<FacebookManager>.Instance.CheckForIncomingMessages();
		}
		
		// The first check runs at once.
		CheckNewMessages();
	}
	
	void OnEnable() {
		// Repeats start after one second, every second, until OnDisable cancels them; OnEnable
		// runs before Start, and again each time the button is shown.
		InvokeRepeating("CheckNewMessages", 1.0f, 1.0f);
	}
	
	void CheckNewMessages() {
		int messageCount = TASingleton<MessageManager>.Instance.GetNewMessagesCount();
		
		bool messagesExist = messageCount > 0;
		
		countBG.SetActive(messagesExist);
		countLabel.gameObject.SetActive(messagesExist);
		
		// A gift is a new-or-unexecuted coin or gem bonus message. showedGiftTip stops the tip
		// being re-shown every second, and it clears once no gift remains, so a later gift shows
		// the tip again.
		if(TASingleton<MessageManager>.Instance.FindFirstMessage(m => m.IsNewOrUnexecuted() && (m is CoinBonusUserMessage || m is GemBonusUserMessage)) != null) {
			//we have a gift message
			
			if(!showedGiftTip) {
				showedGiftTip = true;
				TASingleton<TutorialManager>.Instance.ShowMessage("GiftMessageTip");	
			}
			
		}
		else {
			showedGiftTip = false;
			TASingleton<TutorialManager>.Instance.EndMessage("GiftMessageTip");
		}
		
		if (messagesExist) {
			countLabel.text = messageCount.ToString();
			
			if (!playedOpenEnvelope && TASingleton<MessageManager>.Instance.autoOpenWindow && TASingleton<MessageManager>.Instance.GetUnreadMessagesCount() > 0) {
				playedOpenEnvelope = true;
				NGUITools.SetActive(flyEnvelope, true);
				// The 0.8 s delay lets the envelope fly before the dialog opens, and HideEnvelope
				// follows 0.5 s after that.
				Invoke("OpenMessagesDialog", 0.8f);
				// Only tweens in group 2 play, so other tweens on the envelope are left alone.
				foreach (UITweener tween in tweeners) {
					if (tween.tweenGroup == 2) {
						tween.Play(true);
					}
				}
			}
		}	
	}

	void OpenMessagesDialog() {
		SendMessage("OnClick");
		Invoke("HideEnvelope", 0.5f);
	}
	
	void HideEnvelope() {
		NGUITools.SetActive(flyEnvelope, false);
	}

	void OnDisable() {
		CancelInvoke("CheckNewMessages");
	}
	
}
