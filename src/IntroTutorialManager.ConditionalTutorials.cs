
/*
 * Runs one-time tutorials that start when game conditions are met, rather than at a fixed point in
 * the intro. CheckForConditionalTutorials tests a fixed priority chain of condition predicates and
 * starts the DoConditionalTutorial coroutine for the first one that passes. That coroutine gates
 * on game state, sets the shared isTutorial flag, and plays each step from TutorialData in order.
 * It then records the completion key, restores village bar visibility, waits a frame and rechecks,
 * so eligible tutorials chain one after another. The predicates read the current user's keys,
 * level unlocks, battle records and open menus. Several of them mark their own tutorial done early
 * when a later state makes it pointless.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DB;

public partial class IntroTutorialManager : MonoBehaviour
{
	/// <summary>
	/// closeAllMenusBefore only takes effect in the village, and closeAllMenusAfter only when the
	/// game is still in the village once the steps end. Passing false, false leaves whatever menu
	/// triggered the tutorial open around it.
	/// </summary>
	private IEnumerator DoConditionalTutorial(ConditionalTutType tutType, List<string> tutSteps, bool closeAllMenusAfter = true, bool closeAllMenusBefore = true)
	{
		//if not in a village or a battle, then escape out since the tutorial can't proceed
		if (GameStateManager.GetGameState() != GameState.Village && !IN_BATTLE_TUTORIAL_TYPES.Contains(tutType))
		{
			// A type listed in IN_BATTLE_TUTORIAL_TYPES runs only in Battle, and every other type
			// runs only in Village. Exiting here changes neither isTutorial nor the completion
			// key, so the same type can pass a later check and start again.
			yield break;
		}

		//in-battle tutorials can only proceed during a battle
		if (GameStateManager.GetGameState() != GameState.Battle && IN_BATTLE_TUTORIAL_TYPES.Contains(tutType))
		{
			yield break;
		}

		Debug.Log("IntroTutorialManager.DoConditionalTutorial: Starting conditional tutorial " + tutType.ToString() +".");
		// Setting this before the first yield matters: StartCoroutine runs the coroutine
		// synchronously up to that yield, so the caller's return value already reflects it. It
		// also blocks CheckForConditionalTutorials from starting a second tutorial while this one
		// runs.
		isTutorial = true;

		//Queue up this tutorial
		UIStateHelper_SetAllTutorialStartState();

		if (GameStateManager.GetGameState() == GameState.Village)
		{
			//Wait until village manager is ready
			while (VillageManager.Instance == null || !VillageManager.Instance.IsReady())
			{
				// Polls once per frame until the village can be used; the click box and menus
				// below are touched only after this wait.
				yield return null;
			}

			VillageManager.Instance.m_SummonerClickBox.SetActive(false);

			if (closeAllMenusBefore)
			{
				//Clears the screen
				VillageManager.Instance.CloseAllMenus();
			}
		}

		// Steps run strictly in list order. An empty list runs nothing, yet the type is still
		// recorded as done below.
		foreach (string stepId in tutSteps)
		{
			if (!TutorialData.Instance.steps.ContainsKey(stepId))
			{
				Debug.LogError(tutType.ToString() + ": Invalid step id \"" + stepId + "\".");
				// A bad step id is logged and skipped, and the rest of the sequence still plays.
				continue;
			}

			TutorialStepData step = TutorialData.Instance.steps[stepId];

			// Yielding the nested enumerator makes Unity finish the whole step before the loop
			// moves on.
			yield return DoTutorialStep(step);

			// If anything clears isTutorial during a step, the remaining steps are dropped. The
			// completion key is still added below, so an aborted sequence counts as done.
			if (!isTutorial)
				break;
		}

		isTutorial = false;

		// Recorded whether every step ran, some were skipped, or the loop broke early, so
		// UserHasConditionalCompletionKey will stop this type from being chosen again.
		AddTutorialKey(tutType);

		UIStateHelper_SetAllTutorialEndState();

		// Bar visibility is restored only when a VillageManager exists. Each open-menu check below
		// runs in turn, so when several menus are open, the SetTopVisible call from the last
		// matching block comes last, and the village-home block runs after all of them.
		if (VillageManager.Instance != null)
		{
			//Show the summoner click box again if we are at the village
			if (GameStateManager.GetGameState() == GameState.Village)
			{
				VillageManager.Instance.m_SummonerClickBox.SetActive(true);
			}

			menu_Map map = VillageManager.Instance.GetMenu<menu_Map>(VillageManager.MenuType.Menu_Map);
			if(map != null)
			{
				// With the map open, the bottom bar stays hidden and the top bar uses the map's
				// own flag pattern.
				VillageManager.Instance.SetBottomVisible(false);
				VillageManager.Instance.SetTopVisible(true, false, false, false, false, false, false, false, false, false);

				if(map.heroPicker != null)
				{
					// Reruns the picker's opponent setup after the tutorial, when the picker
					// exists.
					map.heroPicker.SetupOpponentProperties();
				}
			}

			if (VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_HeroCollection))
			{
				VillageManager.Instance.SetBottomVisible(false);
				VillageManager.Instance.SetTopVisible(false, false, true, false, false, false, false, false, false, false);
			}

			if (VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_HeroSummoner))
			{
				VillageManager.Instance.SetBottomVisible(false);
				VillageManager.Instance.SetTopVisible(true, false, true, true, true, true, true, false, false, false);
			}

			if (VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_SideQuests))
			{
				// Unlike the other menu cases, this one sets only the top bar and leaves the
				// bottom bar as it was.
				VillageManager.Instance.SetTopVisible(true, false, true, false, false, false, false, false, false, false);
			}

			if (closeAllMenusAfter && GameStateManager.GetGameState() == GameState.Village)
			{
				VillageManager.Instance.CloseAllMenus();
			}

			// Checked after the optional CloseAllMenus, so a tutorial that empties the screen at
			// its end falls through to the full home top and bottom bars.
			if (VillageManager.Instance.AtVillageHome())
			{
				VillageManager.Instance.SetTopVisible(true, true, true, true, true, true, true, true, false, false);
				VillageManager.Instance.SetBottomVisible(true);
			}
		}
		
		// Waiting one frame lets the UI settle with isTutorial already false. The NONE recheck can
		// then start the next eligible tutorial, but it never starts a force-only type.
		yield return null;
		CheckForConditionalTutorials( ConditionalTutType.NONE);
	}

	/// <summary>
	/// This is used to bypass the normal checks to show the tutorial
	/// </summary>
	/// <param name="tut"></param>
	/// <returns></returns>
	public static bool ForceConditionalTutorialCheck(ConditionalTutType tut)
	{
		if (Instance == null)
		{
			// No manager instance means nothing can start, and the caller is told none did.
			return false;
		}

		// True only if a tutorial actually started, or one was already running before the call was
		// made.
		return Instance.CheckForConditionalTutorials(tut);
	}

	/// <summary>
	/// The else-if chain is the priority order, and at most one tutorial starts per call. Each
	/// predicate is evaluated before its force filter, so a forced check still runs every earlier
	/// predicate, including the ones that add keys for themselves. Example: a SPEED_AND_AUTOPLAY
	/// force check may mark QUICK_LOOT done on its way down the chain.
	/// </summary>
	private bool CheckForConditionalTutorials(ConditionalTutType forceTutCheck = ConditionalTutType.NONE)
	{
		if (!initialized || isTutorial)
		{
			// Before initialisation or during a running tutorial, no predicate is evaluated, so
			// none of their key side effects happen either.
			return false;
		}

		if (RankupTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.RANKUP))
		{
			// Rank-up has the highest priority and passes false, false, so menus are left open
			// both before and after.
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.RANKUP, TutorialData.Instance.rankupSequence, false, false));
		}
		else if (FirstDefeatTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.FIRST_DEFEAT))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.FIRST_DEFEAT, TutorialData.Instance.firstDefeatSequence));
		}
		else if (FirstPetTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.FIRST_PET))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.FIRST_PET, TutorialData.Instance.petSequence));
		}
		else if (ArenaFirstBattleTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.ARENA_START_FIRST_BATTLE))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.ARENA_START_FIRST_BATTLE, TutorialData.Instance.arenaFirstBattleSequence, false, true));
		}
		else if (ArenaFirstWinTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.ARENA_START_FIRST_WIN))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.ARENA_START_FIRST_WIN, TutorialData.Instance.arenaFirstWinSequence));
		}
		else if (ArenaPostStartTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.ARENA_POST_START))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.ARENA_POST_START, TutorialData.Instance.arenaPostFirstBattle, false, true));
		}
		else if (ArenaEndTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.ARENA_END))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.ARENA_END, TutorialData.Instance.arenaEndSequence, false, true));
		}
		else if (SkillGemTutorialConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SKILL_GEM))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.SKILL_GEM, TutorialData.Instance.skillGemSequence));
		}
		else if (PreCaerPropertiesConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.PRE_CAER_PROPERTY))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.PRE_CAER_PROPERTY, TutorialData.Instance.preCaerProperties, false, false));
		}
		else if (HardModeConditionsMet() && forceTutCheck == ConditionalTutType.HARDMODE)
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.HARDMODE, TutorialData.Instance.hardmode, false, true));
		}
		else if (Slot4ConditionsMet() && forceTutCheck == ConditionalTutType.SLOT4UNLOCK)
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.SLOT4UNLOCK, TutorialData.Instance.slot4unlock, false, false));
		}
		else if (SummonerReviewConditionsMet() && forceTutCheck == ConditionalTutType.SUMMONER_REVIEW)
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.SUMMONER_REVIEW, TutorialData.Instance.summonerReview, false, false));
		}
		else if (SideQuestPart1StartConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART1START))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART1START, TutorialData.Instance.sideQuest_Part1Start, false, true));
		}
		else if (SideQuestPart1SpeedUpConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART1SPEEDUP))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART1SPEEDUP, TutorialData.Instance.sideQuest_Part1SpeedUp, false, false));
		}
		else if (SideQuestPart1CollectConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART1COLLECT))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART1COLLECT, TutorialData.Instance.sideQuest_Part1Collect, false, false));
		}
		else if (SideQuestPart1EndConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART1END))
		{
			// This is the only type here that closes menus after its steps but not before them.
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART1END, TutorialData.Instance.sideQuest_Part1End, true, false));
		}
		else if (SideQuestPart2StartConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART2START))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART2START, TutorialData.Instance.sideQuest_Part2Start, false, false));
		}
		else if (SideQuestPart2EndConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_PART2END))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.SIDEQUEST_PART2END, TutorialData.Instance.sideQuest_Part2End, false, false));
		}
		else if (SideQuestFirstLossConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.SIDEQUEST_FIRSTLOSS))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.SIDEQUEST_FIRSTLOSS, TutorialData.Instance.sideQuest_FirstLoss, false, false));
		}
		else if (DraftDungeonPart1StartConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.DRAFTDUNGEON_PART1START))
		{
			// Only closeAllMenusAfter is given, so menus are still closed before the steps by the
			// default.
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.DRAFTDUNGEON_PART1START, TutorialData.Instance.draftDungeon_Part1Start, false));
		}
		else if (LootTokenConditionsMet() && forceTutCheck == ConditionalTutType.LOOT_TOKEN)
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.LOOT_TOKEN, TutorialData.Instance.lootToken));
		}
		else if (QuickLootConditionsMet() && (forceTutCheck == ConditionalTutType.NONE || forceTutCheck == ConditionalTutType.QUICK_LOOT))
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.QUICK_LOOT, TutorialData.Instance.quickLoot, false, false));
		}
		else if (SpeedAndAutoPlayConditionsMet() && forceTutCheck == ConditionalTutType.SPEED_AND_AUTOPLAY)
		{
			StartCoroutine(DoConditionalTutorial(ConditionalTutType.SPEED_AND_AUTOPLAY, TutorialData.Instance.speedAndAutoPlay, false, false));
		}

		// isTutorial is true here only when the started coroutine got past its game-state gate. If
		// it exited there, the chain may already have chosen it over a later eligible type and
		// still report false.
		return isTutorial;
	}

	/// <summary>
	/// Passes in the village, once, as soon as the user owns at least one pet. A null pet
	/// collection counts as none.
	/// </summary>
	private bool FirstPetTutorialConditionsMet()
	{
		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		if (UserHasConditionalCompletionKey(ConditionalTutType.FIRST_PET))
		{
			return false;
		}

		if (BlitzHelper.currentUser.pets != null && BlitzHelper.currentUser.pets.Values.Count > 0)
		{
			return true;
		}

		return false;
	}

	private bool FirstDefeatTutorialConditionsMet()
	{
		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		if (UserHasConditionalCompletionKey(ConditionalTutType.FIRST_DEFEAT))
		{
			return false;
		}

		// A battle id above zero together with a lost last battle means the player has just come
		// back from a defeat.
		if (BattleInitData.GetBattleID() > 0 && !BattleInitData.lastBattleWon)
		{
			return true;
		}

		return false;
	}

	//This is always at the very first ranked battle
	private bool ArenaFirstBattleTutorialConditionsMet()
	{
		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		//If we have unlocked a later part of arena tutorial, then this tutorial will lock itself
		if (BlitzHelper.currentUser.keys.ContainsKey(PvpDB.s_PlacementMatchkeys[0]))
		{
			AddTutorialKey(ConditionalTutType.ARENA_START_FIRST_BATTLE);
			return false;
		}

		if (UserHasConditionalCompletionKey(ConditionalTutType.ARENA_START_FIRST_BATTLE))
		{
			return false;
		}

		//Arena needs to be unlocked by level
		if (BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("pvp"))
		{
			// Passes when the user's level has reached the level returned for the "pvp" feature,
			// and the user does not yet hold placement key index 0.
			return true;
		}

		return false;
	}

	//This is shown after winning the first placement match
	private bool ArenaFirstWinTutorialConditionsMet()
	{
		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		//Return if we have already shown this
		if (UserHasConditionalCompletionKey(ConditionalTutType.ARENA_START_FIRST_WIN))
		{
			return false;
		}

		//If we have unlocked a later part of arena tutorial, then this tutorial will lock itself
		if (BlitzHelper.currentUser.keys.ContainsKey(PvpDB.s_PlacementMatchkeys[1]))
		{
			AddTutorialKey(ConditionalTutType.ARENA_START_FIRST_WIN);
			return false;
		}

		// Both conditions are needed. Example: the user holds key index 0 but
		// ARENA_START_FIRST_BATTLE is not recorded as done, so this returns false.
		if (BlitzHelper.currentUser.keys.ContainsKey(PvpDB.s_PlacementMatchkeys[0]) && UserHasConditionalCompletionKey(ConditionalTutType.ARENA_START_FIRST_BATTLE))
		{
			return true;
		}

		return false;
	}

	//This is shown at the menu right after winning the first pvp battle
	private bool ArenaPostStartTutorialConditionsMet()
	{
		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		//Return if we have already shown this
		if (UserHasConditionalCompletionKey(ConditionalTutType.ARENA_POST_START))
		{
			return false;
		}

		//Arena needs to be unlocked by level
		//Have won an arena battle
		if (BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("pvp") && BlitzHelper.currentUser.keys.ContainsKey(PvpDB.s_PlacementMatchkeys[0]))
		{
			return true;
		}

		return false;
	}

	//This is shown after winning the final placement match
	private bool ArenaEndTutorialConditionsMet()
	{
		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		//Return if we have already shown this
		if (UserHasConditionalCompletionKey(ConditionalTutType.ARENA_END))
		{
			return false;
		}

		// Depends only on placement key index 2, with no level check.
		if (BlitzHelper.currentUser.keys.ContainsKey(PvpDB.s_PlacementMatchkeys[2]))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Has no game-state check. It relies on VillageManager being ready and the PvP menu being
	/// closed instead.
	/// </summary>
	private bool SkillGemTutorialConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SKILL_GEM))
		{
			return false;
		}

		// When the unit fetched by class id 86 already holds unit key 101, the tutorial is
		// recorded as done without being shown.
		if (BlitzHelper.currentUser.GetUnitByClassID(86).unitKeys.ContainsKey(101))
		{
			AddTutorialKey(ConditionalTutType.SKILL_GEM);
			return false;
		}

		if (VillageManager.Instance == null || !VillageManager.Instance.IsReady() || VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Pvp))
		{
			return false;
		}

		// A fresh one-entry requirement dictionary is built on every call and handed to HasItems.
		Dictionary<int, int> items = new Dictionary<int, int>();
		items.Add(341, 5);

		if (BlitzHelper.currentUser.HasItems(items))
		{
			return true;
		}

		return false;
	}

	private bool PreCaerPropertiesConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.PRE_CAER_PROPERTY))
		{
			return false;
		}

		// Has no game-state or village check. It looks up the hero picker in the scene up to three
		// times and passes only when its selected mission has battle id 203.
		if (GameObject.FindObjectOfType<subMenu_HeroPicker>() != null &&
			GameObject.FindObjectOfType<subMenu_HeroPicker>().m_SelectedMission != null &&
			GameObject.FindObjectOfType<subMenu_HeroPicker>().m_SelectedMission.m_BattleID == 203)
		{
			return true;
		}

		return false;
	}

	//Condition for the 4th slot unlock tutorial
	private bool Slot4ConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SLOT4UNLOCK))
		{
			return false;
		}

		// The scene has to contain a MapHeroWindows before the level and PvP-mode checks run.
		if (FindObjectOfType<MapHeroWindows>() == null)
		{
			return false;
		}

		// Needs the "fourth slot" unlock level and a hero picker that is not in PvP mode.
		if (BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("fourth slot") && !FindObjectOfType<subMenu_HeroPicker>().IsPVPMode())
		{
			return true;
		}

		return false;
	}

	//This happens when you open heroSummoner after you player level equals 3
	private bool SummonerReviewConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SUMMONER_REVIEW))
		{
			return false;
		}

		// Passes only while a hero summoner menu can be found and the user is at level 3 or
		// higher.
		if(VillageManager.TryGetMenu<menu_HeroSummoner>() == null)
		{
			return false;
		}

		if (BlitzHelper.currentUser.GetLevel() >= 3)
		{
			return true;
		}

		return false;
	}

	private bool HardModeConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.HARDMODE))
		{
			return false;
		}

		// The tutorial battle comes from a property id. This needs that battle beaten and the
		// first hard battle still unbeaten, and then passes only while the map menu is open.
		if (BattleDB.BattleIsBeaten(GSProperties.ByIdAsInt(HARD_MODE_TUTORIAL_BATTLE_PROPERTY)) && !BattleDB.BattleIsBeaten(BattleDB.HARD_BATTLE_ID_SKEIN_1))
		{
			return VillageManager.Instance != null && VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Map);
		}

		return false;
	}

	private bool RankupTutorialConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.RANKUP))
		{
			return false;
		}

		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		// Only the unit with class id 86 is checked for a possible rank-up.
		int charID = 86;

		//This is to be safe
		if (BlitzHelper.currentUser.GetUnitByClassID(charID) != null)
		{
			Character character = BlitzHelper.currentUser.GetUnitByClassID(charID);
			GSCharacterRankUp rankUpCosts = GSCharacterRankUp.GetRankUpCosts(character);
			bool rankupAvailable = false;

			if (rankUpCosts != null && BlitzHelper.currentUser.items.ContainsKey(character.tokenItemID))
			{
				// The ratio is tokens owned divided by tokens needed. Example: 30 owned against a
				// cost of 30 gives 1.0 and passes, while 29 gives about 0.97 and fails. A
				// tokenQuantity of 0 gives infinity for any positive count and NaN for zero, and
				// NaN fails the test.
				float tokenRatio = ((float)BlitzHelper.currentUser.items[character.tokenItemID] / (float)rankUpCosts.tokenQuantity);
				if (tokenRatio >= 1.0f)
				{
					rankupAvailable = true;
				}
			}

			// With no cost data, int.MaxValue stands in for the coin cost. rankupAvailable is
			// already false in that case, because the token branch was skipped.
			int coinCost = (rankUpCosts != null) ? rankUpCosts.coinCost : int.MaxValue;

			//Check for coins
			if (!BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, coinCost, false))
			{
				// Tokens alone are not enough; the user also needs the coin cost for rank-up to
				// count as available.
				rankupAvailable = false; //No rankup for you
			}

			return rankupAvailable;
		}

		return false;
	}

	//Start of the first side quest tutorial
	private bool SideQuestPart1StartConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1START))
		{
			return false;
		}

		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		//Side quests need to be unlocked by level
		if (BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("side quests"))
		{
			return true;
		}

		return false;
	}

	private bool SideQuestPart1SpeedUpConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1SPEEDUP))
		{
			return false;
		}

		if (!UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1START))
		{
			return false;
		}

		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		menu_SideQuests sideQuestMenu = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);

		// Only the first quest frame is examined. No menu, or no quest in that frame, means wait
		// rather than self-complete.
		if (sideQuestMenu == null || sideQuestMenu.questFrames[0].currentUserSideQuest == null)
		{
			return false;
		}

		//The quest is already complete, so there is nothing to speed up
		if (sideQuestMenu.questFrames[0].currentUserSideQuest.complete != 0)
		{
			// Setting this key also meets the prerequisite for the collect step, so the chain can
			// move on without showing speed-up.
			AddTutorialKey(ConditionalTutType.SIDEQUEST_PART1SPEEDUP);
			return false;
		}

		return true;
	}

	//We select the collect from the win screen
	private bool SideQuestPart1CollectConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1COLLECT))
		{
			return false;
		}

		if (!UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1SPEEDUP))
		{
			return false;
		}

		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		menu_SideQuests sideQuestMenu = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);

		if (sideQuestMenu == null)
		{
			return false;
		}

		//Nothing left to collect
		if (sideQuestMenu.questFrames[0].currentUserSideQuest == null || sideQuestMenu.questFrames[0].currentUserSideQuest.collected != 0)
		{
			AddTutorialKey(ConditionalTutType.SIDEQUEST_PART1COLLECT);
			return false;
		}

		return true;
	}

	//Last sequence of the tutorial and back at the village
	private bool SideQuestPart1EndConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1END))
		{
			return false;
		}

		if (!UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1COLLECT))
		{
			return false;
		}

		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		// Requires the side-quest menu to be open, not just to exist, unlike the part 1 checks
		// before it.
		if (!VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_SideQuests))
		{
			return false;
		}

		return true;
	}

	//Start of the second part
	private bool SideQuestPart2StartConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART2START))
		{
			return false;
		}

		//Need the first loop intro done
		if (!UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART1END))
		{
			return false;
		}

		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		menu_SideQuests sideQuestMenu = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);

		if (sideQuestMenu == null)
		{
			return false;
		}

		// Shown only while the side-quest menu is on its quest list screen.
		if (sideQuestMenu.currentState != menu_SideQuests.ScreenState.questList)
		{
			return false;
		}

		return true;
	}

	//End of the sidequest needs to collected
	private bool SideQuestPart2EndConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART2END))
		{
			return false;
		}

		//Need the second part started
		if (!UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_PART2START))
		{
			return false;
		}

		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		menu_SideQuests sideQuestMenu = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);

		if (sideQuestMenu == null)
		{
			return false;
		}

		//The quest needs to be complete
		if (sideQuestMenu.questFrames[0].currentUserSideQuest == null || sideQuestMenu.questFrames[0].currentUserSideQuest.complete != 1)
		{
			return false;
		}

		return true;
	}

	//First failed sidequest
	private bool SideQuestFirstLossConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SIDEQUEST_FIRSTLOSS))
		{
			return false;
		}

		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		if (!VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_SideQuests))
		{
			return false;
		}

		menu_SideQuests sideQuestMenu = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);

		//Need to check if any of the open side quests with the opponent is a loss
		for (int i = 0; i < sideQuestMenu.questFrames.Count; i++ )
		{
			if (sideQuestMenu.questFrames[i].currentUserSideQuest != null && sideQuestMenu.questFrames[i].currentUserSideQuest.complete == 1
				&& sideQuestMenu.questFrames[i].currentUserSideQuest.won == 0)
			{
				return true;
			}
		}

		return false;
	}

	private bool DraftDungeonPart1StartConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.DRAFTDUNGEON_PART1START))
		{
			return false;
		}

		if (GameStateManager.GetGameState() != GameState.Village)
		{
			return false;
		}

		// A missing or locked draft dungeon manager blocks this tutorial, whatever the user's
		// level.
		if (DraftDungeonManager.Instance == null || DraftDungeonManager.Instance.IsLocked())
		{
			return false;
		}

		//Draft dungeon needs to be unlocked by level
		if (BlitzHelper.currentUser.GetLevel() >= GSLevelUnlock.ByFeature("draft dungeon"))
		{
			return true;
		}

		return false;
	}

	private bool LootTokenConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.LOOT_TOKEN))
		{
			return false;
		}

		// All five conditions must hold: in battle, battle over, player won, the battle had been
		// beaten before, and at least one full unit of quick-loot stamina.
		return GameStateManager.GetGameState() == GameState.Battle
			&& BattleManager.IsBattleOver()
			&& BattleManager.DidPlayerWin()
			&& BattleInitData.battleHasBeenBeatenBefore
			&& QuickLootStaminaManager.Instance.GetQuickLootStamina() >= 1.0f;
	}

	private bool QuickLootConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.QUICK_LOOT))
		{
			return false;
		}

		int tutBattleID = GSProperties.ByIdAsInt(QUICK_LOOT_TUTORIAL_BATTLE_PROPERTY);
		BattleDB.BattleDBItem battle = BattleDB.GetBattleByID(tutBattleID);

		//If there is no battle with that ID or it was marked as invalid
		if (battle == null)
		{
			return false;
		}

		// Fetches the zone's battles with 0 as the second argument; the last entry in this list is
		// used as the end of the zone.
		List<BattleDB.BattleDBItem> battlesInZone = BattleDB.GetBattlesInZone(battle.zoneID, 0);

		if (battlesInZone == null || battlesInZone.Count <= 0)
		{
			return false;
		}

		//if they've beaten the last battle in the zone, escape out because they don't need the tutorial
		if (BattleDB.BattleIsBeaten(battlesInZone[battlesInZone.Count - 1].ID))
		{
			AddTutorialKey(ConditionalTutType.QUICK_LOOT);
			return false;
		}

		if (GameStateManager.GetGameState() != GameState.Village || VillageManager.Instance == null || !VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Map))
		{
			return false;
		}

		menu_Map map = VillageManager.Instance.GetMenu<menu_Map>(VillageManager.MenuType.Menu_Map);

		//if we're not in the correct zone or they are in some sort of menu, escape
		if ((map.GetZoneID() != battle.zoneID) || map.heroPicker.gameObject.activeSelf == true)
		{
			return false;
		}

		//return if they've beaten the battle
		return BattleDB.BattleIsBeaten(tutBattleID);
	}

	private bool SpeedAndAutoPlayConditionsMet()
	{
		if (UserHasConditionalCompletionKey(ConditionalTutType.SPEED_AND_AUTOPLAY))
		{
			return false;
		}

		int tutBattleID = GSProperties.ByIdAsInt(SPEED_AND_AUTOPLAY_TUTORIAL_BATTLE_PROPERTY);

		//if they've already beat the battle, return false
		if (BattleDB.BattleIsBeaten(tutBattleID))
		{
			// Beating the tutorial battle retires this tutorial at the next check that reaches it,
			// whether or not it was ever shown.
			AddTutorialKey(ConditionalTutType.SPEED_AND_AUTOPLAY);
			return false;
		}

		if (GameStateManager.GetGameState() != GameState.Battle || BattleManager.IsBattleOver())
		{
			return false;
		}

		// Fires only during the tutorial battle itself, before it ends.
		return BattleInitData.GetBattleID() == tutBattleID;
	}

	//After this state is set, it can't change for that user. This is to prevent tutorials for triggering on others kinds of loading screens
	private static bool UserHasConditionalCompletionKey(ConditionalTutType tutType)
	{
		// Done means the mapped user key exists with a value above 0. A type with no entry in
		// conditionalTutDoneKeys is never done.
		if (conditionalTutDoneKeys.ContainsKey(tutType) && BlitzHelper.currentUser.keys.ContainsKey(conditionalTutDoneKeys[tutType]) && BlitzHelper.currentUser.keys[conditionalTutDoneKeys[tutType]] > 0)
		{
			return true;
		}

		return false;
	}
}
