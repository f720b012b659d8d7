/*
 * On click, marks the attached message executed, runs its action, logs the message type and
 * redraws the owning entry. UserMessageEntry assigns both fields.
 */
using UnityEngine;

public class UserMessageActionButton : MonoBehaviour {

	public UserMessage userMessage;
	public UserMessageEntry entry;

	void OnClick() {
		if (userMessage != null) {
			userMessage.isActionExecuted = true;
			userMessage.ExecuteAction();
			
			Analytics.MessageActionExecuted(userMessage.GetType().Name);
			
			// Update entry ui
			entry.UpdateUI();
		}
	}
}
