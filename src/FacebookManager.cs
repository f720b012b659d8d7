/*
 * Wraps the Facebook SDK for the game: it initializes the SDK, logs the player in, and exposes
 * Graph API calls for scores, the leaderboard, weekly contest end times, feed posts and app
 * requests used as gifts. Login is a chain: DoLogin calls FB.Login, CompleteLoginProcessStep1
 * checks the granted permissions, and CompleteLoginProcessStep2 records a reference time, marks
 * the player logged in, grants a one-time connect reward and loads the profile, leaderboard and
 * incoming requests. Public actions go through RunFBAction, which logs in first when needed.
 * Outcomes reach listeners through the static OnFacebookLoginSuccess and OnFacebookLoginFailed
 * actions, and a delayed LoginTimeout reports failure if login has not completed in time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;


public class FacebookManager : TASingleton<FacebookManager> 
{
	/// <summary>
	/// Initialized to empty lambdas so invoking them needs no null check while nothing is
	/// subscribed; listeners add handlers with +=.
	/// </summary>
	public static Action OnFacebookLoginSuccess = () => {};
	public static Action OnFacebookLoginFailed = () => {};
	
	/// <summary>
	/// Comma-separated so it can be passed straight to FB.Login and also split into the individual
	/// names that CompleteLoginProcessStep1 requires to be granted.
	/// </summary>
	private const string REQUIRED_PERMISSIONS = "publish_actions,user_friends";
	/// <summary>
	/// Graph object IDs tried in order when looking up the weekly contest end time.
	/// </summary>
	public string[] contestObjectIDs;
	/// <summary>
	/// Index of the contest object that last returned an end time; later lookups start there
	/// instead of at zero, skipping entries already found to lack one.
	/// </summary>
	private int initialContestObjectIdIndex = 0;
	public int freeCoinsForInvitingFriends;
	public int freeGemsForConnect;
	
	public Texture2D defaultPlayerTexture;
	
	/// <summary>
	/// IDs of app requests already processed in this session, so a request returned again before
	/// its deletion takes effect is not granted twice.
	/// </summary>
	private HashSet<string> handledMessages = new HashSet<string>();
	/// <summary>
	/// Downloaded friend pictures keyed by player ID; entries are never removed while this object
	/// lives.
	/// </summary>
	private Dictionary<string,Texture2D> friendPictureCache = new Dictionary<string, Texture2D>();
	
	/// <summary>
	/// Static, so it is shared by every instance and lets Awake keep only the first FacebookManager
	/// created.
	/// </summary>
	protected static bool created = false;

    private void OnHideUnity(bool isGameShown) 
	{
        // The SDK calls this when its UI hides or shows the game; timeScale 0 freezes time-based
        // gameplay until the game is shown again.
        if (!isGameShown) 
		{
            // pause the game - we will need to hide
            Time.timeScale = 0;
        } 
		else 
		{
            // start the game back up - we're getting focus again
            Time.timeScale = 1;
        }
    }

	private void Awake() 
	{
		
		if (!created)
		{
			// Keeps the first instance alive across scene loads so login state and caches survive.
			DontDestroyOnLoad(this.gameObject);
			initialContestObjectIdIndex = 0;
			permissionsAreMissing = false;
			created = true;
		}
		else
		{
			//There can only be one instance
			Destroy(this.gameObject);
		}
	}
	
	private void Start() 
	{
		// If the SDK already has a session once initialized, the permission check and setup run at
		// once without a login dialog; the null actions mean only the static events report the
		// outcome.
		FB.Init(() => {
            initialized = true;
            if (FB.IsLoggedIn)
            {
                CompleteLoginProcessStep1(null, null);
            }
            else
            {
                loggedIn = false;
            }
        }, OnHideUnity);
	}
	
	public bool IsInitialized
	{
		get { return initialized; }
	}
	
	public float loginTimeout = 8.0f;
	private bool initialized = false;
	private bool loggedIn = false;
	private bool permissionsAreMissing = false;
	/// <summary>
	/// Requires an SDK session; inside one, it is true when the last permission check found a
	/// required permission not granted.
	/// </summary>
	public bool PermissionsAreMissing { get { return FB.IsLoggedIn && permissionsAreMissing; } }
	
	/// <summary>
	/// Runs the action now if logged in; otherwise passes it to Login as the success action, so it
	/// runs only after the whole login chain completes and is dropped if login fails.
	/// </summary>
	private void RunFBAction(Action action)
	{
		if(!IsLoggedIn())
		{
			Login(action);
		}
		else
		{
			action();
		}
	}
	
	private DateTime loginServerTime;
	private float loginRealTimeSinceStartup;
	public DateTime LoginServerTime { get { return loginServerTime; } }
	public float LoginRealTimeSinceStartup { get { return loginRealTimeSinceStartup; } }
	
	/// <summary>
	/// Seconds of real time since the login reference time was recorded; it keeps counting while
	/// timeScale is 0.
	/// </summary>
	public float RealTimeSinceLogin { get { return (Time.realtimeSinceStartup - loginRealTimeSinceStartup); } }
	/// <summary>
	/// Adds elapsed real time to the time captured at login; for example, captured 12:00:00 with
	/// 90.5 s elapsed gives 12:01:30.5.
	/// </summary>
	public DateTime CurrentServerTime { get { return loginServerTime.AddSeconds(RealTimeSinceLogin); } }
	
	public float defaultTimeout;
	
	
	//---------------------------------------------------------------
	//Connecting
	//---------------------------------------------------------------
	
	
	public bool IsLoggedIn() { return loggedIn && FB.IsLoggedIn; } 
	
	/// <summary>
	/// Initializes the SDK first when Start has not yet done so, then logs in. The timeout is
	/// scheduled by method name through Invoke, so renaming LoginTimeout would stop it firing; the
	/// success and failure paths cancel it.
	/// </summary>
	public void Login(Action successAction = null, Action failureAction = null, bool enableTimeout = true)
	{
		if(!initialized)
		{
			FB.Init(() => 
			{
				initialized = true;
				DoLogin(successAction, failureAction);
			}, OnHideUnity);
		}
		else
		{
			DoLogin(successAction, failureAction);
		}
		
		if(enableTimeout)
		{
			Invoke("LoginTimeout", loginTimeout);
		}
	}
	
	/// <summary>
	/// Passes the object's inner data dictionary to the callback, or null when the call returns an
	/// error or the response has no data key.
	/// </summary>
	private void FetchWeeklyContestData(string contestObjectId, Action<Dictionary<string,object>> callback)
	{
		FB.API(contestObjectId+"?fields=data", Facebook.HttpMethod.GET, (FBResult result) => 
		{
			Dictionary<string,object> weeklyContestData = null;
			if(string.IsNullOrEmpty(result.Error))
			{
				Dictionary<string, object> resultJson = (Dictionary<string,object>) Facebook.MiniJSON.Json.Deserialize(result.Text);
				if(resultJson.ContainsKey("data"))
				{
					weeklyContestData = resultJson["data"] as Dictionary<string,object>;
				}
			}
			
			callback(weeklyContestData);
		});
	}
	
	/// <summary>
	/// Walks contestObjectIDs from the given index until an object has an end_time, recursing from
	/// inside each API callback. For example, with three IDs starting at 0 where only the third has
	/// one, it queries 0, 1 and 2 and remembers 2. If none has one, the callback gets
	/// DateTime.MinValue.
	/// </summary>
	private void GetWeeklyContestEndTime(int contestObjectIdIndex, Action<DateTime> callback)
	{
		FetchWeeklyContestData(contestObjectIDs[contestObjectIdIndex], (data) => 
		{
			if(data != null && data.ContainsKey("end_time"))
			{
				initialContestObjectIdIndex = contestObjectIdIndex;
				string endTimeStr = data["end_time"].ToString();
				
				// An end_time that DateTime.Parse cannot read throws here, inside the API
				// callback, and the callback is then not invoked.
				DateTime endTime = DateTime.Parse(endTimeStr);
				callback(endTime);
			}
			else if(contestObjectIdIndex < contestObjectIDs.Length-1)
			{
				GetWeeklyContestEndTime(contestObjectIdIndex+1, callback);
			}
			else
			{
				callback(DateTime.MinValue);
			}
		});
	}
	
	/// <summary>
	/// Does nothing while logged out, so the callback is not invoked in that case.
	/// </summary>
	public void GetWeeklyContestEndTime(Action<DateTime> callback)
	{
		if(IsLoggedIn())
		{
			GetWeeklyContestEndTime(initialContestObjectIdIndex, callback);
		}
	}
	
	/// <summary>
	/// Reads the player's own score, taking the first entry or 0 when the list is empty; on an API
	/// error, or while logged out, the callback is not called.
	/// </summary>
	public void GetMyContestScore(Action<int> callback)
	{	
		if(IsLoggedIn())
		{
			FB.API("me/scores", Facebook.HttpMethod.GET, (FBResult result) => 
			{
				if(string.IsNullOrEmpty(result.Error))
				{
					int score = 0;
					
					Dictionary<string, object> resultJson = (Dictionary<string,object>) Facebook.MiniJSON.Json.Deserialize(result.Text);
					List<object> data = resultJson["data"] as List<object>;
					
					if(data != null && data.Count > 0)
					{
						Dictionary<string, object> playerScoreJson = data[0] as Dictionary<string,object>;
						score = int.Parse(playerScoreJson["score"].ToString());
					}

					callback(score);
				}
			});
		}
	}
	
	/// <summary>
	/// All of REQUIRED_PERMISSIONS must have status granted to continue to step 2. A missing
	/// permission sets permissionsAreMissing, while an API error or a response that fails to parse
	/// counts as failure with the flag left false; every failure clears loggedIn, calls the failure
	/// action and then HandleLoginFailure.
	/// </summary>
	private void CompleteLoginProcessStep1(Action successAction, Action failureAction)
	{
		// Cleared before the request so a flag left from an earlier attempt does not decide this
		// attempt's failure reason.
		permissionsAreMissing = false;
		
		FB.API("me/permissions", Facebook.HttpMethod.GET, (FBResult result) =>
		{
			bool error;
			
			if(string.IsNullOrEmpty(result.Error))
			{
				try
				{
					Dictionary<string, object> resultJson = (Dictionary<string,object>) Facebook.MiniJSON.Json.Deserialize(result.Text);
					List<object> data = resultJson["data"] as List<object>;
					
					HashSet<string> okPermissions = new HashSet<string>();
					foreach(object permission in data)
					{
						Dictionary<string, object> permissionJson = permission as Dictionary<string,object>;
						if(permissionJson["status"].ToString() == "granted")
						{
							okPermissions.Add(permissionJson["permission"].ToString());
						}
					}
					
					string[] required_permissions = REQUIRED_PERMISSIONS.Split(',');
					bool permissionsMissing = false;
					foreach(string required_permission in required_permissions)
					{
						if(!okPermissions.Contains(required_permission))
						{
							permissionsMissing = true;
							break;
						}
					}
					
					if (permissionsMissing)
					{
						error = true;
						permissionsAreMissing = true;
					}
					else
					{
						error = false;
					}
				}
				catch(Exception)
				{
					error = true;
				}
			}
			else
			{
				error = true;
			}
			
			if(!error)
			{
				CompleteLoginProcessStep2(successAction, failureAction);
			}
			else
			{
				loggedIn = false;
				if(failureAction != null) failureAction();
				HandleLoginFailure();
			}
		});
	}
	
	/// <summary>
	/// Invoked by name after loginTimeout seconds; reports failure only if login has not completed
	/// by then.
	/// </summary>
	private void LoginTimeout()
	{
		if(!IsLoggedIn())
		{
			OnFacebookLoginFailed();
		}
	}
	
	private void HandleLoginFailure()
	{
		CancelInvoke("LoginTimeout");
		
		// PermissionsAreMissing also needs an SDK session, so the reason is Unknown when FB.Login
		// itself failed or was cancelled, or when the permission request errored.
		string reason = PermissionsAreMissing ? "MissingPermissions" : "Unknown";
        Analytics.FacebookConnectionFailed(reason);

        OnFacebookLoginFailed();
	}
	
	/// <summary>
	/// Hands the local clock to the callback synchronously; that value becomes the login reference
	/// time.
	/// </summary>
	private void GetLocalTime(Action<DateTime> callback)
	{
		callback(DateTime.Now);
	}
	
	/// <summary>
	/// Records the reference time used by CurrentServerTime, stores the user ID and marks the
	/// player logged in. On the first connect ever, tracked by the saved ConnectedToFacebook flag,
	/// it grants freeGemsForConnect and saves the profile before setting and saving the flag. It
	/// then loads the profile, leaderboard and pending requests before calling the success action
	/// and OnFacebookLoginSuccess.
	/// </summary>
	private void CompleteLoginProcessStep2(Action successAction, Action failureAction)
	{
		GetLocalTime(result => 
		{
			bool error;
			
			// A result equal to Utility.NULL_DATETIME fails the login instead of being recorded.
			if(result != Utility.NULL_DATETIME)
			{
				loginServerTime = result;
				loginRealTimeSinceStartup = Time.realtimeSinceStartup;
				error = false;
			}
			else
			{
				error = true;
			}
			
			if(!error)
			{
				TASingleton<GameSettings>.Instance.UserId = FB.UserId;
				CancelInvoke("LoginTimeout");
				loggedIn = true;
				
				if (!TASingleton<GameSettings>.Instance.ConnectedToFacebook) 
				{
						TASingleton<BalanceManager>.Instance.IncGems (freeGemsForConnect);
						TASingleton<PlayerController>.Instance.SaveMyProfile ();
						Analytics.ConnectedToFacebook();
												
						TASingleton<GameSettings>.Instance.ConnectedToFacebook = true;								
						TASingleton<GameSettings>.Instance.Save ();
				}
				
				LoadMyProfile();
				TASingleton<LeaderboardManager>.Instance.LoadLeaderboard(null);
				CheckForIncomingMessages();
				
				if(successAction != null) successAction();
				OnFacebookLoginSuccess();
			}
			else
			{
				loggedIn = false;
				if(failureAction != null) failureAction();
				HandleLoginFailure();
			}
		});
	}
	
	/// <summary>
	/// Ends only the SDK session; loggedIn keeps its value, yet IsLoggedIn returns false because it
	/// also needs FB.IsLoggedIn.
	/// </summary>
	public void Logout()
	{
		if(FB.IsLoggedIn)
		{
			FB.Logout();
		}
	}
	
	public string GetUserId()
	{
		return FB.UserId;
	}
	
	/// <summary>
	/// Ends any existing session first so FB.Login starts from none; an error or cancellation skips
	/// the permission check and reports failure.
	/// </summary>
	private void DoLogin(Action successAction, Action failureAction)
	{
		if (FB.IsLoggedIn)
        {
            FB.Logout();
        }
		
        Facebook.FacebookDelegate loginCall = result => 
		{
			if (string.IsNullOrEmpty(result.Error))
			{
				CompleteLoginProcessStep1(successAction, failureAction);
			}
			else
			{
				//cancel
				if(failureAction != null) failureAction();
				HandleLoginFailure();
			}
		};
        
        FB.Login(REQUIRED_PERMISSIONS, loginCall);
	}
	
	/// <summary>
	/// Passes name and first name through FixTextDirection into ProfileManager, then downloads the
	/// picture URL in a coroutine.
	/// </summary>
	private void LoadMyProfile()
	{
		FB.API("me?fields=name,first_name,picture", Facebook.HttpMethod.GET, (FBResult result) => 
		{
			if (string.IsNullOrEmpty(result.Error))
			{
				Dictionary<string, object> resultJson = (Dictionary<string,object>) Facebook.MiniJSON.Json.Deserialize(result.Text);
				TASingleton<ProfileManager>.Instance.setDisplayName(FixTextDirection(resultJson["name"].ToString()));
				TASingleton<ProfileManager>.Instance.SetFirstName(FixTextDirection(resultJson["first_name"].ToString()));
				
				Dictionary<string, object> pictureJson = resultJson["picture"] as Dictionary<string,object>;
				Dictionary<string, object> pictureDataJson = pictureJson["data"] as Dictionary<string,object>;
				string pictureURL = pictureDataJson["url"].ToString();
				
				StartCoroutine(SetProfilePicture(pictureURL));
			}
		});
	}
	
	/// <summary>
	/// Reverses text that Utility.IsRightToLeft flags and returns other text unchanged; names read
	/// from Facebook pass through here.
	/// </summary>
	private string FixTextDirection(string text)
	{
		if(Utility.IsRightToLeft(text))
		{
			return Utility.Reverse(text);
		}
		else
		{
			return text;
		}
	}
	
	/// <summary>
	/// Sets the profile picture only when the download finishes without error; otherwise the
	/// previous picture stays.
	/// </summary>
	private IEnumerator SetProfilePicture(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		if(string.IsNullOrEmpty(www.error))
		{
			TASingleton<ProfileManager>.Instance.SetPicture(www.texture);	
		}
	}
	
	/// <summary>
	/// Posts a localized invite to the player's feed. On success the InvitedFacebookFriends flag is
	/// saved, and freeCoinsForInvitingFriends is granted only when that flag was false before this
	/// post, so the reward is given once.
	/// </summary>
	public void InviteFriends(Action<bool> callback)
	{
		RunFBAction(()=>
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data.Add("name", "Blow your Way");
			data.Add("message", Localization.Localize("weeklyrace_invite_fb_msg"));
			data.Add("link", "http://short.example/gamefacebook");
			
			FB.API("me/feed", Facebook.HttpMethod.POST, (FBResult result) =>
			{
				if (string.IsNullOrEmpty(result.Error))
				{
					bool firstInvitation = !TASingleton<GameSettings>.Instance.InvitedFacebookFriends;
					
					TASingleton<GameSettings>.Instance.InvitedFacebookFriends = true;
					TASingleton<GameSettings>.Instance.Save();
					
					Analytics.InvitedFacebookFriends();
					
					if(firstInvitation)
					{
						TASingleton<BalanceManager>.Instance.IncCoins(freeCoinsForInvitingFriends);
						TASingleton<PlayerController>.Instance.SaveMyProfile();
					}
					
					callback(true);
				}
				else
				{
					callback(false);
				}
			}, data);
		});
	}
	
	public bool HasAlreadyInvitedFriends()
	{
		return TASingleton<GameSettings>.Instance.InvitedFacebookFriends;
	}
	
	/// <summary>
	/// The API result is ignored, so a failed score post goes unreported.
	/// </summary>
	public void UpdatePlayerScore(int score)
	{
		RunFBAction(()=> 
		{
			WWWForm data = new WWWForm();
			data.AddField("score", score.ToString());
			FB.API("me/scores", Facebook.HttpMethod.POST, result=>
			{
			}, data);
		});
	}
	
	private void DefaultCallback(FBResult result)
	{
		if (string.IsNullOrEmpty(result.Error))
		{
			Debug.Log("############## I " + result.Text);
		}
		else
		{
			Debug.LogError("############## E " + result.Error);
		}
	}
	
	/// <summary>
	/// Builds a Leaderboard from the app's scores. Entries without a user are skipped, and position
	/// counts only kept entries in response order from 1, so skipping the second of three gives
	/// positions 1 and 2. A missing score becomes 0.
	/// </summary>
	public void LoadLeaderboard(Action<Leaderboard> callback)
	{
		RunFBAction(() =>
		{
			string action = FB.AppId + "/scores?fields=user{id,name,first_name,picture},score";
			// Escapes characters such as the braces in the fields query so the path is valid in a
			// URL.
			action = Uri.EscapeUriString(action);
			FB.API(action, Facebook.HttpMethod.GET, (FBResult result) =>
			{
				if (string.IsNullOrEmpty(result.Error))
				{
					Dictionary<string, object> resultJson = (Dictionary<string,object>) Facebook.MiniJSON.Json.Deserialize(result.Text);
					List<object> leaderInfo = resultJson["data"] as List<object>;
					
					IList<Leader> leaders = new List<Leader>();
					int position = 1;
					
					foreach(Dictionary <string, object> userInfoJson in leaderInfo)
					{
						Leader leader = new Leader();
						
						if(!userInfoJson.ContainsKey("user"))
							continue;
						
						Dictionary <string, object> playerInfo = userInfoJson["user"] as Dictionary <string, object>;
						
						leader.username = playerInfo["id"].ToString();
						leader.playerName = FixTextDirection(playerInfo["name"].ToString());
						leader.firstName = FixTextDirection(playerInfo["first_name"].ToString());
						leader.score = (userInfoJson.ContainsKey("score")) ? int.Parse(userInfoJson["score"].ToString()) : 0;
						
						if(playerInfo.ContainsKey("picture"))
						{
							leader.pictureURL = (((Dictionary <string, object>)playerInfo["picture"])["data"] as Dictionary <string, object>)["url"].ToString();
						}
						
						// Every entry gets rank 1; only position reflects order.
						leader.rank = 1;
						leader.position = position;
						
						leaders.Add(leader);
						position++;
					}
					
					Leaderboard leaderboard = new Leaderboard();
					leaderboard.ScoreLeaders = leaders;
					
					// Stored in LeaderboardManager before the callback and the loaded
					// notification, so both can read it back through GetLeaderboard.
					TASingleton<LeaderboardManager>.Instance.SetLeaderboard(leaderboard);
					
					if(callback != null)
					{
						callback(leaderboard);
					}
					
					TASingleton<LeaderboardManager>.Instance.LeaderboardLoaded(leaderboard);
				}
				else
				{
					TASingleton<LeaderboardManager>.Instance.LeaderboardLoadingFailed(result.Error);
				}
			});
		});
	}
	
	/// <summary>
	/// The callback gets true only when the response parses to a dictionary with a request key;
	/// errors, empty text and other responses give false.
	/// </summary>
	public void SendMessageToFriend(string text, string[] to, string data, Action<bool> callback)
	{
		RunFBAction(() =>
		{
			FB.AppRequest
			(
				message: text,
				to: to,
				filters: null,
				excludeIds: null,
				maxRecipients: null,
				data: data,
				title: string.Empty,
				callback: result =>
				{
					if(callback != null)
					{
						bool messageSent = false;
						if(string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.Text))
						{
							Dictionary<string, object> resultData = Json.Deserialize(result.Text) as Dictionary<string,object>;
							if(resultData != null && resultData.ContainsKey("request"))
							{
								messageSent = true;
							}
						}
						
						callback(messageSent);
					}
				}
			);
		});
	}
	
	/// <summary>
	/// Packs the data as type;giftName, the form HandleIncomingMessage splits on the receiving
	/// side.
	/// </summary>
	public void SendGiftToFriend(string type, string giftName, string to, Action<bool> callback)
	{
		SendMessageToFriend(Localization.Localize("weeklyrace_sending_fb_msg"), new string[] {to}, type+";"+giftName, callback);
	}
	
	public void AssignPlayerPictureToTexture(string playerId, UITexture targetTexture)
	{
		StartCoroutine(DoAssignPlayerPictureToUITexture(playerId, targetTexture));
	}
	
	/// <summary>
	/// Returns an empty string when there is no leaderboard or no entry for that ID.
	/// </summary>
	public string GetFriendFirstName(string playerId)
	{
		Leaderboard leaderboard = TASingleton<LeaderboardManager>.Instance.GetLeaderboard();
		if(leaderboard != null)
		{
			Leader player = leaderboard.FindLeaderById(playerId);
			if(player != null)
			{
				return player.firstName;
			}
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Shows a cached picture at once; otherwise shows defaultPlayerTexture, then downloads the
	/// leaderboard entry's picture URL, skipping .gif URLs, and on success shows and caches it.
	/// </summary>
	private IEnumerator DoAssignPlayerPictureToUITexture(string playerId, UITexture targetTexture)
	{
		if(friendPictureCache.ContainsKey(playerId))
		{
			targetTexture.mainTexture = friendPictureCache[playerId];
		}
		else
		{	
			targetTexture.mainTexture = defaultPlayerTexture;
			
			Leaderboard leaderboard = TASingleton<LeaderboardManager>.Instance.GetLeaderboard();
			if(leaderboard != null)
			{
				Leader player = leaderboard.FindLeaderById(playerId);
				if(player != null && !string.IsNullOrEmpty(player.pictureURL) && !player.pictureURL.EndsWith(".gif"))
				{
					WWW www = new WWW(player.pictureURL);
					yield return www;
					
					if(string.IsNullOrEmpty(www.error))
					{
						Texture2D playerPicture = www.texture;
						targetTexture.mainTexture = playerPicture;
						
						// Checked again because another coroutine for the same player may have
						// cached it during the download, and Add throws on a duplicate key.
						if(!friendPictureCache.ContainsKey(playerId))
						{
							friendPictureCache.Add(playerId, playerPicture);
						}
					}
				}
			}
		}
		
		yield return null;
	}
	
	private void AddTrickOrTreatUserMessage(string fromName)
	{
		TASingleton<MessageManager>.Instance.AddNewTrickOrTreatMessage("messages_surprise_received", new string[] {fromName});
	}
	
	/// <summary>
	/// Accepts data of the form type;name with type Trick or Treat; any other data, including text
	/// with no semicolon, returns false and the request is neither recorded nor deleted.
	/// </summary>
	private bool HandleIncomingMessage(string fromId, string fromName, string text, string data)
	{
		string[] dataSplit = data.Split(';');
		bool success = false;
		if(dataSplit.Length>1)
		{
			string type = dataSplit[0];
			switch(type)
			{
				case "Trick" :
					TASingleton<GiftManager>.Instance.AddIncomingTrick(dataSplit[1],fromId);
					AddTrickOrTreatUserMessage(fromName);
					success = true;
					break;
				
				case "Treat" :
					TASingleton<GiftManager>.Instance.AddIncomingTreat(dataSplit[1], fromId);
					AddTrickOrTreatUserMessage(fromName);
					success = true;
					break;
			}
		}

		return success;
	}
	
	/// <summary>
	/// Processes each pending app request not yet in handledMessages. Requests handled successfully
	/// are recorded and deleted through the Graph API, and the profile is saved once afterwards if
	/// any were handled.
	/// </summary>
	public void CheckForIncomingMessages()
	{
		if(IsLoggedIn())
		{
			FB.API("me/apprequests", Facebook.HttpMethod.GET, (FBResult result) =>
	        {
				if(string.IsNullOrEmpty(result.Error))
				{
					Dictionary<string, object> resultJson = (Dictionary<string,object>) Facebook.MiniJSON.Json.Deserialize(result.Text);
					List<object> allMessages = (List<object>) resultJson["data"];
	
					bool validIncomingMessages = false;
					foreach(Dictionary <string, object> messageInfo in allMessages)
					{
						string id = messageInfo["id"].ToString();
						if(!handledMessages.Contains(id))
						{
							string message = messageInfo["message"].ToString();
							string data = messageInfo["data"].ToString();
							
							string fromId;
							string fromName;
							if(messageInfo.ContainsKey("from"))
							{
								Dictionary<string, object> fromInfo = messageInfo["from"] as Dictionary <string, object>;
								fromName = FixTextDirection(fromInfo["name"].ToString());
								fromId = fromInfo["id"].ToString();
							}
							else
							{
								// With no from field, the player's own ID and the name Someone are
								// used.
								fromId = FB.UserId;
								fromName = "Someone";
							}
							
							if(HandleIncomingMessage(fromId, fromName, message, data))
							{
								validIncomingMessages = true;
								
								handledMessages.Add(id);
								
								FB.API(id, Facebook.HttpMethod.DELETE);
							}
						}
					}
					
					if(validIncomingMessages)
					{
						TASingleton<PlayerController>.Instance.SaveMyProfile();
					}
				}
	        });
		}
	}
}
