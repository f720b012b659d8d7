/*
 * Shows an error dialog for a failed score submission. The retry button shows only for a plain
 * error. Retry shows the retry text, hides the button and asks ContestManager to submit again.
 * Close cancels the submission and closes the dialog.
 */
using UnityEngine;

public class ScoreSubmitErrorDialog : MonoBehaviour {
    public string errorMessage;
    public string noActiveRaceMessage;
    public string retryMessage;

    public UILabel label;
    public UIButton retryButton;

    private void Awake () {
        Utility.NGUIAttachOnclick ( gameObject , OnClick );
    }

    /// <summary>
    /// Dispatches on the clicked child's name, so the button objects must be named RetryButton and
    /// CloseButton.
    /// </summary>
    private void OnClick ( GameObject go ) {
        switch ( go.name ) {
            case "RetryButton":
            C4Localization.LocalizeLabel ( label , retryMessage );
            retryButton.gameObject.SetActive ( false );
            TASingleton<ContestManager>.Instance.RetryScoreSubmit ();
            break;
            case "CloseButton":
            TASingleton<ContestManager>.Instance.CancelScoreSubmit ();
            GetComponent < GUIDialog > ().CloseDialog ();
            break;
        }
    }

    public void ShowErrorMessage () {
        retryButton.gameObject.SetActive ( true );
        C4Localization.LocalizeLabel ( label , errorMessage );
        // Opens the dialog only if it is not already active, so a repeated error just updates the
        // text.
        if ( !gameObject.activeSelf ) {
            GetComponent<GUIDialog>().ShowDialog();
        }
    }

    public void ShowRaceOverMessage () {
        retryButton.gameObject.SetActive ( false );
        C4Localization.LocalizeLabel ( label , noActiveRaceMessage );
        if ( !gameObject.activeSelf ) {
            GetComponent<GUIDialog>().ShowDialog();
        }
    }
}
