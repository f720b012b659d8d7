/*
 * Runs the lobby screen. Start builds one grid cell per inventory item and stores the item's name
 * on the cell's BuyPU button; UpdateInventory later uses that name to look the item up again and
 * redraw the cell for the selected category. Start also fills the rank, name, stage, task, site,
 * car and balance panels from the game's singletons. Clicks are routed by object name through
 * OnClick. currentDialog records the open dialog, and the 3D camera is hidden for as long as one
 * is open. Every path that leaves the lobby first pushes a full balance and inventory snapshot to
 * the profile server.
 */
using UnityEngine;
using System.Collections.Generic;

public class LobbyHandler : MonoBehaviour {
	
	// powerup grid, it contains PU_SELECTIONs
	public UIGrid puGrid;
	
	// button to select powerup
	// it is instantiated for each inventory item on start
	public GameObject puSelectionPrefab;
	
	public UILabel task;
	public UILabel taskDesc;
	public UILabel rankLabel;
	public UILabel playerName;
	public UILabel totalScore;
	public UILabel totalCoins;
	public UILabel totalGems;
	public UILabel stageLabel;
	public GameObject gridSelector;
	public GUIDialog notEnoughCoinsDialog;
	public GUIDialog weaponUpgradeDialog;
	public GUIDialog leaderboardDialog;
	public UserMessagesDialog userMessagesDialog;
	
	public Camera camera3D;
	public UISprite weatherImage;
	
	private GUIDialog currentDialog;
	
	/// <summary>
	/// Green used for the usage label of items that are available; other items show it in red.
	/// </summary>
	static readonly Color USAGE_LABEL_COLOR = new Color(0, 0.8f, 0);
	
	public GameObject gpsModelPrefab;
	
	/// <summary>
	/// Category whose cells are shown; the others stay inactive. Set to Weapon on Start and changed
	/// by the selector buttons.
	/// </summary>
	private InventoryItemType currentInventoryType;

	// Use this for initialization
	void Start ()
	{
		currentInventoryType = InventoryItemType.Weapon;
		currentDialog = null;
		
		// create PU selection
		foreach(InventoryItem weapon in TASingleton<InventoryManager>.Instance.getInventoryItems())
		{
			// The loop variable is named weapon but covers every inventory item of any category.
			GameObject go = Utility.NewInstance(puSelectionPrefab, Vector3.zero, puGrid.gameObject, null);
			go.transform.localScale = Vector3.one;
			go.layer = puGrid.gameObject.layer;
			
			Transform child = go.transform.FindChild("BuyPU");
			child.GetComponent<BuyItemButton>().itemName = weapon.GetName();
		}
		
		// Sorting goes by cell name, which UpdateInventoryCell sets so cells order by rank, then
		// id.
		puGrid.sorted = true;
		puGrid.repositionNow = true;
		
		// for updating the scroll bar
		puGrid.transform.parent.GetComponent<UIDraggablePanel>().repositionClipping = true;

		
		// Must run after the cells exist, because it finds each item through the name stored on
		// the cell's BuyPU button.
		UpdateInventory();
		
		rankLabel.text = TASingleton<RankManager>.Instance.GetRank().ToString();
		
		playerName.text = TASingleton<ProfileManager>.Instance.GetDisplayName();

		C4Localization.LocalizeLabel(stageLabel, "lobbyscene_day_stage_title", TASingleton<LevelManager>.Instance.GetCurrentRound().ToString(), TASingleton<LevelManager>.Instance.GetCurrentLevel().ToString());

		Task task = TASingleton<GameTaskMonitor>.Instance.GetCurrentTask();

		C4Localization.LocalizeLabel(this.task, "lobby_get_to", Localization.Localize(TASingleton<LevelManager>.Instance.GetCurrentStage().targetDisplayName));
		
		UpdateSitePanel();
		
		UpdateCarPanel();
		
		UpdateBalance();

		// Routes clicks on this object's NGUI children to OnClick, which picks the action by the
		// clicked object's name.
		Utility.NGUIAttachOnclick(gameObject, OnClick, false);
	}
	
	
	/// <summary>
	/// Counts every loaded GameObject by name, including inactive ones. It writes the sorted
	/// counts, one name per line, to a text file named by a fresh GUID.
	/// </summary>
	private void DumpLiveGameObjects()
	{
		// debug for observing the objects remain live after we dispose them
		
		Object[] objects = Resources.FindObjectsOfTypeAll(typeof(GameObject));
		
		Dictionary<string, int> liveObjects = new Dictionary<string, int>();
		foreach(GameObject lgo in objects)
		{
			string name = lgo.name;
			if(liveObjects.ContainsKey(name))
			{
				liveObjects[name]++;
			}
			else
			{
				liveObjects.Add(name,1);
			}
		}
		
		var filename = "c:/temp/LiveObjects/" + System.Guid.NewGuid().ToString() + ".txt";
		using(var file = new System.IO.StreamWriter(filename)) 
		{
			
			List<string> keys = new List<string>(liveObjects.Keys);
			keys.Sort();
			foreach(string key in keys)
			{
				file.WriteLine(key + " --> " + liveObjects[key]);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Escape closes the open dialog and restores the 3D camera; with no dialog open, it leaves
		// the lobby for home.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (currentDialog != null)
			{
				currentDialog.CloseDialog(true);
				currentDialog = null;
				Set3DCameraActive(true);
			}
			else
			{
				GoHome();
			}
		}
		
		if(Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			DumpLiveGameObjects();
		}
	}
	
	private void UpdateSitePanel()
	{
		GameObject container = GameObject.Find("SiteContainer");
		GameObject bgo = null;
		GameObject SitePanel = GameObject.Find("SitePanel");
		UILabel SiteTitle = SitePanel.FindChild("Title").GetComponent<UILabel>();
		GameObject SelectSiteIcon = SitePanel.FindChild("SelectIcon");
		
		// In GPS mode a fixed GPS model is shown and the select icon is hidden, matching OnClick,
		// which ignores SitePanel clicks in that mode. Otherwise the cached model of the chosen
		// site is shown.
		if(TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GPS)
		{		
			bgo = Utility.NewInstance(gpsModelPrefab, Vector3.zero);
			SiteTitle.text = "GPS LIVE PLAY";
			SelectSiteIcon.SetActive(false);
		}
		else
		{
			string siteID = TASingleton<GameSettings>.Instance.SiteID;
			
			GameObject obj = TASingleton<SiteCacheManager>.Instance.GetSiteModelPrefab(siteID);
		
			bgo = Utility.NewInstance(obj, Vector3.zero);
				
			C4Localization.LocalizeLabel(SiteTitle, "lobby_location");
			SelectSiteIcon.SetActive(true);
		}
		
		// Places the model at the container's origin at ten times scale and gives it the
		// container's layer.
		bgo.transform.parent = container.transform;
		
		bgo.transform.localPosition = Vector3.zero;
		bgo.transform.localScale = Vector3.one * 10;

		bgo.SetLayer(container.layer);
		weatherImage.spriteName = SiteSelection.GetWeatherSpriteName(TASingleton<WeatherGen>.Instance.curWeather);
	}

	private void UpdateCarPanel ()
	{
		string modelName = TASingleton<GameSettings>.Instance.CarModel;

		GameObject carContainer = GameObject.Find("CarContainer");
		Material mat = TASingleton<CarModelManager>.Instance.LoadCarMaterial (TASingleton<GameSettings>.Instance.CarMaterial);
		CarSkin car = carContainer.FindChild ("Car").GetComponent<CarSkin> ();
		car.UpdateDamageSkin (1f);
		car.SetModelAndMaterial (modelName, mat);
	}
	
	
	private void UpdateBalance()
	{
		// Score and coins go through FormatLargeNumber, while gems are shown as the plain number.
		totalScore.text = Utility.FormatLargeNumber(TASingleton<BalanceManager>.Instance.GetScore());
		totalGems.text = TASingleton<BalanceManager>.Instance.GetGems().ToString();
		totalCoins.text = Utility.FormatLargeNumber(TASingleton<BalanceManager>.Instance.GetCoins());
	}
	
	void UpdateInventoryCell(GameObject go, InventoryItem pu)
	{
		// A cell is shown only for the current category. Its buy button appears only for an
		// unlocked item that requires purchase; an upgrade also needs its usage below the upgrade
		// maximum.
		bool showing = pu.GetInventoryItemType() == currentInventoryType;
		bool locked = pu.IsLocked();
		
		bool isUpgrade = pu.GetInventoryItemType() == InventoryItemType.Upgrade;
		bool isWeapon = pu.GetInventoryItemType() == InventoryItemType.Weapon;
		bool isPowerup = pu.GetInventoryItemType() == InventoryItemType.Powerup;
		// Example: an upgrade with usage 3 and a maximum of 5 shows the buy button, and the bar
		// filler below is set to 3/5 = 0.6. At usage 5 the button is hidden and the usage label
		// reads maxed out.
		bool showBuy = showing && !locked && pu.RequiresPurchase() && (!isUpgrade || pu.GetUsage() < TASingleton<UpgradeManager>.Instance.maxUpgradeValue);
		GameObject buyPUButton = go.transform.FindChild("BuyPU").gameObject;
		
		buyPUButton.SetActive(showBuy);
		
		go.transform.FindChild("LockedIcon").gameObject.SetActive(locked);
		
		go.transform.FindChild("LockedLabel").gameObject.SetActive(false);

		
		go.transform.FindChild("RankLabel").gameObject.SetActive(locked);
		go.transform.FindChild("RankImage").gameObject.SetActive(locked);
		go.transform.FindChild("RankTitle").gameObject.SetActive(locked);

		// The available marker and usage label take the buy button's place whenever the item is
		// unlocked but not offered for purchase.
		go.transform.FindChild("AvailableInd").gameObject.SetActive(!locked && !showBuy);
		go.transform.FindChild("UsageLabel").gameObject.SetActive(!locked && !showBuy);

		go.transform.FindChild("CountBG").gameObject.SetActive(isWeapon && !locked);
		go.transform.FindChild("CountLabel").gameObject.SetActive(isWeapon && !locked);
		go.transform.FindChild("UpgradeBar").gameObject.SetActive(isUpgrade && !locked);
		
		if(isUpgrade)
		{
			go.transform.FindChild("UpgradeBar").FindChild("UpgradeBarFiller").GetComponent<UISprite>().fillAmount = (float)(pu.GetUsage()) / TASingleton<UpgradeManager>.Instance.maxUpgradeValue;
		}
		
		C4Localization.LocalizeLabel(go.transform.FindChild("RankTitle").GetComponent<UILabel>(), "lobby_requires_rank");

		go.transform.FindChild("RankLabel").GetComponent<UILabel>().text = pu.GetRank().ToString();
		
	    go.transform.FindChild("UISprite").GetComponent<UISprite>().spriteName = pu.GetButtonImage();
	    
	    C4Localization.LocalizeLabel(go.transform.FindChild("NameLabel").GetComponent<UILabel>(), pu.GetDisplayName());
		
	    if(!isWeapon || locked)
	    {
	    	go.transform.FindChild("LevelLabel").GetComponent<UILabel>().text = string.Empty;
	    }
	    else
	    {
			C4Localization.LocalizeLabelwithPrefix(go.transform.FindChild("LevelLabel").GetComponent<UILabel>(), "general_level", string.Empty, " " + TASingleton<UpgradeManager>.Instance.GetWeaponsDamageLevel().ToString());
	    }
	    
	    if(isWeapon || isPowerup)
	    {
			string details = pu.GetDetails();
			
			C4Localization.LocalizeLabel(go.transform.FindChild("DetailsLabel").GetComponent<UILabel>(), details);
	    }
	    else
	    {
	    	go.transform.FindChild("DetailsLabel").GetComponent<UILabel>().text = string.Empty;
	    }
		// The buy button's price, currency icon and caption are always filled. Locked items get an
		// orange unlock caption, unlocked upgrades an upgrade caption, and other items a buy
		// caption.
		buyPUButton.transform.FindChild("PriceLabel").GetComponent<UILabel>().text  =
				" " +   pu.GetPriceToUnlockOrBuy().ToString();
		
		buyPUButton.transform.FindChild("CoinsIcon").gameObject.SetActive(pu.GetCurrency() == InventoryItemCurrency.Coins);
		buyPUButton.transform.FindChild("GemsIcon").gameObject.SetActive(pu.GetCurrency() == InventoryItemCurrency.Gems);
		
		if(locked)
		{
			C4Localization.LocalizeLabel(buyPUButton.transform.FindChild("AmountLabel").GetComponent<UILabel>(), "lobbyscene_unlock_now");				
		    buyPUButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "sbutton_orange";	
		}
		else
		{
			if(isUpgrade)
			{
				C4Localization.LocalizeLabel(buyPUButton.transform.FindChild("AmountLabel").GetComponent<UILabel>(), "general_upgrade");				
			}
			else
			{
				C4Localization.LocalizeLabel(buyPUButton.transform.FindChild("AmountLabel").GetComponent<UILabel>(), "general_buy");
			}
		    buyPUButton.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "sbutton";	
		}
		
		// display quantity for weapons only
		float usage = pu.GetUsage();
		
		if(isWeapon)
		{
			// Weapons show their usage as a whole-number count, with a different background when
			// the count is zero.
			go.transform.FindChild("CountLabel").GetComponent<UILabel>().text = ((int)usage).ToString();
			go.transform.FindChild("CountBG").GetComponent<UISprite>().spriteName = usage > 0 ? "count_bg_1" :"count_bg_0";
		}
		
		if(isUpgrade && !showBuy)
		{
			C4Localization.LocalizeLabel(go.transform.FindChild("UsageLabel").GetComponent<UILabel>(), "lobbyscene_maxed_out");
		}
		else
		{
			C4Localization.LocalizeLabel(go.transform.FindChild("UsageLabel").GetComponent<UILabel>(), "lobbyscene_unlocked");
		}
		
		// Green when the item is unlocked or has usage, and also has usage or needs no purchase.
		// Example: an unlocked item that requires purchase and has usage 0 is shown red, as is a
		// locked item with usage 0.
		go.transform.FindChild("UsageLabel").GetComponent<UILabel>().color = (!locked || usage > 0) && (usage > 0 || !pu.RequiresPurchase()) ? USAGE_LABEL_COLOR : Color.red;

		// name them in order to ensure correct sort order
		go.name = pu.GetRank().ToString("D2") + " " + pu.GetId().ToString("D2") + " " + pu.GetName();
		// Example: rank 3, id 12 gives a name starting "03 12 ", so the sorted grid orders by rank
		// and then by id. Deactivating cells outside the current category is what filters the
		// grid.
		go.SetActive(showing);
	}
	
	private void UpdateInventory()
	{
		// lock status has changed - refresh data
		int count = puGrid.transform.childCount;
		for(int i = 0; i < count; i++)
		{
			GameObject go = puGrid.transform.GetChild(i).gameObject;
			// Skips grid children that are not item cells.
			if(go.transform.FindChild("BuyPU") == null)
			{
				continue;
			}
			
			string itemName = go.transform.FindChild("BuyPU").GetComponent<BuyItemButton>().itemName;
			InventoryItem pu = TASingleton<InventoryManager>.Instance.FindItemByName(itemName);
			UpdateInventoryCell(go, pu);
		}
		
		puGrid.sorted = true;
		puGrid.repositionNow = true;


		// Marks the selector button of the current category as selected, which hides that
		// selector's Background child.
		count = gridSelector.transform.childCount;

		for(int i = 0; i < count; i++)
		{
			GameObject go = gridSelector.transform.GetChild(i).gameObject;

			if(go.GetComponent<InventoryItemTypeSelector>() != null)
			{
				bool selected = go.GetComponent<InventoryItemTypeSelector>().inventoryItemType == currentInventoryType;
				go.GetComponent<InventoryItemTypeSelector>().UpdateUI(selected);
			}
		}
	}
	
	private void ShowWeaponUpgradeDialog()
	{
		currentDialog = weaponUpgradeDialog;
		Set3DCameraActive(false);
		currentDialog.ShowDialog(true);
	}

	void On_BuyItemClicked(GameObject go)
	{
		string itemName = go.GetComponent<BuyItemButton>().itemName;
		InventoryItem pu = TASingleton<InventoryManager>.Instance.FindItemByName(itemName);
		int cost = pu.GetPriceToUnlockOrBuy();
		// Checks funds in the item's own currency; equal funds are enough.
		int currentFunds = pu.GetCurrency() == InventoryItemCurrency.Coins ? TASingleton<BalanceManager>.Instance.GetCoins() : TASingleton<BalanceManager>.Instance.GetGems();
		
		if (currentFunds >= cost)
		{
			TASingleton<BalanceManager>.Instance.ReduceFunds(pu.GetPriceToUnlockOrBuy(), pu.GetCurrency());
			
			// A locked item is only unlocked by this purchase, and its usage does not change. An
			// unlocked item gains its package amount in usage, and an upgrade then has its price
			// recalculated.
			if(pu.IsLocked())
			{
				pu.SetLocked(false);
				Analytics.EarlyUnlock(pu.GetName(), TASingleton<RankManager>.Instance.GetRank());

			}
			else
			{

				TASingleton<InventoryManager>.Instance.IncUsage(pu.GetId(), pu.GetPackageAmount());
				Analytics.PurchasedVirtualItem(pu.GetName(), pu.GetUsage());
				
				if(pu.GetInventoryItemType() == InventoryItemType.Upgrade)
				{
					TASingleton<UpgradeManager>.Instance.UpdatePrice(pu);
				}
			}

			TASingleton<SoundManager>.Instance.PlayCollectAwardSound();
			
			// Redraws the balance and all cells, since both the price and the lock or usage state
			// may have changed.
			UpdateBalance();
			UpdateInventory();
		}
		else
		{
			// Without enough funds the shortage dialog opens. OnClick ignores further buy clicks
			// while it is active.
			currentDialog = notEnoughCoinsDialog;

			Set3DCameraActive(false);
			currentDialog.ShowDialog(true);
		}
	}
	
	private void Set3DCameraActive(bool active)
	{
		camera3D.gameObject.SetActive(active);
	}

	
	private void UpdateFullPlayerBalance()
	{
		// Builds a full balance update holding coins, gems, score, distance, enemies killed and
		// the whole inventory. It saves the local profile, then sends the update to the profile
		// server.
		var update = new PlayerStatsNetworkTransform();

		var balance = new Balance();
		balance.Coins = TASingleton<BalanceManager>.Instance.GetCoins();
		balance.Gems = TASingleton<BalanceManager>.Instance.GetGems();
		balance.Score = TASingleton<BalanceManager>.Instance.GetScore();
		balance.Distance = TASingleton<BalanceManager>.Instance.GetDistance();
		balance.EnemiesKilled = TASingleton<BalanceManager>.Instance.GetEnemiesKilled();

		update.SetBalance(balance);
		update.SetBalanceUpdateMode(BalanceUpdateMode.FULL);
		update.SetInventoryItems(TASingleton<InventoryManager>.Instance.getInventoryItems());
		
		TASingleton<PlayerController>.Instance.SaveMyProfile();
		
		TASingleton<ProfileServerUpdater>.Instance.UpdateProfile(update);
	}

	private void GoHome()
	{
		UpdateFullPlayerBalance();
		
		TASingleton<GameDirector>.Instance.GoHome();
	}
	
	void OnClick (GameObject go)
	{
		switch(go.name)
		{
			// Each case that leaves the lobby calls UpdateFullPlayerBalance first, so purchases
			// made here go into the saved and sent profile.
			case "GoButton" : // or button to next screen
				UpdateFullPlayerBalance();
				TASingleton<GameDirector>.Instance.GoGameScene();
				break;
			
			case "HomeButton" :
				GoHome();
				break;
				
			case "SitePanel" :
				if (TASingleton<GameSettings>.Instance.MovementMode != NavSourceEnum.GPS)
				{
					UpdateFullPlayerBalance();
					TASingleton<GameDirector>.Instance.GoSiteSelection();
				}
				break;
				
			case "CarPanel" :
				UpdateFullPlayerBalance();
				TASingleton<GameDirector>.Instance.GoCarSelection();
				break;
				
			// OkButton and CloseDialog act the same: they close whichever dialog is current and
			// bring back the 3D camera.
			case "OkButton" :
				if (currentDialog != null)
				{
					currentDialog.CloseDialog(true);
					currentDialog = null;
					Set3DCameraActive(true);
				}
				break;
				
			case "CloseDialog" :
				if (currentDialog != null)
				{
					currentDialog.CloseDialog(true);
					currentDialog = null;
					Set3DCameraActive(true);
				}
				break;
				
			case "BuyPU" : // buy or unlock
				if (notEnoughCoinsDialog.gameObject.activeSelf)
				{
					return;
				}
				
				On_BuyItemClicked(go);
				break;
				
			case "WeaponsSelector" :
				UpdateInventoryGrid(InventoryItemType.Weapon);
				break;
				
			case "PowerupsSelector" :
				UpdateInventoryGrid(InventoryItemType.Powerup);
				break;
				
			case "UpgradesSelector" :
				UpdateInventoryGrid(InventoryItemType.Upgrade);
				break;

			case "BuyCoins" :	
				BuyCoins("LobbyBuyCoinsButton");
				break;
				
			case "SaleTip" :	
				{BuyCoins("LobbySaleTip"); 
				break;}
				
			case "MessagesButton" :	
				currentDialog = userMessagesDialog;
				Set3DCameraActive(false);
				currentDialog.ShowDialog(true);
				break;

			case "FacebookButton" :	
				TASingleton<FacebookManager>.Instance.Login(null, null, true);
				break;
		}
	}

	private void BuyCoins(string reason) {
		UpdateFullPlayerBalance();
		TASingleton<GameDirector>.Instance.GoStore(reason);
	}
	
	/// <summary>
	/// Resets the scroll panel to its start before switching category, then redraws the grid for
	/// the new category.
	/// </summary>
	void UpdateInventoryGrid(InventoryItemType type)
	{
		puGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		currentInventoryType = type;
		UpdateInventory();
	}

	void OnBalanceChanged ()
	{
		UpdateBalance ();
	}
	
	/// <summary>
	/// Subscribes to the static balance event only while enabled. OnDisable removes the handler so
	/// the event no longer calls it on a disabled or destroyed lobby.
	/// </summary>
	void OnEnable()
	{
		BalanceManager.OnBalanceChanged += OnBalanceChanged;
	}
	
	void OnDisable()
	{
		BalanceManager.OnBalanceChanged -= OnBalanceChanged;
	}
}
