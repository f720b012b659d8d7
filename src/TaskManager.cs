/*
 * Owns the table of all tasks, keyed by each task's id, and decides which one is active for the
 * current difficulty and site from GameSettings. The active task is chosen lazily by GetActiveTask
 * or directly by UpdateActiveTask, which raises On_ActiveTaskChanged whenever the choice changes;
 * completing a task marks it achieved and, once every task of the current difficulty is done,
 * advances the LevelManager round and resets that difficulty's tasks. FlushToFileAsString writes
 * the whole table, including type-specific element data, as colon- and semicolon-delimited text.
 */
using UnityEngine;
using System.Collections;
using System;

public class TaskManager : TASingleton<TaskManager> {
	protected Hashtable tasks;

	private Task activeTask;

	public delegate void OnActiveTaskChangedHandler ();
	public static event OnActiveTaskChangedHandler On_ActiveTaskChanged;

	protected static bool created = false;
	
	// Use this for initialization
	void Awake () {
		// Only the first instance keeps itself alive across scene loads and creates the table;
		// later copies destroy themselves.
		if (!created) {
			DontDestroyOnLoad (this.gameObject);
			created = true;
			
			// Task list
			tasks = new Hashtable ();
		} else {
			Destroy (this.gameObject);
		}
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}


	public void ClearTaskList() {
		if (tasks != null) {
			tasks.Clear();
		}
		activeTask = null;
	}

	public void AddTask(Task t) {
		// Keyed by GetId, not GetTaskId; Hashtable.Add throws if that id is already present.
		tasks.Add (t.GetId (), t);
	}

	public void SetTasks(Hashtable _tasks) {
		tasks = _tasks;
		Reset ();
	}

	public void SetNextTask(int id) {
		// Applies to every task regardless of difficulty or site: ids below the given one become
		// ACHIEVED and the rest NEW, then the active task is chosen again.
		foreach (Task t in tasks.Values) {
			if (t.GetId() < id) {
				t.setState(TaskState.ACHIEVED);
			} else {
				t.setState(TaskState.NEW);
			}
		}
		Reset();
	}

	public void ResetAllTasks() {
		int difficulty = TASingleton<GameSettings>.Instance.Difficulty;
		foreach (Task t in tasks.Values) {
			if (t.GetDifficulty() == difficulty) {
				t.setState(TaskState.NEW);
			}
		}
		// Only tasks of the current difficulty are reset; clearing the active task makes the next
		// GetActiveTask call pick again, and no change event is raised here.
		activeTask = null;
	}

	public bool AreAllTasksCompleted() {
		int difficulty = TASingleton<GameSettings>.Instance.Difficulty;
		foreach (Task t in tasks.Values) {
			if (t.GetDifficulty() == difficulty && t.GetState() != TaskState.ACHIEVED) {
				return false;
			}
		}
		// Reached also when no task has the current difficulty, so an empty set counts as
		// completed.
		return true;
	}

	public override string ToString() {
		string r = string.Empty;
		foreach (Task t in tasks.Values) {
			r += "ID" + t.GetId() + " Name: " + t.GetName() + "\n Scope: " + t.GetScope() + " SEQ: " + t.GetSeq() +
				"\n Descirption: " + t.GetDescription() + "\n";

			foreach (TaskElement te in t.GetTaskElements ()) {
				r += te.ToString() + "\n";
			}
		}
		return r;
	}

	public Task GetActiveTask() {
		// Reselects only when there is no active task or it has been achieved; an open active task
		// is kept as is.
		if (activeTask == null || activeTask.GetState () == TaskState.ACHIEVED) {
			UpdateActiveTask();
		}
		return activeTask;
	}

	public Task GetNextTask(int difficulty, string siteID) {
		int seq = int.MaxValue;
		Task nextTask = null;
		foreach (Task t in tasks.Values) {
			// First pass: the lowest seq among NEW tasks of this site and difficulty; on equal seq
			// the first one met in the table's enumeration wins, since the comparison is strict.
			if (t.GetSiteID() == siteID && t.GetDifficulty() == difficulty && t.GetState() == TaskState.NEW && t.GetSeq () < seq) {
				nextTask = t;
				seq = t.GetSeq();
			}
		}
		// When nothing is NEW, falls back to the lowest seq of the group regardless of state, so a
		// finished group yields its first task; null only when the group is empty.
		if (nextTask == null) {
			seq = int.MaxValue;
			foreach (Task t in tasks.Values) {
				if (t.GetSiteID() == siteID && t.GetDifficulty() == difficulty && t.GetSeq () < seq) {
					nextTask = t;
					seq = t.GetSeq();
				}
			}
		}
		return nextTask;
	}

	public void UpdateActiveTask() {
		int difficulty = TASingleton<GameSettings>.Instance.Difficulty;
		string siteId = TASingleton<GameSettings>.Instance.SiteID;
		var previousTask = activeTask;
		activeTask = GetNextTask (difficulty, siteId);
		// Compares references, so the event fires only when a different task object, or null, is
		// chosen.
		if (previousTask != activeTask) {
			On_ActiveTaskChanged();
		}
	}

	protected void Reset(){
		UpdateActiveTask();
	}

	public void TaskComplete(int id) {
		// The debug stage freeze suppresses completion entirely.
		if (TASingleton<DebugManager>.Instance.stageFreeze)
			return;

		((Task)tasks[id]).setState(TaskState.ACHIEVED);
		((Task)tasks[id]).setAchieved(DateTime.Now);
		// The id must be a key in the table; completing the last task of the current difficulty
		// moves to the next round before those tasks are set back to NEW.
		if (TASingleton<TaskManager>.Instance.AreAllTasksCompleted()) {
			TASingleton<LevelManager>.Instance.MoveToNextRound();

			ResetAllTasks();
		}
	}

	public bool CheckRelevantElement(string elem) {
		return false;
	}

	public Task FindTaskById(int id) {
		// The Hashtable indexer returns null for an unknown id, so the cast gives null.
		return (Task)tasks [id];
	}
	



	public void FlushToFileAsString (System.IO.TextWriter output)
	{
		output.Write("#Tasks#");
		output.WriteLine();
		// Each task is one line of ':key=value;...:' pairs ending in seq, followed by one ':...:'
		// line per element.
		foreach (Task t in tasks.Values) {
			output.Write(":");
			output.Write("id");
			output.Write("=");
			output.Write(t.GetId());
			output.Write(";");
			
			output.Write("taskId");
			output.Write("=");
			output.Write(t.GetTaskId());
			output.Write(";");
			
			output.Write("state");
			output.Write("=");
			output.Write(t.GetState());
			output.Write(";");
			
			output.Write("name");
			output.Write("=");
			if (t.GetName()!=null) { output.Write(t.GetName()); };
			output.Write(";");
			
			output.Write("description");
			output.Write("=");
			if (t.GetDescription()!=null) { output.Write(t.GetDescription()); };
			output.Write(";");
			
			output.Write("scope");
			output.Write("=");
			if (t.GetDescription()!=null) { output.Write(t.GetScope()); };
			output.Write(";");
			
			output.Write("achieved");
			output.Write("=");
			output.Write(t.getAchieved().ToOADate());
			output.Write(";");
			
			output.Write("seq");
			output.Write("=");
			output.Write(t.GetSeq());

			output.Write(":");
			if(t.GetTaskElements().Count > 0) {
				foreach(TaskElement te in t.GetTaskElements()) {
					output.WriteLine();
					output.Write(":");
					output.Write("name");
					output.Write("=");
					if (te.getName() != null) {
						output.Write(te.getName());
					}
					output.Write(";");
					
					output.Write("type");
					output.Write("=");
					if (te.getType() != null) {
						output.Write(te.getType());
					}
					output.Write(";");
					
					output.Write("achieveind");
					output.Write("=");
					output.Write(te.isAchieved());
					
					// Exact type comparisons, so each element matches at most one of the branches
					// below and a further subclass would get only the common fields.
					if(te.GetType() == typeof(GameSegSingleBoolAvdElemTask)) {
						GameSegSingleBoolAvdElemTask t1 = (GameSegSingleBoolAvdElemTask)te;
						
						output.Write(";");
						output.Write("prefabname");
						output.Write("=");
						if (t1.GetPrefabname() != null) {
							output.Write(t1.GetPrefabname());
						}
						output.Write(";");
						
						output.Write("fulfillmentRule");
						output.Write("=");
						output.Write(t1.getFulfillmentRule());
						
					}
					
					if(te.GetType() == typeof(GameSegSingleBoolColElemTask)) {
						GameSegSingleBoolColElemTask t1 = (GameSegSingleBoolColElemTask)te;
						
						output.Write(";");
						output.Write("prefabname");
						output.Write("=");
						if (t1.GetPrefabname() != null) {
							output.Write(t1.GetPrefabname());
						}
						output.Write(";");
						
						output.Write("fulfillmentRule");
						output.Write("=");
						output.Write(t1.getFulfillmentRule());
						
					}
					
					if(te.GetType() == typeof(GameSegSingleNumAvdElemTask)) {
						GameSegSingleNumAvdElemTask t1 = (GameSegSingleNumAvdElemTask)te;
						
						output.Write(";");
						output.Write("prefabname");
						output.Write("=");
						if (t1.GetPrefabname() != null) {
							output.Write(t1.GetPrefabname());
						}
						output.Write(";");
						
						output.Write("fulfillmentRule");
						output.Write("=");
						output.Write(t1.getFulfillmentRule());
						
					}
					
					if(te.GetType() == typeof(GameSegSingleNumColElemTask)) {
						GameSegSingleNumColElemTask t1 = (GameSegSingleNumColElemTask)te;
						
						output.Write(";");
						output.Write("prefabname");
						output.Write("=");
						
						if (t1.GetPrefabname() != null) {
							output.Write(t1.GetPrefabname());
						}
						output.Write(";");
						
						output.Write("fulfillmentRule");
						output.Write("=");
						output.Write(t1.getFulfillmentRule());
						
					}
					
					// For timed elements the order is reversed, fulfillmentRule before prefabname,
					// and the name written is the fixed TIME element.
					if(te.GetType() == typeof(GameSegTimedElemTask)) {
						GameSegTimedElemTask t1 = (GameSegTimedElemTask)te;
						
						output.Write(";");
						output.Write("fulfillmentRule");
						output.Write("=");
						output.Write(t1.GetFulfillmentRule());
						
						output.Write(";");
						output.Write("prefabname");
						output.Write("=");

						if (t1.GetRelevantElements() != null) {
							output.Write(t1.GetRelevantElements());
						}
					}
					
					output.Write(":");
				}
			}
			output.WriteLine();


		}
	}
}
