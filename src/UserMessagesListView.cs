/*
 * Rebuilds a grid of message rows from a list, skipping messages dated in the future and stopping
 * at maxEntries.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserMessagesListView : MonoBehaviour {

	public int maxEntries;
	public GameObject entryPrefab;
	
	void Awake() {
		
	}
	
	void Update() {
		
	}
	
	public void ClearTable() {
		UIGrid grid = gameObject.GetComponent<UIGrid>();

		foreach (Transform childTransform in grid.transform) {
			Destroy(childTransform.gameObject);
		}
	}
	
	public void FillTable(IList<UserMessage> messages) {
		ClearTable();
		
		int numEntries = 0;
		var now = System.DateTime.Now;
		// Walks from the end of the list. With 10 messages and maxEntries 3, indexes 9, 8 and 7
		// are shown, unless one of them is future-dated.
		for (var i = messages.Count-1; i >= 0; i--) {
			var message = messages[i];
			
			if(message.time > now) {
				continue;
			}

			var entry = NGUITools.AddChild(gameObject, entryPrefab).GetComponent<UserMessageEntry>();
			entry.message = message;
			entry.UpdateUI();
			
			numEntries++;
			// The check runs after adding a row, so a maxEntries of 0 or less still yields one
			// row.
			if (numEntries >= maxEntries) {
				break;
			}
		}
		
		UIGrid grid = gameObject.GetComponent<UIGrid>();
		grid.repositionNow = true;
	}
}
