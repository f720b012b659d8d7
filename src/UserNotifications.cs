/*
 * Plain data holders for MessageManager's notification list: one subclass carries a contest goal,
 * the other a completed day number.
 */
using System.Xml.Serialization;
using UnityEngine;

public abstract class UserNotification
{
	protected UserNotification()
	{
	}
}

public class GoalAchievedNotification : UserNotification
{
	public ContestGoal goal;
	
	public GoalAchievedNotification()
	{
	}
}

public class DayCompletedNotification : UserNotification
{
	public int day;
	
	public DayCompletedNotification()
	{
	}
}
