/*
 * Runs a reusable message box. ShowMessage fills it and opens it, SetMessage changes the text of a
 * box that is already open, and ShowConfirmation opens it with an OK action. All three pass
 * through InternalSet. The icon and the OK action decide which buttons appear and whether the wait
 * clock animates.
 */
using System;

using UnityEngine;

	public class MessageDialog : MonoBehaviour {
		public const string SUCCESS_ICON = "success_icon";
		
		public const string FAILED_ICON = "failed_icon";

		public const string WAIT_ICON = "clock";
	
		public UILabel titleLabel;
		public UILabel messageLabel;
		public UISprite iconSprite;
	
		public DialogCloseButton closeButton;
		public DialogActionButton okButton;
		public DialogActionButton cancelButton;
	
		public void ShowMessage(string title, string message, string icon, bool showEffect = true, Action onCloseAction = null , params string[] msgParams)
		{	
			InternalSet ( title , message , icon , null , onCloseAction , msgParams);
			// Without the open effect the scale is set to one directly, so the box is not left at
			// a partial tween scale.
			if ( !showEffect ) {
				transform.localScale = Vector3.one;
			}
			GetComponent<GUIDialog>().ShowDialog(showEffect);
		}
	
		public void SetMessage(string title, string message, string icon, Action onCloseAction = null , params string[] msgParams) {
			InternalSet(title, message, icon, null, onCloseAction , msgParams);
		}
	
		/// <summary>
		/// A confirmation has no icon and no close action. InternalSet then wires Cancel to hide
		/// the box and hides the close button.
		/// </summary>
		public void ShowConfirmation(string title, string message, Action okAction, bool showEffect = true) {
			InternalSet(title, message, null, okAction, null);
			GetComponent<GUIDialog>().ShowDialog(showEffect);
		}
	
		private void CancelAction () {
			HideMessage();
		}

		private void InternalSet(string title, string message, string icon, Action okAction, Action closeButtonAction, params string[] msgParams) {

			// The same msgParams fill both the title and the message.
			C4Localization.LocalizeLabel ( titleLabel, title, msgParams );

			C4Localization.LocalizeLabel ( messageLabel, message, msgParams );
		
			
			
			iconSprite.spriteName = icon;
			okButton.Action = okAction;
			// Cancel does something only when there is an OK action. A plain message leaves Cancel
			// with no action.
			if (okAction != null) {
				cancelButton.Action = CancelAction;
			} else {
				cancelButton.Action = null;
			}
			
			// Animate the clock icon if its used for waiting
			TweenAlpha tween = iconSprite.GetComponent<TweenAlpha>();
			iconSprite.alpha = 1f;
			// A null icon hides the icon sprite. Alpha is reset to 1 first, so a half-faded wait
			// clock does not carry over.
			iconSprite.gameObject.SetActive(icon != null);
			if(icon == WAIT_ICON)
			{
				tween.Reset();
				tween.enabled = true;
			}
			else 
			{
				tween.enabled = false;
			}
			
			// Set close button
			closeButton.closeAction = closeButtonAction;
			// The close button is hidden while waiting and for confirmations. Example: WAIT_ICON
			// with no OK action shows no close button, so the box closes only through code.
			closeButton.gameObject.SetActive(icon != WAIT_ICON && okAction == null);
		}
	
		public void HideMessage(bool showEffect = true) {
			GetComponent<GUIDialog>().CloseDialog(showEffect);
		}
	}
