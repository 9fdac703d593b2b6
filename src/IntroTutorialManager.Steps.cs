/*
 * Runs one step of a data-driven tutorial as a Unity coroutine. DoTutorialStep first applies the
 * settings every step shares, then switches on step.type and yields until that step's condition is
 * met, such as a menu opening, a button press, a story popup closing or a battle ending. Most
 * steps poll singletons such as VillageManager, BattleManager, PopupManager and GameStateManager
 * once per frame with yield return null. Others subscribe to events or wrap callbacks and
 * unsubscribe once their flag is raised. Steps share state through fields of this partial class:
 * glowTest for the current highlight, shouldFadeIn and queuedFadeInDuration handed from
 * introBattle to the next prefab screen, queuedBattleStories filled by queue_battle_speech and
 * stamped by battle, and the checkpoint counters. Several steps depend on what an earlier step
 * left open, enabled or queued; the side quest steps, for example, read menu_SideQuests without
 * waiting for it to open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using DB;
using I2.Loc;
using Spine.Unity;
using UnityEngine;

public partial class IntroTutorialManager : MonoBehaviour
{
	/// <summary>
	/// Coroutine for a single step, so the caller must start it with StartCoroutine or yield on it.
	/// It returns once the step's wait condition is met. Some branches end it early with yield
	/// break when a menu, item or slot they need is missing, and the rest of that branch then does
	/// not run. Type strings it does not know fall to the default branch and are only logged.
	/// </summary>
	IEnumerator DoTutorialStep(TutorialStepData step)
	{
		Debug.Log("IntroTutorialManager.DoTutorialStep() " + step.name + " " + step.type);

		// Kept as text so the last step that began can be seen while debugging, even if the
		// coroutine stalls in one of the wait loops below.
		this.debugMostRecentStep = $"{step.name} {step.type}";

		// Applied before the switch, so every step type sets whether the overlay uses the safe
		// zone, including types that finish at once.
		overlay.SetUseSafeZone(step.useSafeZone);

		// A null list leaves the buttons allowed by an earlier step in force, so a step changes
		// input only when its data lists buttons. Several branches below call SetAllowedButtons
		// again with a one-button array.
		if (step.allowedUIButtons != null)
		{
			overlay.SetAllowedButtons(step.allowedUIButtons);
		}

		// Each listed UI type is enabled before the step-specific work, so a branch can rely on
		// those controls already being active. Nothing here disables types that earlier steps
		// enabled.
		if (step.enabledUITypes != null)
		{
			for (int i = 0; i < step.enabledUITypes.Length; ++i)
			{
				UITutorialStateManager.Instance.SetEnabled(step.enabledUITypes[i], true, true);
			}
		}

		switch (step.type)
		{
			case "preventSleepTimeout":
				{
					// Keeps the screen on during the intro.
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
					Debug.Log("Sleep Timeout Disabled");
					break;
				}
			case "reenableSleepTimeout":
				{
					// Hands the screen timeout back to the device setting.
					Screen.sleepTimeout = SleepTimeout.SystemSetting;
					Debug.Log("Sleep Timeout Re-enabled");
					break;
				}
			case "enterCheckpoint":
				{
					// checkpointsCleared counts every enterCheckpoint step run in this session,
					// while savedIntroProgress holds how far the player got before. A key is given
					// only past saved progress: with savedIntroProgress 2, the first two
					// checkpoints give nothing and the third calls GiveCheckpointKey(3).
					checkpointsCleared++;
					if (savedIntroProgress < checkpointsCleared)
					{
						GiveCheckpointKey(checkpointsCleared);
					}
					inCheckpoint = true;
					break;
				}
			case "leaveCheckpoint":
				{
					inCheckpoint = false;

					if (background != null && background.activeInHierarchy)
					{
						background.SetActive(false);
					}

					// This runs only when resuming exactly at the saved checkpoint and past the
					// first one. The black cover is then hidden if it is more than half opaque,
					// for example alpha 1 after a blackout. At checkpoint 1, or past saved
					// progress, the cover is left as it is.
					if (checkpointsCleared > 1 && savedIntroProgress == checkpointsCleared)
					{
						if (overlay.blackCover.color.a > 0.5f)
						{
							overlay.blackCover.gameObject.SetActive(false);
						}
					}
					break;
				}
			case "selectUserName":
				{
					subMenu_AccountName nameMenu = null;
					// nameSelected is reassigned on every poll. The hidden bars come back only
					// through the branch that sees it true.
					bool nameSelected = false;
					// The top bar and bottom bar are hidden while the name menu is open. They are
					// restored only once a name is selected and the menu has closed.
					VillageManager.Instance.SetTopVisible(false, true, true, true, true, true, true, false, false, false);
					VillageManager.Instance.SetBottomVisible(false);
					// The callback runs once the menu exists. If the menu or its sub-menu is
					// missing it returns without setting the CREATE state, but the wait below
					// still only checks whether the menu is open.
					VillageManager.Instance.OpenMenu<menu_AccountName>(VillageManager.MenuType.Menu_AccountName, (menu) =>
					{
						if (menu == null || menu.m_SubMenu == null)
						{
							return;
						}
						nameMenu = (subMenu_AccountName)menu.m_SubMenu;
						nameMenu.SetState(subMenu_AccountName.NameState.CREATE);
					});
					// Polls once per frame. The name counts as selected as soon as the account
					// name menu is no longer open, however it was closed, and only then are the
					// top and bottom bars shown again.
					while (true)
					{
						nameSelected = !VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_AccountName);
						if (nameSelected)
						{
							VillageManager.Instance.SetTopVisible(true, true, true, true, true, true, true, false, false, false);
							VillageManager.Instance.SetBottomVisible(true);
							break;
						}
						else
						{
							yield return null;
						}
					}
					break;
				}
			case "prefab screen":
				{
					// Setup needs the prefab's asset bundle, so the step blocks until the bundle
					// is loaded. There is no timeout.
					while (!DMBundleUtil.IsAssetsBundleLoaded(step.prefab))
					{
						yield return null;
					}

					// m_wasStepSkipped still holds the previous prefab screen's result at this
					// point, because it is reset only further down. The audio state therefore
					// learns whether the screen before this one was skipped.
					AudioManager.Instance.SetGameState(AudioManager.GameState.INTRO, step.prefab.ToLower(), m_wasStepSkipped);
					tutorialPrefabScreen.Setup(step.prefab, step.prefabScale, step.texts, step.prefabTimescale);
					tutorialPrefabScreen.gameObject.SetActive(true);

					// Labels live only as long as this screen and are destroyed after the wait.
					// Entries destroyed elsewhere in the meantime are passed over by the null
					// check.
					List<UITutorialLabel> labels = new List<UITutorialLabel>();
					if (step.labels != null)
					{
						foreach (TutorialLabelData labelData in step.labels)
						{
							labels.Add(UITutorialLabel.StartTutorialLabel(overlay.labelPrefab, overlay.m_FullscreenParent, labelData));
						}
					}

					overlay.blackCover.gameObject.SetActive(false);
					// Only the clearLoad special action hides the big loading screen here; other
					// prefab screens leave it as it is.
					if (step.specialAction == "clearLoad")
					{
						LoadingManager.Instance.HideBigLoad(false);
					}
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_ButtonSummonHitbox, false, false);

					// introBattle sets shouldFadeIn when it fades to black. The first prefab
					// screen after it uses up the flag and fades the cover back in over
					// queuedFadeInDuration before its timed wait starts.
					if (shouldFadeIn)
					{
						shouldFadeIn = false;
						overlay.blackCover.gameObject.SetActive(true);
						yield return overlay.FadeOverlay(0.0f, queuedFadeInDuration);
					}

					// The elapsed time is compared with the scaled duration to tell a skip from a
					// full wait. With duration 4 and timescale 1.5 the wait is 6 seconds; if the
					// player skips at 3 seconds, 3 < 6 and m_wasStepSkipped becomes true.
					// nonSkipableDuration is scaled the same way.
					float stepStartTime = Time.time;
					m_wasStepSkipped = false;
					yield return this.SkippableWait(step.duration * TutorialData.Instance.timescale, step.nonSkipableDuration * TutorialData.Instance.timescale);
					if (Time.time - stepStartTime < step.duration * TutorialData.Instance.timescale)
					{
						m_wasStepSkipped = true;
					}

					foreach (UITutorialLabel label in labels)
					{
						if (label != null)
						{
							UnityEngine.Object.Destroy(label.gameObject);
						}
					}

					// With blackoutAfter the screen stays black for the next step, for example a
					// transition that fades it back in. Otherwise the cover is hidden.
					if (step.blackoutAfter)
					{
						overlay.SetOverlayBlack();
						overlay.blackCover.gameObject.SetActive(true);
					}
					else
					{
						overlay.blackCover.gameObject.SetActive(false);
					}
					break;
				}
			case "transition":
				{
					// When the overlay object is inactive, the cover is switched on and forced
					// black first, so FadeOverlay has a black cover to fade out from.
					if (!overlay.gameObject.activeSelf)
					{
						overlay.blackCover.gameObject.SetActive(true);
						overlay.SetOverlayBlack();
					}
					tutorialPrefabScreen.gameObject.SetActive(false);
					if (sceneCam == null)
					{
						// Camera.main is cached in sceneCam the first time a step needs it.
						// introBattle and load_battle use the same cached camera.
						sceneCam = Camera.main;
					}
					sceneCam.enabled = false;
					sceneCam.enabled = true;
					tutorialPrefabScreen.gameObject.SetActive(false);
					background.SetActive(false);
					// Fades the cover to zero over half the step duration. With duration 2 and
					// timescale 1 the fade takes 1 second, and the cover object is then switched
					// off.
					yield return overlay.FadeOverlay(0.0f, step.duration * 0.5f * TutorialData.Instance.timescale);
					overlay.blackCover.gameObject.SetActive(false);
					break;
				}
			case "load_battle":
				{
					tutorialPrefabScreen.gameObject.SetActive(false);

					// The battle is ready once a BattleManager exists and reports loading
					// complete. The loading screen is shown only if the first check fails, so a
					// battle that is already loaded starts without it.
					Func<bool> isReady = delegate(){ return BattleManager.Instance() != null && BattleManager.Instance().loadingComplete; };
					if (!isReady())
					{
						LoadingManager.Instance.ShowBigLoad();
					}

					while (!isReady())
					{
						yield return null;
					}

					if (sceneCam == null)
					{
						sceneCam = Camera.main;
					}
					sceneCam.enabled = true;
					break;
				}
			case "introBattle":
				{
					// These static flags stay set for the intro battle. blockCharacterSelection
					// keeps the player from selecting characters until the first tap prompt below.
					IntroTutorialManager.isIntroBattle = true;
					IntroTutorialManager.isIntroBattleReady = true;
					tutorialPrefabScreen.UnloadTextures();
					IntroTutorialManager.blockCharacterSelection = true;
					overlay.blackCover.gameObject.SetActive(false);
					LoadingManager.Instance.HideBigLoad(false);
					// skipClicked is reset here and set by the listener added below. It is checked
					// at several points to shorten the scripted parts once the player presses
					// skip.
					skipClicked = false;
					// Every CanvasRenderer under the skip button gets alpha 0, so the button is
					// not drawn. The object itself stays active, so the click listener added next
					// keeps working.
					overlay.skipButton.transform.ApplyRecursively(delegate(Transform t)
					{
						t.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
					});
					overlay.skipButton.onClick.AddListener(delegate
					{
						skipClicked = true;
					});
					// If skip was pressed before wave 1 arrived, the extra one-second pause is
					// dropped.
					yield return this.WaitForBattleWave(1);

					if (!skipClicked)
					{
						yield return new WaitForSeconds(1f);
					}

					overlay.tapToAttack.SetActive(true);
					ZoopAnimation.StartZoop(overlay.zoopTapToAttack.gameObject);
					bool firstTap = false;

					// Tapping an enemy sets firstTap, and tapping a hero sets it back to false, so
					// the loop ends only when an enemy tap is seen at a frame check. Character
					// selection is unblocked just before the wait so the tap can happen.
					BattleManager.characterTapped characterTapped = delegate(BattleCharacter target)
					{
						firstTap = !target.isHeroTeam;
					};
					BattleManager.onCharacterTapped += characterTapped;
					IntroTutorialManager.blockCharacterSelection = false;
					while (!firstTap)
					{
						yield return null;
					}
					// The handler is removed as soon as the tap is seen, so it cannot affect later
					// steps. The battle-over handler follows the same pattern at the end.
					BattleManager.onCharacterTapped -= characterTapped;

					overlay.tapToAttack.SetActive(false);

					bool battleOver = false;
					// Subscribed before the optional wave-2 guidance, so a battle that ends during
					// that guidance still sets battleOver.
					BattleManager.battleOver battleOverHandler = delegate
					{
						battleOver = true;
					};
					BattleManager.onBattleOver += battleOverHandler;

					overlay.tapToAttack.SetActive(false);

					// The skill walkthrough for wave 2 runs only if skip was not pressed before
					// it. A skip pressed during its waits still breaks the selection loop and the
					// battle-over wait early.
					if (!skipClicked)
					{
						IntroTutorialManager.blockCharacterSelection = true;
						yield return this.WaitForBattleWave(2);
						yield return new WaitForSeconds(0.5f);

						overlay.SelectEnemiesArrows.SetActive(true);
						bool enemyTapped = false;
						characterTapped = delegate(BattleCharacter target)
						{
							enemyTapped = !target.isHeroTeam;
						};
						BattleManager.onCharacterTapped += characterTapped;
						// Skill button 0 is disabled here and again every frame in the loop below,
						// so only skill 1 can be chosen during the walkthrough. It is enabled
						// again once the walkthrough ends.
						BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[0].interactable = false;
						IntroTutorialManager.blockCharacterSelection = false;

						if (!skipClicked)
						{
							CreateGlowAndArrowHighlight(true, BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[1].mIconMask.gameObject,
								new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0, -3),
								new Vector3(1.066f, 0.973f, 1), null, true);

							if (BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[0] != null)
							{
								BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[0].interactable = false;
								if (BattleUIManager.Instance().skillSelectionPanel.mSelectionIndicator != null)
									BattleUIManager.Instance().skillSelectionPanel.mSelectionIndicator.gameObject.SetActive(false);
							}

							BattleUIManager.Instance().tutorialSkillSelect(1);
							BattleUIManager.Instance().skillSelectionPanel.tutorialSkillSelected = false;

							// Ends when the panel reports the tutorial skill selected or when skip
							// is pressed. An enemy tap sets that flag directly, so the next check
							// exits.
							while (!BattleUIManager.Instance().skillSelectionPanel.tutorialSkillSelected && !skipClicked)
							{
								BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[0].interactable = false;
								if (enemyTapped)
								{
									BattleUIManager.Instance().skillSelectionPanel.tutorialSkillSelected = true;
								}

								yield return null;
							}
							// glowTest is the highlight made by CreateGlowAndArrowHighlight above.
							// It is destroyed once the walkthrough ends.
							if (glowTest != null)
							{
								UnityEngine.Object.Destroy(glowTest);
							}
						}

						BattleManager.onCharacterTapped -= characterTapped;
						overlay.SelectEnemiesArrows.SetActive(false);
						IntroTutorialManager.blockCharacterSelection = false;
						BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[0].interactable = true;
					}

					// Waits for the battle to end, or for skip to be pressed. Either way the rest
					// of the step runs, so a skipped battle also fades out and starts the village
					// load.
					while (!battleOver && !skipClicked)
					{
						yield return null;
					}

					BattleManager.onBattleOver -= battleOverHandler;

					overlay.blackCover.gameObject.SetActive(true);
					// The fade to black and the queued fade-in each take half the step duration.
					// With duration 3 and timescale 1 this fade lasts 1.5 seconds, and
					// queuedFadeInDuration is set to 1.5 for the next prefab screen step.
					yield return overlay.FadeOverlay(1f, step.duration * 0.5f * TutorialData.Instance.timescale);

					tutorialPrefabScreen.gameObject.SetActive(true);
					background.SetActive(true);
					overlay.skipButton.transform.ApplyRecursively(delegate(Transform t)
					{
						t.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
					});
					overlay.skipButton.gameObject.SetActive(false);
					// The scene camera is turned off while the prefab screen and background are
					// shown again over it.
					sceneCam.enabled = false;
					shouldFadeIn = true;
					queuedFadeInDuration = step.duration * 0.5f * TutorialData.Instance.timescale;
					IntroTutorialManager.blockCharacterSelection = false;
					// LoadVillage runs as a separate coroutine and is not waited on here. The
					// waitForVillage step is the one that blocks until the village is ready.
					this.StartCoroutine(this.LoadVillage());
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Combat_HeroInfo, true, false);

					// Outside simulation mode this waits until the intro asset bundle is no longer
					// loaded. In simulation mode the condition is false at once and the step ends.
					while (!MenusABM.Get().IsSimulationMode() && MenusABM.Get().IsAssetBundleLoaded("intro"))
						yield return null;
					break;
				}
			case "waitForVillage":
				{
					// The big loading screen is shown only when the village is not ready and the
					// game is not in battle state. The two loops then wait, in that order, for the
					// Village game state and for a ready VillageManager, with no timeout.
					if (VillageManager.Instance == null || !VillageManager.Instance.IsReady())
					{
						if (GameStateManager.GetGameState() != GameState.Battle)
						{
							LoadingManager.Instance.ShowBigLoad();
						}
					}

					while (GameStateManager.GetGameState() != GameState.Village)
					{
						yield return null;
					}

					while (VillageManager.Instance == null || !VillageManager.Instance.IsReady())
					{
						yield return null;
					}
					// Audio switches to the village state only after both waits have passed.
					AudioManager.Instance.SetGameState(AudioManager.GameState.VILLAGE, string.Empty, false);
					break;
				}
			case "waitForLevelUp":
				{
					// isShowingLevelUp is a static flag. The step waits until it clears and ends
					// at once if no level-up is showing.
					while (IntroTutorialManager.isShowingLevelUp)
					{
						yield return null;
					}
					break;
				}
			case "queue_battle_speech":
				{
					// Stories queued here are kept in a static list, and the battle step later
					// writes its battleID into each one. The other numeric constructor arguments
					// are passed as -1.
					IntroTutorialManager.queuedBattleStories.Add(new DB.StoryDB.BattleStory(-1, -1, step.storyGroup, step.storySpawnOn, -1, -1, step.story.ToArray()));
					break;
				}
			case "dragKey":
				{
					overlay.specialActionKey.SetActive(true);

					// The drag guidance runs only if the user holds at least one summon key.
					// Otherwise only the key overlay is shown.
					bool hasSummonKey = BlitzHelper.currentUser.GetItemCategoryCount(GSItem.Item_Type.SummonKeys) > 0;
					if (hasSummonKey)
					{
						menu_HeroSummoner summoner = null;
						// Polls once per frame until the summoner menu exists. It yields even
						// after a successful lookup, so the drag setup always starts at least one
						// frame later. There is no timeout.
						while (summoner == null)
						{
							summoner = VillageManager.TryGetMenu<menu_HeroSummoner>();
							yield return null;
						}

						summoner.DoTutorialWaitForDrag(true);

						Dictionary<int, int> keyID = new Dictionary<int, int>() {{ 201, 1 }};
						// While the drag tutorial runs, the step ends through yield break if the
						// summoner menu disappears or the user no longer has the items in keyID, a
						// count of 1 for ID 201. These exits end the whole coroutine, so the line
						// that hides specialActionKey is not reached on those paths.
						while (summoner != null && summoner.isDoingTutorialDrag)
						{
							if (VillageManager.TryGetMenu<menu_HeroSummoner>() == null)
							{
								yield break;
							}

							if (!BlitzHelper.currentUser.HasItems(keyID))
							{
								yield break;
							}

							yield return null;
						}

						overlay.specialActionKey.SetActive(false);
					}
					break;
				}
			case "dragKey2":
				{
					overlay.specialActionKey2.SetActive(true);

					// Unlike dragKey, this step finds the menu with GetMenu by type, checks no
					// items and has no early exit. It waits for the drag to finish however long
					// that takes.
					menu_HeroSummoner summoner = null;
					while (summoner == null)
					{
						summoner = VillageManager.Instance.GetMenu<menu_HeroSummoner>(VillageManager.MenuType.Menu_HeroSummoner);
						yield return null;
					}
					summoner.isTutorialCentuar = true;
					summoner.DoTutorialWaitForDrag(false);
					while (summoner.isDoingTutorialDrag)
					{
						yield return null;
					}

					overlay.specialActionKey2.SetActive(false);
					break;
				}
			case "speech":
				{
					// The story popup is not opened until any loading screen has finished.
					while (LoadingManager.Instance != null && LoadingManager.Instance.IsLoading())
					{
						yield return null;
					}

					tutorialPrefabScreen.gameObject.SetActive(false);
					DB.StoryDB.BattleStory battleStory = new DB.StoryDB.BattleStory(-1, -1, -1, -1, -1, -1, step.story.ToArray());
					// With no special action, the player closes the popup and its callback ends
					// the wait. With a special action, the popup is opened through the bool
					// overload, SpecialAction runs to completion, and the popup is then closed
					// from here.
					if (step.specialAction == null || step.specialAction == string.Empty)
					{
						bool storyCompleted = false;
						PopupManager.Instance().NewStoryPopup(battleStory, () => storyCompleted = true, step.hideBattleUI);
						while (!storyCompleted)
						{
							yield return null;
						}
					}
					else
					{
						PopupManager.Instance().NewStoryPopup(battleStory, true, step.hideBattleUI);
						yield return this.StartCoroutine(this.SpecialAction(step));
						PopupManager.Instance().CloseStoryPopup();
					}
					break;
				}
			case "WaitForFirstCutscene":
				{
					bool cutscenePlaying = false;
					// If no village world-map story is pending, the step finishes at once.
					// Otherwise it waits for the popup's completion callback.
					DB.StoryDB.BattleStory cutscene = DB.StoryDB.CheckForVillageStory(DB.StoryDB.storyType.villageWorldMap);
					if (cutscene != null)
					{
						cutscenePlaying = true;
						PopupManager.Instance().NewStoryPopup(cutscene, () => cutscenePlaying = false, true);
					}

					while (cutscenePlaying)
					{
						yield return null;
					}
					break;
				}
			case "giveFirstDefeatPotions":
				{
					// The defeat potions panel stays up for a fixed 3.3 seconds before it is
					// hidden and the server message is sent.
					overlay.specialActionDefeatPotions.SetActive(true);
					ZoopAnimation.StartZoop(overlay.zoopDefeatPotions.gameObject);
					yield return new WaitForSeconds(3.3f);
					overlay.specialActionDefeatPotions.SetActive(false);
					ServerManager.Instance.SendMSG_villageCraft(38, "tut first defeat", -10, null, 1);
					break;
				}
			case "waitForAction":
				{
					tutorialPrefabScreen.gameObject.SetActive(false);
					// Three glowFocus names also enable their matching UI type; any other name is
					// only looked up by GameObject name. An empty glowFocus skips all highlighting
					// and goes straight to SpecialAction.
					if (!string.IsNullOrEmpty(step.glowFocus))
					{
						if (step.glowFocus == "Butt_World")
						{
							this.UIStateHelper_SetActiveForStep(UITutorialType.Village_ButtonWorld);
						}
						if (step.glowFocus == "Heroes")
						{
							this.UIStateHelper_SetActiveForStep(UITutorialType.Village_ButtonHeroes);
						}
						if (step.glowFocus == "Butt_Shop")
						{
							this.UIStateHelper_SetActiveForStep(UITutorialType.Village_ButtonShop);
						}

						// GameObject.Find matches by name among active objects only, so the target
						// must be active when the step starts. A missing target is logged and the
						// step still runs SpecialAction.
						GameObject focus = GameObject.Find(step.glowFocus);
						if (focus != null)
						{
							overlay.arrowGeneralTextBox.gameObject.SetActive(false);
							CreateGlowAndArrowHighlight(true, focus, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(2.2f, -1.5f), new Vector2(0, -3), new Vector3(1.38f, 1.26f, 1), null, true);
							// The first call creates glowTest around the target, and each name's
							// second call, made with no target, shows step.tipArrowData. Heroes
							// and Butt_Shop shift the glow, Panel_ShopList scales it to zero so
							// only the arrow is seen, and Butt_World keeps the defaults. Other
							// found names get no tip arrow.
							RectTransform rectGlowTest = this.glowTest.GetComponent<RectTransform>();
							if (step.glowFocus == "Butt_World")
							{
								CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, step.tipArrowData, true);
							}
							else if (step.glowFocus == "Heroes")
							{
								rectGlowTest.anchoredPosition = new Vector2(-16, 20.7f);
								rectGlowTest.localScale = new Vector3(1.15f, 1.08f, 1);
								CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, step.tipArrowData, true);
							}
							else if (step.glowFocus == "Panel_ShopList")
							{
								rectGlowTest.localScale = new Vector3(0, 0);
								CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, step.tipArrowData, true);
							}
							else if (step.glowFocus == "Butt_Shop")
							{
								rectGlowTest.anchoredPosition = new Vector2(7.5f, -6.8f);
								CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, step.tipArrowData, true);
							}
							overlay.arrowGeneral.gameObject.SetActive(true);
						}
						else
						{
							Debug.LogError($"[TUTORIAL ERROR] Gameobject not found for tutorial step: {step.id} glowfocus object: {step.glowFocus}");
						}
					}
					// SpecialAction decides when the player has done the action. The glow and
					// arrow are removed only after it returns.
					yield return this.StartCoroutine(this.SpecialAction(step));
					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
						this.glowTest = null;
					}
					overlay.arrowGeneral.gameObject.SetActive(false);
					break;
				}
			case "summon":
				{
					menu_HeroSummoner summoner = null;
					// summonerTimer loses the frame time on each poll, so at 60 frames per second
					// the menu has about 180 frames to appear. On timeout the key overlay is
					// hidden and the coroutine ends, so the hero is neither summoned nor added to
					// availableClasses.
					float summonerTimer = 3.0f; // max wait time for summoner to appear
					while (summoner == null)
					{
						summoner = VillageManager.TryGetMenu<menu_HeroSummoner>();
						summonerTimer -= Time.deltaTime;

						if (summonerTimer < 0.0f)
						{
							overlay.specialActionKey.SetActive(false);
							yield break;
						}
						yield return null;
					}
					tutorialPrefabScreen.gameObject.SetActive(false);
					// A fixed 5-second wait follows the summon before the class is recorded in
					// availableClasses.
					summoner.SummonHero(step.character, step.heroPieceQuantity, string.Empty);
					yield return new WaitForSeconds(5);
					IntroTutorialManager.availableClasses.Add(step.character.classID);
					break;
				}
			case "summonReal":
				{
					Debug.LogWarning("summoning");
					// Waits, with no timeout, until the user owns a unit with class ID 41, then
					// waits step.duration seconds. Unlike most steps, this duration is not
					// multiplied by the TutorialData timescale.
					while (BlitzHelper.currentUser.GetUnitByClassID(41) == null)
					{
						yield return null;
					}
					yield return new WaitForSeconds(step.duration);
					break;
				}
			case "WaitForSummonerClose":
				{
					subMenu_SummonResult summonResult = null;
					// Looks for the summon result for at most about 0.5 seconds. If none appears,
					// summonResult stays null and the next loop ends at once, so the summoner is
					// closed straight away.
					float maxWaitTime = 0.5f;
					while (summonResult == null && maxWaitTime >= 0)
					{
						summonResult = UnityEngine.Object.FindObjectOfType<subMenu_SummonResult>();
						maxWaitTime -= Time.deltaTime;
						yield return null;
					}

					this.UIStateHelper_SetActiveForStep(UITutorialType.Back_Button);
					while (summonResult != null && summonResult.gameObject.activeInHierarchy)
					{
						yield return null;
					}

					// The summoner menu is closed and its hitbox type disabled after the result
					// screen goes away. The hitbox stays off until a later step enables it.
					VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_HeroSummoner);
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_ButtonSummonHitbox, false, false);
					break;
				}
			case "leaveSummoner":
				{
					tutorialPrefabScreen.gameObject.SetActive(false);
					VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_HeroSummoner);
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_ButtonSummonHitbox, false, false);
					// The leave steps close their menu first, then wait a scaled time that the
					// player can skip at any point, since the part that cannot be skipped is 0.
					yield return this.SkippableWait(step.duration * TutorialData.Instance.timescale, 0f);
					break;
				}
			case "leaveMap":
				{
					tutorialPrefabScreen.gameObject.SetActive(false);
					VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_Map);
					yield return this.SkippableWait(step.duration * TutorialData.Instance.timescale, 0f);
					break;
				}
			case "leaveHeroCollection":
				{
					tutorialPrefabScreen.gameObject.SetActive(false);
					PopupManager.Instance().CloseStoryPopup();
					VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_HeroCollection);
					yield return this.SkippableWait(step.duration * TutorialData.Instance.timescale, 0f);
					break;
				}
			case "battle":
				{
					// The big loading screen is shown through the overload taking null and -1. The
					// step waits for its fade before hiding the prefab screen, story popup and
					// background underneath it.
					LoadingManager.Instance.ShowBigLoad(null, -1f);
					while (LoadingManager.Instance.isFading)
					{
						yield return null;
					}

					tutorialPrefabScreen.gameObject.SetActive(false);
					PopupManager.Instance().CloseStoryPopup();
					background.SetActive(false);
					// BattleInitData is static setup for the coming battle. It is filled
					// completely here before EnterBattle is called below.
					BattleInitData.map = MapDB.getMap(step.mapID);
					BattleInitData.SetBattleID(step.battleID);
					DB.BattleDB.BattleDBItem battle = DB.BattleDB.GetAllBattles()[step.battleID];
					BattleInitData.levelName = battle.localizedDisplayName;
					BattleInitData.areaName = DB.BattleDB.s_BattleZones[battle.zoneID].localizedName;
					// Every story queued by queue_battle_speech is stamped with this battle's ID.
					// The list is not cleared here.
					foreach (DB.StoryDB.BattleStory bStory in queuedBattleStories)
					{
						bStory.battleID = step.battleID;
					}

					// With useHeroPicker, the heroes already in BattleInitData are filtered down
					// to the step's class IDs. Otherwise the team is built from the user's owned
					// units whose class ID is listed. In both cases heroes whose class is not in
					// stepSummonedHero are left out.
					if (step.useHeroPicker)
					{
						BattleInitData.heroes = BattleInitData.heroes.Where((character) => step.stepSummonedHero.Contains(character.classID)).ToList();
					}
					else
					{
						var summonedHeroes = BlitzHelper.currentUser.units.Values.Where((character) => step.stepSummonedHero.Contains(character.classID));
						BattleInitData.heroes = summonedHeroes.ToList();
					}

					// One enemy array is added per entry returned by GetBattleEnemies, in the
					// dictionary's enumeration order.
					List<Character[]> enemies = new List<Character[]>();
					foreach (KeyValuePair<int, List<Character>> enemy in GSBattleEnemy.GetBattleEnemies(step.battleID))
					{
						enemies.Add(enemy.Value.ToArray());
					}
					BattleInitData.enemies = enemies;

					//use the bought heroes to make sure analytics of the levelup work as expected in the tutorial
					int fakeUnitID = 0;
					// Each hero takes the unit ID of an owned unit of the same class. Heroes with
					// no owned match get IDs counting down from 0: the first gets 0, the next -1,
					// then -2.
					foreach (Character hero in BattleInitData.heroes)
					{
						bool unitFound = false;
						foreach (var ownedUnit in BlitzHelper.currentUser.units)
						{
							if (hero.classID == ownedUnit.Value.classID)
							{
								hero.unitID = ownedUnit.Key;
								unitFound = true;
								continue;
							}
						}
						if (!unitFound)
						{
							hero.unitID = fakeUnitID--;
						}
					}

					// Auto battle is switched off in saved preferences before the battle is
					// entered.
					PlayerPrefs.SetInt(menu_BattleOptions.GAME_AUTOBATTLE_KEY, 0);
					// EnterBattle is called only when the game is not already in battle. In both
					// cases the step then waits for PreBattleClearManager to report done.
					if (GameStateManager.GetGameState() != GameState.Battle)
					{
						PreBattleClearManager.Instance.EnterBattle();
					}

					while (!PreBattleClearManager.Instance.IsDone())
					{
						yield return null;
					}

					// The base time scale is reset to 1 for the tutorial battle.
					Core.TimeScaleManager.SetBaseTimeScale(1.0f);

					// delayStart holds back the enemies when the step's special action is
					// delayEnemies. A later startWave step sets it back to false.
					BattleManager.Instance().delayStart = step.specialAction == "delayEnemies";
					BattleManager.Instance().isTutorialBattle = true;
					// Battles 105, 106, 107 and 203 get scripted sequences; any other ID goes
					// straight to the battle-over wait at the end. Most wait loops in these
					// scripts also break when CombatHelper_IsBattleScene returns false, so leaving
					// the battle does not hold them.
					if (battle.ID == 105)
					{
						// Dialogue is off while the battle is authenticated and the skill panel
						// appears. It is switched back on after the optional class 33 prompt.
						DialogueManager.s_Enabled = false;
						BattleStart.BattleStartAuthentication(step.battleID, BattleInitData.heroes.Select(c => c.unitID).ToList(), null, null);
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || BattleUIManager.Instance().skillSelectionPanel.isActiveAndEnabled)
							{
								break;
							}
							yield return null;
						}
						this.CombatHelper_DisableHeroCrits();
						this.CombatHelper_SetForcedHeroFriendshipChance(0.0f);
						const int targetClass = 33;
						// The property dialog and focus appear only when the enemy team contains
						// class 33. They stay until a release of mouse button 0 is seen, with no
						// scene check.
						if (BattleManager.Instance().GetEnemyTeam().Any(bc => bc.character.classID == targetClass))
						{
							this.overlay.Focus(new Vector2(295, 168), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector3(0.5f, 0.5f, 1));
							this.overlay.ShowSpecialActionPropertyDialog(true, false);
							while (!Input.GetMouseButtonUp(0))
							{
								yield return null;
							}
							this.overlay.ShowSpecialActionPropertyDialog(false, false);
							this.overlay.HideFocus();
						}
						DialogueManager.s_Enabled = true;
						// The script then waits in turn for wave 2, a short pause, no active
						// popup, the turn of the class 183 character, and currentWave of at least
						// 1, checking each once per frame.
						yield return this.WaitForBattleWave(2);
						yield return new WaitForSeconds(0.2f);
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || !PopupManager.Instance().IsPopupActive())
							{
								break;
							}
							yield return null;
						}
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || BattleManager.Instance().characterTurnManager.activeCharacter.character.classID == 183)
							{
								break;
							}
							yield return null;
						}
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || BattleManager.Instance().currentWave >= 1)
							{
								break;
							}
							Debug.LogWarning("starting group: " + BattleManager.Instance().currentWave);
							yield return null;
						}
						yield return new WaitForSeconds(0.1f);
						// overlayButtonPressed is cleared before the button is shown, so an
						// earlier press cannot end this wait. tutorialTrueStrike is raised only
						// after a new press.
						this.overlay.overlayButtonPressed = false;
						this.overlay.overlayButton.gameObject.SetActive(true);
						this.overlay.ShowSpecialActionPropertyDialog(false, true);
						this.overlay.Focus(new Vector2(296, 170), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector3(0.5f, 0.5f, 1));
						while (!this.overlay.overlayButtonPressed)
						{
							yield return null;
						}
						this.overlay.ShowSpecialActionPropertyDialog(false, false);
						this.overlay.HideFocus();
						this.overlay.overlayButton.gameObject.SetActive(false);
						IntroTutorialManager.tutorialTrueStrike = true;
						// Waits for the class 183 character's turn to pass before falling through
						// to the battle-over wait.
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || BattleManager.Instance().characterTurnManager.activeCharacter.character.classID != 183)
							{
								break;
							}
							yield return null;
						}
						Debug.LogWarning("step ended");
					}
					else if (battle.ID == 106)
					{
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || BattleUIManager.Instance().skillSelectionPanel.isActiveAndEnabled)
							{
								break;
							}
							yield return null;
						}
						// Analytics events are sent as each wave is reached, each with its own
						// fixed label and number.
						Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 106, wave 1", 101061);
						this.CombatHelper_DisableHeroCrits();
						this.CombatHelper_SetForcedHeroFriendshipChance(0.0f);
						IntroTutorialManager.hideAutoSkillDescription = true;
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || BattleManager.Instance().characterTurnManager.activeCharacter.character.classID == 155)
							{
								break;
							}
							yield return null;
						}
						// The focus and the forced skill select guide the heal.
						// hideAutoSkillDescription stays true until 3 seconds after the
						// tap-to-attack wait, and the second skill button's greyscale is then
						// cleared.
						this.overlay.Focus(new Vector2(183.5f, 63), Vector2.zero, Vector2.zero, Vector2.one * 0.5f, Vector3.one * 2.5f);
						yield return this.Battle_ForceSkillSelect(1, ScriptLocalization.TXT_SCRIPTS_Tutorial_UseYourHeal, "");
						this.overlay.HideFocus();
						yield return this.Battle_TapToAttackWait(new Vector2(-767, 291), ScriptLocalization.TXT_SCRIPTS_Tutorial_HealNatalia, 183, 183, false, false);
						this.overlay.tapToAttack.SetActive(false);
						yield return new WaitForSeconds(3.0f);
						IntroTutorialManager.hideAutoSkillDescription = false;
						BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[1].GetComponentInChildren<UIDesaturater>().SetGreyscaled(false);
						Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 106, wave 2", 101062);
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || BattleManager.Instance().currentWave >= 2)
							{
								break;
							}
							yield return null;
						}
						yield return new WaitForSeconds(6.0f);
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || !BattleManager.Instance().isHeroesTurn)
							{
								break;
							}
							yield return null;
						}
						while (true)
						{
							// Waits for a class 89 character among getChars(2), then until none of
							// class 89 there has more than 8 hp. If that character leaves before
							// falling that low, the second loop also ends, because Any finds
							// nothing.
							if (!this.CombatHelper_IsBattleScene() || BattleManager.Instance().characterManager.getChars(2).Any(bc => bc.character.classID == 89))
							{
								break;
							}
							yield return null;
						}
						Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 106, wave 3", 101063);
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || !BattleManager.Instance().characterManager.getChars(2).Any(bc => bc.character.classID == 89 && bc.character.hp > 8f))
							{
								break;
							}
							yield return null;
						}
						// The forced friendship chance is raised to 1 for the rest of this battle.
						// It is reset to float.MinValue after the battle, as in every branch.
						this.CombatHelper_SetForcedHeroFriendshipChance(1.0f);
					}
					else if (battle.ID != 107)
					{
						if (battle.ID == 203)
						{
							UITutorialStateManager.Instance.SetEnabled(UITutorialType.Combat_Options, true, true);
							while (true)
							{
								if (!this.CombatHelper_IsBattleScene() || BattleUIManager.Instance().skillSelectionPanel.isActiveAndEnabled)
								{
									break;
								}
								yield return null;
							}
						}
					}
					else
					{
						Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 107, wave 1", 101071);
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || BattleManager.Instance().currentWave >= 1)
							{
								break;
							}
							yield return null;
						}
						Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 107, wave 2", 101072);
						while (true)
						{
							if (!this.CombatHelper_IsBattleScene() || BattleManager.Instance().currentWave >= 2)
							{
								break;
							}
							yield return null;
						}
						Singleton<AnalyticsManager>.Instance.DoTutorialStep("battle 107, wave 3", 101073);
					}
					// Every branch ends here, polling IsBattleOver once per frame with no scene
					// check.
					while (true)
					{
						if (BattleManager.IsBattleOver())
						{
							break;
						}
						yield return null;
					}
					this.CombatHelper_SetForcedHeroFriendshipChance(float.MinValue);
					break;
				}
			case "startWave":
				{
					// Releases the enemies held by delayStart in the battle step and closes any
					// story popup.
					UnityEngine.Object.FindObjectOfType<BattleManager>().delayStart = false;
					PopupManager.Instance().CloseStoryPopup();
					break;
				}
			case "hideSpeech":
				{
					PopupManager.Instance().CloseStoryPopup();
					break;
				}
			case "tracking":
				{
					// The step's specialAction text and stepNumber are sent as an analytics
					// tutorial step.
					Singleton<AnalyticsManager>.Instance.DoTutorialStep(step.specialAction, step.stepNumber);
					break;
				}
			case "rankupTutorial":
				{
					// The intro camera is destroyed before the hero collection opens on the unit
					// of class 86. GetUnitByClassID runs only when the menu callback fires.
					if (introTutorialCamera != null)
					{
						UnityEngine.Object.Destroy(introTutorialCamera.gameObject);
					}

					VillageManager.Instance.OpenMenu<menu_HeroCollections>(VillageManager.MenuType.Menu_HeroCollection, (menu) =>
					{
						menu.Setup(true, BlitzHelper.currentUser.GetUnitByClassID(86).unitID);
					});

					menu_HeroCollections collectionMenuRankup = null;
					while (collectionMenuRankup == null)
					{
						collectionMenuRankup = VillageManager.TryGetMenu<menu_HeroCollections>();
						yield return null;
					}

					// Only the rank-up button type is enabled and allowed. The glow's skin is then
					// changed to Rectangle, and Initialize(true) rebuilds the skeleton graphic so
					// the new skin shows.
					UITutorialType[] allowedButtons = new UITutorialType[] { UITutorialType.Village_HeroRankupButton };
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_HeroRankupButton, true, true);
					overlay.SetAllowedButtons(allowedButtons);
					CreateGlowAndArrowHighlight(true, collectionMenuRankup.m_ButtonRankup.gameObject, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(-1.9f, -35.4f),
						new Vector3(0.86f, 0.67f, 1), step.tipArrowData, true);

					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					while (!collectionMenuRankup.rankupTutDone)
					{
						yield return null;
					}

					overlay.arrowGeneral.gameObject.SetActive(false);
					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
						this.glowTest = null;
					}

					// After the menu reports the rank-up done and the highlight is removed, a
					// 5-second wait passes before the overlay's required target is cleared.
					yield return new WaitForSeconds(5);
					overlay.ClearUITutorialRequiredTarget();
					break;
				}
			case "ARENASTART_unlockArenaButton":
				{
					yield return new WaitForSeconds(0.1f);
					// The arena button type is enabled, then the button object is deactivated, set
					// to half scale and passed to StartZoop. The step ends after a 0.5-second
					// wait.
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_ButtonArena, true, true);
					VillageManager.Instance.m_ButtonArena.gameObject.SetActive(false);
					VillageManager.Instance.m_ButtonArena.transform.localScale = new Vector3(0.5f, 0.5f, 1);
					ZoopAnimation.StartZoop(VillageManager.Instance.m_ButtonArena.gameObject);
					yield return new WaitForSeconds(0.5f);
					break;
				}
			case "ARENASTART_forceClickArena":
				{
					List<int> selectedQueueValues = new List<int>();
					// For each picker slot, a saved unit ID the user no longer owns is replaced by
					// the strongest owned unit not already chosen. With units of power 500, 800
					// and 300 and nothing chosen yet, 500 is taken first, 800 replaces it and 300
					// is skipped, so slot 0 gets the 800 unit; slot 1 then skips it and gets 500.
					// Ties keep the earlier unit. If every owned unit is already chosen, the
					// invalid ID is saved as it is.
					for (int pickerIdx = 0; pickerIdx < subMenu_HeroPicker.MAX_SELECTABLE_UNITS; pickerIdx++)
					{
						int lastSelectedUnitID = PlayerPrefs.GetInt(string.Format(SubMenu_PvpTeamSelect.REMEMBER_SELECTED_UNIT_KEY, pickerIdx), subMenu_HeroPicker.INVALID_ID);

						if (!BlitzHelper.currentUser.units.ContainsKey(lastSelectedUnitID))
						{
							// An invalid or non existing unit saved, default to next highest power
							foreach (Character character in BlitzHelper.currentUser.units.Values)
							{
								if (selectedQueueValues.Contains(character.unitID))
									continue;

								if (BlitzHelper.currentUser.units.ContainsKey(lastSelectedUnitID) && BlitzHelper.currentUser.units[lastSelectedUnitID].displayPower >= character.displayPower)
									continue;

								lastSelectedUnitID = character.unitID;
							}

							// The replacement is written back under SubMenu_PvpTeamSelect's key
							// format for that slot, so the stored team stays consistent with what
							// was chosen here.
							PlayerPrefs.SetInt(string.Format(SubMenu_PvpTeamSelect.REMEMBER_SELECTED_UNIT_KEY, pickerIdx), lastSelectedUnitID);
						}

						selectedQueueValues.Add(lastSelectedUnitID);
					}

					UITutorialType[] allowedButtons = new UITutorialType[] { UITutorialType.Village_ButtonArena };
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_ButtonArena, true, true);
					overlay.SetAllowedButtons(allowedButtons);

					CreateGlowAndArrowHighlight(true, VillageManager.Instance.m_ButtonArena.gameObject,
						new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(5.7f, 0),
						new Vector3(0.64f, 1.03f, 1), step.tipArrowData, true);

					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					// The arena menu appearing ends the step. There is no timeout.
					menu_Pvp menuPvp = null;
					while (menuPvp == null)
					{
						menuPvp = VillageManager.TryGetMenu<menu_Pvp>();
						yield return null;
					}

					overlay.arrowGeneral.gameObject.SetActive(false);
					overlay.ClearUITutorialRequiredTarget();
					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
						this.glowTest = null;
					}
					break;
				}
			case "ARENASTART_forceClickFight":
				{
					menu_Pvp menuPvp = null;
					// If the arena menu has not appeared within about 2 seconds, the coroutine
					// ends without any highlight.
					float maxLoadTime = 2.0f;
					while (menuPvp == null)
					{
						menuPvp = VillageManager.TryGetMenu<menu_Pvp>();
						maxLoadTime -= Time.deltaTime;
						if (maxLoadTime < 0)
						{
							yield break;
						}
						yield return null;
					}

					UITutorialType[] allowedButtons = new UITutorialType[] { UITutorialType.Arena_Fight };
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Arena_Fight, true, true);
					overlay.SetAllowedButtons(allowedButtons);

					CreateGlowAndArrowHighlight(true, menuPvp.fightButton.gameObject,
						new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.8f, -1.6f),
						new Vector3(1.18f, 0.97f, 1), step.tipArrowData, true);

					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					// wait for the fight button to be pressed
					menu_PvpVersusMenu versusMenu = null;
					// The fight press is detected only by the versus menu appearing, with no
					// timeout.
					while (versusMenu == null)
					{
						versusMenu = VillageManager.TryGetMenu<menu_PvpVersusMenu>();
						yield return null;
					}

					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
						this.glowTest = null;
					}

					overlay.arrowGeneral.gameObject.SetActive(false);
					overlay.ClearUITutorialRequiredTarget();
					break;
				}
			case "ARENASTART_forceClickTeamSelectFight":
				{
					// FindObjectOfType returns only active objects, so this waits until the team
					// select screen is active.
					SubMenu_PvpTeamSelect teamSelectMenu = null;
					while (teamSelectMenu == null)
					{
						teamSelectMenu = UnityEngine.Object.FindObjectOfType<SubMenu_PvpTeamSelect>();
						yield return null;
					}

					UITutorialType[] allowedButtons = new UITutorialType[] { UITutorialType.Arena_Fight };
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Arena_Fight, true, true);
					overlay.SetAllowedButtons(allowedButtons);

					CreateGlowAndArrowHighlight(true, teamSelectMenu.m_StartGameButton.gameObject,
						new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.8f, -1.6f),
						new Vector3(0.98f, 0.82f, 1), step.tipArrowData, true);

					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					// Auto battle is switched off again before the fight. The step waits for the
					// Battle game state and, after clearing the arrow and target, 3 more seconds.
					PlayerPrefs.SetInt(menu_BattleOptions.GAME_AUTOBATTLE_KEY, 0);
					while (GameStateManager.GetGameState() != GameState.Battle)
					{
						yield return null;
					}

					overlay.arrowGeneral.gameObject.SetActive(false);
					overlay.ClearUITutorialRequiredTarget();
					yield return new WaitForSeconds(3.0f);
					break;
				}
			case "ARENASTART_storyBattle":
				{
					DB.StoryDB.BattleStory battleStory = new DB.StoryDB.BattleStory(-1, -1, -1, -1, -1, -1, step.story.ToArray());

					bool storyCompleted = false;
					// The step ends when the popup's completion callback runs, with no timeout.
					PopupManager.Instance().NewStoryPopup(battleStory, () => storyCompleted = true, true);
					while (!storyCompleted)
					{
						yield return null;
					}
					break;
				}
			case "ARENASTART_battleEnd":
				{
					// If the game is not in battle, the step ends at once. Otherwise it waits
					// until currentWave is 1 or the battle state ends, then pauses 1.5 seconds.
					if (GameStateManager.GetGameState() != GameState.Battle)
					{
						break;
					}

					while (GameStateManager.GetGameState() == GameState.Battle && BattleManager.Instance().currentWave != 1)
					{
						yield return null;
					}

					//Choose to wait in the Battle State a certain amount before closing story popup
					yield return new WaitForSeconds(1.5f);
					break;
				}
			case "ARENASTART_storyBattleEnd":
				{
					DB.StoryDB.BattleStory battleStory = new DB.StoryDB.BattleStory(-1, -1, -1, -1, -1, -1, step.story.ToArray());

					bool storyCompleted = false;
					// Same story wait as ARENASTART_storyBattle; in addition, the overlay's
					// required target is cleared afterwards.
					PopupManager.Instance().NewStoryPopup(battleStory, () => storyCompleted = true, true);
					while (!storyCompleted)
					{
						yield return null;
					}

					overlay.ClearUITutorialRequiredTarget();
					break;
				}
			case "POSTARENA_OpenPvpAnimTrophy":
				{
					while (VillageManager.Instance == null || !VillageManager.Instance.IsReady())
					{
						yield return null;
					}

					menu_Pvp menuPvp = null;
					float maxLoadTimer = 0.5f;
					// Gives an arena menu that is already opening about 0.5 seconds to appear
					// before opening one here, so the menu is not opened twice.
					while (menuPvp == null && maxLoadTimer > 0.0f)
					{
						maxLoadTimer -= Time.deltaTime;
						menuPvp = VillageManager.TryGetMenu<menu_Pvp>();
						yield return null;
					}

					if (menuPvp == null)
					{
						VillageManager.Instance.OpenMenu<menu_Pvp>(VillageManager.MenuType.Menu_Pvp, (menu) =>
						{
							menu.Setup();
						});
					}

					// Waits, with no timeout, for the menu however it was opened, then pauses 0.6
					// seconds.
					while (menuPvp == null)
					{
						menuPvp = VillageManager.TryGetMenu<menu_Pvp>();
						yield return null;
					}

					yield return new WaitForSeconds(0.6f);
					break;
				}
			case "Wait_HeroPickSkill":
				{
					subMenu_HeroSkills heroSkills = null;
					while (heroSkills == null)
					{
						heroSkills = UnityEngine.Object.FindObjectOfType<subMenu_HeroSkills>();
						yield return null;
					}

					// select skill for upgrade
					heroSkills.TutorialUnlockSpecificSkill("protector 01");

					UITutorialType[] allowedButtons = new UITutorialType[] { UITutorialType.HeroMenu_SkillListItem };
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.HeroMenu_SkillListItem, true, true);
					overlay.SetAllowedButtons(allowedButtons);

					// The glow created here is still in place when this step ends, which happens
					// once a SkillInfoPopup exists.
					CreateGlowAndArrowHighlight(true, heroSkills.GetLevelableSkillListItem().gameObject,
						new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(11.0f, -3.0f),
						new Vector3(1.83f, 1.0f, 0), step.tipArrowData, false);

					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					SkillInfoPopup skillInfoPopup = null;
					while (skillInfoPopup == null)
					{
						skillInfoPopup = UnityEngine.Object.FindObjectOfType<SkillInfoPopup>();
						yield return null;
					}
					break;
				}
			case "Wait_HeroUpgradeSkill":
				{
					SkillInfoPopup skillInfoPopup = null;
					while (skillInfoPopup == null)
					{
						skillInfoPopup = UnityEngine.Object.FindObjectOfType<SkillInfoPopup>();
						yield return null;
					}

					// If the upgrade cannot be paid for, the glow and arrow left by the previous
					// step are removed and the coroutine ends without the upgrade prompt.
					if (!skillInfoPopup.TutorialCanAffordUpgrade())
					{
						UnityEngine.Object.Destroy(this.glowTest);
						overlay.arrowGeneral.gameObject.SetActive(false);
						overlay.ClearUITutorialRequiredTarget();
						yield break;
					}

					UITutorialType[] allowedButtons = new UITutorialType[] { UITutorialType.HeroMenu_SkillUpradeButton };
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.HeroMenu_SkillUpradeButton, true, true);
					overlay.SetAllowedButtons(allowedButtons);

					CreateGlowAndArrowHighlight(true, skillInfoPopup.m_Button.gameObject,
						new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(174.0f, -125.0f),
						new Vector3(1.18f, 1.17f, 1), step.tipArrowData, true);

					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					// The glow and arrow are removed once the popup reports the upgrade, 1.5
					// seconds before the required target is cleared.
					while (!skillInfoPopup.tutSkillIsUpgraded)
					{
						yield return null;
					}

					UnityEngine.Object.Destroy(this.glowTest);
					overlay.arrowGeneral.gameObject.SetActive(false);
					yield return new WaitForSeconds(1.5f);
					overlay.ClearUITutorialRequiredTarget();
					break;
				}
			case "PRECAER_ShowWheel":
				{
					// wait for overworld menu to be up
					while (VillageManager.Instance == null || !VillageManager.Instance.IsReady())
					{
						yield return null;
					}

					menu_Map worldMenu = null;
					while (worldMenu == null)
					{
						worldMenu = VillageManager.TryGetMenu<menu_Map>();
						yield return null;
					}

					// overlayButtonPressed is cleared before the button is shown, so only a new
					// press ends the wait. The black cover is set to half alpha behind the
					// property wheel.
					overlay.overlayButtonPressed = false;
					overlay.overlayButton.gameObject.SetActive(true);
					overlay.specialActionPropertyWheel.SetActive(true);
					overlay.blackCover.color = new Color(0, 0, 0, 0.5f);
					overlay.blackCover.gameObject.SetActive(true);
					overlay.specialActionPropertyWheel.SetActive(true);
					while (!overlay.overlayButtonPressed)
					{
						yield return null;
					}

					overlay.blackCover.gameObject.SetActive(false);
					overlay.overlayButton.gameObject.SetActive(false);
					overlay.specialActionPropertyWheel.SetActive(false);
					break;
				}
			case "PRECAER_ClickProperties":
				{
					while (VillageManager.Instance == null || !VillageManager.Instance.IsReady())
					{
						yield return null;
					}

					subMenu_HeroPicker heroPicker = null;
					while (heroPicker == null)
					{
						heroPicker = UnityEngine.Object.FindObjectOfType<subMenu_HeroPicker>();

						yield return null;
					}

					overlay.arrowGeneral.gameObject.SetActive(true);
					overlay.arrowGeneralTextBox.gameObject.SetActive(false);
					overlay.arrowGeneral.anchorMin = new Vector2(1, 1);
					overlay.arrowGeneral.anchorMax = new Vector2(1, 1);
					overlay.arrowGeneral.pivot = new Vector2(1, 1);
					overlay.arrowGeneral.anchoredPosition = new Vector2(-297, -81);
					overlay.arrowParent.transform.eulerAngles = new Vector3(1, 1, 133.14f);
					PointText(I2.Loc.ScriptLocalization.Tutorial_PROPERTIES_CheckOutProperties.ToUpper(), new Vector2(0, -104));
					overlay.Focus(new Vector2(1323, 387), new Vector2(1.0f, 1.0f), new Vector2(1.0f, 1.0f), new Vector2(1.0f, 1.0f), new Vector3(3.6f, 1, 1));
					overlay.overlayButtonPressed = false;

					UITutorialType[] allowedButtons = new UITutorialType[] { UITutorialType.Village_MapPropertyButton };
					overlay.SetAllowedButtons(allowedButtons);

					// GameObject.Find returns only active objects, so this waits until the
					// property tooltip is showing. The tooltip is then hidden and the story popup
					// closed.
					while (GameObject.Find("PropertyToolTip") == null)
					{
						yield return null;
					}
					GameObject.Find("PropertyToolTip").SetActive(false);
					PopupManager.Instance().CloseStoryPopup();

					yield return new WaitForSeconds(0.15f);

					overlay.HideFocus();
					overlay.ClearUITutorialRequiredTarget();
					overlay.overlayButton.gameObject.SetActive(false);
					// The arrow parent's rotation is reset so later arrows are not left tilted.
					overlay.arrowParent.transform.eulerAngles = new Vector3(0, 0, 0);
					overlay.arrowGeneral.gameObject.SetActive(false);
					break;
				}
			case "HARDMODE_OpenAndScrollMap":
				{
					while (VillageManager.Instance == null || !VillageManager.Instance.IsReady())
					{
						yield return null;
					}

					// freeMapControl stays true until HARDMODE_WaitClickHard ends. Both saved map
					// selections are reset to 0 before the map opens, and the menu is then set to
					// location 0 and mission 0.
					IntroTutorialManager.freeMapControl = true;
					PlayerPrefs.SetInt(menu_Map.LAST_SELECTED_LOCATION_PREFKEY, 0);
					PlayerPrefs.SetInt(MapMissionPicker.LAST_SELECTED_MISSION_PREFKEY, 0);
					menu_Map worldMenu = null;
					VillageManager.Instance.OpenMenu(VillageManager.MenuType.Menu_Map);
					while (worldMenu == null)
					{
						worldMenu = VillageManager.TryGetMenu<menu_Map>();
						yield return null;
					}

					worldMenu.SetLocation(0);
					worldMenu.SetMission(0);
					yield return new WaitForSeconds(0.1f);
					break;
				}
			case "HARDMODE_WaitClickHard":
				{
					menu_Map worldMenu = null;
					overlay.overlayButtonPressed = false;
					UITutorialType[] allowedButtons = new UITutorialType[] { UITutorialType.Village_MapHardMode };
					overlay.SetAllowedButtons(allowedButtons);
					// Input is limited to the hard mode button and the map is opened again. The
					// step ends when the selected difficulty is HARD, however it was set.
					overlay.Focus(new Vector2(101, 368), new Vector2(1f, 1f), new Vector2(1f, 1f), new Vector2(1f, 1f), Vector3.one);

					VillageManager.Instance.OpenMenu(VillageManager.MenuType.Menu_Map);
					while (worldMenu == null)
					{
						worldMenu = VillageManager.TryGetMenu<menu_Map>();
						yield return null;
					}

					overlay.arrowGeneral.gameObject.SetActive(true);
					overlay.arrowGeneralTextBox.gameObject.SetActive(false);
					overlay.arrowGeneral.anchorMin = new Vector2(1, 1);
					overlay.arrowGeneral.anchorMax = new Vector2(1, 1);
					overlay.arrowGeneral.pivot = new Vector2(1, 1);
					overlay.arrowGeneral.anchoredPosition = new Vector2(-537, -167);
					overlay.arrowGeneral.transform.eulerAngles = new Vector3(1, 1, 133.14f);

					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_MapHardMode, true, true);

					DB.StoryDB.BattleStory battleStory = new DB.StoryDB.BattleStory(-1, -1, -1, -1, -1, -1, step.story.ToArray());
					PopupManager.Instance().NewStoryPopup(battleStory, false, true);

					while (menu_Map.s_SelectedDifficulty != DB.Mission.eDifficulty.HARD)
					{
						yield return null;
					}

					overlay.HideFocus();
					overlay.ClearUITutorialRequiredTarget();
					overlay.overlayButton.gameObject.SetActive(false);
					overlay.arrowGeneral.transform.eulerAngles = new Vector3(0, 0, 0);
					overlay.arrowGeneral.gameObject.SetActive(false);
					PopupManager.Instance().CloseStoryPopup();
					IntroTutorialManager.freeMapControl = false;
					break;
				}
			case "slot4Unlock":
				{
					//unlock 4th hero
					#region unlock fourth

					MapHeroWindows windows = null;
					// The lock and its unlock level show for 0.3 seconds. The unlock animation
					// then plays as the lock is hidden, and one second later the fight button type
					// is enabled and the picker count refreshed.
					while (windows == null)
					{
						windows = UnityEngine.Object.FindObjectOfType<MapHeroWindows>();
						yield return null;
					}
					windows.m_FourthWindowLockIcon.SetActive(true);
					windows.m_FourthWindowLockText.gameObject.SetActive(true);
					// The lock text joins two localized strings with the level GSLevelUnlock gives
					// for the fourth slot.
					windows.m_FourthWindowLockText.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_HeroPicker_UnlocksAt + "\n" + I2.Loc.ScriptLocalization.TXT_UI_Generic_Level + " " + GSLevelUnlock.ByFeature("fourth slot");

					yield return new WaitForSeconds(0.3f);

					overlay.specialActionSlot4UnlockAnim.SetActive(true);
					windows.m_FourthWindowLockIcon.SetActive(false);
					windows.m_FourthWindowLockText.gameObject.SetActive(false);
					yield return new WaitForSeconds(1f);

					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_MapHeroSelectFight, true, true);
					VillageManager.Instance.GetMenu<menu_Map>(VillageManager.MenuType.Menu_Map).heroPicker.UpdateCount();
					#endregion
					break;
				}
			case "SIDEQUEST_PART1START_forceClickSideQuest":
				{
					#region change to sidequest
					menu_SideQuests menuSideQuests = null;

					UITutorialType[] allowedButtons = new UITutorialType[] { UITutorialType.Village_ButtonQuests };
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_ButtonQuests, true, true);
					overlay.SetAllowedButtons(allowedButtons);

					CreateGlowAndArrowHighlight(true, VillageManager.Instance.m_ButtonQuests.gameObject,
						new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(2, -3),
						new Vector3(1.2f, 1.1f, 1), step.tipArrowData, true);

					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Square";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					// Waits, with no timeout, until GetMenu returns the side quest menu. This glow
					// uses the Square skin rather than Rectangle.
					while (menuSideQuests == null)
					{
						menuSideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);
						yield return null;
					}
					overlay.arrowGeneral.gameObject.SetActive(false);
					overlay.ClearUITutorialRequiredTarget();
					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
						this.glowTest = null;
					}
					#endregion
					break;
				}
			case "SIDEQUEST_PART1START_forceClickFindQuest":
				{
					#region force on pick quest

					// The menu is read at once without waiting, so this step relies on the
					// previous one having opened it. The loop then waits for its quest frames.
					menu_SideQuests menuSideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);

					while (menuSideQuests.questFrames == null || menuSideQuests.questFrames.Count == 0)
					{
						yield return null;
					}

					// use first empty quest board
					int openBoardIndex = menuSideQuests.GetOpenQuestSlot();
					// With no open slot, SkipSideQuestTutorial is called and the coroutine ends.
					if (openBoardIndex < 0)
					{
						SkipSideQuestTutorial();
						yield break;
					}
					// Only the chosen slot's pick button is retagged, so enabling the tutorial
					// pick type below targets that one button.
					UITutorialStateHandler uiState = menuSideQuests.questFrames[openBoardIndex].pickQuestButton.GetComponent<UITutorialStateHandler>();
					if (uiState != null)
					{
						uiState.SetUIType(UITutorialType.Village_SideQuestPickQuestTutorial);
					}
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_SideQuestPickQuestTutorial, true, true);

					CreateGlowAndArrowHighlight(true, menuSideQuests.questFrames[openBoardIndex].pickQuestButton.gameObject,
					new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(2, -3),
						new Vector3(1f, 0.84f, 1), step.tipArrowData, true);
					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					while (menuSideQuests.currentState != menu_SideQuests.ScreenState.questList)
					{
						yield return null;
					}
					overlay.arrowGeneral.gameObject.SetActive(false);
					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
						this.glowTest = null;
					}
					#endregion
					break;
				}
			case "SIDEQUEST_PART1START_forceClickGo":
				{
					#region force on gather quest

					menu_SideQuests menuSideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);
					while (menuSideQuests.questListItems.Count == 0)
					{
						yield return null;
					}

					SubMenu_QuestListSlot alternateQuestSlot = null;
					// Gather quests get the tutorial UI type, and the first one found is moved to
					// the top and highlighted; other quests get the normal type and move to the
					// bottom. With items [A other, B gather, C gather], A moves last, B moves
					// first, and C stays put, giving B, C, A with B highlighted.
					for (int i = 0; i < menuSideQuests.questListItems.Count; ++i)
					{
						UITutorialStateHandler uiState = menuSideQuests.questListItems[i].buttonGO.GetComponent<UITutorialStateHandler>();
						if (menuSideQuests.questListItems[i].GetCurrentSideQuest().type == (int)DB.FreeQuestData.QuestTypes.GATHER)
						{
							if (uiState != null)
							{
								uiState.SetUIType(UITutorialType.Village_SideQuestGoTutorial);
							}
							if (alternateQuestSlot == null)
							{
								alternateQuestSlot = menuSideQuests.questListItems[i];

								menuSideQuests.questListItems[i].transform.SetAsFirstSibling();
							}
						}
						else
						{
							menuSideQuests.questListItems[i].transform.SetAsLastSibling();
							if (uiState != null)
							{
								uiState.SetUIType(UITutorialType.Village_SideQuestGo);
							}
						}
					}

					// Without a gather quest there is nothing to guide to, so the side quest
					// tutorial is skipped and the coroutine ends.
					if (alternateQuestSlot == null)
					{
						SkipSideQuestTutorial();
						yield break;
					}

					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_SideQuestGoTutorial, true, true);
					CreateGlowAndArrowHighlight(true, alternateQuestSlot.button.gameObject,
						new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(2, -1),
						new Vector3(0.76f, 0.70f, 1), step.tipArrowData, true);
					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					while (menuSideQuests.currentState != menu_SideQuests.ScreenState.teamSelect)
					{
						yield return null;
					}
					overlay.arrowGeneral.gameObject.SetActive(false);
					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
						this.glowTest = null;
					}

					// After team select opens, every hero panel is hidden except the one holding
					// the user's class 183 unit.
					submenu_sideQuestTeamSelect teamSelectMenu = menuSideQuests.teamSelectGO.GetComponent<submenu_sideQuestTeamSelect>();
					AssetBundleHeroIcon[] heroPanels = teamSelectMenu.GetHeroPanels();

					int desiredFirstHeroID = BlitzHelper.currentUser.GetUnitByClassID(86).unitID;
					int desiredSecondHeroID = BlitzHelper.currentUser.GetUnitByClassID(183).unitID;
					for (int i = 0; i < heroPanels.Length; i++)
					{
						heroPanels[i].gameObject.SetActive(heroPanels[i].GetUnitID() == desiredSecondHeroID);
					}
					break;
					#endregion
				}
			case "SIDEQUEST_PART1START_forceClickStartQuest":
				{
					#region force to start quest
					menu_SideQuests menuSideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);
					submenu_sideQuestTeamSelect teamSelectMenu = menuSideQuests.teamSelectGO.GetComponent<submenu_sideQuestTeamSelect>();

					CreateGlowAndArrowHighlight(true, teamSelectMenu.m_StartGameButton.gameObject,
						new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(1, -2),
						new Vector3(0.95f, 0.76f, 1), step.tipArrowData, true);
					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					bool fightPressed = false;
					// The menu's fight callback is wrapped so the original handler still runs
					// first and the step learns of the press. The wrapper stays set after the step
					// ends.
					System.Action<ServerObjects.UserSideQuest> teamButtonAction = teamSelectMenu.fightButtonCb;
					teamSelectMenu.fightButtonCb = (uq) =>
					{
						teamButtonAction(uq);
						fightPressed = true;
					};

					while (!fightPressed)
					{
						yield return null;
					}
					overlay.arrowGeneral.gameObject.SetActive(false);
					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
						this.glowTest = null;
					}

					// After the press, the step waits for the menu to return to its main state.
					while (menuSideQuests.currentState != menu_SideQuests.ScreenState.main)
					{
						yield return null;
					}
					break;
					#endregion
				}
			case "SIDEQUEST_PART1SPEEDUP_forceClickSpeedUp":
				{
					#region force speed up
					menu_SideQuests menuSideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);

					// Quest frame 0's tutorial cost is set to 0 and its text refreshed before the
					// speed-up button is highlighted. The step waits until that frame's quest
					// reports complete.
					menuSideQuests.questFrames[0].tutorialFixedcost = 0;
					menuSideQuests.questFrames[0].SetCostText();

					CreateGlowAndArrowHighlight(true, menuSideQuests.questFrames[0].speedUpButton.gameObject,
						new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(2, -3),
						new Vector3(1f, 0.84f, 1), step.tipArrowData, true);
					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					while (menuSideQuests.questFrames[0].currentUserSideQuest.complete == 0)
					{
						yield return null;
					}

					overlay.arrowGeneral.gameObject.SetActive(false);
					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
						this.glowTest = null;
					}
					break;
					#endregion
				}
			case "SIDEQUEST_PART1COLLECT_forceClickCollect":
				{
					#region start collect progress
					menu_SideQuests menuSideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);

					bool collectPressed = false;
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_SideQuestCollect, true, true);
					UITutorialStateManager.Instance.SetGlowing(UITutorialType.Village_SideQuestCollect, true);

					CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero,
						Vector2.zero, step.tipArrowData, true);

					// A listener on the chest button sets the flag and is removed after the press.
					// The reward wait then uses a second flag on the static RewardSequenceScreen
					// event and unsubscribes once the event fires.
					UnityEngine.Events.UnityAction collectButtonCallback = delegate ()
					{
						collectPressed = true;
					};

					menuSideQuests.questFrames[0].openChestButton.onClick.AddListener(collectButtonCallback);

					while (!collectPressed)
					{
						yield return null;
					}

					menuSideQuests.questFrames[0].openChestButton.onClick.RemoveListener(collectButtonCallback);
					UITutorialStateManager.Instance.SetGlowing(UITutorialType.Village_SideQuestCollect, false);
					overlay.arrowGeneral.gameObject.SetActive(false);
					#endregion
					#region wait for reward sequence

					bool rewardSequenceCompleted = false;

					RewardSequenceScreen.RewardSquenceCompleted sequenceCallback = delegate ()
					{
						rewardSequenceCompleted = true;
					};

					RewardSequenceScreen.OnRewardSquenceCompleted += sequenceCallback;

					while (!rewardSequenceCompleted)
					{
						yield return null;
					}
					RewardSequenceScreen.OnRewardSquenceCompleted -= sequenceCallback;
					break;
					#endregion
				}
			case "SIDEQUEST_PART2START_waitClickGo":
				{
					#region find gather quest again
					// Same sorting as SIDEQUEST_PART1START_forceClickGo, but with no highlight and
					// no hero panel filtering. The step ends when team select opens.
					menu_SideQuests menuSideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);

					while (menuSideQuests.questListItems.Count == 0)
					{
						yield return null;
					}

					SubMenu_QuestListSlot alternateQuestSlot = null;
					for (int i = 0; i < menuSideQuests.questListItems.Count; ++i)
					{
						UITutorialStateHandler uiState = menuSideQuests.questListItems[i].buttonGO.GetComponent<UITutorialStateHandler>();
						if (menuSideQuests.questListItems[i].GetCurrentSideQuest().type == (int)DB.FreeQuestData.QuestTypes.GATHER)
						{
							if (uiState != null)
							{
								uiState.SetUIType(UITutorialType.Village_SideQuestGoTutorial);
							}
							if (alternateQuestSlot == null)
							{
								alternateQuestSlot = menuSideQuests.questListItems[i];

								menuSideQuests.questListItems[i].transform.SetAsFirstSibling();
							}
						}
						else
						{
							if (uiState != null)
							{
								uiState.SetUIType(UITutorialType.Village_SideQuestGo);
							}
							menuSideQuests.questListItems[i].transform.SetAsLastSibling();
						}
					}

					if (alternateQuestSlot == null)
					{
						SkipSideQuestTutorial();
						yield break;
					}

					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_SideQuestGoTutorial, true, true);
					while (menuSideQuests.currentState != menu_SideQuests.ScreenState.teamSelect)
					{
						yield return null;
					}
					break;
					#endregion
				}
			case "SIDEQUEST_PART2START_waitClickStartQuest":
				{
					#region wait for team select to close

					menu_SideQuests menuSideQuests = VillageManager.Instance.GetMenu<menu_SideQuests>(VillageManager.MenuType.Menu_SideQuests);
					submenu_sideQuestTeamSelect teamSelectMenu = menuSideQuests.teamSelectGO.GetComponent<submenu_sideQuestTeamSelect>();
					// Auto team fills the team first. Fight, auto team and back are all enabled,
					// so the wait ends whenever team select is left, by fighting or by backing
					// out.
					teamSelectMenu.ButtonAutoTeam();

					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_SideQuestSelectFight, true, true);
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_SideQuestAutoTeam, true, true);
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Back_Button, true, true);

					CreateGlowAndArrowHighlight(false, null, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero,
						Vector2.zero, step.tipArrowData, true);

					while (menuSideQuests.currentState == menu_SideQuests.ScreenState.teamSelect)
					{
						yield return null;
					}

					overlay.arrowGeneral.gameObject.SetActive(false);
					break;
					#endregion
				}
			case "DRAFTDUNGEON_PART1START_forceClickDraftDungeon":
				{
					#region force click dungeon button
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_DraftDungeon, true, true);

					CreateGlowAndArrowHighlight(true, VillageManager.Instance.m_ButtonDraftDungeon.gameObject,
						new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(2f, -3f),
						new Vector3(1.2f, 1.1f, 1), step.tipArrowData, true);
					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Square";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					menu_DraftDungeon draftMenu = null;
					while (draftMenu == null)
					{
						draftMenu = VillageManager.Instance.GetMenu<menu_DraftDungeon>(VillageManager.MenuType.Menu_DraftDungeon);
						yield return null;
					}
					overlay.arrowGeneral.gameObject.SetActive(false);
					overlay.ClearUITutorialRequiredTarget();
					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
						this.glowTest = null;
					}
					break;
					#endregion
				}
			case "DRAFTDUNGEON_PART1START_forceClickFight":
				{
					#region force on draft dungeon fight
					menu_DraftDungeon draftDungeonMenu = null;

					while (draftDungeonMenu == null)
					{
						draftDungeonMenu = VillageManager.Instance.GetMenu<menu_DraftDungeon>(VillageManager.MenuType.Menu_DraftDungeon);
						yield return null;
					}

					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Village_DraftDungeonFight, true, true);
					UITutorialStateManager.Instance.SetEnabled(UITutorialType.Back_Button, true, true);

					CreateGlowAndArrowHighlight(true, draftDungeonMenu.m_FightButton.gameObject,
						new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(2f, -1f),
						new Vector3(1.33f, 1.1f, 1), step.tipArrowData, true);
					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					// Waits for the Battle state. If the draft dungeon menu closes first, for
					// example through the enabled back button, isTutorial is set to false and the
					// wait ends.
					while (GameStateManager.GetGameState() != GameState.Battle)
					{
						if (VillageManager.Instance != null && !VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_DraftDungeon))
						{
							IntroTutorialManager.isTutorial = false;
							break;
						}
						yield return null;
					}
					overlay.arrowGeneral.gameObject.SetActive(false);
					break;
					#endregion
				}
			case "QUICKLOOT_forceQuickLoot":
				{
					#region force on quick loot bottom of map screen
					// Waits for the map menu, then locks mission selection and selects the battle
					// given by the QUICK_LOOT_TUTORIAL_BATTLE_PROPERTY property.
					while (!VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_Map))
					{
						yield return null;
					}
					menu_Map mapMenu = VillageManager.Instance.GetMenu<menu_Map>(VillageManager.MenuType.Menu_Map);

					mapMenu.TutorialLockMissionSelection();
					mapMenu.TutorialSelectBattle(GSProperties.ByIdAsInt(QUICK_LOOT_TUTORIAL_BATTLE_PROPERTY));
					CreateGlowAndArrowHighlight(true, mapMenu.m_QuickButton, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
						new Vector2(0.5f, 0.5f), new Vector2(2f, -1f), new Vector3(0.7f, 0.78f, 1), step.tipArrowData, true);
					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					// The first highlight ends once the quick loot panel is active, and the
					// panel's start button is highlighted next.
					while (!mapMenu.m_QuickLoot.activeSelf)
					{
						yield return null;
					}

					overlay.arrowGeneral.gameObject.SetActive(false);
					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
					}
					DB.SubMenu_QuickLoot quickLoot = mapMenu.m_QuickLoot.GetComponent<DB.SubMenu_QuickLoot>();
					CreateGlowAndArrowHighlight(true, quickLoot.m_ButtonStart.gameObject, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
						new Vector2(0.5f, 0.5f), new Vector2(2f, -1f), new Vector3(0.96f, 0.83f, 1), step.tipArrowData, true);
					this.glowTest.GetComponent<SkeletonGraphic>().initialSkinName = "Rectangle";
					this.glowTest.GetComponent<SkeletonGraphic>().Initialize(true);

					bool waitForQuickLoot = true;
					UnityEngine.Events.UnityAction waitCallback = delegate ()
					{
						waitForQuickLoot = false;
					};
					quickLoot.m_ButtonStart.onClick.AddListener(waitCallback);
					while (waitForQuickLoot)
					{
						yield return null;
					}
					quickLoot.m_ButtonStart.onClick.RemoveListener(waitCallback);

					overlay.arrowGeneral.gameObject.SetActive(false);
					if (this.glowTest != null)
					{
						UnityEngine.Object.Destroy(this.glowTest);
					}

					#region wait for reward sequence

					// The same flag and callback are reused for the reward wait. The flag is set
					// again, the callback's Invoke is added to the static reward event, and it is
					// removed the same way once the event fires.
					waitForQuickLoot = true;
					RewardSequenceScreen.OnRewardSquenceCompleted += waitCallback.Invoke;

					while (waitForQuickLoot)
					{
						yield return null;
					}
					RewardSequenceScreen.OnRewardSquenceCompleted -= waitCallback.Invoke;
					#endregion

					#region set back
					// Mission selection is unlocked only after the reward sequence has finished.
					mapMenu.TutorialUnlockMissionSelection();
					#endregion

					break;
					#endregion
				}
			case "waitForPlayerTurn":
				{
					#region turn off auto battle and wait for skill selection
					// Auto battle is turned off, then the step waits for the battle state
					// PLAYER_SKILL_SELECTION.
					menu_BattleOptions.ToggleAutoBattle(false);

					while (BattleManager.GetCurrentState() != BattleManager.BattleState.PLAYER_SKILL_SELECTION)
					{
						yield return null;
					}
					break;
					#endregion
				}
			default:
				{
					// An empty type is passed over silently. Any other unknown type is logged as
					// an error, and the step ends at once.
					if (!Str.IsEmpty(step.type))
					{
						Debug.LogError("unhandled tutorial step type: " + "\"" + step.type + "\".");
					}
					break;
				}
		}

		yield break;
	}
}
