/*
 * Defines the kinds of inbox messages and what each one does when its action runs. The base class
 * holds the stored fields and decides whether a message still needs attention, from isNew and
 * whether an action exists. Subclasses supply the action, its text key and the sprite name. Coin
 * and gem bonus messages pack their amount and reason into one additional data string, which
 * MessageManager writes out and hands back through SetAdditionalData on load.
 */
using System;
using UnityEngine;


public abstract class UserMessage
{
	public int messageId;
	public string formattedText;
	public string textKey;
	public string[] textParams;
	public bool isNew;
	public bool isActionExecuted;
	public string serverId;
	public DateTime time;
	
	protected UserMessage()
	{
	}
	
	public abstract void ExecuteAction();
	public abstract string GetActionText();
	public abstract string GetSpriteName();
	
	public virtual bool HasAction()
	{
		// A null action text means no action, so SimpleUserMessage and TrickOrTreatMessage count
		// as pending only while new.
		return GetActionText() != null;
	}
	
	public virtual bool IsOneTimeAction()
	{
		return true;
	}
	
	public virtual bool IsNewOrUnexecuted()
	{
		// && binds tighter than ||, so this reads as: new, or has an action that hasn't run yet.
		return isNew || HasAction() && !isActionExecuted;
	}
	
	public virtual string GetAdditionalData()
	{
		return null;
	}
	 
	public virtual void SetAdditionalData(string additionalData)
	{
	}
	
	public virtual bool ShouldLocalizeTextParams()
	{
		return false;
	}
}


public class SimpleUserMessage : UserMessage
{
	public SimpleUserMessage()
	{
	}
	
	public override void ExecuteAction()
	{
	}
	
	public override string GetActionText()
	{
		return null;
	}
	
	public override string GetSpriteName()
	{
		return "msg_simple";
	}
}

public class ProfileMessage : UserMessage
{
	public ProfileMessage()
	{
	}
	
	public override void ExecuteAction()
	{
		// Marks every message read, which also saves the profile, before switching screens.
		TASingleton<MessageManager>.Instance.MarkAllAsRead();
		TASingleton<GameDirector>.Instance.GoStats();
	}
	
	public override string GetActionText()
	{
		return "messages_edit_profile";
	}
	
	public override string GetSpriteName()
	{
		return "msg_profile";
	}
}

public class BonusWheelUserMessage : UserMessage
{
	public BonusWheelUserMessage()
	{
	}
	
	public override void ExecuteAction()
	{
		TASingleton<MessageManager>.Instance.MarkAllAsRead();
		TASingleton<GameDirector>.Instance.GoBonusScene();
	}
	
	public override string GetActionText()
	{
		return "messages_spin_wheel";
	}
	
	public override string GetSpriteName()
	{
		return "msg_bonus_wheel";
	}
}

public class SpecialSaleUserMessage : UserMessage
{
	public SpecialSaleUserMessage()
	{
	}
	
	public override void ExecuteAction()
	{
		TASingleton<MessageManager>.Instance.MarkAllAsRead();
		TASingleton<GameDirector>.Instance.GoStore("SaleUserMessage");
	}
	
	public override string GetActionText()
	{
		return "messages_to_store";
	}
	
	public override bool IsOneTimeAction()
	{
		// Marks the sale action as reusable, where the base default is true.
		return false;
	}
	
	public override bool IsNewOrUnexecuted()
	{
		// Counts only while new, so an unused store action does not keep the sale pending.
		return isNew;
	}
	
	public override string GetSpriteName()
	{
		return "msg_sale";
	}
	
	public override bool ShouldLocalizeTextParams()
	{
		return true;
	}
}

public class CoinBonusUserMessage : UserMessage
{
	public string reason;
	/// <summary>
	/// Default amount, kept when no additional data is restored.
	/// </summary>
	public int coins = 100;
	
	public CoinBonusUserMessage()
	{
	}
	
	public override void ExecuteAction()
	{
		TASingleton<SoundManager>.Instance.PlayCollectAwardSound();
		// Credits the coins and saves; isActionExecuted is not set here.
		TASingleton<BalanceManager>.Instance.IncCoins(coins);
		TASingleton<PlayerController>.Instance.SaveMyProfile();
		Analytics.CoinBonusCollected(reason);
	}
	
	public override string GetActionText()
	{
		return "general_collect";
	}
	
	public override string GetSpriteName()
	{
		return "msg_bonus_coins";
	}
	
	public override string GetAdditionalData()
	{
		if (reason != null) {
			// Packs the data as amount, or amount,reason: 250 with reason daily gives 250,daily.
			return coins + "," + reason;
		} else {
			return coins.ToString();
		}
	}
	
	public override void SetAdditionalData(string additionalData)
	{
		if (!String.IsNullOrEmpty(additionalData)) {
			string[] params0 = additionalData.Split(new char[]{','});
			// The part before the first comma must be an integer, or Int32.Parse throws. Without a
			// comma, reason becomes null.
			coins = Int32.Parse(params0[0]);
			if (params0.Length > 1) {
				reason = params0[1];
			} else {
				reason = null;
			}
			
		}
	}
}

public class GemBonusUserMessage : UserMessage
{
	public string reason;
	/// <summary>
	/// Default gem amount, kept when no additional data is restored; the format matches
	/// CoinBonusUserMessage.
	/// </summary>
	public int gems = 1;
		
	public GemBonusUserMessage()
	{
	}
	
	public override void ExecuteAction()
	{
		TASingleton<SoundManager>.Instance.PlayCollectAwardSound();
		TASingleton<BalanceManager>.Instance.IncGems(gems);
		TASingleton<PlayerController>.Instance.SaveMyProfile();
		Analytics.GemBonusCollected(reason);
	}
	
	public override string GetActionText()
	{
		return "general_collect";
	}
	
	public override string GetSpriteName()
	{
		return "msg_bonus_gems";
	}
	
	public override string GetAdditionalData()
	{
		if (reason != null) {
			return gems + "," + reason;
		} else {
			return gems.ToString();
		}
	}
	
	public override void SetAdditionalData(string additionalData)
	{
		if (!String.IsNullOrEmpty(additionalData)) {
			string[] params0 = additionalData.Split(new char[]{','});
			gems = Int32.Parse(params0[0]);
			if (params0.Length > 1) {
				reason = params0[1];
			} else {
				reason = null;
			}
		}
	}
	
}

public class TrickOrTreatMessage : UserMessage
{
	
	public TrickOrTreatMessage()
	{
	}
		
	public override void ExecuteAction()
	{
	}
	
	public override string GetActionText()
	{
		return null;
	}
	
	public override string GetSpriteName()
	{
		return "msg_trick_or_treat";
	}
}
