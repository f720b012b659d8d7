/*
 * Shows the end-of-day dialog with the finished day and the next day number in localized text, and
 * plays its sound whenever it is enabled.
 */
using UnityEngine;

public class DayCompletedDialog : MonoBehaviour
{
    private int completedDay;

    public void Show(int completedDay)
    {
        this.completedDay = completedDay;
        FillUI();
        this.GetComponent<GUIDialog>().ShowDialog();
    }

    void OnEnable()
    {
        this.GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// Refilling the labels after a localization change puts them in the new language.
    /// </summary>
    private void OnLocalization()
    {
        FillUI();
    }

    private void FillUI()
    {
        var title = gameObject.FindChild("Title").GetComponent<UILabel>();
        var nextDayLabel = gameObject.FindChild("NextDayLabel").GetComponent<UILabel>();
        C4Localization.LocalizeLabel(title, "gameover_day_complete_title", completedDay.ToString());
        // The next day is completedDay + 1, so finishing day 3 shows 3 in the title and 4 in the
        // message.
        C4Localization.LocalizeLabel(nextDayLabel, "gameover_day_complete_msg_3", (completedDay + 1).ToString());
    }
}
