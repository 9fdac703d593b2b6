/*
 * Shows the daily login reward calendar and plays the claim for the current day. When a login
 * response reports rewards, SetDailyRewardsResponse keeps it in a static field, and OnEnterVillage
 * queues this menu with that response once. Setup starts SetupSequence, which parses the reward
 * JSON to pick the 7-day first-time layout or the 18-day standard layout, fills the day list and
 * progress bar, marks missed days and loads the featured hero into the village's shared hero
 * window. It then animates the claimed day and waits for the reward sequence screen to finish
 * before the menu may close. Update rewrites the reset countdown text every frame.
 */
using Core;
using I2.Loc;
using Newtonsoft.Json;
using ServerObjects;
using System.Collections;
using UnityEngine;

public class menu_DailyRewards : GameMenu, IGameMenu
{
    /// <summary>
    /// A calendar whose totalDays is at most this value counts as first-time and shows this many
    /// days; otherwise up to DAY_COUNT days are shown.
    /// </summary>
    private static readonly int FIRST_TIME_DAY_COUNT = 7;
    private static readonly int DAY_COUNT = 18;

    /// <summary>
    /// Holds only responses that granted rewards; OnEnterVillage takes the response and clears the
    /// field.
    /// </summary>
    private static ServerObj_Response s_DailyRewardsResponse;

    [SerializeField]
    private ScrollBox rewardListStandard;
    [SerializeField]
    private ScrollBox rewardListFirstTime;
    [SerializeField]
    private GameObject panelStandard;
    [SerializeField]
    private GameObject panelFirstTime;
    [SerializeField]
    private RectTransform heroWindowStandard;
    [SerializeField]
    private RectTransform heroWindowFirstTime;
    [SerializeField]
    private GameObject[] m_MissedDayExMarks;

    /// <summary>
    /// Points at rewardListStandard or rewardListFirstTime once DeserializeRewardJson has picked
    /// the layout.
    /// </summary>
    private ScrollBox rewardList;

    private bool firstTime;
    /// <summary>
    /// Absolute timestamp of the calendar reset, computed as startTs plus totalLimitSecs.
    /// </summary>
    private int endTime;
    private int lastClaimedDay = 0;
    /// <summary>
    /// False while the claim animation and reward sequence play, so ButtonClose is ignored during
    /// that time.
    /// </summary>
    private bool isCloseable = true;

    /**************************************************************************/
    /* Static Methods
     */
    private static bool RewardsGiven(ServerObj_Response dailyRewardsResponse)
    {
        // The response counts as a reward if any one of items, currency or units is set.
        return dailyRewardsResponse.itemsAdded != null
            || dailyRewardsResponse.curAdded != null
            || dailyRewardsResponse.unitsAdded != null;
    }

    public static void SetDailyRewardsResponse(ServerObj_Response response)
    {
        Debug.Log(Core.Str.Build("Daily Rewards: Time to next ", TimeStringConverter.SecToString(response.remainingSecsUntilNextDay, TimeStringConverter.timeFormat.hourMinSec_Dashes)));
        // A response without rewards is only logged, so a day with nothing new never queues the
        // menu.
        if (RewardsGiven(response))
        {
            Debug.Log("Daily Rewards: REWARD AVAILABLE!");
            s_DailyRewardsResponse = response;
        }
    }

    public void Setup(ServerObj_Response dailyRewardsResponse)
    {
        // Both layouts start hidden; DeserializeRewardJson turns on the one that applies.
        panelStandard.SetActive(false);
        panelFirstTime.SetActive(false);
        StartCoroutine(SetupSequence(dailyRewardsResponse));
    }

    private IEnumerator SetupSequence(ServerObj_Response dailyRewardsResponse)
    {
        if (dailyRewardsResponse == null)
        {
            CloseMenu();
            yield break;
        }

        if (Core.Str.IsEmpty(dailyRewardsResponse.dailyRewardJson))
        {
            CloseMenu();
            yield break;
        }

        isCloseable = false;

        GSCharacter characterReward = null;

        // Must come first, because it sets rewardList, lastClaimedDay and firstTime and fills the
        // list that the animation below reads.
        var dailyRewardInfo = DeserializeRewardJson(dailyRewardsResponse);

        // Missed days turn on exclamation marks from the start of the array, e.g. realDay 5 and
        // dayClaimed 3 give 2 missed days, so marks 0 and 1 show; with no missed days the test i
        // <= -1 hides them all.
        int missedDays = dailyRewardInfo.realDay - dailyRewardInfo.dayClaimed;
        for (int i = 0; i < m_MissedDayExMarks.Length; i++)
        {
            m_MissedDayExMarks[i].SetActive(i <= (missedDays - 1));
        }

        // The featured hero is found through the summon key's summon group.
        GSSummonKey summonKey = GSSummonKey.ByID(dailyRewardInfo.GSSummonKeyID);
        GSSummonGroup summonGroup = GSSummonGroup.BySummonGroupID(summonKey.summonGroupID);
        characterReward = GSCharacter.ByID(summonGroup.characterID);

        BlitzPlayerPrefs.SetString(ResetTimerManager.dailyRewardPrefKey, dailyRewardsResponse.dailyRewardJson);

        if (characterReward != null)
        {
            VillageManager.Instance.m_DailyRewardsHeroWindow.LoadHero(characterReward);
        }

        bool rewardsGiven = RewardsGiven(dailyRewardsResponse);
        if (rewardsGiven)
        {
            yield return new WaitForSeconds(0.5f);
            // animate last claimed day -1
            yield return rewardList.GetItem(lastClaimedDay - 1).GetComponent<listItem_DailyRewards>().DoAnim(listItem_DailyRewards.AnimType.doneIn);

            bool rewardsSequenceFinished = false;
            // The reward sequence screen reports its end through this callback, which sets the
            // flag that the loop below polls each frame.
            VillageManager.Instance.OpenMenu<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, (RewardSequenceScreen rewardSequenceScreen) =>
            {
                rewardSequenceScreen.Setup(dailyRewardsResponse, RewardSequenceScreen.Skintype.Treasure, () => { rewardsSequenceFinished = true; });
            });
            while (!rewardsSequenceFinished)
            {
                yield return null;
            }
        }

        isCloseable = true;

        yield break;
    }

    public void ButtonClose()
    {
        if (!isCloseable) return;
        CloseMenu();
    }

    public override void CloseMenu()
    {
        // The hero window belongs to VillageManager, not to this menu, so it is hidden here before
        // the menu closes.
        if (VillageManager.Instance != null && VillageManager.Instance.m_DailyRewardsHeroWindow != null)
        {
            VillageManager.Instance.m_DailyRewardsHeroWindow.gameObject.SetActive(false);
        }

        base.CloseMenu();
    }

    private void Update()
    {
        if (endTime >= 0)
        {
            // Each frame endTime is turned back into seconds remaining and shown after the
            // localized resets-in label.
            VillageManager.Instance.m_DailyRewardsHeroWindow.m_ResetTimeText.text = ScriptLocalization.TXT_UI_Map_RESETSIN + " <color=#e66767>" + TimeStringConverter.SecToString((int)DBTimeHelper.SecondsUntilTimestamp(endTime), TimeStringConverter.timeFormat.dayHourMinSec_Letters) + "</color>";
        }
    }

    private void FillRewardSection(int dailyRewardID)
    {
        rewardList.Clear();
        System.Collections.Generic.List<DB.ItemDB.DailyItemReward> list = DB.ItemDB.GetDailyRewards(dailyRewardID);

        if (list == null)
        {
            Debug.LogError("NO DAILY REWARDS FOUND FOR DailyRewardID: " + dailyRewardID);
            return;
        }

        int totalDays = firstTime ? FIRST_TIME_DAY_COUNT : DAY_COUNT;

        // Shows at most 7 or 18 days, and fewer if the reward table is shorter.
        for (int i = 0; i < Mathf.Min(totalDays, list.Count); i++)
        {
            // With lastClaimedDay 3, items 0 to 2 show as claimed and item 2, the latest claim, is
            // marked first.
            bool first = lastClaimedDay == i + 1;
            bool claimed = i < lastClaimedDay;
            GSItem item = DB.ItemDB.GetItem(list[i].itemID);

            var craftingBreakdown = DB.CraftingDB.FlattenItem(list[i].itemID);
            var itemCounts = DB.ItemDB.ItemCounts(craftingBreakdown);
            // The amount shown is the number of times the item appears in its flattened crafting
            // breakdown, or 1 when it does not appear there.
            int numItems = itemCounts.ContainsKey(item.ID) ? itemCounts[item.ID] : 1;
            var rewardItem = listItem_DailyRewards.Instantiate(item, numItems, list[i].day, first, claimed, list[i].isBonus == 1);
            rewardList.AddItem(rewardItem.gameObject.GetComponent<RectTransform>());

            if (first)
            {
                rewardList.GetItem(i).GetComponent<listItem_DailyRewards>().SetDisplayValues(true, claimed);
                first = false;
            }
        }

        int numberRemaining = rewardList.GetCount() - lastClaimedDay;
        // Progress is claimed days over shown days, clamped to 0..1, e.g. 3 claimed of 7 gives
        // 0.43 and the text 3 / 7.
        float progress = Mathf.Clamp((float)lastClaimedDay / (float)rewardList.GetCount(), 0, 1);
        VillageManager.Instance.m_DailyRewardsHeroWindow.m_ProgressText.text = lastClaimedDay + " / " + rewardList.GetCount();
        VillageManager.Instance.m_DailyRewardsHeroWindow.m_ProgressBar.fillAmount = progress;
    }

    private ResetTimerManager.DailyRewardJsonObject DeserializeRewardJson(ServerObj_Response resp)
    {
        // For example, totalDays 7 gives the first-time layout and 8 gives the standard one.
        firstTime = resp.totalDays <= FIRST_TIME_DAY_COUNT;
        Debug.Log("menu_DailyRewards.DeserializeRewardJson: Total days: " + resp.totalDays + ", first time calendar: " + firstTime + ".");
        var dailyRewardInfo = JsonConvert.DeserializeObject<ResetTimerManager.DailyRewardJsonObject>(resp.dailyRewardJson);

        endTime = dailyRewardInfo.startTs + resp.totalLimitSecs;
        lastClaimedDay = dailyRewardInfo.dayClaimed;

        // The shared hero window is shown here and hidden again in CloseMenu; the first-time
        // layout hides the reset panel and places the hero over heroWindowFirstTime.
        VillageManager.Instance.m_DailyRewardsHeroWindow.gameObject.SetActive(true);
        if (firstTime)
        {
            rewardList = rewardListFirstTime;
            panelFirstTime.SetActive(true);
            VillageManager.Instance.m_DailyRewardsHeroWindow.m_ResetPanel.SetActive(false);
            VillageManager.Instance.m_DailyRewardsHeroWindow.m_HeroWindow.SetTargetRectTransform(heroWindowFirstTime);
        }
        else
        {
            rewardList = rewardListStandard;
            panelStandard.SetActive(true);
            VillageManager.Instance.m_DailyRewardsHeroWindow.m_ResetPanel.SetActive(true);
            VillageManager.Instance.m_DailyRewardsHeroWindow.m_HeroWindow.SetTargetRectTransform(heroWindowStandard);
        }

        FillRewardSection(dailyRewardInfo.dailyRewardID);
        return dailyRewardInfo;
    }

    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
            VillageManager.Instance.SetTopVisible(true, false, true, true, true, true, true, true, true);
        }
    }

    public override void OnEnterVillage()
    {
        if (IntroTutorialManager.isTutorial || s_DailyRewardsResponse == null)
            return;

        // Copied to a local first, so the queued callback, which runs later, still has the
        // response after the static field is cleared below.
        ServerObj_Response rewardsResponse = s_DailyRewardsResponse;
        VillageManager.MenuQueue.Add<menu_DailyRewards>(
            VillageManager.MenuType.Menu_DailyRewards,
            menu =>
            {
                menu.Setup(rewardsResponse);
            }
        );

        // Clearing the field means each stored response opens the menu only once.
        s_DailyRewardsResponse = null;
    }
}
