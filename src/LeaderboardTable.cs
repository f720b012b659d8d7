/*
 * Shows a leaderboard as a fixed list of maxEntryCount rows, built once from entryPrefab under a
 * UIGrid. The rows are then filled with leader data and all switched between a score view and a
 * gift-sending view. CreateEntries runs lazily from Start, ClearTable or FillTable, whichever
 * comes first. Every later method treats this object's first maxEntryCount children as the rows.
 * The current view lives in entryUIState, and rows move to it either at once or through a
 * collapse-and-expand animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LeaderboardTable : MonoBehaviour {
	public int maxEntryCount;
	public GameObject entryPrefab;	
	public Texture2D defaultPlayerPicture;
	
	/// <summary>
	/// Guards CreateEntries so the rows are built only once, even though three callers invoke it.
	/// </summary>
	private bool entriesCreated;
	private EntryUIState entryUIState;
	public SendGiftDialog sendGiftDialog;
	private LeaderboardDialog leaderboardDialog;
	/// <summary>
	/// Lets FillTable run Init itself when it is called before Awake has run.
	/// </summary>
	private bool initialized;
	
	void Awake()
	{
		Init();
	}
	
	void Init()
	{
		initialized = true;
		leaderboardDialog = Utility.FindComponentIncludingParents<LeaderboardDialog>(this.gameObject);
	}

	void Start () {
		entryUIState = EntryUIState.Score;
		CreateEntries();
	}

	private void CreateEntries()
	{
		if(!entriesCreated)
		{
			var shader = Shader.Find("Unlit/Transparent Colored");
			// Starts at 1, so the first row (i = 1) gets the darker alpha 48 and the second the
			// lighter 24, alternating from there.
			for(int i = 1; i <= maxEntryCount; i++)
			{
				GameObject entry = NGUITools.AddChild(gameObject, entryPrefab);
				GameObject propilePictureTiling = entry.FindChild("Picture");
				UITexture uiText = propilePictureTiling.AddComponent<UITexture>();
				
				uiText.shader = shader;
				entry.transform.localScale = Vector3.one;
				entry.layer = this.gameObject.gameObject.layer;
				GameObject entryBG = entry.FindChild("EntryBG");
				UISprite entrySprite = entryBG.GetComponent<UISprite>();	
				entrySprite.color = (i % 2) == 0 ? new Color32(0, 0, 0, 24) : new Color32(0, 0, 0, 48);
			}
			
			UIGrid grid = this.gameObject.GetComponent<UIGrid>();
			grid.repositionNow = true;
			entriesCreated = true;
			
			RepositionClipping();
		}
	}
	
	public void ClearTable()
	{
		CreateEntries();
		for(int i = 0; i < maxEntryCount; i++)
		{
			// Reads the rows by child index, relying on CreateEntries having added them as the
			// first maxEntryCount children.
			GameObject entry = transform.GetChild(i).gameObject;
			entry.GetComponent<LeaderboardEntry>().ClearEntry();
		}
	}
	
	private void RepositionClipping()
	{
		gameObject.transform.parent.GetComponent<UIDraggablePanel>().repositionClipping = true;
	}
	
	/// <summary>
	/// Setting this stores the view without redrawing any row; SwitchUIState both stores and
	/// redraws.
	/// </summary>
	public EntryUIState UIState
	{
		set
		{
			entryUIState = value;
		}
		
		get
		{
			return entryUIState;
		}
	}
	
	public float GetSwitchUIStateDuration()
	{
		return 0.5f;
	}
	
	public void SwitchUIState(EntryUIState uiState)
	{
		if(uiState != entryUIState)
		{
			entryUIState = uiState;
			UpdateEntriesUI(true);
		}
	}
	
	/// <summary>
	/// At speed 4 per second, the row's height scale falls from 1 to 0 in about 0.25 s. Its content
	/// is swapped at zero height, then it grows back in about 0.25 s, about 0.5 s in all, the value
	/// GetSwitchUIStateDuration returns.
	/// </summary>
	private IEnumerator AnimateUIStateUpdate(LeaderboardEntry entry)
	{
		float scaley = 1.0f;
		Transform t = entry.transform;
		float speed = 4f;

		while (scaley > 0)
		{
			scaley = Mathf.MoveTowards(scaley, 0, speed * Time.deltaTime);
			t.localScale = new Vector3(1f, scaley, 1f);
			yield return new WaitForEndOfFrame();
		}
		
		UpdateSingleEntryUI(entry);
		
		while (scaley < 1)
		{
			scaley = Mathf.MoveTowards(scaley, 1f, speed * Time.deltaTime);
			t.localScale = new Vector3(1f, scaley, 1f);
			yield return new WaitForEndOfFrame();
		}
		
		yield return null;
	}
	
	private void UpdateSingleEntryUI(LeaderboardEntry entry)
	{
		// Inactive rows are left unchanged.
		if(entry.gameObject.activeSelf)
		{
			switch(entryUIState)
			{
			case EntryUIState.Score: entry.ShowScoreUI(); 
					break;
			case EntryUIState.Gifts: entry.ShowSendGiftsUI(); 
					break;
			}
		}
	}
	
	public void UpdateEntriesUI(bool animate)
	{
		for(int i = 0; i < maxEntryCount; i++)
		{
			LeaderboardEntry entry = transform.GetChild(i).GetComponent<LeaderboardEntry>();
			if(animate)
			{
				StartCoroutine(AnimateUIStateUpdate(entry));
			}
			else
			{
				UpdateSingleEntryUI(entry);
			}
		}
	}
	
	public void FillTable(IList<Leader> leaders)
	{
		if(!initialized)
		{
			Init();
		}
		CreateEntries();
		
		for(int i = 0; i < maxEntryCount; i++)
		{
			GameObject entry = transform.GetChild(i).gameObject;
			Leader leader = null;

			// With fewer leaders than rows, for example 3 leaders and 10 rows, rows 3 to 9 get a
			// null leader.
			if(leaders.Count > i)
			{
				leader = leaders.Get(i);
			}
			
			LeaderboardEntry uiEntry = entry.GetComponent<LeaderboardEntry>();
			uiEntry.leader= leader;
			uiEntry.sendGiftDialog = sendGiftDialog;
			uiEntry.leaderboardDialog = leaderboardDialog;
		}
		
		UpdateEntriesUI(false);
		
		UIGrid grid = this.gameObject.GetComponent<UIGrid>();
		grid.repositionNow = true;
	}
}
