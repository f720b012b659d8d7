/*
 * Runs a settings screen. Awake finds the widgets by scene object name, Start shows the current
 * GameSettings values in them as display strings, and Save maps the chosen strings back into
 * GameSettings. It then persists them, tells the GameDirector and goes back. Display text and
 * stored values are linked only by matching string cases in Start and SetupSettings, so each
 * option must appear in both. Each direct child of this object routes clicks to OnClick, which
 * dispatches on the clicked object's name.
 */
using UnityEngine;

public class SettingEventHandler : MonoBehaviour
{
	/// <summary>
	/// Shown when the stored user id equals the default id; the lower-case form matches it after
	/// SetupSettings lowercases the selection.
	/// </summary>
	private const string DEFAULT_USER_NAME_DISPLAY = "<Default>";
	private const string DEFAULT_USER_NAME_DISPLAY_LOWER = "<default>";

	UILabel serverAddressLabel;
	UIPopupList listRoutes;
	UIPopupList listUsers;
	UIPopupList deathmode;
	UISlider volSlider;
	UIPopupList movemode;
	UIPopupList tileCachingMode;

	void Awake()
	{
		serverAddressLabel = GameObject.Find("InpServerAddress").GetComponent<UILabel>();
		listRoutes = GameObject.Find("Route List").GetComponent<UIPopupList>();
		listUsers = GameObject.Find("Users List").GetComponent<UIPopupList>();
		volSlider = GameObject.Find("VolSlider").GetComponent<UISlider>();
		
		deathmode = GameObject.Find("Mode List").GetComponent<UIPopupList>();
		movemode = GameObject.Find("GPS Mode List").GetComponent<UIPopupList>();
		tileCachingMode = GameObject.Find("Cache Mode List").GetComponent<UIPopupList>();
	}


	void Start()
	{
		// Only direct children get the click listener, so a button nested deeper never reaches
		// OnClick.
		for(int i=0; i< transform.childCount; i++)
		{
			UIEventListener.Get(transform.GetChild(i).gameObject).onClick += OnClick;
		}

		serverAddressLabel.text = TASingleton<GameSettings>.Instance.ServerIP;

		// A route with no case here leaves the list's current selection unchanged.
		switch(TASingleton<GameSettings>.Instance.Route)
		{
			case RouteEnum.Holon:
				listRoutes.selection = "Rishon Holon - Israel";
				break;
            case RouteEnum.HolonR2:
                listRoutes.selection = "Holon - Israel";
                break;
			case RouteEnum.Paris:
				listRoutes.selection = "Paris - France";
				break;
			case RouteEnum.Kineret:
				listRoutes.selection = "Kineret - Israel";
				break;
			case RouteEnum.TelAvivR1:
				listRoutes.selection = "Tel Aviv - Israel";
				break;
			case RouteEnum.NewYorkR1:
				listRoutes.selection = "New York City - USA";
				break;
            case RouteEnum.Rokah:
                listRoutes.selection = "Sderot Rokah - Israel";
                break;
		}
		
		// The default id is checked first, so it shows as the default entry even if it also equals
		// one of the ids below. An id that matches no case leaves the list unchanged.
		if(TASingleton<GameSettings>.Instance.UserId == TASingleton<GameSettings>.Instance.GetDefaultUserId())
		{
			listUsers.selection = DEFAULT_USER_NAME_DISPLAY;
		}
		else
		{
			
			switch(TASingleton<GameSettings>.Instance.UserId)
			{
				case "User1":
					listUsers.selection = "Alex";
					break;					
				case "User2":
					listUsers.selection = "Blake";
					break;					
				case "User3":
					listUsers.selection = "Casey";
					break;	
				case "User4":
					listUsers.selection = "Dana";
					break;
                // User6 and User5 pair with the entries shown here, and SetupSettings maps them
                // back with the same pairing, so both switches must stay in step.
                case "User6":
                    listUsers.selection = "Evan";
                    break;
                case "User5":
                    listUsers.selection = "Finn";
                    break;
                case "User7":
                    listUsers.selection = "Gale";
                    break;
				
			}
		}
		
		
		// Any nonzero GameOver value displays as "Yes", while saving writes back only 1 or 0.
		if (TASingleton<GameSettings>.Instance.GameOver == 0)
		{	
			deathmode.selection = "No";
		}
		else
		{
			deathmode.selection = "Yes";
		}
		
		switch(TASingleton<GameSettings>.Instance.MovementMode)
		{
		case NavSourceEnum.GPS:
			movemode.selection = "GPS";
			break;
		
		case NavSourceEnum.GENERATED:
			movemode.selection = "Generated";
			break;
		}

		if (TASingleton<GameSettings>.Instance.EnableTileCaching)
		{
			tileCachingMode.selection = "On";
		}
		else
		{
			tileCachingMode.selection = "Off";
		}
		
		// The slider shows the saved volume; OnSliderChange then changes the listener volume live,
		// and only Save stores it.
		volSlider.sliderValue = TASingleton<GameSettings>.Instance.SystemVolume;
	}

	void Update()
	{
	}

	void OnClick(GameObject go)
	{
		switch(go.name)
		{
		case "Save":
			SetupSettings();
			break;
		
		case "Cancel":
			TASingleton<GameDirector>.Instance.GoBack();
			break;

		case "ClearCache":
			ClearTileCache();
			break;
		}
	}
	
	private void ClearTileCache()
	{
		MapTileImageLoader.ClearCache();
	}


	void SetupSettings()
	{
		UILabel devIpUiElement = GameObject.Find("InpServerAddress").GetComponent<UILabel>();
		UIPopupList listRoutes = GameObject.Find("Route List").GetComponent<UIPopupList>();

		string devIp = devIpUiElement.text;

		// The network interface restarts only when the address text differs from the stored one.
		if (TASingleton<GameSettings>.Instance.ServerIP != devIp)
		{
			TASingleton<GameSettings>.Instance.ServerIP = devIp;
			TASingleton<NetworkInterface>.Instance.Restart();
		}

		// Matching uses the lower-cased selection, so letter case in the list entries does not
		// matter; an unknown entry keeps the previous route.
		switch(listRoutes.selection.ToLower())
		{
			case "rishon holon - israel":
				TASingleton<GameSettings>.Instance.Route = RouteEnum.Holon;
				break;
            case "holon - israel":
                TASingleton<GameSettings>.Instance.Route = RouteEnum.HolonR2;
                break;
			case "paris - france":
				TASingleton<GameSettings>.Instance.Route = RouteEnum.Paris;
				break;
			case "kineret - israel":
				TASingleton<GameSettings>.Instance.Route = RouteEnum.Kineret;
				break;
			case "tel aviv - israel":
				TASingleton<GameSettings>.Instance.Route = RouteEnum.TelAvivR1;
				break;
			case "new york city - usa":
				TASingleton<GameSettings>.Instance.Route = RouteEnum.NewYorkR1;
				break;
            case "sderot rokah - israel":
                TASingleton<GameSettings>.Instance.Route = RouteEnum.Rokah;
                break;
		}

		switch(listUsers.selection.ToLower())
		{
			case DEFAULT_USER_NAME_DISPLAY_LOWER:
				TASingleton<GameSettings>.Instance.UserId = TASingleton<GameSettings>.Instance.GetDefaultUserId();
				break;
			
			case "alex":
				TASingleton<GameSettings>.Instance.UserId = "User1";
				break;
			
			case "blake":
				TASingleton<GameSettings>.Instance.UserId = "User2";
				break;
			
			case "casey":
				TASingleton<GameSettings>.Instance.UserId = "User3";
				break;
			
			case "dana":
				TASingleton<GameSettings>.Instance.UserId = "User4";
				break;
            case "evan":
                TASingleton<GameSettings>.Instance.UserId = "User6";
                break;
            case "finn":
                TASingleton<GameSettings>.Instance.UserId = "User5";
                break;
            case "gale":
                TASingleton<GameSettings>.Instance.UserId = "User7";
                break;
		}

		switch(deathmode.selection.ToLower())
		{
			case "yes":
				TASingleton<GameSettings>.Instance.GameOver = 1;
				break;
			case "no":
				TASingleton<GameSettings>.Instance.GameOver = 0;
				break;
		}

		switch(movemode.selection.ToLower())
		{
			case "gps":
				// This check runs before MovementMode is overwritten, so only a switch to GPS from
				// another mode restarts the network interface.
				if(TASingleton<GameSettings>.Instance.MovementMode != NavSourceEnum.GPS)
				{
					TASingleton<NetworkInterface>.Instance.Restart();
				}
				TASingleton<GameSettings>.Instance.MovementMode = NavSourceEnum.GPS;
				break;

			case "generated":
				TASingleton<GameSettings>.Instance.MovementMode = NavSourceEnum.GENERATED;
				break;
		}

		// Both tile caching and the enrichment process come from the one On/Off choice: On gives
		// caching with LOCAL enrichment, and Off gives no caching with SERVER_LIVE.
		TASingleton<GameSettings>.Instance.EnableTileCaching = (tileCachingMode.selection == "On");
		if(tileCachingMode.selection == "On")
		{
			TASingleton<GameSettings>.Instance.EnrichmentProcess = EnrichmentWorkProcess.LOCAL;
		}
		else
		{
			TASingleton<GameSettings>.Instance.EnrichmentProcess = EnrichmentWorkProcess.SERVER_LIVE;
		}

		// Volume comes from the listener, which the slider has been updating live, rather than
		// from the slider itself.
		TASingleton<GameSettings>.Instance.SystemVolume = AudioListener.volume;

		TASingleton<GameSettings>.Instance.Save();
		
		TASingleton<GameDirector>.Instance.SettingChanged();
		
		TASingleton<GameDirector>.Instance.GoBack();
	}

	/// <summary>
	/// Only the list named "Server List" is handled. A known entry writes its preset address into
	/// the address label, which Save later reads; other entries leave the text as it is.
	/// </summary>
	void OnSelectionChange(string item)
	{
		if(UIPopupList.current.name == "Server List")
		{	
			switch(item.ToLower())
			{
			case "localhost":
					serverAddressLabel.text = "127.0.0.1";
	                break;
	            
				case "blake's office laptop":
					serverAddressLabel.text = "192.168.2.106";
					break;
					
				case "alex's home server":
					serverAddressLabel.text = "home-server-one.example";
	                break;

				case "casey's home server":
					serverAddressLabel.text = "192.168.1.100";
					break;
					
				case "blake's home server":
					serverAddressLabel.text = "home-server-two.example";
					break;

				case "cloud server":
					serverAddressLabel.text = "127.0.0.1";
					break;
			}
		}
		
		
	}
	
	/// <summary>
	/// Applies the slider value to the global listener at once; only Save copies it into
	/// GameSettings.
	/// </summary>
	void OnSliderChange(float val)
	{
		AudioListener.volume = val;
	}
}
