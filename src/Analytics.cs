/*
 * Converts gameplay, store, social and ad occurrences into string event ids and hands them to
 * GA.API.Design.NewEvent, or to GA.API.Business.NewEvent for real-money coin packs. Ids are built
 * by joining fixed prefixes and caller values with colons. Many ids also end with the current
 * stage, which GetStageAsString reads from GA.SettingsGA.CustomArea. SetCurrentLevel and
 * ClearCurrentLevel pass values to SetCustomArea, so SetCurrentLevel should run before any
 * stage-tagged event. Empty store offers, store reasons and bonus reasons are replaced with fixed
 * words, so those ids never have an empty segment.
 */
using UnityEngine;

public static class Analytics
{
	
	/// <summary>
	/// Left-pads the custom area with zeros to three characters, so "7" becomes "007" and "12"
	/// becomes "012". Strings of three or more characters are returned unchanged. Ids built from it
	/// therefore line up when sorted as text.
	/// </summary>
	private static string GetStageAsString ()
	{
		return GA.SettingsGA.CustomArea.PadLeft(3, '0');
	}

		
	#region Tracking
	
	// Design
	
	public static string Apps_Flyer_Key = "YOUR_APPSFLYER_DEV_KEY";		// Apps Flyer Key
	public static string Apps_Flyer_AppleID = "YOUR_APPSFLYER_APP_ID";					// Apps Flyer Apple ID
	
	
	public static void SetCurrentLevel(string level)
	{
		// Any later stage-tagged event, such as StageStart or Total:XP, is suffixed with this
		// level after padding.
		GA.SettingsGA.SetCustomArea(level);
	}
	
	public static void ClearCurrentLevel(string level)
	{
		// Passes an empty string to SetCustomArea whatever the level argument is.
		GA.SettingsGA.SetCustomArea(string.Empty);
	}
	
	public static void AppStart ()
	{
		GA.API.Design.NewEvent( "StartApp" );		
	}
	
	public static void StartupDuration ( float duration )
	{
		// The duration is sent as the event's numeric value, not as part of the id.
		GA.API.Design.NewEvent( "StartupTime", duration );
	}
	
	public static void AppExit ()
	{
		GA.API.Design.NewEvent( "ExitApp" );
	}
	
	public static void LoadedScene ( string sceneName )
	{
		GA.API.Design.NewEvent( "LoadScene:" + sceneName );
	}
		
	public static void FirstGameInSession()
	{
		// The id is tagged with the stage, for example "FirstGameInSession:007".
		GA.API.Design.NewEvent( "FirstGameInSession:" + GetStageAsString() );
	}
	
	public static void GameStart ()
	{
		// Sends a plain GameStart, then a stage-tagged StageStart. GameStartFirstAttempt sends the
		// same GameStart but uses StageStartFirstTime as its second id.
		GA.API.Design.NewEvent( "GameStart" );
		GA.API.Design.NewEvent( "StageStart:" + GetStageAsString() );
	}
	
	public static void GameStartFirstAttempt()
	{
		GA.API.Design.NewEvent( "GameStart" );
		GA.API.Design.NewEvent( "StageStartFirstTime:" + GetStageAsString() );
	}
	
	public static void GameExit ()
	{
		GA.API.Design.NewEvent( "GameExit" );
	}
	
	public static void UsedWeapon ( string weapon, Vector3 location )
	{
		// The location vector is passed along with the event, so the weapon use is recorded at a
		// position.
		GA.API.Design.NewEvent( "UseWeapon:" + weapon, location );
	}
	
	public static void PurchasedCar ( string carModel )
	{
		GA.API.Design.NewEvent( "PurchaseCar:" + carModel );
	}
	
	public static void SelectedCar ( string carModel, string material )
	{
		// Model and material are joined with a double underscore, for example
		// "SelectCar:Sedan__Red".
		GA.API.Design.NewEvent( "SelectCar:" + carModel + "__" + material );
	}
	
	
	public static void PurchasedVirtualItem ( string itemName, float newTotalAmount )
	{
		// The new total is the event value, so each purchase records the balance after buying.
		GA.API.Design.NewEvent( "PurchaseItem:" + itemName, newTotalAmount );
	}
	public static void EarlyUnlock ( string itemName, int rank )
	{
		GA.API.Design.NewEvent( "EarlyUnlock:" + itemName, rank );
	}
	
	private static string GetStoreOfferText ( string offerId )
	{
		// Null or empty offers become "DefaultOffer", which keeps the colon-separated id at a
		// fixed number of segments.
		return ( ( string.IsNullOrEmpty ( offerId ) ) ? "DefaultOffer" : offerId );
	}

	private static string GetStoreEnteringReasonText ( string reason )
	{
		// Null or empty reasons become "UnknownReason", for the same fixed segment layout.
		return ( ( string.IsNullOrEmpty ( reason ) ) ? "UnknownReason" : reason );
	}

	public static void PurchasedCoinPack ( string packName, string realMoneyCurrency, float realMoneyAmount, string offerId, string reason )
	{
		// The id is offer, pack and reason, for example a null offer, pack "Small" and reason ""
		// give "PurchaseCoinPack:DefaultOffer:Small:UnknownReason". The amount is sent in
		// hundredths as an integer, so 1.99 becomes RoundToInt(199.0) = 199.
		GA.API.Business.NewEvent ( "PurchaseCoinPack:" + GetStoreOfferText ( offerId ) + ":" + packName + ":" + GetStoreEnteringReasonText ( reason ), realMoneyCurrency, Mathf.RoundToInt ( realMoneyAmount * 100.0f ) );
	}

	public static void EnteredStore ( string currentOfferId, string reason )
	{
		// Uses the same offer and reason defaults as PurchasedCoinPack, so store-entry ids and
		// purchase ids share their values.
		GA.API.Design.NewEvent ( "StoreEntered:" + GetStoreOfferText ( currentOfferId ) + ":" + GetStoreEnteringReasonText ( reason ) );
	}

	public static void StageCompleted ()
	{
		// Sends a plain CompleteStage, then a stage-tagged success id such as
		// "StageEnd:Success:007". StageFailed mirrors this with Failure.
		GA.API.Design.NewEvent( "CompleteStage" );
		GA.API.Design.NewEvent( "StageEnd:Success:" + GetStageAsString() );
	}
	
	public static void TutorialCompleted()
	{
		GA.API.Design.NewEvent( "TutorialCompleted" );
	}
	
	public static void StageFailed ()
	{
		GA.API.Design.NewEvent( "FailedStage" );
		GA.API.Design.NewEvent( "StageEnd:Failure:" + GetStageAsString() );
	}
	
	public static void GameXP ( int xp )
	{
		GA.API.Design.NewEvent( "Score:XP", xp );
	}
	
	public static void GameEnemiesKilled ( int enemiesKilled )
	{
		GA.API.Design.NewEvent( "Score:Killed", enemiesKilled );
	}

	public static void GameDistance ( int distance )
	{
		GA.API.Design.NewEvent( "Score:Distance", distance );
	}

	public static void GameCoins ( int coins )
	{
		GA.API.Design.NewEvent( "Score:Coins:", coins );
	}

	public static void GameHealth ( int health )
	{
		GA.API.Design.NewEvent( "Score:Health", health );
	}

	public static void TotalXP ( int xp )
	{
		// Stage-tagged, so totals are grouped per stage, for example "Total:XP:003" with the XP as
		// value.
		GA.API.Design.NewEvent( "Total:XP:" + GetStageAsString(), xp );
	}
	
	
	public static void TotalCoins ( int coins )
	{
		GA.API.Design.NewEvent( "Total:Coins:" + GetStageAsString(), coins );
	}
	
	public static void RankPromoted ( int newRank )
	{
		// Sends the rank both as a value under one fixed id and as part of a second id, such as
		// "RankUp:5".
		GA.API.Design.NewEvent( "PromoteRank", newRank );
		GA.API.Design.NewEvent( "RankUp:" + newRank );
		// Reaching exactly rank 2 also calls UserReachedQualityTreshold. Skipping straight past 2
		// does not.
		if ( newRank == 2 )
		{
			UserReachedQualityTreshold ();
		}
	}

	public static void InvitedFacebookFriends ()
	{
		GA.API.Design.NewEvent( "InviteFriends" );
	}
	
	public static void MessageActionExecuted ( string messageType )
	{
		GA.API.Design.NewEvent( "MessageAction:" + messageType );
	}
	
	// Progression
	
	public static void MessagesViewed ()
	{
		GA.API.Design.NewEvent( "ViewMessages" );
	}
	
	public static void LeaderboardViewed ()
	{
		GA.API.Design.NewEvent( "ViewLeaderboard" );
	}
	
	public static void InfoViewed ()
	{
		GA.API.Design.NewEvent( "ViewInfo" );
	}
	
	public static void ChangedPlayerName()
	{
		GA.API.Design.NewEvent( "ChangeName" );
	}
	
	public static void SpecialAttacksUsedOnSuccess ( int count )
	{
		// The success and failure variants differ only in the middle segment. Both are
		// stage-tagged, with the count as value.
		GA.API.Design.NewEvent( "SpecialAttacksUsed:Success:" + GetStageAsString(), count );
	}
	
	public static void SpecialAttacksUsedOnFailure ( int count )
	{
		GA.API.Design.NewEvent( "SpecialAttacksUsed:Failure:" + GetStageAsString(), count );
	}
	
	public static void StageProfitOnSuccess ( int profit )
	{
		GA.API.Design.NewEvent( "StageProfit:Success:" + GetStageAsString(), profit );
	}
	
	public static void StageProfitOnFailure ( int profit )
	{
		GA.API.Design.NewEvent( "StageProfit:Failure:" + GetStageAsString(), profit );
	}
	
	public static void StageCompletedWithoutUpgrades ( int stage )
	{
		// Here the stage number is the event value, not a suffix of the id.
		GA.API.Design.NewEvent( "NonUpgradedStageSuccess", stage );
	}
	
	public static void StageAttemptsUntilCompleted ( int attempts )
	{
		GA.API.Design.NewEvent( "StageAttempts:Success", attempts );
	}
	
	public static void StageAttemptsStillFailing ( int attempts )
	{
		GA.API.Design.NewEvent( "StageAttempts:Failed", attempts );
		// The first failure of a stage also sends a stage-tagged StageFirstFailure. Later failures
		// send only the attempt count.
		if (attempts == 1)
		{
			GA.API.Design.NewEvent( "StageFirstFailure:" + GetStageAsString()  );
		}
	}
	
	// Error
	
	public static void MemoryWarning ( int amount )
	{
		GA.API.Design.NewEvent( "MemoryWarning", amount );
	}
	
	public static void FacebookConnectionFailed ( string reason )
	{
		GA.API.Design.NewEvent( "FacebookConnectionFailed:" + reason );
	}
	
	public static void ConnectedToFacebook ()
	{
		GA.API.Design.NewEvent( "ConnectToFacebook" );
	}
	
	public static void UserReachedQualityTreshold()
	{
	}

	public static void TrickSent ( string trick )
	{
		GA.API.Design.NewEvent ( "SentTrick:" + trick );
	}

	public static void TreatSent ( string treat )
	{
		GA.API.Design.NewEvent ( "SentTreat:" + treat );
	}

	public static void ContestGoalAchieved ( int goalIndex )
	{
		GA.API.Design.NewEvent ( "ContestGoalAchieved:" + goalIndex );
	}

	
	public static void CoinBonusAwarded ( string reason )
	{
		// Sanity
		reason = ( ( string.IsNullOrEmpty( reason ) ) ? "unknown" : reason );
		
		// After the replacement above, a null reason produces "CoinBonusAwarded:unknown" rather
		// than an id ending in a colon.
		GA.API.Design.NewEvent ( "CoinBonusAwarded:" + reason );
	}
		
	public static void CoinBonusCollected ( string reason )
	{
		// Sanity
		reason = ( ( string.IsNullOrEmpty( reason ) ) ? "unknown" : reason );
		
		GA.API.Design.NewEvent ( "CoinBonusCollected:" + reason );
	}

	public static void GemBonusCollected ( string reason )
	{
		// Sanity
		reason = ( ( string.IsNullOrEmpty( reason ) ) ? "unknown" : reason );
		
		GA.API.Design.NewEvent ( "GemBonusCollected:" + reason );
	}

	public static void AmbushCompletionAttackCount ( int attacks )
	{
		GA.API.Design.NewEvent ( "Ambush:Completion:AttackCount", attacks );
	}

	public static void AmbushCompletionHitCount ( int hits )
	{
		GA.API.Design.NewEvent ( "Ambush:Completion:HitCount", hits );
	}

	public static void AmbushFailureAttackCount ( int attacks )
	{
		GA.API.Design.NewEvent ( "Ambush:Failure:AttackCount", attacks );
	}

	public static void AmbushFailureHitCount ( int hits )
	{
		GA.API.Design.NewEvent ( "Ambush:Failure:HitCount", hits );
	}

	public static void AmushQuickFailure ( int hits )
	{
		GA.API.Design.NewEvent ( "Ambush:QuickFailure:HitCount", hits );
	}
	
	public static void UnreadablePRF ()
	{
		GA.API.Design.NewEvent ( "UnreadablePRF" );
	}

	public static void SaveMeActivated ( int stageAttemptsCount )
	{
		string stageAsString = GetStageAsString ();
		// Both stage and attempt count are in the id, for example stage "5" and 2 attempts give
		// "SaveMe:005:2".
		GA.API.Design.NewEvent ( "SaveMe:" + stageAsString + ":" + stageAttemptsCount );
	}

	public static void PurchasedGemsForSaveMe ( int stageAttemptsCount )
	{
		string stageAsString = GetStageAsString ();
		GA.API.Design.NewEvent ( "PurchasedGemsForSaveMe:" + stageAsString + ":" + stageAttemptsCount );
	}

	public static void CancelledGemPurchaseForSaveMe ( bool arrivedToStore )
	{
		// True maps to "InStore" and false to "InDialog", so the id records where the purchase was
		// abandoned.
		GA.API.Design.NewEvent ( "CancelledGemPurchaseForSaveMe:" + ( ( arrivedToStore == true ) ? "InStore" : "InDialog" ) );
	}

	public static void FailedGemPurchaseForSaveMe ()
	{
		GA.API.Design.NewEvent ( "FailedGemPurchaseForSaveMe" );
	}
	
	public static void FacebookLiked ()
	{
		GA.API.Design.NewEvent ( "FacebookLike" );
	}

	public static void TweeterFollowed ()
	{
		GA.API.Design.NewEvent ( "TweeterFollow" );
	}

	public static void YoutubeSubscribed ()
	{
		GA.API.Design.NewEvent ( "YoutubeSubscribe" );
	}

	public static void DisplayAd ()
	{
		GA.API.Design.NewEvent ( "DisplayAd" );
	}

	public static void AdFrameworkProblem ()
	{
		// The id sent is "AdFrameworkNotInit", which differs from the method name.
		GA.API.Design.NewEvent ( "AdFrameworkNotInit" );
	}

	public static void AdEvent ( string framework, string eventName )
	{
		// Framework and event name are both raw segments of the id. Unlike the store helpers,
		// empty values are not replaced.
		GA.API.Design.NewEvent ( "AdFrameworkEvent:" + framework + ":" + eventName );
	}

    #endregion
}
