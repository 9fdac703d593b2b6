using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The tutorial jobs (J5, J41-J43) as the example host runs them: a new player is taken from the start scene into
/// the intro and its battle, plays it with the taps the overlay asks for, and reaches the village; a player past the
/// intro goes straight to the village, where the conditional tutorials are checked; tutorial-gated buttons.
/// </summary>
public class TutorialTests : GameTest, IDisposable
{
    private const string GuildButton = "VillageManager/Bottom/ButtonGuild";

    void IDisposable.Dispose()
    {
        Dispose();
        BattleRuleTests.ResetBattleState();
        IntroTutorialManager.isIntroBattleReady = false;
        IntroTutorialManager.blockCharacterSelection = false;
        IntroTutorialManager.pendingConditionalCheck = false;
    }

    private static IntroTutorialOverlay Overlay
    {
        get { return Object.FindObjectOfType<IntroTutorialOverlay>(); }
    }

    private static bool VillageReady
    {
        get { return VillageManager.Instance != null && VillageManager.Instance.IsReady() && !LoadingManager.Instance.IsLoading(); }
    }

    // A press on the locked button is refused as on a disabled one.
    private static bool Locked()
    {
        return Host.Execute("press " + GuildButton).StartsWith("press: no active, interactable Button");
    }

    private static bool Enabled()
    {
        return GameObject.Find("ButtonGuild").GetComponent<Button>().interactable;
    }

    private static void AssertIntroKeys()
    {
        Assert.All(IntroTutorialManager.checkpointKeys.Values.Append(IntroTutorialManager.KEY_TUTORIAL_END_1),
            key => Assert.True(BlitzHelper.currentUser.keys.ContainsKey(key), "key " + key));
    }

    [Fact]
    public void J5_J41_NewPlayer_PlaysTheIntroBattleIntoTheVillage_EveryCheckpointOnTheServer_ThenStartsInTheVillage()
    {
        PlaysIntro = true;
        // Auto battle left on (as in the battle tester) is turned off for the intro battle.
        menu_BattleOptions.ToggleAutoBattle(true);
        Start();
        Assert.True(RunUntil(() => Overlay != null && Overlay.tapToAttack.activeSelf, 60));
        Assert.False(menu_BattleOptions.IsAutoBattleOn());
        Assert.Equal(new[] { "LoginScene", "StartScene", "PreBattleClear" }, Scenes.Skip(Scenes.Count - 3));
        Assert.Equal(110, BattleInitData.GetBattleID());
        Assert.Equal("barbarian", Assert.Single(BattleManager.Instance().characterManager.heroes.Values).character.id);
        Assert.Empty(BlitzHelper.currentUser.keys.Keys.Intersect(IntroTutorialManager.checkpointKeys.Values));

        // Wave 1: a tap on the own hero is not the tap that the overlay asks for; the tap on the enemy attacks; wave 2: the enemy arrows ask for a tap on the enemy, which
        // attacks with the skill the tutorial picked; then a tap a turn until the battle is over.
        Do("call BattleManager charClicked \"char barbarian H0\"");
        Do("wait 2");
        Assert.True(Overlay.tapToAttack.activeSelf);
        Do("call BattleManager charClicked \"char blob E0.0\"");
        Assert.True(RunUntil(() => Overlay.SelectEnemiesArrows.activeSelf, 30));
        // The second skill's icon mask glows.
        Assert.NotNull(BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[1].transform.Find("tutorialGlow").GetComponent<Spine.Unity.SkeletonGraphic>());
        for (int turn = 0; turn < 4 && !BattleManager.IsBattleOver(); turn++)
        {
            Do("call BattleManager charClicked \"char blob E1.0\"");
            RunUntil(() => BattleManager.GetCurrentState() != BattleManager.BattleState.PLAYER_SKILL_SELECTION, 5);
            RunUntil(() => BattleManager.IsBattleOver() || BattleManager.GetCurrentState() == BattleManager.BattleState.PLAYER_SKILL_SELECTION, 30);
        }
        // The welcome story waits in the village for the player to close it.
        Assert.True(RunUntil(() => VillageReady && Object.FindObjectOfType<PopupManager>() != null && PopupManager.Instance().IsPopupActive(), 60));
        Assert.EndsWith("speech", IntroTutorialManager.Instance.debugMostRecentStep);
        Assert.True(BattleInitData.lastBattleWon);
        Assert.True(IntroTutorialManager.isTutorial);
        Assert.True(Locked());
        // The speech's step allows the goals button alone: the shop, though its tutorial state is on, is refused.
        Assert.Contains("PopupManager/Story/Text: TUT_Welcome_Village", Show());
        Assert.StartsWith("press: no active", Host.Execute("press VillageManager/VillageMain/ButtonShop"));
        Assert.True(GameObject.Find("ButtonGoals").GetComponent<Button>().interactable);

        Do("press PopupManager/Story/Next");
        Assert.True(RunUntil(() => IntroTutorialManager.IsInitialized() && !IntroTutorialManager.isTutorial, 30));
        Assert.True(Enabled());
        AssertIntroKeys();

        // A second start logs in with the keys the server kept and goes straight to the village.
        IntroTutorialManager first = IntroTutorialManager.Instance;
        Do("call StartSceneManager RestartGame");
        Scenes.Clear();
        // The day's reward, claimed during the tutorial, shows on this entry.
        Assert.True(RunUntil(() => IntroTutorialManager.Instance != first && VillageBuilt, 60));
        CloseDailyRewards();
        Assert.True(RunUntil(() => IntroTutorialManager.IsInitialized() && VillageReady, 60));
        Assert.DoesNotContain("PreBattleClear", Scenes);
        AssertIntroKeys();
        Assert.False(IntroTutorialManager.isTutorial);
    }

    [Fact]
    public void J42_ConditionalTutorial_RunsInTheVillageWhenItsConditionHolds_AndIsRecordedOnTheServerOnce()
    {
        Start();
        // The new player has a pet and lacks the first-pet key: once the village is ready, that tutorial runs.
        Assert.True(RunUntil(() => VillageBuilt));
        CloseDailyRewards();
        Assert.True(RunUntil(() => VillageReady && IntroTutorialManager.IsInitialized() && BlitzHelper.currentUser.keys.ContainsKey(169), 60));
        Assert.False(IntroTutorialManager.isTutorial);
        Assert.False(IntroTutorialManager.ForceConditionalTutorialCheck(IntroTutorialManager.ConditionalTutType.FIRST_PET));

        Do("call StartSceneManager RestartGame");
        Assert.True(RunUntil(() => LoginManager.loggedIn && BlitzHelper.currentUser != null, 60));
        Assert.True(BlitzHelper.currentUser.keys.ContainsKey(169));
    }

    [Fact]
    public void J42_FirstDefeat_StartsOnTheVillageEntryAfterALostMapBattle()
    {
        Start();
        Assert.True(RunUntil(() => VillageBuilt));
        CloseDailyRewards();
        Assert.True(RunUntil(() => VillageReady && IntroTutorialManager.IsInitialized() && BlitzHelper.currentUser.keys.ContainsKey(169), 60));
        Do("call VillageManager OpenMenu Menu_Map");
        Do("wait 1");
        Do("call menu_Map ButtonMission 0");
        Do("press MenuManager/Menu_Map/heroPicker/m_ScrollRect/Content/MapHeroPanel(Clone)");
        Do("wait 1");
        Do("press MenuManager/Menu_Map/heroPicker/m_StartGameButton");
        Assert.True(RunUntil(() => BattleManager.Instance() != null, 60));
        Do("wait 10");
        Do("press BattleUI/BattleOptions/Flee");

        Assert.True(RunUntil(() => VillageReady && IntroTutorialManager.isTutorial, 60));
        Assert.Contains("PopupManager/Story/Text: TUT_First_Defeat", Show());
        Do("press PopupManager/Story/Next");
        Assert.True(RunUntil(() => !IntroTutorialManager.isTutorial, 10));
        Assert.True(BlitzHelper.currentUser.keys.ContainsKey(168));
    }

    // A returning player's village, once its daily rewards closed and no tutorial runs.
    private void EnterVillageAfterItsTutorials()
    {
        Start();
        Assert.True(RunUntil(() => VillageBuilt));
        CloseDailyRewards();
        Assert.True(RunUntil(() => VillageReady && IntroTutorialManager.IsInitialized() && !IntroTutorialManager.isTutorial, 60));
    }

    [Fact]
    public void ArenaStartTutorials_PastTheirPlacementMatches_EachLocksItselfWithItsOwnKey()
    {
        EnterVillageAfterItsTutorials();
        BlitzHelper.currentUser.keys[DB.PvpDB.s_PlacementMatchkeys[0]] = 1;
        BlitzHelper.currentUser.keys[DB.PvpDB.s_PlacementMatchkeys[1]] = 1;

        Assert.False(IntroTutorialManager.ForceConditionalTutorialCheck(IntroTutorialManager.ConditionalTutType.ARENA_START_FIRST_WIN));
        // The done keys of ARENA_START_FIRST_BATTLE and ARENA_START_FIRST_WIN.
        Assert.True(BlitzHelper.currentUser.keys.ContainsKey(170));
        Assert.True(BlitzHelper.currentUser.keys.ContainsKey(17));
    }

    [Fact]
    public void SelectUserNameStep_EndsOnceTheNameMenuCloses_AndShowsTheBarsAgain()
    {
        EnterVillageAfterItsTutorials();
        GameObject bottom = GameObject.Find("ButtonGuild").transform.parent.gameObject;
        bool done = false;
        System.Collections.IEnumerator Step()
        {
            yield return typeof(IntroTutorialManager).GetMethod("DoTutorialStep", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(IntroTutorialManager.Instance, new object[] { new TutorialStepData { type = "selectUserName" } });
            done = true;
        }
        IntroTutorialManager.Instance.StartCoroutine(Step());
        Do("wait 1");
        Assert.True(VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_AccountName));
        Assert.False(bottom.activeSelf);

        Do("call VillageManager CloseMenu Menu_AccountName");
        Assert.True(RunUntil(() => done, 2));
        Assert.True(bottom.activeSelf);
    }

    [Fact]
    public void J43_TutorialGatedButton_IsLockedWhileTheTutorialStateIsOn_ThenEnabledAndSeen()
    {
        EnterVillageAfterItsTutorials();
        Assert.True(Enabled());

        Do("call IntroTutorialManager DEVUIStateHelper_SetAllTutorialEndState");
        Assert.True(Locked());
        Assert.False(Singleton<UITutorialStateManager>.Instance.IsEnabled(UITutorialType.Village_ButtonGuild));
        Do("wait 4.5");
        Assert.True(Singleton<UITutorialStateManager>.Instance.IsEnabled(UITutorialType.Village_ButtonGuild));
        Assert.True(Enabled());
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialSeen_Village_ButtonGuild"));
    }
}
