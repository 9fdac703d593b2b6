/*
 * Runs the introductory tutorial as a persistent Unity object. Start waits for loading and
 * tutorial data, builds the tutorial canvas, camera and overlay, and reads the user's checkpoint
 * keys to decide how far they got. It then loads either the intro battle or the village and walks
 * TutorialData's introSequence in order. Steps that belong to already-cleared checkpoints are
 * fast-forwarded; the rest run through DoTutorialStep. Checkpoints are recorded as keys, sent to
 * the server and added to the local user, and the static queries read those same keys. The battle
 * coroutines hold a step until a tap, skill choice or wave, toggling the shared selection flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using DG.Tweening;

public partial class IntroTutorialManager : MonoBehaviour
{
	/// <summary>
	/// Highest checkpoint number whose key the user holds, found in Start; 0 means none, which
	/// routes the player to the intro battle.
	/// </summary>
	public int savedIntroProgress;

	public GameObject introTutorialCanvasPrefab;

	public GameObject introTutorialCameraPrefab;

	public GameObject overlayCanvasPrefab;

	public GameObject buttonGlowPrefab2;

	public GameObject glowTest;

	private Canvas introTutorialCanvas;

	private Camera introTutorialCamera;

	private TutorialPrefabScreen tutorialPrefabScreen;

	private IntroTutorialOverlay overlay;

	private GameObject background;

	private Canvas fadeCanvas;

	private Camera sceneCam;

	private bool shouldFadeIn;

	private bool inCheckpoint;

	private bool skipClicked;

	private bool initialized;

	private float queuedFadeInDuration;

	private bool m_wasStepSkipped;

	public string debugMostRecentStep = Str.EMPTY;

	/// <summary>
	/// UI tutorial states to switch off once the current step finishes; cleared at the start of
	/// every step, including fast-forwarded ones.
	/// </summary>
	private List<UITutorialType> stepUIStatesToDisable = new List<UITutorialType>();

	public static event TutorialEnded OnTutorialEnd;

	/// <summary>
	/// True only after Start has run the whole intro sequence, because initialized is set on its
	/// last lines.
	/// </summary>
	public static bool IsInitialized()
	{
		return Instance != null && Instance.initialized;
	}

	/// <summary>
	/// If the user lacks the checkpoint's key, it is sent to the server and also added locally with
	/// count 1, so checks that follow see it at once. A repeat call for the same checkpoint does
	/// nothing, and an unknown checkpoint only logs an error.
	/// </summary>
	public static void GiveCheckpointKey(int checkpoint)
	{
		Debug.Log(string.Format("IntroTutorialManager.ClearedCheckpoint: {0}.", checkpointsCleared));
		if (!checkpointKeys.ContainsKey(checkpoint))
		{
			Debug.LogError("[INTRO TUTORIAL MANAGER] checkpoint key not found for checkpoint:" + checkpoint);
		}
		else if (!BlitzHelper.currentUser.keys.ContainsKey(checkpointKeys[checkpoint]))
		{
			ServerManager.Instance.SendMSG_addKey(checkpointKeys[checkpoint], false);
			BlitzHelper.currentUser.keys.Add(checkpointKeys[checkpoint], 1);
		}
	}

	/// <summary>
	/// True only if every checkpoint key is held; with no checkpoints defined the loop never runs
	/// and it returns true.
	/// </summary>
	public static bool IsIntroductoryTutorialComplete()
	{
		foreach (int value in checkpointKeys.Values)
		{
			if (!BlitzHelper.currentUser.keys.ContainsKey(value))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the largest checkpoint number with a held key, not a count: holding the keys for
	/// checkpoints 1 and 3 gives 3. Returns 0 when the user or their key table is null.
	/// </summary>
	public static int GetIntroTutorialProgress()
	{
		int progress = 0;
		foreach (int key in checkpointKeys.Keys)
		{
			if (BlitzHelper.currentUser == null)
			{
				return 0;
			}
			if (BlitzHelper.currentUser.keys == null)
			{
				return 0;
			}
			if (BlitzHelper.currentUser.keys.ContainsKey(checkpointKeys[key]) && key > progress)
			{
				progress = key;
			}
		}
		return progress;
	}

	/// <summary>
	/// Sets the singleton before Start, so the static helpers can reach this instance.
	/// </summary>
	private void Awake()
	{
		Instance = this;
	}

	private IEnumerator Start()
	{
		isTutorial = true;
		int tutProgress = GetIntroTutorialProgress();
		// With checkpoints numbered 1 to 3, holding key 3 gives progress 3 >= 3, so the tutorial
		// flag is cleared.
		if (tutProgress >= checkpointKeys.Keys.Count)
		{
			isTutorial = false;
		}
		UIStateHelper_SetAllTutorialStartState();
		if (PlayerPrefs.GetInt("devStart_forceTutOptionsOn", 0) >= 1)
		{
			Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Combat_Options, true, false);
		}
		// Data init and object creation wait until the loading fade has finished.
		while (Singleton<LoadingManager>.Instance.isFading)
		{
			yield return null;
		}
		TutorialData.Instance.init(null);
		// The manager and its three instantiated objects survive scene loads, since the intro
		// moves between the battle and village scenes.
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		GameObject canvasGO = UnityEngine.Object.Instantiate(introTutorialCanvasPrefab);
		GameObject cameraGO = UnityEngine.Object.Instantiate(introTutorialCameraPrefab);
		GameObject overlayGO = UnityEngine.Object.Instantiate(overlayCanvasPrefab);
		UnityEngine.Object.DontDestroyOnLoad(canvasGO);
		UnityEngine.Object.DontDestroyOnLoad(cameraGO);
		UnityEngine.Object.DontDestroyOnLoad(overlayGO);
		introTutorialCanvas = canvasGO.GetComponent<Canvas>();
		introTutorialCamera = cameraGO.GetComponent<Camera>();
		introTutorialCanvas.worldCamera = introTutorialCamera;
		tutorialPrefabScreen = UnityEngine.Object.FindObjectOfType<TutorialPrefabScreen>();
		background = canvasGO.transform.Find("Background").gameObject;
		overlay = overlayGO.GetComponent<IntroTutorialOverlay>();
		Camera.main.enabled = false;
		BlitzHelper.startSceneRan = true;
		// Step data is read below, so this waits for TutorialData to finish initializing.
		while (!TutorialData.Instance.initialized)
		{
			yield return null;
		}
		savedIntroProgress = 0;
		// Scans downward from Count to 1 and stops at the first held key, so savedIntroProgress
		// ends as the highest held checkpoint in that range; numbers missing from the dictionary
		// are passed over.
		for (int i = checkpointKeys.Count; i > 0; i--)
		{
			if (checkpointKeys.ContainsKey(i) && BlitzHelper.currentUser.keys.ContainsKey(checkpointKeys[i]))
			{
				savedIntroProgress = i;
				break;
			}
		}
		// Scene loading runs as its own coroutine, alongside the step loop below.
		if (savedIntroProgress < 1)
		{
			StartCoroutine(LoadIntroBattle());
		}
		else
		{
			StartCoroutine(LoadVillage());
		}
		overlay.SetOverlayBlack();
		yield return new WaitForEndOfFrame();
		// Steps run strictly in sequence order; ids with no step data are logged and skipped.
		foreach (string stepId in TutorialData.Instance.introSequence)
		{
			if (!TutorialData.Instance.steps.ContainsKey(stepId))
			{
				Debug.LogError("IntroTutorialManager.Start: Invalid step id \"" + stepId + "\".");
				continue;
			}
			TutorialStepData step = TutorialData.Instance.steps[stepId];
			stepUIStatesToDisable.Clear();
			Debug.LogWarning(Str.Build("[tutorial manager STEP: ] ", stepId, " progress: ", savedIntroProgress.ToString(), " vs checkCleared: ", checkpointsCleared.ToString()));
			// While checkpointsCleared is behind savedIntroProgress, steps are replayed silently.
			// Summon steps re-add their class, and battle steps are settled with the server. Any
			// enterCheckpoint step, or any step while inCheckpoint is set, falls through to
			// DoTutorialStep.
			if (checkpointsCleared < savedIntroProgress && step.type != "enterCheckpoint" && !inCheckpoint)
			{
				if (step.type == "summon")
				{
					availableClasses.Add(step.character.classID);
				}
				else if (step.type == "battle" || step.type == "introBattle")
				{
					Singleton<UITutorialStateManager>.Instance.SetEnabled(UITutorialType.Combat_DefeatScreen, true, false);
					// A non-intro battle not yet beaten is started with the first four unit keys
					// (fewer if the user has fewer) and reported to the server as won.
					if (step.type != "introBattle")
					{
						bool battleDone = false;
						if (!DB.BattleDB.BattleIsBeaten(step.battleID))
						{
							BattleStart.BattleStartAuthentication(step.battleID, BlitzHelper.currentUser.units.Keys.Take(4).ToList(), delegate
							{
								int currentWave = (BattleManager.Instance() != null) ? BattleManager.Instance().currentWave : 0;
								ServerManager.Instance.SendMSG_battleOver(true, new ServerObjects.FriendshipObj[0], null, null, currentWave, delegate(ServerObjects.ServerObj_Response resp2)
								{
									BattleOverData.AddItemsFromResponse(resp2);
									if (resp2.curAdded != null)
									{
										BattleOverData.currencyGained = resp2.curAdded;
									}
									battleDone = true;
								});
							});
							// Experience is sent straight after the battle start call, without
							// waiting for it.
							DB.BattleDB.BattleRewardObj battleRewards = DB.BattleDB.GetBattleRewards(step.battleID);
							if (battleRewards != null)
							{
								ServerManager.Instance.SendMSG_giveUserExp(battleRewards.userExp);
							}
							// Holds the sequence until the battleOver response sets battleDone; if
							// that callback never fires, the loop never advances.
							while (!battleDone)
							{
								yield return null;
							}
						}
					}
				}
				continue;
			}
			// The village HUD is hidden only for steps that ask for it and restored after the step
			// returns.
			if (!step.showVillageHud && VillageManager.Instance != null)
			{
				VillageManager.Instance.SetTopVisible(false);
				VillageManager.Instance.SetBottomVisible(false);
			}
			yield return DoTutorialStep(step);
			if (!step.showVillageHud && VillageManager.Instance != null)
			{
				VillageManager.Instance.SetTopVisible(true);
				VillageManager.Instance.SetBottomVisible(true);
			}
			// After each step, the UI states it collected are disabled, the overlay's required
			// target is cleared, and completion is reported with the step's id and type.
			for (int j = 0; j < stepUIStatesToDisable.Count; j++)
			{
				Singleton<UITutorialStateManager>.Instance.SetEnabled(stepUIStatesToDisable[j], false, false);
			}
			overlay.ClearUITutorialRequiredTarget();
			TutorialProgressManager.tutorialStepCompleted(stepId, step.type);
		}
		// Finishing waits until the game is in the village and the village reports ready.
		while (GameStateManager.GetGameState() != GameState.Village || VillageManager.Instance == null || !VillageManager.Instance.IsReady())
		{
			yield return null;
		}
		overlay.arrowGeneral.gameObject.SetActive(false);
		if (glowTest != null)
		{
			UnityEngine.Object.Destroy(glowTest);
			glowTest = null;
		}
		// Overall completion is reported; the tutorial camera is then destroyed and the tutorial
		// flag is cleared.
		TutorialProgressManager.tutorialCompleted();
		overlay.arrowGeneral.gameObject.SetActive(false);
		if (glowTest != null)
		{
			UnityEngine.Object.Destroy(glowTest);
			glowTest = null;
		}
		if (introTutorialCamera != null)
		{
			UnityEngine.Object.Destroy(introTutorialCamera.gameObject);
		}
		isTutorial = false;
		UIStateHelper_SetAllTutorialEndState();
		initialized = true;
		// Queues the conditional tutorial check, which Update runs once the village is ready.
		pendingConditionalCheck = true;
	}

	/// <summary>
	/// Returns false when no manager exists; otherwise runs the check with ConditionalTutType.NONE.
	/// </summary>
	public static bool ConditionalTutorialsCheck()
	{
		if (Instance == null)
		{
			return false;
		}
		return Instance.CheckForConditionalTutorials(ConditionalTutType.NONE);
	}

	private void Update()
	{
		// Overhead panels are hidden every frame for as long as the intro battle flag is set.
		if (BattleUIManager.Instance() != null && isIntroBattle)
		{
			BattleUIManager.Instance().hideAllOverheadPanels();
		}
		if (!isTutorial && GameStateManager.GetGameState() == GameState.Village && pendingConditionalCheck && VillageManager.Instance != null && VillageManager.Instance.IsReady())
		{
			// The flag is cleared before the call, so the check runs once per request.
			pendingConditionalCheck = false;
			ConditionalTutorialsCheck();
		}
	}

	/// <summary>
	/// Fills BattleInitData from the first battle step: its map, battle id, a single hero, and one
	/// array per enemy wave entry. It forces autobattle off, waits for PreBattleClearManager,
	/// disables the scene's main camera, and resets the time scale to 1.
	/// </summary>
	private IEnumerator LoadIntroBattle()
	{
		TutorialStepData battleStep = TutorialData.Instance.steps[TutorialData.Instance.firstBattleStep];
		BattleInitData.map = DB.MapDB.getMap(battleStep.mapID);
		BattleInitData.SetBattleID(battleStep.battleID);
		BattleInitData.heroes = new List<Character>
		{
			battleStep.character
		};
		List<Character[]> enemies = new List<Character[]>();
		foreach (KeyValuePair<int, List<Character>> item in GSBattleEnemy.GetBattleEnemies(battleStep.battleID))
		{
			enemies.Add(item.Value.ToArray());
		}
		BattleInitData.enemies = enemies;
		isIntroBattle = true;
		PlayerPrefs.SetInt(menu_BattleOptions.GAME_AUTOBATTLE_KEY, 0);
		Singleton<LoadingManager>.Instance.MarkPartialProgress(0.6f);
		Singleton<PreBattleClearManager>.Instance.EnterBattle();
		while (!Singleton<PreBattleClearManager>.Instance.IsDone())
		{
			yield return null;
		}
		if (Camera.main != null)
		{
			sceneCam = Camera.main;
			sceneCam.enabled = false;
		}
		TimeScaleManager.SetBaseTimeScale(1f);
	}

	/// <summary>
	/// After the intro battle, it waits for the post-battle clear, drops the intro battle flags,
	/// and waits for a main camera to exist before disabling it. Otherwise it marks load progress
	/// first and then enters the village, leaving the scene camera alone.
	/// </summary>
	private IEnumerator LoadVillage()
	{
		if (isIntroBattle)
		{
			Singleton<PostBattleClearManager>.Instance.EnterVillage();
			while (!Singleton<PostBattleClearManager>.Instance.IsDone())
			{
				yield return null;
			}
			Singleton<LoadingManager>.Instance.MarkPartialProgress(0.6f);
			isIntroBattle = false;
			isIntroBattleReady = false;
			while (Camera.main == null)
			{
				yield return null;
			}
			sceneCam = Camera.main;
			sceneCam.enabled = false;
		}
		else
		{
			Singleton<LoadingManager>.Instance.MarkPartialProgress(0.6f);
			Singleton<PostBattleClearManager>.Instance.EnterVillage();
			while (!Singleton<PostBattleClearManager>.Instance.IsDone())
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Focuses the overlay at pos with centred anchors and pivot and blocks character selection
	/// until the overlay button is pressed. The pressed flag is reset first so an earlier press
	/// cannot end the wait.
	/// </summary>
	private IEnumerator Battle_GradientHighlightWait(Vector2 pos, string txt)
	{
		blockCharacterSelection = true;
		overlay.Focus(pos, Vector2.one * 0.5f, Vector2.one * 0.5f, Vector2.one * 0.5f, Vector3.one, txt);
		overlay.overlayButtonPressed = false;
		overlay.overlayButton.gameObject.SetActive(true);
		while (!overlay.overlayButtonPressed)
		{
			yield return null;
		}
		overlay.overlayButton.gameObject.SetActive(false);
		overlay.HideFocus();
		blockCharacterSelection = false;
	}

	/// <summary>
	/// Shows either the tap prompt or the strong/weak property dialog. The default of -10 turns off
	/// both force-select and lock.
	/// </summary>
	private IEnumerator Battle_TapToAttackWait(Vector2 pos, string txt, int forceSelectClassID = -10, int lockClassID = -10, bool usePropertyPopupStrong = false, bool usePropertyPopupWeak = false)
	{
		if (!usePropertyPopupStrong && !usePropertyPopupWeak)
		{
			overlay.tapToAttack.SetActive(true);
			overlay.tapToAttack.GetComponent<RectTransform>().anchoredPosition = pos;
			ZoopAnimation.StartZoop(overlay.zoopTapToAttack.gameObject, true, null);
			overlay.zoopTapToAttack.gameObject.GetComponentInChildren<Text>().text = txt;
		}
		else
		{
			overlay.ShowSpecialActionPropertyDialog(usePropertyPopupStrong, usePropertyPopupWeak);
			ZoopAnimation.StartZoop(overlay.specialActionPropertyDialog.gameObject, true, null);
		}
		bool lockedClassTapped = false;
		// A positive class id is looked up among heroes, then enemy groups. The match is clicked
		// only when a character is active and it isn't already the target.
		if (forceSelectClassID > 0)
		{
			BattleCharacter battleCharacter = null;
			foreach (BattleCharacter hero in BattleManager.Instance().characterManager.heroes.Values)
			{
				if (hero.character.classID == forceSelectClassID)
				{
					battleCharacter = hero;
					break;
				}
			}
			if (battleCharacter == null)
			{
				foreach (Dictionary<int, BattleCharacter> enemyGroup in BattleManager.Instance().characterManager.enemies.Values)
				{
					foreach (BattleCharacter enemy in enemyGroup.Values)
					{
						if (enemy.character.classID == forceSelectClassID)
						{
							battleCharacter = enemy;
							break;
						}
					}
				}
			}
			if (battleCharacter != null)
			{
				blockCharacterSelection = false;
				if (BattleManager.Instance().characterTurnManager.activeCharacter != null && BattleManager.Instance().skillManager.m_TargetedCharacter != battleCharacter)
				{
					BattleManager.Instance().charClicked(battleCharacter);
				}
			}
		}
		// The wait below ends only when a tapped character's class equals lockSelectionClassID.
		if (lockClassID > 0)
		{
			lockSelectionClassID = lockClassID;
		}
		BattleManager.characterTapped tapCallback = null;
		tapCallback = delegate(BattleCharacter target)
		{
			if (target.character.classID == lockSelectionClassID)
			{
				lockedClassTapped = true;
			}
		};
		BattleManager.onCharacterTapped += tapCallback;
		blockCharacterSelection = false;
		yield return new WaitForEndOfFrame();
		while (!lockedClassTapped)
		{
			// Any mouse release hides the property dialog and the focus but does not end the wait.
			if (Input.GetMouseButtonUp(0))
			{
				overlay.ShowSpecialActionPropertyDialog(false, false);
				overlay.HideFocus();
			}
			yield return null;
		}
		// Unsubscribes the tap handler and resets the lock to -10, so later taps are not
		// restricted.
		BattleManager.onCharacterTapped -= tapCallback;
		overlay.tapToAttack.SetActive(false);
		overlay.ShowSpecialActionPropertyDialog(false, false);
		lockSelectionClassID = -10;
	}

	/// <summary>
	/// A skillIndex of 1 highlights skill button 1; any other value highlights button 0. The other
	/// button is disabled and greyscaled every frame, and the prompt is reactivated if hidden,
	/// until the panel reports a tutorial selection.
	/// </summary>
	private IEnumerator Battle_ForceSkillSelect(int skillIndex, string txtHead, string txtBody)
	{
		ZoopAnimation.StartZoop(overlay.zoopUseAoe.gameObject, true, null);
		blockCharacterSelection = true;
		BattleUIManager.Instance().skillSelectionPanel.tutorialSkillSelected = false;
		overlay.zoopUseAoeTextHead.text = txtHead;
		overlay.zoopUseAoeTextBody.text = txtBody;
		GameObject targetGo = BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[(skillIndex != 1) ? 0 : 1].mIconMask.gameObject;
		CreateGlowAndArrowHighlight(true, targetGo, new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(1.5f, -3f), new Vector3(1.03f, 0.98f, 1f), null, true);
		while (!BattleUIManager.Instance().skillSelectionPanel.tutorialSkillSelected)
		{
			if (BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[(skillIndex != 1) ? 1 : 0] != null)
			{
				BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[(skillIndex != 1) ? 1 : 0].interactable = false;
				BattleUIManager.Instance().skillSelectionPanel.mSkillButtons[(skillIndex != 1) ? 1 : 0].GetComponentInChildren<UIDesaturater>().SetGreyscaled(true);
				BattleUIManager.Instance().skillSelectionPanel.mSelectionIndicator.gameObject.SetActive(false);
			}
			if (!overlay.zoopUseAoe.gameObject.activeInHierarchy)
			{
				overlay.zoopUseAoe.gameObject.SetActive(true);
			}
			yield return null;
		}
		blockCharacterSelection = false;
		overlay.zoopUseAoe.gameObject.SetActive(false);
		if (glowTest != null)
		{
			UnityEngine.Object.Destroy(glowTest);
		}
	}

	/// <summary>
	/// targetWave is one-based against the zero-based currentWave: targetWave 2 waits for
	/// currentWave 1, then for any wave transition to end.
	/// </summary>
	private IEnumerator WaitForBattleWave(int targetWave)
	{
		while (BattleManager.Instance() == null || BattleManager.Instance().currentWave + 1 != targetWave)
		{
			yield return null;
		}
		while (BattleManager.GetCurrentState() == BattleManager.BattleState.TRANSITION)
		{
			yield return null;
		}
	}
}
