/*
 * Opening the dialog logs the view and fills the list with the manager's sorted messages. Closing
 * marks every message read after the base close runs.
 */
using UnityEngine;

public class UserMessagesDialog : GUIDialog {

	public UserMessagesListView listView;

	public override void ShowDialog(bool showEffect = true) {
		base.ShowDialog(showEffect);
		
		Analytics.MessagesViewed();
		
		FillTable();
	}

	private void FillTable() {
		listView.FillTable(TASingleton<MessageManager>.Instance.GetSortedUserMessages());
	}
	
	public override void CloseDialog(bool showEffect = true) {
		base.CloseDialog(showEffect);
		TASingleton<MessageManager>.Instance.MarkAllAsRead();
	}
}
