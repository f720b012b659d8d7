/*
 * GUIDialog subclass with a name input and label.
 */
using UnityEngine;

public class PlayerNameDialog : GUIDialog {
	public UIInput input;
	
	public UILabel nameLabel;
	
	public override void ShowDialog (bool showEffect = true)
	{
		base.ShowDialog (showEffect);
	}
}
