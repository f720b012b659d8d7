/*
 * Renders one message row from the message field: text, colour, done markers, icon, new marker,
 * relative time and action button. UpdateUI needs message set first. UserMessagesListView calls it
 * when the row is created, and UserMessageActionButton calls it again after an action runs.
 */
using System;
using UnityEngine;

public class UserMessageEntry : MonoBehaviour {
	
	public Color newMessageColor;
	public Color oldMessageColor;
	public UserMessage message;

	public void UpdateUI() {
		var entry = gameObject;
		
		entry.transform.localScale = new Vector3(1f, 1f, 1f);
		entry.layer = gameObject.gameObject.layer;
		
		// Messages without a text key show preformatted text. Otherwise the key is localized with
		// its params, and each param is localized first when the message asks for it.
		if(string.IsNullOrEmpty(message.textKey)) {
			entry.FindChild("MessageText").GetComponent<UILabel>().text = message.formattedText;		
		}
		else {
			string[] localizeParams;
			
			if(message.ShouldLocalizeTextParams()) {
	
				localizeParams = new string[message.textParams.Length];
				
				int i = 0;
				foreach(string textParam in message.textParams) {
					localizeParams[i++] = Localization.Localize(textParam);	
				}
				
			}
			else {
				localizeParams = message.textParams;	
			}

			C4Localization.LocalizeLabel(entry.FindChild("MessageText").GetComponent<UILabel>(), message.textKey, localizeParams);
		}
		
		// The text is highlighted while the message is new, or while it has an action not yet
		// executed.
		entry.FindChild("MessageText").GetComponent<UILabel>().color = (message.isNew || (message.HasAction() && !message.isActionExecuted)) ? newMessageColor : oldMessageColor;
		// Done markers show only for executed one-time actions.
		entry.FindChild("DoneInd").SetActive(message.HasAction() && message.isActionExecuted && message.IsOneTimeAction());
		entry.FindChild("DoneText").SetActive(message.HasAction() && message.isActionExecuted && message.IsOneTimeAction());
		
		C4Localization.LocalizeLabel(entry.FindChild("DoneText").GetComponent<UILabel>(), "general_done");
		
		entry.FindChild("MessageIcon").GetComponent<UISprite>().spriteName = message.GetSpriteName();
		
		entry.FindChild("NewInd").SetActive(message.isNew);
		
		UILabel time = entry.FindChild("TimeLabel").GetComponent<UILabel>();
		
		if(message.time.Date == DateTime.Today) {
			C4Localization.LocalizeLabel(time, "messages_today", new string[] { message.time.ToShortTimeString() });
		}
		else {
			// Counts whole calendar days between the dates, so a message from 23:59 yesterday
			// reads as yesterday at 00:01.
			int daysAgo = Mathf.RoundToInt((float)DateTime.Today.Subtract(message.time.Date).TotalDays);
			
			if(daysAgo == 1) {
				C4Localization.LocalizeLabel(time, "messages_yesterday", new string[] { message.time.ToShortTimeString() });
			}
			else {
				C4Localization.LocalizeLabel(time, "messages_x_days_ago", new string[] { daysAgo.ToString() });
			}
		}
		
		GameObject actionButton = entry.FindChild("ActionButton");
		
		if (message.HasAction()) {
			C4Localization.LocalizeLabel(actionButton.FindChild("ActionLabel").GetComponent<UILabel>(), message.GetActionText());
			
			actionButton.GetComponent<UserMessageActionButton>().userMessage = message;
			actionButton.GetComponent<UserMessageActionButton>().entry = this;
			// Hidden once a one-time action has run, while repeatable actions keep their button.
			actionButton.SetActive(!message.isActionExecuted || !message.IsOneTimeAction());
		}
		else {
			actionButton.SetActive(false);
		}
		
	}
}
