/*
 * Checks the task that TaskManager reports as active against game events and publishes progress,
 * completion, failure and cancellation through static events. InitTask loads the task, marks it as
 * timed if any element is TIME, and counts the progressable elements. Handlers subscribed in
 * OnEnable pass each event to a checkTaskMet overload. That overload marks elements achieved, then
 * either calls TaskCompleted, which notifies TaskManager and loads the next active task, or
 * publishes a percentage from CheckProgressRate. For timed tasks, On_GameReady starts a Timer that
 * runs once a second, and CancelTimer stops it on completion, failure, cancel or game stop.
 */
using UnityEngine;
using System;
using System.Collections; 

public class  GameTaskMonitor :TASingleton<GameTaskMonitor> {    
	 
	/// <summary>
	/// Stays null until InitTask finds an active task, and the event handlers test it before use.
	/// </summary>
	private TaskUtilityWrap gameTask;
 
	/// <summary>
	/// Set by TaskCompleted or CancelCurrentTask and cleared only by Reset, so they stay true
	/// through later InitTask calls.
	/// </summary>
	protected bool taskCompleteInd = false;    
	protected bool taskCancelledInd = false;   
	/// <summary>
	/// Decides whether On_GameReady starts Timer and whether CancelTimer calls CancelInvoke.
	/// </summary>
	protected bool timedTask=false;     
	/// <summary>
	/// Time.time captured when the timer starts, so Timer measures seconds since the game became
	/// ready.
	/// </summary>
	protected float starttime;
	/// <summary>
	/// Divisor for CheckProgressRate, recomputed on every InitTask.
	/// </summary>
	protected int numberProgressOfTE=0;
	
	// EVENTS    
	public delegate void OnInitTaskReadyHandler();
	public static event OnInitTaskReadyHandler On_InitTaskReady;
	public delegate void OnTaskCompleteHandler(int taskid);
	public static event OnTaskCompleteHandler On_TaskComplete;
	public delegate void OnTaskFailedHandler(int taskid);
	public static event OnTaskFailedHandler On_TaskFailed;
	public delegate void OnTaskCanceledHandler(int taskid);
	public static event OnTaskCanceledHandler On_TaskCanceled;
	public delegate void OnTaskProgressHandler(int progress);
	public static event OnTaskProgressHandler On_TaskProgress;
	public delegate void OnTaskTimeProgressHandler(int timeleft);
	public static event OnTaskTimeProgressHandler On_TaskTimeProgress;
	/// <summary>
	/// Static per class: the first instance to wake survives scene loads, and any later duplicate
	/// destroys itself.
	/// </summary>
	protected static bool created = false;
	void Awake() 
	{
		if (!created) 
		{		
			DontDestroyOnLoad(gameObject);
			created = true;
			taskCompleteInd = false;
			taskCancelledInd = false;
			timedTask=false;
			numberProgressOfTE=0;
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
    void Start()     {     }
	void Update()    {	}
	/// <summary>
	/// Requires a loaded task, because gameTask is used without a null check.
	/// </summary>
	public Task GetCurrentTask()
	{
		return gameTask.GetTask();
	}
	public bool GetTaskCompleteState()
	{
		return taskCompleteInd;
	}
	public bool GetTaskCancelledState()
	{
		return taskCancelledInd;
	}
	/// <summary>
	/// Loads a task only when none is loaded yet and GameSettings reports static profile data.
	/// Init4GameScene applies the same rule.
	/// </summary>
	public void Init4LobbyScene()
	{
		if(TASingleton<GameSettings>.Instance.StaticProfileData && gameTask==null)
		{
			InitTask();
		}
	}
	public void Init4GameScene()
	{
		if(TASingleton<GameSettings>.Instance.StaticProfileData && gameTask==null)
		{
			InitTask();
		}
	}
	public void CancelCurrentTask()
	{
		// The flag is set before listeners are notified, so GetTaskCancelledState already returns
		// true inside their handlers.
		taskCancelledInd=true;
		Analytics.GameExit();
		On_TaskCanceled(gameTask.GetId()); 
		CancelTimer(); 
	}	
	/// <summary>
	/// Runs once a second. For each TIME element it tests the elapsed time for a breach, then
	/// reports seconds left. For example, a rule of 60 with 12.6 s elapsed rounds to 13 and reports
	/// 47.
	/// </summary>
	protected void Timer()
	{  
		float timenow=Time.time-starttime;	
		 foreach(TaskElement element in gameTask.GetTaskElements())
		 {	
		 	if(element.GetRelevantElements()=="TIME")
	 		{
				if(element.CheckRuleBreached(timenow,"TIME"))
				{				
					On_TaskFailed(gameTask.GetId());//message task not completed
					CancelTimer();	
				}
				// A TIME element must be a GameSegTimedElemTask, or this cast throws.
				int gameRule=((GameSegTimedElemTask)element).GetFulfillmentRule(); 
				int timeleftForTask=gameRule- Convert.ToInt32(timenow);
				On_TaskTimeProgress(timeleftForTask); 
	 		}
		 }
	} 	 
	/// <summary>
	/// If TaskManager has no active task, the previously wrapped task is kept and its counts are
	/// recomputed.
	/// </summary>
	protected void  InitTask()
	{
		Task task=TASingleton<TaskManager>.Instance.GetActiveTask(); 
		if(task!=null)
		{ 
			setTask(task);
			if(On_InitTaskReady!=null) 
				On_InitTaskReady();
		}
		else
		{
		}
		if(gameTask==null)
			return;
		 foreach(TaskElement element in gameTask.GetTaskElements())
		 {
		 	if(element.GetRelevantElements()=="TIME")
		 	{ 
				// This only ever sets the flag; Reset is what clears it.
				timedTask=true;					
			}
		 } 
		numberProgressOfTE=0;
		foreach(TaskElement element in gameTask.GetTaskElements())
		{
			if(element.Progressable())
				numberProgressOfTE++;
		}
	}  
	/// <summary>
	/// CancelInvoke with no arguments stops every Invoke pending on this component; in this class
	/// that is only the Timer repeat.
	/// </summary>
	protected void  CancelTimer()
	{	
		if(timedTask)
			CancelInvoke(); 
	}	   
	// MUTATOR
    public void setTask(Task _gameTask)
	{  
		gameTask = new TaskUtilityWrap(_gameTask);  
	}   
	/// <summary>
	/// Elements already achieved skip the rule-met test but are still tested for breach. taskMet
	/// stays true only if every unachieved element meets its rule on this event. With two
	/// unachieved elements where only one meets its rule, that one is marked achieved and the task
	/// stays incomplete.
	/// </summary>
	private void checkTaskMet(bool achieve,string eventname)
	{ 
		bool taskMet=true;  
		ArrayList elements= gameTask.GetTaskElements();
		foreach(TaskElement element in elements)
		{ 
			if (!element.isAchieved() )
			{	 
				if(element.CheckRuleMet(achieve, eventname))
				{
					element.setAchieved();
				}
				else
				{
					taskMet=false;
				}
			}
			// Each breach raises On_TaskFailed and the loop goes on, so a completion can still
			// follow in the same call.
			if(element.CheckRuleBreached(achieve, eventname))
			{				
				On_TaskFailed(gameTask.GetId());//message task not completed
				CancelTimer();	
			}
		} 
		if(taskMet)
		{ 
			// TaskCompleted reports 100 again after this.
			On_TaskProgress(100);
			TaskCompleted();  
		}
			else
		{
			On_TaskProgress(CheckProgressRate()); 
		}
	} 
	/// <summary>
	/// Same flow for count values such as collectable totals or wave numbers; here the 100% report
	/// comes only from TaskCompleted.
	/// </summary>
	private void checkTaskMet(int achieve,string eventname)
	{ 
		bool taskMet=true;  
		ArrayList elements= gameTask.GetTaskElements();
		foreach(TaskElement element in elements)
		{ 
			if (!element.isAchieved() )
			{	 
				//if it has been achieved before, ignore checking
				if(element.CheckRuleMet(achieve, eventname))
				{
					element.setAchieved();
				}
				else
				{
					taskMet=false;
				}
			}
			if(element.CheckRuleBreached(achieve, eventname))
			{				
				On_TaskFailed(gameTask.GetId());//message task not completed
				CancelTimer();	
			}
		} 
		if(taskMet)
		{
			TaskCompleted();  
		}
			else
		{
			On_TaskProgress(CheckProgressRate()); 
		}
	} 	 
	/// <summary>
	/// Weights each progressable element's rate by 1/numberProgressOfTE and scales the sum to a
	/// percentage. Two elements at 0.5 and 1.0 give 0.75, which returns 75. With no progressable
	/// elements it returns 100 and never divides.
	/// </summary>
	private int CheckProgressRate()
	{ 
		ArrayList elements= gameTask.GetTaskElements();
		if(numberProgressOfTE==0)
			return 100;
		double factor=1.0/numberProgressOfTE;
		double rate=0.0;		 
		foreach(TaskElement element in elements)
		{
			if(!element.Progressable())// skip this non-progressable task element
				continue;
			rate+=element.GetProgressRate()*factor; 
		} 
		return Convert.ToInt32(rate*100);
	}	
	private void checkTaskMet(float achieve,string eventname)
	{ 
		bool taskMet=true;  
		ArrayList elements= gameTask.GetTaskElements();
		foreach(TaskElement element in elements)
		{ 
			if (!element.isAchieved() )
			{	 
				//if it has been achieved before, ignore checking
				if(element.CheckRuleMet(achieve, eventname))
				{
					element.setAchieved();
				}
				else
				{
					taskMet=false;
				}
			}
			if(element.CheckRuleBreached(achieve, eventname))
			{				
				On_TaskFailed(gameTask.GetId());//message task not completed
				CancelTimer();	
			}
		} 
		if(taskMet){
			TaskCompleted();  
		}
			else
		{
			On_TaskProgress(CheckProgressRate()); 
		}	
	}
	
	/// <summary>
	/// The order is: flag, TaskManager record, listeners, timer stop, 100% report, and then
	/// InitTask loads whatever task TaskManager now reports as active.
	/// </summary>
	protected void TaskCompleted()
	{
		taskCompleteInd=true; 
		TASingleton<TaskManager>.Instance.TaskComplete(gameTask.GetId());
		On_TaskComplete(gameTask.GetId());
		CancelTimer();   
		On_TaskProgress(100);
		InitTask();//reinit
	}	
	public void On_GameCollectChanged(String eventname)
	{
		if(gameTask!=null && gameTask.checkRelElement(eventname))
		{
			// The value checked is the current collectable count for this event name.
			int cstats=TASingleton<CollectableManager>.Instance.getCollectableItems(eventname);
			if(gameTask!=null)
			{ 
				checkTaskMet(cstats,eventname);
			}
		}
	}
	public void On_WaveCompleted(int wave, string waveName){ 
		string eventname="WAVE";
		if(gameTask!=null && gameTask.checkRelElement(eventname)){
			checkTaskMet(wave,eventname);	
		}
	}
	public void On_StageCompleted()
	{
		string eventname="STAGE";
		if(gameTask!=null && gameTask.checkRelElement(eventname)){
			// Each completed stage is reported as the value 1.
			checkTaskMet(1,eventname);	
		
		}
	}
	/// <summary>
	/// Returns the first WAVE element's fulfilment rule, or 0 when there is no task or no WAVE
	/// element. That element must be a NumericTaskElement.
	/// </summary>
	public int GetNumberOfWavesInCurrentTask()
	{
  		int numberOfWave=0;
		if(gameTask!=null)
		{ 
			ArrayList elements=gameTask.GetTaskElements();
			 foreach(TaskElement te in elements)
			 {
			 	if(te.GetRelevantElements()=="WAVE")
		 		{ 
			 		numberOfWave=((NumericTaskElement)te).getFulfillmentRule();
			 		break;
		 		}
			 }	
		}
		return numberOfWave;	
	}
	public void On_GameComboMade(string eventname)
	{
		if(gameTask!=null && gameTask.checkRelElement(eventname)){
			checkTaskMet(true,eventname);	
		}
	}	 
	/// <summary>
	/// Flags are cleared before InitTask so it can recompute timedTask from the new task.
	/// </summary>
	public void Reset()
	{ 
		taskCompleteInd=false;
		taskCancelledInd=false; 
		timedTask=false; 
		InitTask(); 
	} 
	public void On_PlProfLoadComplete()
	{
		  InitTask(); 
 	}
	public void On_GameReady()
	{
 		if(timedTask)
 		{   
			starttime=Time.time; 
			InvokeRepeating("Timer",1f,1f);	
 		}   
	}  
	public void On_HitObstacle(string name)
	{ 
		if(gameTask!=null && gameTask.checkRelElement(name)){ 
			// The hit is evaluated both as a flag and as a count of 1, so elements with either
			// kind of rule see it.
			checkTaskMet(true, name);
			checkTaskMet(1, name);
		}
	} 
	protected void On_PostDistance( float distance)
	{
		string eventname="DISTANCE";
		if(gameTask!=null && gameTask.checkRelElement(eventname)){
			// The value checked is read from CollectableManager; the distance argument is not
			// used.
			int cstats=TASingleton<CollectableManager>.Instance.getCollectable(eventname);
			if(gameTask!=null)
			{ 
				checkTaskMet(cstats,eventname);
			}
		}
	}
	protected void  On_GameStop ()
	{
		CancelTimer();	   
	}
	
	private void On_ActiveTaskChanged(){
		InitTask();
	}
	
	//***************EVENT HANDLING
	void OnEnable(){
		
		// These are instance handlers on static events of other classes, so each subscription is
		// removed in OnDisable and OnDestroy.
		WaveManager.On_WaveCompleted+=On_WaveCompleted;
		WaveManager.On_StageCompleted+=On_StageCompleted;
		PlayerController.On_PlProfLoadComplete+=On_PlProfLoadComplete;
		GameWorldController.On_GameReady+=On_GameReady;
		Obstacle.On_HitObstacle+=On_HitObstacle;
		Navigator.On_PostDistance+=On_PostDistance;
		GameManager.On_GameStop+=On_GameStop;
		TaskManager.On_ActiveTaskChanged+=On_ActiveTaskChanged;
	}
	void OnDisable(){
		
		WaveManager.On_WaveCompleted-=On_WaveCompleted;
		WaveManager.On_StageCompleted-=On_StageCompleted;
		PlayerController.On_PlProfLoadComplete-=On_PlProfLoadComplete;
		GameWorldController.On_GameReady-=On_GameReady;
		Obstacle.On_HitObstacle-=On_HitObstacle;
		Navigator.On_PostDistance-=On_PostDistance;
		GameManager.On_GameStop-=On_GameStop;
		TaskManager.On_ActiveTaskChanged-=On_ActiveTaskChanged;
	}
	void OnDestroy(){  
		
		// Removing a handler that is already detached does nothing, so unsubscribing here after
		// OnDisable causes no harm.
		WaveManager.On_WaveCompleted-=On_WaveCompleted;
		WaveManager.On_StageCompleted-=On_StageCompleted;
		PlayerController.On_PlProfLoadComplete-=On_PlProfLoadComplete;
		GameWorldController.On_GameReady-=On_GameReady;
		Obstacle.On_HitObstacle-=On_HitObstacle;
		Navigator.On_PostDistance-=On_PostDistance;
		GameManager.On_GameStop-=On_GameStop;
		TaskManager.On_ActiveTaskChanged-=On_ActiveTaskChanged;
	}		
 }
