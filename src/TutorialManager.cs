/*
 * Runs in-game tutorial hints from game events. A message starts when a wave begins and its wave
 * and level match the current ones. It ends when enough kills, collected items or panel timeouts
 * have been counted. A message with affectedItemTypes is not shown by itself; it is registered per
 * type, and each spawned object of that type gets its own cloned panel, which LateUpdate moves
 * over the object and hides or destroys. Messages with requiresPause silently pause the game until
 * it resumes. Shown message names are kept as a semicolon-joined string in GameSettings, loaded in
 * Start and saved on game stop and wave completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Text;

public class TutorialManager : TASingleton<TutorialManager>
{
    /// <summary>
    /// Authored message list. Every lookup by name is a linear scan, so with repeated names the
    /// first entry wins.
    /// </summary>
    public TutorialMessage[] messages;

    private bool showTutorial = false;
    private bool showSurpriseTutorial = false;
    private int nextMessageIndex = 0;
    /// <summary>
    /// Index of the "GUI" layer. Targets on this layer are placed using their own position instead
    /// of being projected from world space.
    /// </summary>
    private int layerGUI = 0;

    /// <summary>
    /// Message that started the current silent pause. Only one is held, so a second pausing message
    /// replaces the first before the pause ends.
    /// </summary>
    private TutorialMessage pauseTriggerMessage = null;

    /// <summary>
    /// Item type to message. ShowMessage skips keys already present, so the first message
    /// registered for a type keeps it. On_ObjectSpawned reads this map for every spawn.
    /// </summary>
    private Dictionary<string, TutorialMessage> typeBasedMessages = new Dictionary<string, TutorialMessage>();
    /// <summary>
    /// One panel per followed object. A later panel for the same object replaces the stored
    /// reference.
    /// </summary>
    private Dictionary<GameObject, UIPanel> typeBasedOnlineMessages = new Dictionary<GameObject, UIPanel>(); //key - enemy object, value - message object over enemy
    /// <summary>
    /// Kill counts keyed "enemyType|bombType". Interceptions are counted under the bomb type
    /// "Interception".
    /// </summary>
    private Dictionary<string, int> totalEnemyKills = new Dictionary<string, int>();
    private Dictionary<string, int> totalCollectedItems = new Dictionary<string, int>();
    /// <summary>
    /// Per message name, how many of its follow panels have timed out. RemoveSingleOnlineMessage
    /// compares this with timeOutCount.
    /// </summary>
    private Dictionary<string, int> totalTimeoutMsgs = new Dictionary<string, int>();

    #region singleton instantiation
    protected static bool created = false;

    /// <summary>
    /// NameToLayer returns -1 for an unknown layer name, and then no object counts as a GUI-layer
    /// target.
    /// </summary>
    void Awake()
    {
        created = true;
        showTutorial = false;
        pauseTriggerMessage = null;

        layerGUI = LayerMask.NameToLayer("GUI");
    }

    
    #endregion

    public bool ShouldShowSurpriseTutorial()
    {
        return this.showSurpriseTutorial;
    }

    public bool IsInTutorial()
    {
        return this.showTutorial;
    }

    /// <summary>
    /// True only when the current wave's name is listed in applytoWaves and runLevel equals the
    /// current calculated level, or is -1 for any level. For example, applytoWaves {"W1","W2"} with
    /// current wave "W2" and runLevel -1 gives true. An empty applytoWaves always gives false.
    /// </summary>
    private bool IsLevelandWaveOK(TutorialMessage msg)
    {
        bool isWaveOK = false;

        foreach (string waveName in msg.applytoWaves)
        {
            if (waveName == TASingleton<WaveManager>.Instance.CurrentWave.name)
            {
                isWaveOK = true;
                break;
            }
        }

        return isWaveOK &&
            (msg.runLevel == TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel() ||
            msg.runLevel == -1);
    }

    /// <summary>
    /// Sets wasShown for each message whose name followed by ';' occurs in the saved string,
    /// matching the format SaveMessagesShowed writes. It only sets flags and never clears one.
    /// </summary>
    private void RemoveMessagesShowed()
    {
        foreach (TutorialMessage msg in messages)
        {
            if (TASingleton<GameSettings>.Instance.TutorialMessagesShowed.Contains(msg.name + ";"))
            {
                msg.wasShown = true;
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole saved string from the current flags. For example, shown messages "Intro"
    /// and "Bombs" give "Intro;Bombs;". Names loaded earlier by RemoveMessagesShowed stay in the
    /// string as long as their message is still in the array.
    /// </summary>
    private void SaveMessagesShowed()
    {
        StringBuilder builder = new StringBuilder(128);

        foreach (TutorialMessage msg in messages)
        {
            if (msg.wasShown)
            {
                builder.Append(msg.name + ";");
            }
        }
        TASingleton<GameSettings>.Instance.TutorialMessagesShowed = builder.ToString();
        TASingleton<GameSettings>.Instance.Save();
    }

    /// <summary>
    /// Debug switch that deactivates every message. It only turns messages off. The public
    /// ShowMessage overloads call it first, so turning the switch on at runtime takes effect there.
    /// </summary>
    private void CheckTutorialActive()
    {
        if(TASingleton<DebugManager>.Instance.disableTutorialTips)
        {
            foreach (TutorialMessage msg in messages)
            {
                msg.active = false;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Order matters: debug deactivation and loading of saved flags happen before the simulated
        // wave start below, so hints that were already shown are skipped.
        CheckTutorialActive();

        typeBasedOnlineMessages.Clear();
        typeBasedMessages.Clear();

        RemoveMessagesShowed();
            
            // Outside "GameScene", a wave-1 start is simulated once. IsLevelandWaveOK reads
            // WaveManager's current wave, not the empty name passed here.
            if (Application.loadedLevelName != "GameScene") //it's not adventure
            {
                HandleOn_WaveStarted(1, string.Empty); //only for surprise at this point
            }

    }

    /// <summary>
    /// Unknown or inactive names are ignored. wasShown is not checked here, because the private
    /// overload clears it for messages without item types.
    /// </summary>
    public void ShowMessage(string messageName)
    {
        CheckTutorialActive();

        TutorialMessage msg = GetMessage(messageName);

        if (msg != null && msg.active)
        {
            ShowMessage(msg);
        }
    }

    /// <summary>
    /// Attaches a follow panel to the given object directly, without the type registry. goToFollow
    /// must have a Poolable component, because CreateOnlineMessageObject reads its gameObject.
    /// </summary>
    public void ShowMessage(string messageName, GameObject goToFollow)
    {
        CheckTutorialActive();

        TutorialMessage msg = GetMessage(messageName);

        if (msg != null && msg.active && msg.active && !msg.wasShown)
        {
            CreateOnlineMessageObject(msg, goToFollow.GetComponent<Poolable>());
        }
    }

    /// <summary>
    /// Registers the message for each of its item types so later spawns get panels. A message with
    /// an empty type list is shown once as a standalone panel instead.
    /// </summary>
    private void ShowMessage(TutorialMessage message)
    {
        if (message.affectedItemTypes != null)
        {
        foreach (string theType in message.affectedItemTypes)
        {
            if (!typeBasedMessages.ContainsKey(theType))
            {
                typeBasedMessages.Add(theType, message);
            }
        }
        }
        if (message.affectedItemTypes.Length == 0) //no type messages
        {
            // Cleared so that ShowSingleMessage, called with force false, does not skip the
            // message.
            message.wasShown = false;
            StartCoroutine(ShowSingleMessage(message, false));
        }
    }

    private void On_GameReady()
    {
       
    }

    /// <summary>
    /// Checks whether the target is active before the delay. After waiting timeFromWaveStart it
    /// checks wasShown again, because the message may have ended during the wait.
    /// </summary>
    private IEnumerator ShowSingleMessage(TutorialMessage message, bool force = false)
    {
        //if there is targetAction and the target is not in reach - do nothing

        if (message.affectedGameObject != null && !message.affectedGameObject.activeSelf)
        {
            yield break;
        }

        if (message.timeFromWaveStart > 0)
        {
            yield return new WaitForSeconds(message.timeFromWaveStart);
        }

        if (force || !message.wasShown)
        {

            // A GUI-layer target's position is copied with a fixed z of -0.008. A world target is
            // projected with WorldtoLocalGUI. With no target the panel goes to the origin.
            if (message.affectedGameObject != null)
            {
                if (message.affectedGameObject.layer == layerGUI)
                    message.messageObject.transform.position = new Vector3(message.affectedGameObject.transform.position.x, message.affectedGameObject.transform.position.y, -0.008f);

                else
                    message.messageObject.transform.localPosition = WorldtoLocalGUI(message.affectedGameObject.transform.position, message.messageObject);
            }

            else
                message.messageObject.transform.position = Vector3.zero;

            NGUITools.SetActive(message.messageObject, true);

            // Keeps the message so OnSilentPauseResumed can mark it shown and hide it once play
            // resumes.
            if (message.requiresPause)
            {
                pauseTriggerMessage = message;
                TASingleton<GestureManager>.Instance.SilentPause(true);
            }
        }
    }

    /// <summary>
    /// This is the only place a pausing message is marked shown. Nothing happens if no pause is
    /// pending.
    /// </summary>
    void OnSilentPauseResumed()
    {
        if (pauseTriggerMessage != null)
        {
            pauseTriggerMessage.wasShown = true;
            NGUITools.SetActive(pauseTriggerMessage.messageObject, false);
            pauseTriggerMessage = null;
        }
    }

    public void On_GameStop()
    {
        EndAllMessages();
    }

    /// <summary>
    /// Each spawn of a registered type gets its own panel while the message is active and not yet
    /// shown.
    /// </summary>
    public void On_ObjectSpawned(Poolable pooledObj)
    {
        if (typeBasedMessages.ContainsKey(pooledObj.ItemType) &&
            typeBasedMessages[pooledObj.ItemType].active &&
            !typeBasedMessages[pooledObj.ItemType].wasShown)
        {
            CreateOnlineMessageObject(typeBasedMessages[pooledObj.ItemType], pooledObj);
        } 
    }

    /// <summary>
    /// Clones the template panel under the same parent. localScale is reset because reparenting in
    /// Unity keeps world scale, which can change local scale.
    /// </summary>
    private void CreateOnlineMessageObject(TutorialMessage msg, Poolable pooledObj)
    {
        GameObject msgObject = (GameObject)Instantiate(msg.messageObject);
        msgObject.transform.parent = msg.messageObject.transform.parent;
        msgObject.transform.localScale = Vector3.one;

        StartCoroutine(AddOnlineMessage(msg, pooledObj.gameObject, msgObject.GetComponent<UIPanel>(), msg.showDelay));
    }

    /// <summary>
    /// The panel is registered only after the delay, so LateUpdate does not move or hide the clone
    /// before then. TIMEOUT messages then schedule their own removal.
    /// </summary>
    private IEnumerator AddOnlineMessage(TutorialMessage msg, GameObject goToFollow, UIPanel messageUI, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (!typeBasedOnlineMessages.ContainsKey(goToFollow))
        {
            typeBasedOnlineMessages.Add(goToFollow, messageUI);

        }

        else
        {
            typeBasedOnlineMessages[goToFollow] = messageUI;
        }

        if (msg.endingCriteria == TutEndingCriteria.TIMEOUT)
        {
            StartCoroutine(RemoveSingleOnlineMessage(msg, messageUI, goToFollow));
        }
    }

    /// <summary>
    /// After timeOutLength, counts one timeout for this message, removes the object's entry and
    /// destroys the clone. The message ends only when the count equals timeOutCount exactly. For
    /// example, with timeOutCount 3 the third timeout ends it, and On_ObjectSpawned then stops
    /// adding panels because wasShown is set.
    /// </summary>
    private IEnumerator RemoveSingleOnlineMessage(TutorialMessage message, UIPanel messageUI, GameObject goToFollow)
    {
        yield return new WaitForSeconds(message.timeOutLength);

        if (totalTimeoutMsgs.ContainsKey(message.name))
        {
            totalTimeoutMsgs[message.name]++;
        }
        else
        {
            totalTimeoutMsgs.Add(message.name, 1);
        }

        typeBasedOnlineMessages.Remove(goToFollow);
        if (messageUI!=null)
            DestroyMe(messageUI.gameObject);

        if (totalTimeoutMsgs[message.name] == message.timeOutCount)
        {
            message.wasShown = true;
            EndMessage(message);
        }

    }

    /// <summary>
    /// Runs every frame for each followed object. If the object is inactive, its panel is
    /// destroyed. Panels with no parent are skipped.
    /// </summary>
    void LateUpdate()
    {
        foreach(KeyValuePair<GameObject, UIPanel> onlineMsgObj in typeBasedOnlineMessages)
        {
            if (!onlineMsgObj.Key.activeSelf && onlineMsgObj.Value!=null)
            {
                DestroyMe(onlineMsgObj.Value.gameObject);
            }
            else
            {
                if (onlineMsgObj.Value!=null && onlineMsgObj.Value.transform.parent != null)
                {

                    string tag = onlineMsgObj.Key.tag;

                    // Enemies with these tags lose their panel once dead, whether or not they are
                    // visible.
                    if (tag == "general_car" || tag == "roof_shooter")
                    {
                        if (onlineMsgObj.Key.GetComponent<Enemy>().IsDead())
                        {
                            DestroyMe(onlineMsgObj.Value.gameObject);
                            continue;
                        }
                    }

                    if (Utility.IsVisible(onlineMsgObj.Key.transform))
                    {

                        Vector3 tmpPos = Vector3.zero;

                        // GUI-layer targets show their panel at once. For world targets the panel
                        // is turned on only within 330 units of the main car; tags other than the
                        // three checked keep a distance of 0, so their panels always turn on.
                        if (onlineMsgObj.Key.layer == layerGUI)
                        {
                            tmpPos = onlineMsgObj.Key.transform.position;

                            if (!onlineMsgObj.Value.gameObject.activeSelf)
                                NGUITools.SetActive(onlineMsgObj.Value.gameObject, true);
                        }

                        else
                        {
                            tmpPos = WorldtoLocalGUI(onlineMsgObj.Key.transform.position, onlineMsgObj.Value.gameObject);

                            float distanceFromMainCar = 0.0f;

                            if (tag == "general_car" || tag == "roof_shooter")
                            {
                                distanceFromMainCar = onlineMsgObj.Key.GetComponent<Enemy>().GetDistanceFromMainCar();
                            }
                            if (tag == "collectable")
                            {
                                distanceFromMainCar = onlineMsgObj.Key.GetComponent<CollectableItem>().GetDistanceFromMainCar();
                            }

                            if (distanceFromMainCar < 330.0f)
                            {
                                if (!onlineMsgObj.Value.gameObject.activeSelf)
                                    NGUITools.SetActive(onlineMsgObj.Value.gameObject, true);
                            }

                        }

                        // The position is set even when the panel is still inactive, so it is
                        // already in place when shown.
                        onlineMsgObj.Value.gameObject.transform.localPosition = tmpPos;

                    }

                    else
                    {
                        // An off-screen target hides its panel but keeps it, so it can reappear
                        // when the target is visible again.
                        NGUITools.SetActive(onlineMsgObj.Value.gameObject, false);
                    }
                }

            }

            
        }
    }

    /// <summary>
    /// Projects a world point to the GUI camera and squeezes depth into a narrow z range. For
    /// example, z 1500 becomes 1500/3000 - 0.1 = 0.4. The result is then converted into the local
    /// space of the panel's parent so it can be used as localPosition; the target panel therefore
    /// needs a parent.
    /// </summary>
    private Vector3 WorldtoLocalGUI(Vector3 goPos, GameObject targetObj)
    {
        Vector3 tmpGOPos = TASingleton<GUIProxy>.Instance.WorldPointToGUICameraPointNoZ(goPos);

        tmpGOPos = new Vector3(tmpGOPos.x, tmpGOPos.y, tmpGOPos.z / 3000.0f - 0.1f);

        return targetObj.transform.parent.InverseTransformPoint(tmpGOPos);
    }

    /// <summary>
    /// Adds one kill under the composite key, then ends every active, unshown ENEMY_KILLS message
    /// whose total has reached killsCount. For example, with killsCount 2, types {"Truck"} and
    /// killedByItemType "Dynamite", the second "Truck|Dynamite" kill ends the message.
    /// </summary>
    private void HandleOn_EnemyKilledByUser(string enemyType, string bombType)
    {
        string compositName = enemyType + "|" + bombType;

        if (totalEnemyKills.ContainsKey(compositName))
        {
            totalEnemyKills[compositName]++;
        }
        else
        {
            totalEnemyKills.Add(compositName, 1);
        }

        foreach (TutorialMessage msg in messages)
        {
            if (!msg.wasShown && msg.active &&
                msg.endingCriteria == TutEndingCriteria.ENEMY_KILLS &&
                msg.killsCount <= CalcTotalKillsForType(msg))
            {
                msg.wasShown = true;
                EndMessage(msg);
            }
        }

    }

    /// <summary>
    /// Interceptions count as kills by the bomb type "Interception", so ENEMY_KILLS messages with
    /// that killedByItemType end on interceptions.
    /// </summary>
    private void HandleOn_InterceptionByUser(string itemType)
    {
        HandleOn_EnemyKilledByUser(itemType, "Interception");
    }

    /// <summary>
    /// With item types, sums the exact "type|killedByItemType" keys. Without them, it sums every
    /// key whose text ends with killedByItemType, whatever the enemy type.
    /// </summary>
    private int CalcTotalKillsForType(TutorialMessage msg)
    {
        int totalKills = 0;

        if (msg.affectedItemTypes.Length > 0)
        {
            foreach (string theType in msg.affectedItemTypes)
            {
                string compositName = theType + "|" + msg.killedByItemType;

                if (totalEnemyKills.ContainsKey(compositName))
                {
                    totalKills += totalEnemyKills[compositName];
                }
            }
        }

        else
        {
            foreach (string key in totalEnemyKills.Keys)
            {
                if (key.EndsWith(msg.killedByItemType))
                {
                    totalKills += totalEnemyKills[key];
                }
            }
        }

        return totalKills;
    }

    private IEnumerator SetActiveDelayed(GameObject go)
    {
        yield return new WaitForSeconds(0.1f); //otherwise the item may stay on screen on restart

        NGUITools.SetActive(go, false);
    }

    /// <summary>
    /// Unknown names are ignored. wasShown is not set here, so the message can be started again
    /// later.
    /// </summary>
    public void EndMessage(string messageName)
    {
        TutorialMessage msg = GetMessage(messageName);
        if (msg != null)
        {
            EndMessage(msg);
        }
    }

    /// <summary>
    /// Returns the first message with this name, or null.
    /// </summary>
    public TutorialMessage GetMessage(string messageName)
    {
        foreach (TutorialMessage msg in messages)
        {
            if (msg.name == messageName)
            {
                return msg;
            }
        }

        return null;
    }

    /// <summary>
    /// Hides the template panel after a short delay. It then destroys every follow panel whose
    /// object's Poolable ItemType is one of this message's types, which means each followed object
    /// needs a Poolable component. Dictionary entries stay, and wasShown does not change.
    /// </summary>
    private void EndMessage(TutorialMessage message)
    {
        StartCoroutine(SetActiveDelayed(message.messageObject));
        foreach (KeyValuePair<GameObject, UIPanel> onlineMsgObj in typeBasedOnlineMessages)
        {
            foreach (string theType in message.affectedItemTypes)
            {
                if (onlineMsgObj.Key.GetComponent<Poolable>().ItemType == theType)
                {
                    if (onlineMsgObj.Value != null)
                        DestroyMe(onlineMsgObj.Value.gameObject);
                }
            }
        }
    }

    private void DestroyMe(GameObject go)
    {
        NGUITools.Destroy(go);
    }

    /// <summary>
    /// Ends each message, then saves the shown flags.
    /// </summary>
    private void EndAllMessages()
    {
        foreach (TutorialMessage msg in messages)
        {
            EndMessage(msg);
        }

        SaveMessagesShowed();
    }

    /// <summary>
    /// Ends only messages whose wave and level no longer match the current ones, then saves the
    /// flags.
    /// </summary>
    private void EndWaveMessages()
    {
        foreach (TutorialMessage msg in messages)
        {
            if (!IsLevelandWaveOK(msg))
            {
                EndMessage(msg);
            }
        }

        SaveMessagesShowed(); 
    }

    /// <summary>
    /// Unlike the kill handler, this does not check wasShown, so an ITEM_COLLECT message that has
    /// already ended is ended again on each later collect. For example, with collectCount 3 and
    /// types {"Coin","Gem"}, two coins and one gem end it.
    /// </summary>
    void HandleOn_ItemCollectedByUser(string itemType)
    {
        if (totalCollectedItems.ContainsKey(itemType))
        {
            totalCollectedItems[itemType]++;
        }
        else
        {
            totalCollectedItems.Add(itemType, 1);
        }

        foreach (TutorialMessage msg in messages)
        {
            if(msg.active && msg.endingCriteria == TutEndingCriteria.ITEM_COLLECT  && msg.collectCount <= CalcTotalItemsCollected(msg))
                {
                    msg.wasShown = true;
                    EndMessage(msg);
                }
  
        }
    }

    void HandleOn_WaveCompleted(int wave, string waveName)
    {
        EndWaveMessages();
    }

    /// <summary>
    /// The arguments are not used. Pending WAVE_START messages that match the current wave are
    /// shown, and non-matching ones are ended even if already shown. The two checks never both pass
    /// for one message.
    /// </summary>
    private void HandleOn_WaveStarted(int wave, string waveName)
    {
        foreach(TutorialMessage curMessage in messages)
        {
            if (!curMessage.wasShown && curMessage.active && curMessage.startingCriteria == TutStartingCriteria.WAVE_START && IsLevelandWaveOK(curMessage))
            {
                ShowMessage(curMessage);
            }

            if (curMessage.active && curMessage.startingCriteria == TutStartingCriteria.WAVE_START && !IsLevelandWaveOK(curMessage))
            {
                EndMessage(curMessage);
            }
        }
    }

    /// <summary>
    /// Sums only the listed types, so an empty list always gives 0.
    /// </summary>
    private int CalcTotalItemsCollected(TutorialMessage message)
    {
        int totalItems = 0;

        foreach (string theType in message.affectedItemTypes)
        {
            if (totalCollectedItems.ContainsKey(theType))
            {
                totalItems += totalCollectedItems[theType];
            }
        } 

        return totalItems;
    }

    /// <summary>
    /// These are static events that keep references to handlers, so each subscription here is
    /// removed in OnDisable.
    /// </summary>
    void OnEnable()
    {
        GameManager.On_GameStop += On_GameStop;
        GestureManager.OnSilentPauseResumed += OnSilentPauseResumed;
        BaseObjectPoolManager.On_ObjectSpawned += On_ObjectSpawned;
        Enemy.On_EnemyKilledByUser += HandleOn_EnemyKilledByUser;
        Interceptable.On_InterceptionByUser += HandleOn_InterceptionByUser;
        CollectableItem.On_ItemCollectedByUser += HandleOn_ItemCollectedByUser;
        WaveManager.On_WaveCompleted += HandleOn_WaveCompleted;
        WaveManager.On_WaveStarted += HandleOn_WaveStarted;
    }

    void OnDisable()
    {
        GameManager.On_GameStop -= On_GameStop;
        GestureManager.OnSilentPauseResumed -= OnSilentPauseResumed;
        BaseObjectPoolManager.On_ObjectSpawned -= On_ObjectSpawned;
        Enemy.On_EnemyKilledByUser -= HandleOn_EnemyKilledByUser;
        Interceptable.On_InterceptionByUser -= HandleOn_InterceptionByUser;
        CollectableItem.On_ItemCollectedByUser -= HandleOn_ItemCollectedByUser;
        WaveManager.On_WaveCompleted -= HandleOn_WaveCompleted;
        WaveManager.On_WaveStarted -= HandleOn_WaveStarted;
    }
}
