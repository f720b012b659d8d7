/*
 * Opens the info dialog, logs the view to Analytics and writes the localized game version into its
 * label, refilling it when the language changes.
 */
using UnityEngine;

public class InfoDialog : GUIDialog {
	public UILabel versionLabel;
	
	public override void ShowDialog(bool showEffect = true) {
		base.ShowDialog(showEffect);
        Analytics.InfoViewed();
		FillInfo();
	}
	
	void FillInfo() {
		C4Localization.LocalizeLabel(versionLabel, "gameinfo_version", new string[]{TASingleton<GameSettings>.Instance.GameVersion});
	}
	
	public override void CloseDialog(bool showEffect = true)
	{
		base.CloseDialog(showEffect);
	}
	
	void OnLocalize() {
		FillInfo();
	}
}
