/*
 * Shows a dialog for a reached contest goal. Show stores the goal, fills the labels and opens the
 * GUIDialog. OnLocalize refills the labels when the language changes, and enabling the object
 * plays its audio.
 */
using UnityEngine;

public class GoalAchievedDialog : MonoBehaviour {

    public ContestGoal goal;
    public UILabel subtitleLabel;
    public GameObject prizePanel;
    public UILabel playerNameLabel;
	
	public void Show(ContestGoal achievedGoal) {
		this.goal = achievedGoal;
		FillUI();
		GetComponent<GUIDialog>().ShowDialog(true);
	}
	
	void OnEnable() {
		GetComponent<AudioSource>().Play();
	}
	
	void OnLocalize() {
		FillUI();	
	}

	void FillUI() {
		// The goal index is zero-based, so the first goal reads as 1 of GetGoalCount().
		int goalAchievedNumber = TASingleton<ContestManager>.Instance.FindGoalIndex(goal) + 1;
		C4Localization.LocalizeLabel(subtitleLabel, "weeklyrace_winner_msg", 
			new string[]{goalAchievedNumber.ToString(), TASingleton<ContestManager>.Instance.GetGoalCount().ToString()});

        string playerNickname = TASingleton<ProfileManager>.Instance.GetFirstName();
        // Falls back to the display name when no first name is set.
        if(string.IsNullOrEmpty(playerNickname)){
            playerNickname = TASingleton<ProfileManager>.Instance.GetDisplayName();
        }
		playerNameLabel.text = playerNickname;
		
		C4Localization.LocalizeLabel(prizePanel.FindChild("PrizeName").GetComponent<UILabel>(), goal.prize.prizeName);
		
		int numPrizeWidgetsOnPanel = prizePanel.transform.childCount;
		PrizeItem[] itemsPrized = goal.prize.items;
        for(int i=0;i<numPrizeWidgetsOnPanel;i++){
			GameObject prizeWidget = prizePanel.transform.GetChild(i).gameObject;
			if(prizeWidget.name.StartsWith("PrizeItem")){
				// A child named PrizeItem plus a number shows the prize at that index, so
				// PrizeItem2 is hidden when there are only two prizes. Children with other names
				// are left untouched.
				int prizeIndex = int.Parse( prizeWidget.name.Substring("PrizeItem".Length) );
				if(prizeIndex<itemsPrized.Length){ // ensures we will see all the prizes
					prizeWidget.SetActive(true);
					prizeWidget.FindChild("CountLabel").GetComponent<UILabel>().text = itemsPrized[prizeIndex].amount.ToString();
					prizeWidget.FindChild("ItemImage").GetComponent<UISprite>().spriteName = TASingleton<ContestManager>.Instance.GetPrizeProvider(itemsPrized[prizeIndex]).GetSpriteName(itemsPrized[prizeIndex]);
				}else{
					prizeWidget.SetActive(false);
				}
			}
		}
	}
}
