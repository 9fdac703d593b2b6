using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The event jobs (J49-J54) in the running village: a current event of the sample schedule opens its popup from its badge.
/// </summary>
public class EventTests : GameTest
{
    private const string XpMenu = "MenuManager/Menu_EventXP(Clone)/";
    private const string ChallengeMenu = "MenuManager/Menu_EventChallenge(Clone)/";

    [Fact]
    public void J49_ExpEventBadge_OpensMenuEventXP_WithHeaderDescriptionAndCountdownToTheEnd()
    {
        EnterVillage();

        ExpEvent xp = ExpEvent.currentEvent;
        Assert.Equal("s_xp_double", xp.schedule.id);
        xp.BadgeClicked();
        Do("wait 1");

        Assert.True(VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_EventXP));
        string show = Show();
        Assert.Contains(XpMenu + "m_Header: DOUBLE EXPERIENCE\n", show);
        Assert.Contains(XpMenu + "m_Desc: Heroes earn double experience in battle.\n", show);
        // Main phase: the timer counts down to the schedule's end (days and hours checked; the seconds run on, so the
        // text may be of a few seconds before, across an hour's turn).
        TimeSpan left = xp.schedule.timeRemaining;
        Assert.Contains(new[] { left, left.Add(TimeSpan.FromSeconds(5)) }, t => show.Contains(XpMenu + "m_TimerText: " + (int)t.TotalDays + "d " + t.Hours + "h "));
    }

    [Fact]
    public void J49_EachEventOfTheSchedule_OpensTheMenuItsBundleNames_FromItsTrackerBadge()
    {
        EnterVillage();
        var opened = new List<string>();
        foreach (GSSchedule schedule in GSStaticData<GSSchedule>.data.Values)
        {
            GSEventBundle bundle = GSStaticData<GSEventBundle>.ByID(schedule.event_type.ToString());
            if (bundle == null || schedule.event_type == GSSchedule.EventType.News || schedule.event_type == GSSchedule.EventType.LeaderboardEvent)
            {
                continue;
            }
            Do("call TrackingBadgeList BadgeClicked " + schedule.id);
            Do("wait 0.5");
            // A schedule that shows no HUD badge has none to tap (the store's daily gift).
            Assert.True((schedule.showsHudBadge == 1) == VillageManager.Instance.IsMenuOpen(bundle.menuType), schedule.id);
            if (schedule.showsHudBadge != 1)
            {
                continue;
            }
            string menu = "MenuManager/" + bundle.menuType + "(Clone)/";
            string show = Show();
            if (schedule.event_type == GSSchedule.EventType.ReadoutEvent)
            {
                // The top bar reads out the event's item, of which the new player holds 1.
                Assert.Contains("VillageManager/m_VillageTop/m_TxtExtra: 1\n", show);
            }
            string title = schedule.event_type == GSSchedule.EventType.TieredGacha ? "m_Title: Lucky Cards" : "m_Header: " + GSSchedule.GetSchedulable(schedule).Title.ToUpper();
            Assert.Contains(menu + title + "\n", show);
            switch (schedule.state)
            {
                case ScheduleState.PrePhase:
                    // Before the start: the pre description, and the timer counts down to the start.
                    Assert.Contains(menu + "m_Desc: " + GSSchedule.GetSchedulable(schedule).Desc + "_Pre\n", show);
                    Assert.Contains(menu + "m_TimerText: " + (int)schedule.timeTillStart.TotalDays + "d ", show);
                    break;
                case ScheduleState.PostPhase:
                    Assert.Contains(menu + "m_TimerText: Data_GSSchedule_hudAfter_Complete\n", show);
                    break;
            }
            VillageManager.Instance.CloseMenu(bundle.menuType);
            opened.Add(schedule.event_type.ToString());
        }
        Assert.Empty(new[] { "ChallengeEvent", "InvasionEvent", "BountyEvent", "ProgressionEvent", "ArenaChallengeEvent", "Mail", "ReadoutEvent",
            "RewardEvent", "DiceEvent", "TieredGacha", "TournamentEvent", "SharedRewardEvent", "misc" }.Except(opened));

        // The rules, the challenge opened a second time: its one bonus hero under its rules title.
        Do("call TrackingBadgeList BadgeClicked s_challenge");
        Do("wait 0.5");
        string challenge = Show();
        Assert.Contains(ChallengeMenu + "m_CharacterRulesTitle: Bonus heroes\n", challenge);
        Assert.Single(challenge.Split('\n'), line => line == ChallengeMenu + "m_CharacterRulesParent/m_EventRulesPrefab(Clone)/m_BonusText: Barbarian Barbarian x2");
    }

    [Fact]
    public void J49_EventMenu_FollowsItsPhase_TimerAndDescription_BeforeDuringAndAfter()
    {
        EnterVillage();
        Do("call TrackingBadgeList BadgeClicked s_challenge");
        Do("wait 0.5");
        GSSchedule schedule = GSSchedule.ByItemID("ch_forest");
        long now = DBTimeHelper.GetCurrentDBTimestamp();
        try
        {
            // Two hours before the start (the pre phase is 24 hours).
            DBTimeHelper.SetLoginTime(new DateTimeOffset(schedule.start).ToUnixTimeSeconds() - 7200);
            Do("frames 2");
            Assert.Contains(ChallengeMenu + "m_TimerText: 2h 0m 0s\n", Show());
            Assert.Contains(ChallengeMenu + "m_Desc: Beat the forest battles for hero tokens._Pre\n", Show());

            // During: the countdown to the end; the event has no level bounds, so no player is too low for it.
            DBTimeHelper.SetLoginTime(new DateTimeOffset(schedule.end).ToUnixTimeSeconds() - 90061);
            Do("frames 2");
            Assert.Contains(ChallengeMenu + "m_TimerText: 1d 1h 1m 1s\n", Show());
            Assert.Contains(ChallengeMenu + "m_Desc: Beat the forest battles for hero tokens.\n", Show());

            // After the end: complete.
            DBTimeHelper.SetLoginTime(new DateTimeOffset(schedule.end).ToUnixTimeSeconds() + 60);
            Do("frames 2");
            Assert.Contains(ChallengeMenu + "m_TimerText: Data_GSSchedule_hudAfter_Complete\n", Show());
            Assert.Contains(ChallengeMenu + "m_Desc: Beat the forest battles for hero tokens._Post\n", Show());
        }
        finally
        {
            DBTimeHelper.SetLoginTime(now);
        }
    }

    [Fact]
    public void J49_AnEndedEventLinkedToALeaderboard_ShowsItsRankRewardsOnce()
    {
        EnterVillage();
        // A member of the sample guild, which ranks first on the leaderboard that the ended bounty links (lb_tournament).
        Do("call VillageManager ButtonGuild");
        Do("wait 2");
        Do("type MenuManager/Menu_GuildHub/searchInput 1");
        Do("press MenuManager/Menu_GuildHub/SearchButton");
        Do("wait 2");
        Do("call menu_GuildMembers OnJoinClicked");
        Do("wait 3");
        Do("call menu_Guild CloseMenu");
        Do("call TrackingBadgeList BadgeClicked s_bounty");
        Do("wait 1");
        Assert.Contains("MenuManager/Menu_EventLeaderboardRewards(Clone)/m_GuildRankText: 1\n", Show());
        Assert.Null(Object.FindObjectOfType<menu_VillageTop>());

        // Closed, the top bar is as the bounty's menu under it sets it, then as the home screen has it. Opened again, the
        // event has no rewards left to show.
        Do("call Menu_LeaderboardEventRewards CloseMenu");
        Assert.False(Field<UnityEngine.GameObject>(Object.FindObjectOfType<menu_VillageTop>(), "usernameSection").activeSelf);
        Do("call Menu_EventBounty CloseMenu");
        Assert.True(Field<UnityEngine.GameObject>(Object.FindObjectOfType<menu_VillageTop>(), "usernameSection").activeSelf);
        Do("call TrackingBadgeList BadgeClicked s_bounty");
        Do("wait 1");
        Assert.True(VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_EventBounty));
        Assert.False(VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_EventLeaderboardRewards));
    }

    [Fact]
    public void J53_TieredGacha_DealsSeededCards_BuysTheServersCardAtAPlace_ThenOffersAResupply()
    {
        EnterVillage();
        // Opened a second time, the gacha deals its six cards once.
        Do("call TrackingBadgeList BadgeClicked s_tiered_gacha");
        Do("wait 0.5");
        Do("call Menu_TieredGacha CloseMenu");
        Do("call TrackingBadgeList BadgeClicked s_tiered_gacha");
        Do("wait 0.5");
        Menu_TieredGacha menu = Object.FindObjectOfType<Menu_TieredGacha>();
        List<listItem_Card> cards = Field<List<listItem_Card>>(menu, "m_Entries");
        Assert.Equal(6, cards.Count);
        // The deal is seeded by the user id: the same player sees the same order.
        var order = new System.Text.StringBuilder();
        var expected = new List<int>(new[] { 0, 1, 2, 3, 4, 5 });
        var rng = new Random(BlitzHelper.currentUser.ID);
        for (int i = 0; i < 6; i++)
        {
            int place = rng.Next() % 6;
            expected.Remove(i);
            expected.Insert(Math.Min(place, expected.Count), i);
        }
        for (int place = 0; place < 6; place++)
        {
            Assert.Equal(cards[expected[place]].transform, cards[0].transform.parent.GetChild(place));
        }

        // The one summon key buys the card at place 0; the server deals the same card there.
        listItem_Card card = (listItem_Card)cards[0].transform.parent.GetChild(0).GetComponent(typeof(listItem_Card));
        GSTieredGachaItems prize = Field<GSTieredGachaItems>(card, "m_Item");
        int before;
        BlitzHelper.currentUser.items.TryGetValue(prize.item_id, out before);
        card.Buy();
        Assert.True(RunUntil(() => BlitzHelper.currentUser.m_TieredGachaProgress.ContainsKey("tg_lucky")));
        Do("wait 0.5");
        Assert.Equal(new List<int> { 0 }, BlitzHelper.currentUser.m_TieredGachaProgress["tg_lucky"].positions);
        Assert.Equal(0, BlitzHelper.currentUser.items[101]);
        Assert.Equal(before + 1, BlitzHelper.currentUser.items[prize.item_id]);
        Assert.True(Field<UnityEngine.GameObject>(card, "m_BoughtObject").activeSelf);
        Assert.Contains("MenuManager/Menu_TieredGacha(Clone)/m_ResourceCount: 0\n", Show());

        // No key left: the next card offers the resupply of the one key missing.
        ((listItem_Card)cards[0].transform.parent.GetChild(1).GetComponent(typeof(listItem_Card))).Buy();
        Do("wait 0.5");
        Assert.True(VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Resupply));
        Assert.Contains("MenuManager/Menu_Resupply/m_ItemName: Summon Key\n", Show());
        Assert.Contains("MenuManager/Menu_Resupply/m_AmountText: 1\n", Show());

        // A Summon Key Pouch bought in the shop the resupply opens reaches the cards: the next card is bought.
        Do("call Menu_Resupply ButtonShop");
        Do("call menu_Shop ButtonTab deals");
        Do("call menu_Shop ButtonBuy 90302");
        Do("wait 1");
        Assert.False(VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Resupply));
        Assert.Contains("MenuManager/Menu_TieredGacha(Clone)/m_ResourceCount: 1\n", Show());
        ((listItem_Card)cards[0].transform.parent.GetChild(1).GetComponent(typeof(listItem_Card))).Buy();
        Do("wait 0.5");
        Assert.Equal(new List<int> { 0, 1 }, BlitzHelper.currentUser.m_TieredGachaProgress["tg_lucky"].positions);
    }

    [Fact]
    public void J54_ChallengeCheckpoint_ShowsItsRewardTooltip_AndATapClosesIt()
    {
        EnterVillage();
        Do("call TrackingBadgeList BadgeClicked s_challenge");
        Do("wait 0.5");
        Do("call Menu_EventChallenge CheckpointTapped 1");
        Do("wait 0.5");
        string show = Show();
        // Battle 1 gives one Barbarian token (crafting 5003).
        string tooltip = ChallengeMenu + "m_CheckpointParent/m_CheckpointPrefab(Clone)/tooltipPosition/m_TooltipPrefab(Clone)/";
        Assert.Contains(tooltip + "title: TXT_SCRIPTS_GENERIC_BATTLE 1 TXT_SCRIPTS_GENERIC_REWARD\n", show);
        Assert.Contains(tooltip + "hero: Barbarian Barbarian\n", show);
        Assert.Contains(tooltip + "rarity: COMMON TXT_SCRIPTS_ITEMDETAILS_TOKEN\n", show);
        Assert.Contains(tooltip + "quantity: x1\n", show);
        // On a canvas scaled by 2 and tapped again with its checkpoint at the screen's right edge, the tooltip ends at that edge.
        UnityEngine.RectTransform tip = (UnityEngine.RectTransform)Object.FindObjectOfType<EventChallengeTooltip>().transform;
        UnityEngine.GameObject.Find("MenuManager").transform.localScale = new UnityEngine.Vector3(2f, 2f, 1f);
        tip.parent.position = new UnityEngine.Vector3(UnityEngine.Screen.width - 20, tip.parent.position.y, 0f);
        Do("call Menu_EventChallenge CheckpointTapped 1");
        Assert.Equal(UnityEngine.Screen.width, Core.Util.ScreenRectForRectTransform(tip).xMax, 1);
        Do("call EventChallengeTooltip Tapped");
        Do("wait 1");
        Assert.DoesNotContain(tooltip, Show());
    }
}
