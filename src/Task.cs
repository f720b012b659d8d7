/*
 * Represents one task: its identifiers, state, sequence number within its group, and a list of
 * task elements that together define what must be done. The task id encodes site, difficulty and
 * level in its decimal digits, which TaskManager uses to pick tasks; the element list can start
 * null and is created on the first AddTaskElement.
 */
using UnityEngine;

using System.Collections;
using System;

public class Task
{
	private int id;
	private int taskId;
	private TaskState state;
	private string name;
	private string description;
	private ArrayList taskelements;
	private string scope;
	/// <summary>
	/// Holds the default DateTime until setAchieved is called.
	/// </summary>
	private System.DateTime achieved;
	private int seq;

	public Task (int id, 
	             int taskId, 
	             TaskState state, 
	             string name, 
	             ArrayList taskelements, 
	             string scope,
	             int seq, 
	             string description = "")
	{
		this.id = id;
		this.taskId = taskId;
		this.state = state;
		this.name = name;
		this.description = description;
		this.taskelements = taskelements;
		this.scope = scope;
		this.seq = seq;
	}
	
	// Add a task element to a task... that will compute along with the others
	public void AddTaskElement (TaskElement te)
	{
		// update task element list
		if (taskelements == null)
		{ taskelements = new ArrayList (); }
		taskelements.Add (te);
	}

	public string GetSiteID () {
		// Thousands and above give the site: task id 2315 is in Site2, with difficulty (2315 %
		// 1000) / 100 = 3 and level 2315 % 100 = 15.
		return "Site" + (taskId / 1000);
	}

	public int GetLevel () {
		return taskId % 100;
	}

	public int GetDifficulty() {
		return (taskId % 1000)/100;
	}

	public int GetId () { return id; }

	public int GetTaskId () { return taskId; }

	public TaskState GetState () { return state; }
	
	public string GetName () { return name; }
	
	public string GetDescription () { return description; }
	
	public string GetScope () { return scope; }

	public int GetSeq () { return seq; }

	public ArrayList GetTaskElements () { return taskelements; }
	
	public void setState (TaskState _state) { state = _state; }

	public void setAchieved (DateTime _achieved) { achieved = _achieved; }

	public DateTime getAchieved () { return achieved; }
	
	//  Returns an array of names of all relevant elements across the task.
	public ArrayList GetRuleElements () 
	{
		ArrayList r = new ArrayList ();
		// Collects one name per element in list order, so duplicates are kept; this expects the
		// list to be non-null.
		foreach (TaskElement te in taskelements) {
			string elemName = te.GetRelevantElements();
			r.Add (elemName);
		}
		return r;
	}


	public override string ToString ()
	{
		string r = "ID: " + id 
			+ ", Task ID: " + taskId 
				+ "\n Name: " + name 
				+ " State: " + state 
				+ " Scope: " + scope 
				+ " SEQ" + seq + "\n" 
				+ " Decription: " + description + "\n";
		
		if (taskelements != null)
		{
			foreach (TaskElement te in taskelements)
			{
				r += te.ToString();
			}
		}
		return r;
	}
}
