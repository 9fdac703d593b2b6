/*
 * Holds the static data and helper methods that drive the intro and conditional tutorials.
 * Checkpoint numbers and conditional tutorial types are mapped to user key ids, and AddTutorialKey
 * records a finished conditional tutorial both on the server and in the local user's keys. The UI
 * helpers place the overlay's arrow, text box and glow around a target, and switch
 * UITutorialStateManager states on or off for a step or for the whole tutorial. The combat helpers
 * change live battle state for scripted fights. The many static flags are shared tutorial state
 * that stays set across scenes until some code resets it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Events;
using DB;
using UnityEngine.UI;
using Core;
using System;
using UnityEngine.EventSystems;

public partial class IntroTutorialManager : MonoBehaviour
{
	/// <summary>
	/// Checkpoint n maps to key 150 + n, so checkpoint 1 maps to 151 and checkpoint 15 maps to 165.
	/// </summary>
	public static readonly Dictionary<int, int> checkpointKeys = new Dictionary<int, int>
	{
		{ 1, 151 },
		{ 2, 152 },
		{ 3, 153 },
		{ 4, 154 },
		{ 5, 155 },
		{ 6, 156 },
		{ 7, 157 },
		{ 8, 158 },
		{ 9, 159 },
		{ 10, 160 },
		{ 11, 161 },
		{ 12, 162 },
		{ 13, 163 },
		{ 14, 164 },
		{ 15, 165 }
	};

	/// <summary>
	/// Only a membership set. Both of its types also have completion keys in
	/// conditionalTutDoneKeys.
	/// </summary>
	private static readonly HashSet<IntroTutorialManager.ConditionalTutType> IN_BATTLE_TUTORIAL_TYPES = new HashSet<IntroTutorialManager.ConditionalTutType>
	{
		IntroTutorialManager.ConditionalTutType.LOOT_TOKEN,
		IntroTutorialManager.ConditionalTutType.SPEED_AND_AUTOPLAY
	};

	/// <summary>
	/// A ConditionalTutType that is not listed here gets no completion key, and AddTutorialKey
	/// ignores it.
	/// </summary>
	private static readonly Dictionary<IntroTutorialManager.ConditionalTutType, int> conditionalTutDoneKeys = new Dictionary<IntroTutorialManager.ConditionalTutType, int>
	{
		{ IntroTutorialManager.ConditionalTutType.RANKUP, 167 },
		{ IntroTutorialManager.ConditionalTutType.FIRST_DEFEAT, 168 },
		{ IntroTutorialManager.ConditionalTutType.FIRST_PET, 169 },
		{ IntroTutorialManager.ConditionalTutType.ARENA_START_FIRST_BATTLE, 170 },
		{ IntroTutorialManager.ConditionalTutType.ARENA_POST_START, 173 },
		{ IntroTutorialManager.ConditionalTutType.ARENA_END, 171 },
		{ IntroTutorialManager.ConditionalTutType.SKILL_GEM, 172 },
		{ IntroTutorialManager.ConditionalTutType.PRE_CAER_PROPERTY, 174 },
		{ IntroTutorialManager.ConditionalTutType.HARDMODE, 175 },
		{ IntroTutorialManager.ConditionalTutType.SLOT4UNLOCK, 176 },
		{ IntroTutorialManager.ConditionalTutType.SUMMONER_REVIEW, 177 },
		{ IntroTutorialManager.ConditionalTutType.ARENA_START_FIRST_WIN, 17 },
		{ IntroTutorialManager.ConditionalTutType.SIDEQUEST_PART1START, 191 },
		{ IntroTutorialManager.ConditionalTutType.SIDEQUEST_PART1SPEEDUP, 192 },
		{ IntroTutorialManager.ConditionalTutType.SIDEQUEST_PART1COLLECT, 193 },
		{ IntroTutorialManager.ConditionalTutType.SIDEQUEST_PART1END, 194 },
		{ IntroTutorialManager.ConditionalTutType.SIDEQUEST_PART2START, 195 },
		{ IntroTutorialManager.ConditionalTutType.SIDEQUEST_PART2END, 196 },
		{ IntroTutorialManager.ConditionalTutType.SIDEQUEST_FIRSTLOSS, 197 },
		{ IntroTutorialManager.ConditionalTutType.DRAFTDUNGEON_PART1START, 198 },
		{ IntroTutorialManager.ConditionalTutType.LOOT_TOKEN, 199 },
		{ IntroTutorialManager.ConditionalTutType.QUICK_LOOT, 200 },
		{ IntroTutorialManager.ConditionalTutType.SPEED_AND_AUTOPLAY, 202 }
	};

	/// <summary>
	/// Through checkpointKeys, checkpoint 2 corresponds to key 152 and checkpoint 6 to key 156.
	/// </summary>
	public static readonly int PRE_SKEIN_BATTLE_ONE_CHECKPOINT = 2;
	public static readonly int PRE_SKEIN_BATTLE_TWO_CHECKPOINT = 6;
	public static readonly int TUTORIAL_CENTAUR_KEY_ID = 213;
	public static readonly int TUTORIAL_SAP_STUMBLER_KEY_ID = 201;
	public static readonly string HARD_MODE_TUTORIAL_BATTLE_PROPERTY = "hard mode tutorial battle id";
	public static readonly string QUICK_LOOT_TUTORIAL_BATTLE_PROPERTY = "quick loot tutorial battle id";
	public static readonly string SPEED_AND_AUTOPLAY_TUTORIAL_BATTLE_PROPERTY = "speed and auto play tutorial battle id";
	public static int KEY_TUTORIAL_END_1 = 999;
	/// <summary>
	/// Starts as null. Each field below is static, so its value is shared by every instance and
	/// outlives scene changes.
	/// </summary>
	public static IntroTutorialManager Instance = null;
	public static bool devSkip = false;
	public static int checkpointsCleared = 0;
	public static bool isTutorial = false;
	public static bool freeMapControl = false;
	public static bool isIntroBattle = false;
	public static bool isIntroBattleReady = false;
	public static bool missionSelected = false;
	public static List<int> availableClasses = new List<int> { 73, 125 };
	public static List<StoryDB.BattleStory> queuedBattleStories = new List<StoryDB.BattleStory>();
	public static bool isShowingLevelUp = false;
	public static bool blockCharacterSelection = false;
	public static int lockSelectionClassID = -10;
	public static bool tutorialStepPetUpgraded = false;
	public static bool pendingConditionalCheck = false;
	public static bool hideAutoSkillDescription = false;
	public static bool tutorialTrueStrike = false;

	/// <summary>
	/// Types without a mapped key return early, as do types the user already holds the key for.
	/// Otherwise the key is sent to the server first and then added locally with a value of 1.
	/// </summary>
	public static void AddTutorialKey(IntroTutorialManager.ConditionalTutType tutType)
	{
		if (!IntroTutorialManager.conditionalTutDoneKeys.ContainsKey(tutType))
		{
			return;
		}
		if (IntroTutorialManager.UserHasConditionalCompletionKey(tutType))
		{
			return;
		}
		ServerManager.Instance.SendMSG_addKey(IntroTutorialManager.conditionalTutDoneKeys[tutType], false);
		BlitzHelper.currentUser.keys.Add(IntroTutorialManager.conditionalTutDoneKeys[tutType], 1);
	}

	/// <summary>
	/// The text is assigned as given, without the localization that CreateGlowAndArrowHighlight
	/// applies. PointAt hides this box, so call this method after PointAt when both are needed.
	/// </summary>
	private void PointText(string text, Vector2 textBoxPosition)
	{
		this.overlay.arrowGeneralTextBox.gameObject.SetActive(true);
		this.overlay.arrowGeneralTextBox.anchoredPosition = textBoxPosition;
		this.overlay.arrowGeneralText.text = text;
	}

	/// <summary>
	/// Turns on the arrow and hides its text box.
	/// </summary>
	private void PointAt(RectTransform rectTransform, Vector2 offset, Vector3 scale)
	{
		this.overlay.arrowGeneral.gameObject.SetActive(true);
		this.overlay.arrowGeneralTextBox.gameObject.SetActive(false);

		// Zero anchors measure the position from the parent's bottom-left corner. A pivot of (0.5,
		// 0) puts the arrow's bottom-center on that point.
		this.overlay.arrowGeneral.anchorMin = Vector3.zero;
		this.overlay.arrowGeneral.anchorMax = Vector3.zero;
		this.overlay.arrowGeneral.pivot = new Vector2(0.5f, 0f);
		// Dividing the screen-pixel center by the canvas scale converts it to canvas units. For
		// example, a target center of (800, 400) pixels at scale 2 becomes (400, 200), and an
		// offset of (0, 50) then gives (400, 250).
		this.overlay.arrowGeneral.anchoredPosition = Core.Util.ScreenRectForRectTransform(rectTransform).center / Core.Util.GetCanvasScale(this.overlay.arrowGeneral) + offset;
		this.overlay.arrowGeneral.localScale = scale;
	}

	/// <summary>
	/// Removes any earlier glow and hides the arrow first, so a call with no arrowData leaves only
	/// the new glow, if any, showing.
	/// </summary>
	private void CreateGlowAndArrowHighlight(bool showGlow, GameObject targetGo, Vector2 glowAnchorMin, Vector2 glowAnchorMax, Vector2 glowAnchorPivot, Vector2 glowAnchorPos, Vector2 glowLocalScale, TipArrowData arrowData = null, bool parentToParent = true)
	{
		if (this.glowTest != null)
		{
			UnityEngine.Object.Destroy(this.glowTest);
			this.glowTest = null;
		}
		this.overlay.arrowGeneral.gameObject.SetActive(false);
		if (targetGo != null)
		{
			RectTransform targetRect = targetGo.GetComponent<RectTransform>();
			// A glow is added only when showGlow is set and the target has a RectTransform. A null
			// target still allows the arrow to be placed.
			if (showGlow && targetRect != null)
			{
				// By default the glow becomes a sibling of the target. With parentToParent false
				// it becomes a child of the target.
				Transform parent = parentToParent ? targetGo.transform.parent : targetGo.transform;
				if (this.glowTest == null)
				{
					this.glowTest = UnityEngine.Object.Instantiate<GameObject>(this.buttonGlowPrefab2, parent, false);
				}
				else
				{
					this.glowTest.transform.SetParent(parent, false);
				}
				RectTransform glowRect = this.glowTest.GetComponent<RectTransform>();
				// UI draws children in sibling order, so the first sibling renders behind the
				// target and the other children.
				this.glowTest.transform.SetAsFirstSibling();
				this.glowTest.name = "tutorialGlow";
				glowRect.anchorMin = glowAnchorMin;
				glowRect.anchorMax = glowAnchorMax;
				glowRect.pivot = glowAnchorPivot;
				glowRect.anchoredPosition = glowAnchorPos;
				glowRect.localScale = glowLocalScale;
				this.glowTest.SetActive(true);
			}
		}
		if (arrowData != null)
		{
			this.overlay.arrowGeneral.anchoredPosition = arrowData.arrowAnchorPos;
			this.overlay.arrowGeneral.anchorMin = arrowData.arrowAnchorMin;
			this.overlay.arrowGeneral.anchorMax = arrowData.arrowAnchorMax;
			this.overlay.arrowGeneral.pivot = arrowData.arrowAnchorPivot;
			this.overlay.arrowGeneral.anchoredPosition = arrowData.arrowAnchorPos;
			// Resets the arrow to its normal scale, undoing any scale left by PointAt.
			this.overlay.arrowGeneral.localScale = Vector2.one;
			this.overlay.arrowGeneral.gameObject.SetActive(true);
			if (!arrowData.arrowText.IsEmpty())
			{
				LocUtil.LocalizeAndAssignText(this.overlay.arrowGeneralText, arrowData.arrowText);
				// A zero vector means "use the default" of (0, 63). Because of this, the text box
				// cannot be placed at exactly (0, 0).
				this.overlay.arrowGeneralTextBox.anchoredPosition = (arrowData.arrowTextAnchoredPos != default(Vector2)) ? arrowData.arrowTextAnchoredPos : new Vector2(0f, 63f);
				this.overlay.arrowGeneralTextBox.gameObject.SetActive(true);
			}
			else
			{
				this.overlay.arrowGeneralTextBox.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Enables the UI state and records it in stepUIStatesToDisable. A state is recorded only once,
	/// even if it is enabled for a step more than once.
	/// </summary>
	private void UIStateHelper_SetActiveForStep(UITutorialType uiType)
	{
		Singleton<UITutorialStateManager>.Instance.SetEnabled(uiType, true, true);
		if (!this.stepUIStatesToDisable.Contains(uiType))
		{
			this.stepUIStatesToDisable.Add(uiType);
		}
	}

	/// <summary>
	/// Hides every village top-bar element and disables every UITutorialType value.
	/// </summary>
	private void UIStateHelper_SetAllTutorialStartState()
	{
		if (VillageManager.Instance != null)
		{
			VillageManager.Instance.SetTopVisible(false, false, false, false, false, false, false, false, false, false, ReadoutEvent.ReadoutCategory.defaulted);
		}
		foreach (UITutorialType stateType in Enum.GetValues(typeof(UITutorialType)))
		{
			Singleton<UITutorialStateManager>.Instance.SetEnabled(stateType, false, true);
		}
	}

	public void DEVUIStateHelper_SetAllTutorialEndState()
	{
		// Development aid that shows the locked tutorial UI and then the fully unlocked UI.
		base.StartCoroutine(DevShowTutorialStartThenEndState());
	}

	IEnumerator DevShowTutorialStartThenEndState() {
		isTutorial = true;
		UIStateHelper_SetAllTutorialStartState();
		// WaitForSeconds uses scaled time, so the four-second pause stretches if the time scale is
		// lowered.
		yield return new WaitForSeconds(4f);
		UIStateHelper_SetAllTutorialEndState();
		isTutorial = false;
		yield return null;
	}

	private void UIStateHelper_SetAllTutorialEndState()
	{
		// Enables every UITutorialType value, the reverse of
		// UIStateHelper_SetAllTutorialStartState.
		foreach (UITutorialType stateType in Enum.GetValues(typeof(UITutorialType)))
		{
			Singleton<UITutorialStateManager>.Instance.SetEnabled(stateType, true, true);
		}
		if (VillageManager.Instance != null)
		{
			// The top bar stays hidden while a menu_Pvp is open. Even then, only the first seven
			// top-bar elements are shown.
			if (VillageManager.TryGetMenu<menu_Pvp>() == null)
			{
				VillageManager.Instance.SetTopVisible(true, true, true, true, true, true, true, false,false,false, ReadoutEvent.ReadoutCategory.defaulted);
			}
			VillageManager.Instance.m_ButtonStore.interactable = true;
			VillageManager.Instance.m_TrackingBadgeList.SetReadyToTrack();
		}
		// Subscribers are notified after the UI is unlocked, so they see the end state.
		if (OnTutorialEnd != null)
		{
			OnTutorialEnd();
		}
	}

	private void CombatHelper_DisableHeroCrits()
	{
		// Flags only the heroes present when this is called. Heroes added later can still crit.
		foreach (BattleCharacter battleCharacter in BattleManager.Instance().characterManager.heroes.Values)
		{
			battleCharacter.tutorialCantCrit = true;
		}
	}

	private void CombatHelper_SetForcedHeroFriendshipChance(float val)
	{
		// This is a static value, so it stays in effect after the battle until something
		// overwrites it.
		SpecialMoveStarter.tutorialFriendComboForceVal = val;
	}

	private bool CombatHelper_IsBattleScene()
	{
		return GameStateManager.GetGameState() == GameState.Battle;
	}

	private bool UserHasPet()
	{
		// Returns true at the first unit with an active pet. If the user has no units, it returns
		// false.
		foreach (Character character in BlitzHelper.currentUser.units.Values)
		{
			if (character.activePet != null)
			{
				return true;
			}
		}

		return false;
	}
}
