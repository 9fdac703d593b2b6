using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The event jobs (J49-J54) in the running village: a current event of the sample schedule opens its popup from its badge.
/// </summary>
public class EventTests : GameTest
{
    private const string XpMenu = "MenuManager/Menu_EventXP(Clone)/";

    private void EnterVillage()
    {
        Start();
        Assert.True(RunUntil(() => BlitzHelper.startSceneRan && Object.FindObjectOfType<IntroTutorialManager>() != null));
        Do("call PostBattleClearManager EnterVillage");
        Assert.True(RunUntil(() => VillageManager.Instance != null && VillageManager.Instance.IsReady() && !LoadingManager.Instance.IsLoading()));
        Do("wait 1");
    }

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
        // Main phase: the timer counts down to the schedule's end (days and hours checked; the seconds run on).
        Assert.Contains(XpMenu + "m_TimerText: " + (int)xp.schedule.timeRemaining.TotalDays + "d " + xp.schedule.timeRemaining.Hours + "h ", show);
    }
}
