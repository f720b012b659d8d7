/*
 * Keeps the player's inbox of user messages, ordered by message id, plus a separate in-memory list
 * of notifications. A new message gets the next free id and the current time, is built from a type
 * name through reflection, and usually triggers a profile save. Raw adds restore saved messages
 * with their stored fields. FlushToFileAsString writes messages, including each subclass's
 * additional data, as text records; notifications are not written. Lookups, read marking and
 * counters all walk the sorted values.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MessageManager : TASingleton<MessageManager>
{
  /// <summary>
  /// Culture-independent year-month-day T hour-minute-second layout, used when writing the time
  /// field.
  /// </summary>
  public const string DATETIME_FORMAT = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";

	public int daysUntilMessageExpiration;
	public bool autoOpenWindow;
	/// <summary>
	/// Keyed by messageId, so Values iterate in ascending id order, and ids must be unique.
	/// </summary>
	private SortedList<int, UserMessage> userMessages = new SortedList<int, UserMessage>();
	/// <summary>
	/// Kept in insertion order; entries stay until RemoveUserNotification is called.
	/// </summary>
	private List<UserNotification> userNotifications = new List<UserNotification>();
	
	private static bool created = false;
	
	void Awake() {
		if(!created) {
			DontDestroyOnLoad(this.gameObject);
			created = true;
		}  else {
			Destroy(this.gameObject);
		}
	}
	
	public void FlushToFileAsString(TextWriter output)
	{
		// Each record opens with :, separates fields with ;, and closes with : before the newline.
		// Optional fields add their own leading ;, as in
		// :id=3;type=SimpleUserMessage;time=...;isNew=True;isActionExecuted=False;textKey=k:
		output.Write("#Messages#");
		output.WriteLine();
		foreach(UserMessage message in userMessages.Values)
		{			
			output.Write(":");
			
			output.Write("id");
			output.Write("=");
			output.Write(message.messageId);
			output.Write(";");
			
			// serverId is written only when present.
			if(!string.IsNullOrEmpty(message.serverId))
			{
				output.Write("serverId");
				output.Write("=");
				output.Write(message.serverId);
				output.Write(";");
			}
			
			output.Write("type");
			output.Write("=");
			output.Write(message.GetType().Name);
			output.Write(";");
			
			output.Write("time");
			output.Write("=");
			output.Write(message.time.ToString(MessageManager.DATETIME_FORMAT));
			output.Write(";");
			
			output.Write("isNew");
			output.Write("=");
			output.Write(message.isNew);
			output.Write(";");
			
			output.Write("isActionExecuted");
			output.Write("=");
			output.Write(message.isActionExecuted);
			
			if(message.formattedText != null)
			{
				output.Write(";");
				output.Write("text");
				output.Write("=");
				output.Write(message.formattedText);
			}

			if(message.textKey != null)
			{
				output.Write(";");
				output.Write("textKey");
				output.Write("=");
				output.Write(message.textKey);
			}
			
			if(message.textParams != null)
			{
				output.Write(";");
				output.Write("textParams");
				output.Write("=");
				output.Write(string.Join(",", message.textParams));
			}
			
			string additionalData = message.GetAdditionalData();
			if(additionalData != null)
			{
				output.Write(";");
				output.Write("data");
				output.Write("=");
				output.Write(additionalData);
			}
			
			output.Write(":");
			output.WriteLine();
		}
	}
	
	public UserMessage AddUserMessageRaw(int id, string serverId, string type, DateTime time, string formattedText, bool isNew, bool isActionExecuted, string additionalData, string textKey, params string[] textParams)
	{
		// type is a class name resolved with Type.GetType and created with its parameterless
		// constructor, so every UserMessage subclass needs one.
		UserMessage message = (UserMessage)Activator.CreateInstance(Type.GetType(type));
		
		message.messageId = id;
		message.serverId = serverId;
		message.formattedText = formattedText;
		
		message.textKey = textKey;
		message.textParams = textParams;
		
		message.time = time;
		message.isNew = isNew;
		message.isActionExecuted = isActionExecuted;
		
		if(!string.IsNullOrEmpty(additionalData))
			message.SetAdditionalData(additionalData);
		
		// SortedList.Add throws on an id that is already present, so restored ids must not
		// collide.
		userMessages.Add(id, message);
		
		return message;
	}
	
	public UserMessage AddNewUserMessage(string type, bool save, string textKey, params string[] textParams)
	{
		// A new message starts unread and unexecuted, with no server id and no formatted text.
		UserMessage message = AddUserMessageRaw(GenerateNewMessageID(), null, type, DateTime.Now, null, true, false, null, textKey, textParams);
		
		if(save)
			PlayerController.Instance.SaveMyProfile();
		
		return message;
	}
	
	public UserMessage AddNewSimpleMessage(string textKey, params string[] textParams)
	{
		return AddNewUserMessage(typeof(SimpleUserMessage).Name, true, textKey, textParams);
	}

	public UserMessage AddNewSpecialSaleMessage(string textKey, params string[] textParams)
	{
		return AddNewUserMessage(typeof(SpecialSaleUserMessage).Name, true, textKey, textParams);
	}
	
	public UserMessage AddNewBonusWheelMessage(string textKey, params string[] textParams)
	{
		return AddNewUserMessage(typeof(BonusWheelUserMessage).Name, true, textKey, textParams);
	}
	
	public UserMessage AddNewProfileMessage(string textKey, string[] textParams)
	{
		return AddNewUserMessage(typeof(ProfileMessage).Name, true, textKey, textParams);
	}
	
	public UserMessage AddNewCoinBonusMessage(int coins, string reason, string textKey, params string[] textParams)
	{
		// Passes save as false and saves only after coins and reason are set, so the saved profile
		// includes them.
		CoinBonusUserMessage msg = AddNewUserMessage(typeof(CoinBonusUserMessage).Name, false, textKey, textParams) as CoinBonusUserMessage;
		msg.coins = coins;
		
		msg.reason = reason;
		
		PlayerController.Instance.SaveMyProfile();
		Analytics.CoinBonusAwarded(reason);
		return msg;
	}
	
	public UserMessage AddNewGemBonusMessage(int gems, string reason, string textKey, params string[] textParams)
	{
		GemBonusUserMessage msg = AddNewUserMessage(typeof(GemBonusUserMessage).Name, false, textKey, textParams) as GemBonusUserMessage;
		msg.gems = gems;
		
		msg.reason = reason;
		
		PlayerController.Instance.SaveMyProfile();
		return msg;
	}
	
	public UserMessage AddNewTrickOrTreatMessage(string textKey, params string[] textParams)
	{
		return AddNewUserMessage(typeof(TrickOrTreatMessage).Name, true, textKey, textParams);
	}
	
	private int GenerateNewMessageID()
	{
		int id = -1;
		
		// Returns one past the highest id, or 0 when empty: ids 0 and 3 give 4, so gaps are never
		// refilled.
		foreach(UserMessage m in userMessages.Values)
			id = Mathf.Max(id, m.messageId);
		
		return id + 1;
	}

	public bool IsMessageExpired(DateTime messageTime)
    {
        // Compares calendar dates only: with a limit of 7, a message from 7 days ago is kept and
        // one from 8 days ago is expired.
        int messageAgeInDays = Mathf.RoundToInt((float)DateTime.Today.Subtract(messageTime.Date).TotalDays);

        return messageAgeInDays > this.daysUntilMessageExpiration;
    }
	
	public IList<UserMessage> GetSortedUserMessages()
	{
		// Returns the list's live Values view in id order, not a copy, so later adds and clears
		// show up in it.
		return this.userMessages.Values;
	}

	public UserMessage FindFirstMessage(Predicate<UserMessage> match)
	{
		UserMessage result = null;
		foreach (UserMessage userMessage in userMessages.Values)
		{
			if (match(userMessage))
			{
				result = userMessage;
				break;
			}
		}
		return result;
	}

	public IList<UserMessage> FindAllMessages(Predicate<UserMessage> match)
	{
		var result = new List<UserMessage>();
		foreach (UserMessage userMessage in userMessages.Values)
		{
			if (match(userMessage))
			{
				result.Add(userMessage);
			}
		}
		return result;
	}
	
	public UserMessage FindMessageByServerId(string serverId)
    {
		// Messages without a server id never match, and a null argument finds nothing.
		return FindFirstMessage(m => m.serverId != null && m.serverId == serverId);
    }

    public void ClearUserMessages()
    {
        this.userMessages.Clear();
		
    }
	
	public void MarkAllAsRead()
	{
		foreach(UserMessage userMessage in this.userMessages.Values)
        {
            userMessage.isNew = false;
        }

        // Unlike this method, MarkAsRead does not save the profile.
        PlayerController.Instance.SaveMyProfile();
	}
	
	public void MarkAsRead(UserMessage message)
    {
        if(message.isNew)
        {
            message.isNew = false;
            
        }
    }
	
	public int GetNewMessagesCount()
	{
		int count = 0;
		
		foreach(UserMessage userMessage in this.userMessages.Values)
		{
			// Counts messages that are new or still have an unexecuted action, following each
			// subclass's rule. GetUnreadMessagesCount counts isNew only.
			if(userMessage.IsNewOrUnexecuted())
				count++;
		}
        
        return count;
	}

    public int GetUnreadMessagesCount()
    {
        int unreadMessages = 0;

        foreach (UserMessage userMessage in this.userMessages.Values)
        {
            if (userMessage.isNew)
            {
                unreadMessages++;
            }
        }

        return unreadMessages;
    }
	
	public bool HasUserMessages()
	{
		return this.userMessages.Count > 0;
	}

    public int GetUserMessageCount()
    {
        return this.userMessages.Count;
    }
	
	public void AddNewUserNotification(UserNotification notification)
	{
		userNotifications.Add(notification);
	}
	
	public void AddNewGoalAchievedNotification(ContestGoal goal)
	{
		GoalAchievedNotification notification = new GoalAchievedNotification();
		notification.goal = goal;
		AddNewUserNotification(notification);
	}
	
	public void AddNewDayCompletedNotification(int day)
	{
		DayCompletedNotification notification = new DayCompletedNotification();
		notification.day = day;
		AddNewUserNotification(notification);
	}
	
	public T GetNextUserNotification<T>() where T : UserNotification
	{
		foreach(UserNotification notification in userNotifications)
		{
			// Returns the earliest queued notification of type T without removing it; callers
			// remove it with RemoveUserNotification once it is handled.
			if(notification is T)
				return notification as T;
		}
		
		return null;
	}
	
	public void RemoveUserNotification(UserNotification notification)
	{
		userNotifications.Remove(notification);
	}
}
