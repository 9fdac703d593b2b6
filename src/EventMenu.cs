/*
 * Drives the popup for any schedulable event type T. Setup stores the event, groups linked events
 * by type, and fills the background, header, description, info button and bonus-rule data.
 * FinishSetup then applies the timer, the phase layout and the rule buttons, and may start an
 * intro story. Each frame, Update refreshes the link widgets, reapplies the layout when the
 * schedule state differs from m_LastState, and redraws the timer only when the whole seconds
 * change. After the event ends, CheckForLeaderboardRewards fetches rankings and opens the reward
 * menu for an uncollected one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using I2.Loc;
using ServerObjects;
using Tweening;
using Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using ButtonTween = Tweening.ScaleTween;
using Loc = I2.Loc.ScriptLocalization;

public class EventMenu<T> : GameMenu, IGameMenu where T : class, ISchedulable
{
    [SerializeField][Header("Data Changed values")]
    private Text m_Header;
    [SerializeField]
    private RectTransform m_BackgroundLocator;
    [SerializeField]
    private SpriteSwapper m_ActionButtonImage;

   [Header("Data/Phase Affected Values")]
    public Text m_Desc;

    [SerializeField]
    protected TooltipButton m_InfoButton;
   [SerializeField]
   private Text m_CharacterRulesTitle;
   [SerializeField][FormerlySerializedAs("m_BonusCharacterContainer")]
   private GameObject m_CharacterRulesContainer;
   [SerializeField]
   private Transform m_CharacterRulesParent;
   [SerializeField][FormerlySerializedAs("m_BonusCharacterScrollRect")]
   private ScrollRect m_CharacterRulesScrollRect;
   [SerializeField][FormerlySerializedAs("m_PreSpawnedBonusCharacters")]
   private BonusCharacterButton[] m_PreSpawnedCharacterRules;

   [Header("Phase Affected Values")]
    [SerializeField]
    protected Button m_ActionButton;
    [SerializeField]
    protected Button m_LeaderboardButton;
    [SerializeField][FormerlySerializedAs("m_TotalTimer")]
    private Text m_TimerText;
    [SerializeField]
    private TooltipButton m_TimerTooltip;

    /// <summary>
    /// Objects shown only in the pre phase; the Post and Main arrays work the same way, and
    /// ChangePopupStateForPhase switches all three.
    /// </summary>
    [SerializeField]
    private GameObject[] m_ActiveInPre;
    [SerializeField]
    private GameObject[] m_ActiveInPost;
    [SerializeField]
    private GameObject[] m_ActiveInMain;

    [Header("Prefabs")]
    [SerializeField][FormerlySerializedAs("m_BonusCharacterPrefab")]
    private GameObject m_EventRulesPrefab;

    [HideInInspector]
    public ServerObj_Response m_PendingRewardResponse;
    [HideInInspector]
    public int m_LastSecondsRemaining = 0;
    /// <summary>
    /// While true, a ranking response does not open the reward menu again.
    /// </summary>
    [HideInInspector]
    public bool m_CollectingRewards;
    /// <summary>
    /// Replaced by each successful ranking response and handed to the reward menu, together with
    /// the guild ranking below.
    /// </summary>
    [HideInInspector]
    public LeaderboardRanking m_PersonalRanking;
    [HideInInspector]
    public LeaderboardRanking m_GuildRanking;
    /// <summary>
    /// Events that share this event's linking id, grouped by event type in the order
    /// GSSchedule.ByLinkID returns them. The leaderboard button and GetLinkedEvent read it.
    /// </summary>
    protected Dictionary<GSSchedule.EventType, List<ISchedulable>> m_LinkedEvents = new Dictionary<GSSchedule.EventType, List<ISchedulable>>();

    protected T m_Event;
    /// <summary>
    /// The phase the layout was last built for; Update compares it with the live state to detect a
    /// change.
    /// </summary>
    protected ScheduleState m_LastState;
    /// <summary>
    /// Starts at int.MaxValue so that the first timer check always differs and writes the text.
    /// </summary>
    private int m_LastSecsRemaining = int.MaxValue;
    /// <summary>
    /// Rule buttons in use: the pre-spawned ones first, then any instantiated extras.
    /// </summary>
    private List<BonusCharacterButton> m_BonusCharacterList = new List<BonusCharacterButton>();
    /// <summary>
    /// Point rules of the bonus types listed in Setup; the rule button at each index shows the rule
    /// at the same index.
    /// </summary>
    private List<GSEventPointRules> m_EventPointRulesData = new List<GSEventPointRules>();
    /// <summary>
    /// Link widgets found under this menu; each one is set up with a matching linked event and
    /// updated every frame.
    /// </summary>
    private IEventLink[] m_EventLinks;

    private ScaleTween m_InfoButtonTween;
    /// <summary>
    /// Prefix of the per-event flag that records an info-button click; the schedule item id is
    /// appended to it.
    /// </summary>
    private const string INFO_BUTTON_PREFS_KEY = "Progression_Event_Info_Seen_";

    /// <summary>
    /// A null schedulable only logs and returns, leaving the menu as it was.
    /// </summary>
    public void Setup(T schedulable)
    {
        if (schedulable == null)
        {
            Debug.LogError("the Schedulable is null");
            return;
        }

        m_Event = schedulable;

        // Recorded before FinishSetup, which applies the layout for this same state.
        m_LastState = schedulable.schedule.state;

        List<ISchedulable> linkedEvents = GSSchedule.ByLinkID(m_Event.schedule.linkingId);
        for (int i = 0; i < linkedEvents.Count; i++)
        {
            ISchedulable linkedEvent = linkedEvents[i];
            if (!m_LinkedEvents.ContainsKey(linkedEvent.schedule.event_type)) m_LinkedEvents.Add(linkedEvent.schedule.event_type, new List<ISchedulable>());
            m_LinkedEvents[linkedEvent.schedule.event_type].Add(linkedEvent);
        }

        m_Event.MarkSeen();

        // The background is loaded only when there is both a locator and an image name. With
        // worldPositionStays false, the instance takes the locator's local space.
        if (m_BackgroundLocator != null && !Str.IsEmpty(m_Event.MainBackgroundImage))
        {
            GameObject prefab = DMBundleUtil.LoadAsset<GameObject>(m_Event.MainBackgroundImage);
            if (prefab != null)
            {
                GameObject background = Instantiate(prefab);
                background.transform.SetParent(m_BackgroundLocator, false);
            }
            else
            {
                Debug.LogError(Str.Build(name, " EventMenu.Setup() Cannot find background ", m_Event.MainBackgroundImage));
            }
        }

        // Includes inactive children, so links placed on currently hidden phase objects are still
        // found.
        m_EventLinks = GetComponentsInChildren<IEventLink>(true);

        if (m_ActionButtonImage != null)
        {
            if (Str.IsEmpty(m_Event.ActionButtonImage))
            {
                m_ActionButtonImage.gameObject.SetActive(false);
            }
            else
            {
                m_ActionButtonImage.SetSprite(m_Event.ActionButtonImage);
                m_ActionButtonImage.gameObject.SetActive(true);
            }
        }
        if (m_Header != null && !Str.IsEmpty(m_Event.Title))
        {
            LocUtil.LocalizeAndAssignText(m_Header, Localize.TermModification.ToUpper, m_Event.Title);
        }

        // The description suffix depends on whether the user meets the level requirement;
        // ChangePopupStateForPhase repeats this on every phase change.
        if (m_Desc != null && !Str.IsEmpty(m_Event.Desc))
        {
            if (m_Event.schedule.UserMeetsLevelRequirements())
            {
                LocUtil.LocalizeAndAssignText(m_Desc, m_Event.Desc + m_Event.schedule.DescSuffix);
            }
            else
            {
                LocUtil.LocalizeAndAssignText(m_Desc, m_Event.Desc + GSSchedule.LowLevelSuffix);
            }
        }

        if (m_InfoButton != null)
        {
            if (Str.IsEmpty(m_Event.InfoTooltipID))
            {
                m_InfoButton.gameObject.SetActive(false);
            }
            else
            {
                m_InfoButton.OnClick.AddListener(OnInfoButtonClicked);

                if (!string.IsNullOrEmpty(m_Event.InfoTooltipID))
                    m_InfoButton.SetTooltip(m_Event.InfoTooltipID);

                m_InfoButtonTween = m_InfoButton.GetComponent<ScaleTween>();

                if (m_InfoButtonTween != null)
                {
                    // A stored 1 means the info button was already clicked for this event, so the
                    // attention tween stays stopped; otherwise it plays.
                    if (BlitzPlayerPrefs.GetInt(GetInfoButtonPrefsKey(), 0) == 1)
                        m_InfoButtonTween.Stop();
                    else
                        m_InfoButtonTween.PlayForward();
                }
            }
        }

      // Only rules of these bonus types become rule buttons.
      GSEventPointRules.RuleType[] ruleTypes =
      {
            GSEventPointRules.RuleType.HeroSurvives,
            GSEventPointRules.RuleType.HasHero,
            GSEventPointRules.RuleType.HasAffinity,
            GSEventPointRules.RuleType.HasRarity,
            GSEventPointRules.RuleType.HasRace
        };

      // Get rules that relate to this event.
      IEnumerable<GSEventPointRules> eventrules = GSEventPointRules.GetEventRulesByType(m_Event.schedule.scheduleItemID, ruleTypes);

      // Create a list from them
      m_EventPointRulesData = new List<GSEventPointRules>(eventrules);

      // Put our prespawned characters into the list to use.
      m_BonusCharacterList = new List<BonusCharacterButton>(m_PreSpawnedCharacterRules);

        // Activated before FinishSetup because StartCoroutine cannot run the story coroutine on an
        // inactive object.
        gameObject.SetActive(true);

        FinishSetup();

        // Called after FinishSetup, so the subclass hook sees the phase layout already applied.
        OnSetUp();

        // Setup link event states.
        for (int i = 0; i < linkedEvents.Count; i++)
        {
            // Each linked event is given to every link widget whose eventType equals its runtime
            // type, so several widgets can share one event.
            ISchedulable linkedEvent = linkedEvents[i];
            for (int j = 0; j < m_EventLinks.Length; j++)
            {
                if (m_EventLinks[j].eventType == linkedEvent.GetType())
                {
                    m_EventLinks[j].SetupLinkObject(linkedEvent);
                }
            }
        }
    }

    protected virtual void OnSetUp()
    {
    }

    /// <summary>
    /// The phase layout and timer are applied first, so the menu is complete behind any story popup
    /// that opens.
    /// </summary>
    private void FinishSetup()
    {
        UpdateTimer();
        ChangePopupStateForPhase(m_Event.schedule.state);
        SetupBonusCharacterList();

        int storyId = m_Event.schedule.StoryId;
        DB.StoryDB.BattleStory story;

        // The story plays only when storyId is not -1, the story exists in StoryDB, and the user
        // lacks its hide key.
        if (storyId != -1 && ((story = DB.StoryDB.ByID(storyId)) != null && !BlitzHelper.currentUser.HasKey(story.hideKey)))
        {
            VillageManager.Instance.SetTopVisible(false, true, true, true, true, true, true, false, false, false);
            StartCoroutine(PlayStory(story));
        }
    }

    /// <summary>
    /// With no rules, no button is set up, but the scroll view is still hidden.
    /// </summary>
    private void SetupBonusCharacterList()
    {
        if (m_EventPointRulesData.Count > 0)
        {
            if (m_CharacterRulesTitle != null)
            {
                if (!string.IsNullOrEmpty(m_Event.RulesTitleText))
                {
                   m_CharacterRulesTitle.text = LocUtil.Localize(m_Event.RulesTitleText);
                }
            }
            CreateBonusCharacterItems();
            string tooltipTitle = string.Empty;

            // The specific menus may provide their own text ids regarding the character bonus rules.
            if (!string.IsNullOrEmpty(m_Event.RulesTooltipHeaderText))
            {
               tooltipTitle = LocUtil.Localize(m_Event.RulesTooltipHeaderText);
            }
            else
            {
               tooltipTitle = LocUtil.Localize("Data_GSTooltip_headerText_CharacterBonuses");
            }
            string bonuses = GetCharacterBonusText();
            // Buttons beyond the rule count are hidden. For example, 4 pre-spawned buttons and 2
            // rules show the first two, each with its own rule plus the shared title and combined
            // bonus text.
            for (int i = 0; i < m_BonusCharacterList.Count; ++i)
            {
                if (m_EventPointRulesData != null && i < m_EventPointRulesData.Count)
                {
                    m_BonusCharacterList[i].gameObject.SetActive(true);
                    m_BonusCharacterList[i].Setup(m_EventPointRulesData[i], tooltipTitle, bonuses);
                }
                else
                {
                    m_BonusCharacterList[i].gameObject.SetActive(false);
                }
            }
        }

       if (m_CharacterRulesScrollRect != null)
       {
          // Scrolling depends on the button count, which includes hidden pre-spawned buttons. For
          // example, 6 pre-spawned buttons and 2 rules still enable scrolling.
          m_CharacterRulesScrollRect.enabled = m_BonusCharacterList.Count > 5;
          m_CharacterRulesScrollRect.gameObject.SetActive((m_EventPointRulesData.Count > 0));
       }

    }

    /// <summary>
    /// Tops up the list to one button per rule and never removes any. For example, 3 pre-spawned
    /// buttons and 5 rules instantiate 2 prefabs under m_CharacterRulesParent.
    /// </summary>
    private void CreateBonusCharacterItems()
    {
        // Only create extra rule items that we need.
        if (m_BonusCharacterList.Count < m_EventPointRulesData.Count)
        {
            int diff = m_EventPointRulesData.Count - m_BonusCharacterList.Count;
            for (int i = 0; i < diff; ++i)
            {
                GameObject bonusCharacterGameObject = Instantiate(m_EventRulesPrefab);
                bonusCharacterGameObject.transform.SetParent(m_CharacterRulesParent, false);
                BonusCharacterButton bonusCharacterButton = bonusCharacterGameObject.GetComponent<BonusCharacterButton>();
                m_BonusCharacterList.Add(bonusCharacterButton);
            }
        }
    }

    /// <summary>
    /// Plays the story and waits until it has completed.
    /// </summary>
    private IEnumerator PlayStory(DB.StoryDB.BattleStory story)
    {
        bool storyComplete = false;

        // The completion callback sets the local flag that the loop below checks once per frame.
        PopupManager.Instance().NewStoryPopup(story, () => storyComplete = true, true);

        while (!storyComplete)
            yield return null;

    }

    /// <summary>
    /// Runs links first, then the phase check, then the timer, then the subclass hook, so OnUpdate
    /// sees the current layout.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (m_EventLinks != null)
        {
            for (var i = 0; i < m_EventLinks.Length; i++)
            {
               m_EventLinks[i].UpdateLinkObject();
            }
        }

        if (m_Event != null && m_Event.schedule != null && m_Event.schedule.state != m_LastState)
        {
            ChangePopupStateForPhase(m_Event.schedule.state);
        }
        UpdateTimer();

        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }

    /// <summary>
    /// In the post phase the text is the fixed "complete" string. In the main phase it counts down
    /// to the end, and in other states to the start. Seconds are floored, so 125.9 becomes 125, and
    /// the text is rewritten only when that integer changes.
    /// </summary>
    private void UpdateTimer()
    {
        if (m_Event.schedule.state == ScheduleState.PostPhase)
        {
            m_TimerText.text = LocUtil.Localize("Data_GSSchedule_hudAfter_Complete");
        }
        else
        {
            int newSecsRemaining = Mathf.FloorToInt(m_Event.schedule.state == ScheduleState.MainPhase ? (float)m_Event.schedule.timeRemaining.TotalSeconds : (float)m_Event.schedule.timeTillStart.TotalSeconds);
            if (newSecsRemaining != m_LastSecsRemaining)
            {
                m_LastSecsRemaining = newSecsRemaining;
                m_TimerText.text = TimeStringConverter.SecToString(newSecsRemaining, TimeStringConverter.timeFormat.dayHourMinSec_Letters);
            }
        }
    }

    /// <summary>
    /// Turns every phase object off, then turns on those listed for the state. An object can sit in
    /// several arrays, so the Main and Post passes skip objects already on. For example, an object
    /// in both Pre and Main stays on in the pre phase instead of being switched off again by the
    /// Main pass.
    /// </summary>
    private void ChangePopupStateForPhase(ScheduleState state)
    {
        // handle old/new arrays of differing lengths
        int len = Mathf.Max(new int[] { m_ActiveInPre.Length, m_ActiveInMain.Length, m_ActiveInPost.Length });

        // Set all as off so if there was no set flag, it remains off
        for (int i = 0; i < len; i++)
        {
            if (m_ActiveInPost.Length > i) m_ActiveInPost[i].SetActive(false);
            if (m_ActiveInMain.Length > i) m_ActiveInMain[i].SetActive(false);
            if (m_ActiveInPre.Length > i) m_ActiveInPre[i].SetActive(false);
        }

        for (var i = 0; i < m_ActiveInPre.Length; i++)
        {
            m_ActiveInPre[i].SetActive(state == ScheduleState.PrePhase);
        }
        for (var i = 0; i < m_ActiveInMain.Length; i++)
        {
            if (m_ActiveInMain[i].activeSelf != true)
            {
                m_ActiveInMain[i].SetActive(state == ScheduleState.MainPhase);
            }
        }
        for (var i = 0; i < m_ActiveInPost.Length; i++)
        {
            if (m_ActiveInPost[i].activeSelf != true)
            {
                m_ActiveInPost[i].SetActive(state == ScheduleState.PostPhase);
            }
        }

        if (m_ActionButton != null)
        {
            DesaturateActionButtonForState(state);
        }

        if (m_LeaderboardButton != null)
        {
            // The leaderboard button shows only when a leaderboard event is linked, and it is
            // greyed outside the main phase.
            m_LeaderboardButton.gameObject.SetActive(m_LinkedEvents.ContainsKey(GSSchedule.EventType.LeaderboardEvent));
            DesaturateGraphicForState(m_LeaderboardButton.image, state);
        }
		
		if (m_Desc != null && !Str.IsEmpty(m_Event.Desc))
        {
            if (m_Event.schedule.UserMeetsLevelRequirements())
            {
                m_Desc.text = LocUtil.Localize(m_Event.Desc + m_Event.schedule.DescSuffix);
            }
            else
            {
                m_Desc.text = LocUtil.Localize(m_Event.Desc + GSSchedule.LowLevelSuffix);
            }
        }
        
        // Any other state, such as Future, gets the main-phase setup.
        switch (state)
        {
               
            case ScheduleState.PrePhase:
                SetupPrePhase();
                break;
            case ScheduleState.MainPhase:
                SetupMainPhase();
                break;
            case ScheduleState.PostPhase:
                SetupPostPhase();
                break;
            default:
                SetupMainPhase();
                break;
        }
        OnPhaseChanged(state);
        // Updated last, so Update stops reapplying the layout once this state is built.
        m_LastState = state;
    }

    protected virtual void OnPhaseChanged(ScheduleState state)
    {
    }

    /// <summary>
    /// Greys the graphic outside the main phase. With a UIDesaturater it toggles greyscale;
    /// otherwise it tints between white and buttonGrey. A null graphic is ignored.
    /// </summary>
    protected void DesaturateGraphicForState(Graphic graphic, ScheduleState state)
    {
        if (graphic != null)
        {
            UIDesaturater desaturater = graphic.GetComponent<UIDesaturater>();
            if (desaturater != null)
                desaturater.SetGreyscaled(state != ScheduleState.MainPhase);
            else
                graphic.color = state == ScheduleState.MainPhase ? Color.white : ColorConstants.buttonGrey;
        }
    }

    /// <summary>
    /// Users below the level requirement always get the greyed look, because Future is passed as a
    /// non-main state.
    /// </summary>
    protected void DesaturateActionButtonForState(ScheduleState state)
    {
        if (m_Event.schedule.UserMeetsLevelRequirements())
        {
            DesaturateGraphicForState(m_ActionButton.image, state);
        }
        else
        {
           DesaturateGraphicForState(m_ActionButton.image, ScheduleState.Future);
        }
    }

    /// <summary>
    /// Creates a string that uses the necessary text ids and localizes them so it's ready to be used in character rules tooltip.
    /// </summary>
    private string GetCharacterBonusText()
    {
        // Joins each rule's bonus text with newlines and no trailing one, so rules A and B give
        // "A\nB". The result is then inserted into the event's info text id, or into the default
        // id.
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < m_EventPointRulesData.Count; ++i)
        {
            stringBuilder.Append(m_EventPointRulesData[i].GetBonusText());
            if (i < (m_EventPointRulesData.Count - 1))
            {
                stringBuilder.Append('\n');
            }
        }

        string bonusInfoText = string.Empty;
        // The specific menus may provide their own text ids regarding the character bonus rules.
        if (!string.IsNullOrEmpty(m_Event.RulesTooltipInfoText))
        {
           bonusInfoText = m_Event.RulesTooltipInfoText;
        }
        else
        {
            bonusInfoText = "Data_GSTooltip_infoText_CharacterBonuses";
        }
        return LocUtil.Localize(bonusInfoText, new object[] {stringBuilder.ToString()});
    }

    private string GetInfoButtonPrefsKey()
    {
        // Appends the schedule item id, so each event keeps its own seen flag.
        return Str.Build(INFO_BUTTON_PREFS_KEY, (m_Event != null) ? m_Event.schedule.scheduleItemID : Str.EMPTY);
    }

    private void OnInfoButtonClicked()
    {
        // Storing 1 makes later Setup calls for this event keep the tween stopped.
        BlitzPlayerPrefs.SetInt(GetInfoButtonPrefsKey(), 1);

        if (m_InfoButtonTween != null)
            m_InfoButtonTween.Stop();
    }

    /// <summary>
    /// Listeners are cleared first so repeated phase changes do not stack handlers. Before the
    /// start, both buttons only open "not started" tooltips.
    /// </summary>
    public virtual void SetupPrePhase()
    {
        if (m_ActionButton != null)
        {
            m_ActionButton.onClick.RemoveAllListeners();
            m_ActionButton.onClick.AddListener(() => Tooltip.Get().OpenTooltip("EventNotStarted"));
        }
        if (m_LeaderboardButton != null)
        {
            m_LeaderboardButton.onClick.RemoveAllListeners();
            m_LeaderboardButton.onClick.AddListener(() => Tooltip.Get().OpenTooltip("EventNotStartedLB"));
        }

        if (m_CharacterRulesContainer != null)
        {
            m_CharacterRulesContainer.SetActive(m_EventPointRulesData != null && m_EventPointRulesData.Count > 0);
        }

        if (m_TimerTooltip != null)
        {
            m_TimerTooltip.SetTooltip("UntilEventStarts");
        }
    }

    public virtual void SetupMainPhase()
    {
        if (m_CharacterRulesContainer != null)
        {
            m_CharacterRulesContainer.SetActive(m_EventPointRulesData != null && m_EventPointRulesData.Count > 0);
        }

        if (m_ActionButton != null)
        {
            // Below the minimum level, a click opens the level tooltip instead of calling
            // OnActionButtonClicked.
            if (BlitzHelper.currentUser.GetLevel() < m_Event.schedule.minPlayerLevel)
            {
                // Desaturate the button to indicate to the user they cannot do anything with it.
                DesaturateActionButtonForState(ScheduleState.MainPhase);

                m_ActionButton.onClick.RemoveAllListeners();
                m_ActionButton.onClick.AddListener(OnActionButtonClickedLevelTooLow);
            }
            else
            {
                m_ActionButton.onClick.RemoveAllListeners();
                m_ActionButton.onClick.AddListener(OnActionButtonClicked);
            }
        }

        if (m_TimerTooltip != null)
        {
            m_TimerTooltip.SetTooltip("UntilEventChallengeEnds");
        }
    }

    /// <summary>
    /// After the end, the rule buttons are hidden and the action button only opens the "over"
    /// tooltip and stays greyed.
    /// </summary>
    public virtual void SetupPostPhase()
    {
        if (m_ActionButton != null)
        {
            m_ActionButton.onClick.RemoveAllListeners();
            m_ActionButton.onClick.AddListener(() => Tooltip.Get().OpenTooltip("EventOver"));
        }

        if (m_CharacterRulesContainer != null)
        {
            m_CharacterRulesContainer.SetActive(false);
        }

        if (m_TimerTooltip != null)
        {
            m_TimerTooltip.SetTooltip("EventOver");
        }

        DesaturateActionButtonForState(ScheduleState.PostPhase);
    }

    public virtual void ChangeTopConfig()
    {
        // Does nothing when no VillageManager instance exists.
        if (VillageManager.Instance != null)
        {
            VillageManager.Instance.SetTopVisible(true, false, true, false, false, true, true, true, false, true);
        }
    }

    /// <summary>
    /// Returns the first linked event of the type cast to U, or default when there is none. The
    /// cast throws if that event is not a U.
    /// </summary>
    protected U GetLinkedEvent<U>(GSSchedule.EventType eventType) where U : ISchedulable
    {
        List<ISchedulable> linkedEvents = null;
        if (m_LinkedEvents.TryGetValue(eventType, out linkedEvents))
        {
            return linkedEvents.Count > 0 ? (U)linkedEvents[0] : default(U);
        }
        return default(U);
    }

    protected virtual void OnActionButtonClicked()
    {
    }

    /// <summary>
    /// Puts the required level into the description text of the tooltip.
    /// </summary>
    private void OnActionButtonClickedLevelTooLow()
    {
        int reqLevel = m_Event.schedule.minPlayerLevel;
        GSTooltip tooltip = new GSTooltip();
        tooltip.localizedHeaderText = LocUtil.Localize("TXT_UI_EventLevelTooLowTitle");
        tooltip.localizedInfoText = LocUtil.Localize("TXT_UI_EventLevelTooLowDesc", new object[] { reqLevel });
        Tooltip.Get().OpenTooltip(tooltip);
    }

    /// <summary>
    /// Queries only after the event has ended; the ranking reply arrives in
    /// OnReceivedLeaderboardRewards.
    /// </summary>
    public void CheckForLeaderboardRewards()
    {
        if (m_Event.schedule.state == ScheduleState.PostPhase)
        {
            ServerManager.Instance.SendMSG_GetLeaderboardRanking(m_Event.schedule.scheduleItemID, OnReceivedLeaderboardRewards);
        }
    }

    /// <summary>
    /// A null or failed response leaves the stored rankings untouched. On success, both rankings
    /// are replaced, even with null, and the menu opens if either one is ranked and uncollected,
    /// unless rewards are already being collected.
    /// </summary>
    private void OnReceivedLeaderboardRewards(ServerObj_Response response)
    {
        if (response != null && response.success)
        {
            m_PersonalRanking = response.userRanking;
            m_GuildRanking = response.guildRanking;
            if (IsRankedAndNotCollected (m_PersonalRanking) || IsRankedAndNotCollected (m_GuildRanking))
            {
                if (!m_CollectingRewards)
                {
                    OpenLeaderboardRewardMenu();
                }
            }
        }
    }

    private bool IsRankedAndNotCollected(LeaderboardRanking ranking)
    {
        return ranking != null && ranking.IsRanked && !ranking.Collected;
    }

    public void OpenLeaderboardRewardMenu()
    {
        // The setup callback passes the first linked leaderboard event, which may be null,
        // together with the rankings stored last.
        VillageManager.Instance.OpenMenu<Menu_LeaderboardEventRewards>(VillageManager.MenuType.Menu_EventLeaderboardRewards, (menu) =>
        {
            LeaderboardEvent linkedLeaderEvent = GetLinkedEvent<LeaderboardEvent>(GSSchedule.EventType.LeaderboardEvent);
            menu.Setup(m_Event, linkedLeaderEvent, m_PersonalRanking, m_GuildRanking);
        });
    }
}
