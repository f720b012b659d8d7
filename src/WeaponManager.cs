/*
 * Tracks how many of each weapon the player has in the current stage and keeps the weapon panels
 * in sync. Reset waits for the UI camera, loads counts from inventory items or each Bomb's
 * initialBalance, refreshes the panels and auto-selects a weapon. WeaponUsed then lowers counts,
 * tallies special attacks and coins spent, and switches weapon when the active one runs out. Also
 * creates crosshairs, bomb radius and interception effects, and fetches pooled bomb instances.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WeaponManager : TASingleton<WeaponManager>
{
    public GameObject[] allWeaponsPrefabs;
    public GameObject bombRadiusPrefab;
    public GameObject defaultWeapon;
    public GameObject smallBoom;

    public bool isInterceptionMode = false;
    public GameObject crossHairPrefab;

    public float crossHairMinSize = 2.0f;
    public float crossHairMaxSize = 3.0f;

    public GameObject interceptionTrailPrefab;
    public GameObject interceptionAttemptEffectPrefab;

    /// <summary>
    /// Name to prefab for the current stage, filled by Reset. Prefab names must be unique, because
    /// Dictionary.Add throws on a repeated key.
    /// </summary>
    private IDictionary<string, GameObject> availableWeapons = new Dictionary<string, GameObject>();
    /// <summary>
    /// Remaining uses per weapon name for the current stage.
    /// </summary>
    private IDictionary<string, int> weaponCount = new Dictionary<string, int>();
    private int specialAttacksUsedInCurrentStage = 0;
    private int coinsSpentOnWeaponsInCurrentStage = 0;
   
    /// <summary>
    /// Set by SetActiveWeapon; null when the name was not found.
    /// </summary>
    private GameObject activeWeaponPrefab;
    
    bool created = false;

    void Awake()
    {
        if (!created)
        {
            // this is the first instance
            created = true;
        }
        else
        {
            Destroy(this.gameObject); // this is a secondary instance - get rid of it!
        }
    }

    public void Init4GameScene()
    {
        // The reset runs as a coroutine, so counts and selection are ready only after the UI
        // camera exists.
        StartCoroutine(Reset());
    }

    //runs only afer the restart when in game scene, not after QUIT TO MENU
    public void RunAfterRestartGameScene()
    {
        StartCoroutine(Reset());

    }

    /// <summary>
    /// Polls every 0.2 s until UICamera.mainCamera is set. Inventory usage is truncated to an int.
    /// A weapon with no inventory item starts at its Bomb initialBalance and is marked unavailable,
    /// as is one whose item is locked. Each prefab needs a matching WeaponPanel, because the panel
    /// found here is used without a null check.
    /// </summary>
    private IEnumerator Reset()
    {

        while (UICamera.mainCamera == null)
        {
            yield return new WaitForSeconds(0.2f);
        }
        specialAttacksUsedInCurrentStage = 0;
        coinsSpentOnWeaponsInCurrentStage = 0;

        GameObject panelsContainer = GameObject.Find("WeaponsPanel");
        availableWeapons.Clear();
        weaponCount.Clear();
        TASingleton<GUIProxy>.Instance.activeWeaponPanel.GetComponent<ShowableMenuToggler>().Reset();
		
        foreach (GameObject weapon in allWeaponsPrefabs)
        {
            availableWeapons.Add(weapon.name, weapon);
            InventoryItem item = TASingleton<InventoryManager>.Instance.FindItemByName(weapon.name);
            weaponCount.Add(weapon.name, item != null ? (int)item.GetUsage() : weapon.GetComponent<Bomb>().initialBalance);
            UpdateWeaponPanel(weapon.name);
            WeaponPanel panel = FindWeaponPanel(weapon.name);
            panel.GetComponent<Showable>().available = item != null ? !item.IsLocked() : false;
        }

        TASingleton<GUIProxy>.Instance.activeWeaponPanel.GetComponent<ShowableMenuToggler>().Reset();
		
		// Auto-selection runs after every count is loaded, because it picks the first weapon with
		// a count above zero.
		isInterceptionMode = false;
        AutoSelectWeapon();
        Detonator.InitStaticMaterials();
        yield return 0;
    }

    public int GetSpecialAttacksUsedInCurrentStage()
    {
        return this.specialAttacksUsedInCurrentStage;
    }

	public bool IsWeapon(string name)
	{
		foreach (GameObject weaponPrefab in allWeaponsPrefabs)
		{
			if(weaponPrefab.name == name)
			{
				return true;
			}
		}
		
		return false;
	}
	
    /// <summary>
    /// Picks the first prefab, in allWeaponsPrefabs order, with a count above zero. If none has
    /// one, it falls back to defaultWeapon even when that count is 0.
    /// </summary>
    private void AutoSelectWeapon()
    {
        string weaponName = defaultWeapon.name;
        foreach (GameObject weapon in allWeaponsPrefabs)
        {
            if (weaponCount.ContainsKey(weapon.name) && weaponCount[weapon.name] > 0)
            {
                weaponName = weapon.name;
                break;
            }
        }
        SetActiveWeapon(weaponName);
    }

    public void SelectDefaultWeapon()
    {
        SetActiveWeapon(defaultWeapon.name);
    }

    /// <summary>
    /// Unknown names give 0.
    /// </summary>
    public int GetWeaponCount(string name)
    {
        int cnt;
        if (weaponCount.TryGetValue(name, out cnt))
        {
            return cnt;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Lowers the count but never below 0; for example, 1 becomes 0 and 0 stays 0. Special attacks
    /// and the item price are still recorded when the count was already 0. The indexer write adds
    /// an entry for a name not yet in the map. If the active weapon reaches 0, another weapon is
    /// selected.
    /// </summary>
    public int WeaponUsed(string name)
    {
        int val = Mathf.Max(GetWeaponCount(name) - 1, 0);
        
        Bomb curBomb = GetBomb(name);

        if (curBomb != null && curBomb.isSpecialAttack)
        {
            specialAttacksUsedInCurrentStage++;
        }

        InventoryItem weapon = TASingleton<InventoryManager>.Instance.FindItemByName(name);

        if (weapon != null)
        {
            coinsSpentOnWeaponsInCurrentStage += weapon.GetPrice();
        }
        
        weaponCount[name] = val;
        UpdateWeaponPanel(name);
        if (val <= 0 && IsActiveWeapon(name))
        {
            AutoSelectWeapon();
        }

        return val;
    }

    public int GetCoinsSpentOnWeaponsInCurrentStage()
    {
        return this.coinsSpentOnWeaponsInCurrentStage;
    }

    private bool IsActiveWeapon(string weaponName)
    {
        return GetActiveWeaponName() == weaponName;
    }

    /// <summary>
    /// TryGetValue sets activeWeaponPrefab to null for an unknown name. The count is displayed only
    /// for bombs that are not unlimited.
    /// </summary>
    public void SetActiveWeapon(string name)
    {
        availableWeapons.TryGetValue(name, out activeWeaponPrefab);
        TASingleton<GUIProxy>.Instance.activeWeaponPanel.GetComponent<ActiveWeaponPanel>().IsCountDisplayed = !activeWeaponPrefab.GetComponent<Bomb>().unlimited;
        TASingleton<GUIProxy>.Instance.activeWeaponPanel.GetComponent<ActiveWeaponPanel>().SetSelectedWeapon(name);
    }

    /// <summary>
    /// Scans the toggler's items, each of which must carry a WeaponPanel. Returns null if no panel
    /// matches.
    /// </summary>
    private WeaponPanel FindWeaponPanel(string weaponName)
    {
        foreach (Showable item in TASingleton<GUIProxy>.Instance.activeWeaponPanel.GetComponent<ShowableMenuToggler>().items)
        {
            WeaponPanel panel = item.GetComponent<WeaponPanel>();
            if (panel.GetWeapon() == weaponName)
            {
                return panel;
            }
        }
        return null;
    }

    private Bomb GetBomb(string name)
    {
        GameObject weaponPrefab = GetWeaponPrefab(name);
        return (weaponPrefab != null) ? weaponPrefab.GetComponent<Bomb>() : null;
       
    }

    /// <summary>
    /// Updates this panel's count. If the weapon is the selected one and the active panel is
    /// showing, the same count goes to the active panel too.
    /// </summary>
    private void UpdateWeaponPanel(WeaponPanel panel)
    {
        string weaponName = panel.GetWeapon();
        int count = weaponCount[weaponName];

        Bomb bomb = GetWeaponPrefab(weaponName).GetComponent<Bomb>();

        panel.GetComponent<Selectable>().IsCountDisplayed = !bomb.unlimited;
        panel.GetComponent<Selectable>().UpdateCount(count);

        if (panel.GetWeapon() == GetActiveWeaponName() && TASingleton<GUIProxy>.Instance.activeWeaponPanel.activeSelf)
        {
            TASingleton<GUIProxy>.Instance.activeWeaponPanel.GetComponent<ActiveWeaponPanel>().IsCountDisplayed = !bomb.unlimited;
            TASingleton<GUIProxy>.Instance.activeWeaponPanel.GetComponent<ActiveWeaponPanel>().UpdateCount(count);
        }
    }

    /// <summary>
    /// A missing panel is logged and then still passed on.
    /// </summary>
    private void UpdateWeaponPanel(string weaponName)
    {
        WeaponPanel panel = FindWeaponPanel(weaponName);
        if (panel == null)
        {
            Debug.LogError("Panel not found for weapon: " + weaponName);
        }
        UpdateWeaponPanel(panel);
    }

    public GameObject ActiveWeaponPrefab
    {
        get { return activeWeaponPrefab; }
    }

    public string GetActiveWeaponName()
    {
        return activeWeaponPrefab != null ? activeWeaponPrefab.name : null;
    }

    /// <summary>
    /// True for any weapon loaded this stage, whatever its count or lock state.
    /// </summary>
    public bool IsAvailable(string weaponName)
    {
        return availableWeapons.ContainsKey(weaponName);
    }

    /// <summary>
    /// Linear search by name; null if none matches.
    /// </summary>
    public GameObject GetWeaponPrefab(string weaponName)
    {
        GameObject weaponPrefab = null;

        foreach (GameObject item in allWeaponsPrefabs)
        {
            if (item.name == weaponName)
            {
                weaponPrefab = item;
                break;
            }
        }

        return weaponPrefab;
    }

    public GameObject GetBasicTouchWeapon()
    {
        // Looked up by a fixed name; null if no prefab has it.
        return GetWeaponPrefab("TimeBomb1");
    }

    /// <summary>
    /// A live view of the dictionary's keys, so it is emptied when Reset clears the map.
    /// </summary>
    public ICollection<string> GetAvailableWeaponNames()
    {
        return availableWeapons.Keys;
    }

    public GameObject CreateBombRadius(Vector3 location)
    {
        return Utility.NewInstance(bombRadiusPrefab, location);
    }

    public GameObject CreateInterceptionAttemptEffect()
    {
        return Utility.NewInstance(interceptionAttemptEffectPrefab, Vector3.zero);
    }

    /// <summary>
    /// Maps the target from main-camera viewport coordinates to UI-camera world space, with z set
    /// to 0. For example, a target at the screen center maps to (0.5, 0.5) in the viewport and so
    /// to the center of the UI camera's view.
    /// </summary>
    public Vector3 GetCrossHairPosition(GameObject target)
    {
        // World Position
        Vector3 position = target.transform.position;

        //Screen Position
        Vector3 screenPoint = Camera.main.WorldToViewportPoint(position);
        Vector3 worldPoint = UICamera.mainCamera.ViewportToWorldPoint(screenPoint);
        Vector3 final = new Vector3(worldPoint.x, worldPoint.y, 0.0f);

        return final;
    }

    public CrossHair CreateCrossHair(GameObject target)
    {
        GameObject go = Utility.NewInstance(crossHairPrefab, GetCrossHairPosition(target));
        CrossHair hair = go.GetComponent<CrossHair>();
        hair.targetObject = target;
        // A random size between the configured minimum and maximum, so crosshairs vary in size.
        float size = UnityEngine.Random.Range(crossHairMinSize, crossHairMaxSize);
        hair.SetSize(size);
        return hair;
    }

    public Bomb GetWeaponInstance(GameObject prefab, Vector3 pos)
    {
        // Fetched from the pool by prefab name; the pooled object must have a Bomb component.
        GameObject go = GameServerProxy.getPoolManager().GetGameObject(prefab.name, pos, 0.0f, null);
        return go.GetComponent<Bomb>();
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void OnDestroy()
    {
    }
}
