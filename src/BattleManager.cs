/*
 * Runs one battle as a scene-wide singleton: it builds the map and characters, then drives waves,
 * rounds and turns as Unity coroutines until a side is wiped out or the enemy waves run out.
 * MainBattleLoop awaits Initialize, then runs StartWave and WaveBattleLoop for each enemy wave;
 * WaveBattleLoop repeats OnRoundStart and RoundBattleLoop, and each turn goes through
 * PreTurnPhase, SelectAction, StartAction and PostTurnPhase. A second, chained path advances turns
 * and waves by starting new coroutines instead of returning to a loop: charActionDone, then
 * initNextCharTurn, then groupFinished. Turn state is shared through currentState, currentWave,
 * selectedAction and the two battleEnded flags. An action is chosen when UseSkill fills
 * selectedAction, from player taps in charClicked or from a CPU controller. Static events announce
 * wave start, battle over, rewards and character taps, and OnDestroy clears them.
 */
using System.Collections.Generic;
using System.Linq;
using ServerObjects;
using UnityEngine;
using I2.Loc;
using System.Collections;
using DB;
using Core;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Holds per-battle state on a single MonoBehaviour that Awake publishes through s_Singleton, so
/// the static helpers below return defaults instead of throwing while no battle object exists.
/// </summary>
public class BattleManager : MonoBehaviour
{
    /// <summary>
    /// Bundle names a battle relies on; readonly fixes only the list reference, so entries can
    /// still be added or removed by any caller.
    /// </summary>
    public static readonly List<string> REQUIRED_BUNDLE_LIST = new List<string>()
    {
        "sprite_shared_ui",
        "sprite_storyavatar_bundle",
        "sprite_hero_bundle",
        "sprite_property_bundle",
        "sprite_skill_bundle",
        "sprite_status_bundle",
        "sprite_background_bundle",
        "sprite_itemandcurrency_bundle",
        "sprite_pet_bundle",
        "sprite_healthbars_bundle",
        "shared_menus_battle"        
    };
    /// <summary>
    /// Name of the battle scene's own bundle, kept apart from the sprite and menu bundles above.
    /// </summary>
    public static readonly string BATTLE_SCENE_BUNDLE = "scene_battle";

    public delegate void waveStart(int wave);
    /// <summary>
    /// Raised from StartWave with a one-based wave number, so the first wave reports 1.
    /// </summary>
    public static event waveStart onWaveStart;
    
    public delegate void battleOver(bool playerWin, List<BattleCharacter> usedHeroes, List<BattleCharacter> defeatedEnemies);
    /// <summary>
    /// Raised once, at the end of OnBattleEnd, with the win flag, a fresh list of the hero team and
    /// the defeatedEnemies list itself.
    /// </summary>
    public static event battleOver onBattleOver;

    public delegate void rewardsReceived(ServerObj_Response response, bool playerWin);
    /// <summary>
    /// Raised only by the static RewardsReceived helper, which forwards the server response and win
    /// flag unchanged.
    /// </summary>
    public static event rewardsReceived onRewardsReceived;

    public delegate void characterTapped(BattleCharacter target);
    /// <summary>
    /// Raised by charClicked after the tutorial selection locks pass, but before the tap changes
    /// the target or uses a skill.
    /// </summary>
    public static event characterTapped onCharacterTapped;

    [System.NonSerialized]
    public bool loadingComplete = false, delayStart = false, isTutorialBattle = false, isHeroesTurn = false;
    public HashSet<string> loadedAssetNames = new HashSet<string>(); //Makes sure we don't have duplicate assets.
    public CharTurnManager characterTurnManager;
    [SerializeField] BattleUIManager battleUIManager = null;
    [System.NonSerialized]
    public RailManager map;
    [System.NonSerialized]
    public CharManager characterManager;
    [System.NonSerialized]
    public SkillManager skillManager;
    /// <summary>
    /// Phase of the current turn. AutoBattleActivated and Update read it, and GetCurrentState
    /// reports INITIALIZING while no instance exists.
    /// </summary>
    public enum BattleState
    {
        INITIALIZING, TRANSITION, CPU_SKILL_SELECTION, PLAYER_SKILL_SELECTION,
        ACTION_IN_PROGRESS, ACTION_DONE
    };
    [System.NonSerialized]
    public List<BattleCharacter> possibleTargets;
    [System.NonSerialized]
    public int currentWave = -1;
    /// <summary>
    /// Kept from Initialize so DownloadSingleCharacter and SwapCharacter can load and unload
    /// character assets.
    /// </summary>
    CharLoader charLoader = null;

    [System.NonSerialized]
    public List<BattleCharacter> charactersKilledThisTurn = new List<BattleCharacter>();

    [System.NonSerialized]
    public List<BattleCharacter> defeatedEnemies = new List<BattleCharacter>();

    [System.NonSerialized]
    public bool endOfBattlePunch = false;

    BattleState currentState = BattleState.INITIALIZING;
    /// <summary>
    /// Taunt effects whose looping in-animation setupTargetIndicators started, kept so ClearTauntFX
    /// can stop each one.
    /// </summary>
    List<Effect> loopingFxEffects = new List<Effect>();
    Dictionary<string, float> debugScaledTimers = new Dictionary<string, float>();
    Dictionary<string, float> debugUnscaledTimers = new Dictionary<string, float>();
    /// <summary>
    /// battleEnded stops the wave loop and both turn paths once set, and battleEndedWinFlag records
    /// the outcome. EndBattle sets both, and OnBattleEnd overwrites the win flag with its own
    /// argument.
    /// </summary>
    bool battleEnded;
    bool battleEndedWinFlag;
    /// <summary>
    /// playingSelectAnimation and selectTimer form a handshake: StartSelectAnimation raises the
    /// flag and zeroes the timer, Update clears the flag, and WaitForSelectAnimation polls it.
    /// </summary>
    bool playingSelectAnimation;
    float selectTimer;
    /// <summary>
    /// Game speed saved in StartWave before it sets speed 0 for delayed heroes walking in, and
    /// restored at the end of that same wave start.
    /// </summary>
    int formerGameSpeed;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; a second BattleManager waking would replace it.
    /// </summary>
    public static BattleManager s_Singleton = null;

    /// <summary>
    /// The action chosen for the current turn. SelectAction resets it to null and, on a player
    /// turn, waits until UseSkill assigns a new one.
    /// </summary>
    ActionUseData selectedAction;

    #region Static

    public static BattleManager Instance()
    {
        return s_Singleton;
    }

    /// <summary>
    /// Reports INITIALIZING when no battle exists, so a caller can't tell "no battle" from "battle
    /// still loading".
    /// </summary>
    public static BattleState GetCurrentState()
    {
        if (Instance() == null)
        {
            return BattleState.INITIALIZING;
        }

        return Instance().currentState;
    }

    /// <summary>
    /// False while no battle exists. Otherwise it turns true as soon as EndBattle or OnBattleEnd
    /// sets the flag, which can be before the closing sequence has finished.
    /// </summary>
    public static bool IsBattleOver()
    {
        if (Instance() == null)
        {
            return false;
        }

        return Instance().battleEnded;
    }

    /// <summary>
    /// Only meaningful once IsBattleOver is true; before that the flag holds its default false or
    /// whatever EndBattle last set.
    /// </summary>
    public static bool DidPlayerWin()
    {
        if (Instance() == null)
        {
            return false;
        }

        return Instance().battleEndedWinFlag;
    }

    /// <summary>
    /// Null when the battle or its turn manager is missing, including after CleanUp, so callers
    /// must check the result.
    /// </summary>
    public static BattleCharacter GetActiveCharacter()
    {
        if (Instance() == null)
        {
            return null;
        }

        if (Instance().characterTurnManager == null)
        {
            return null;
        }

        return Instance().characterTurnManager.activeCharacter;
    }

    /// <summary>
    /// Characters of the current wave as characterManager.getChars returns them, or null when there
    /// is no battle or no manager yet.
    /// </summary>
    public static List<BattleCharacter> GetAllCurrentCharacters()
    {
        if (Instance() == null)
        {
            return null;
        }

        if (Instance().characterManager == null)
        {
            return null;
        }

        return Instance().characterManager.getChars(Instance().currentWave);
    }

    #endregion Static

    public void StartInitialization(GameObject mapPrefab, CharLoader charLoader)
    {
        // The whole battle runs as one coroutine on this object, so deactivating or destroying the
        // GameObject stops it.
        StartCoroutine(MainBattleLoop(mapPrefab, charLoader));
    }

    /// <summary>
    /// Runs setup, then each enemy wave in order; a scripted battle returns right after setup. The
    /// loop leaves early once battleEnded is set, and getting through every wave without an end
    /// being declared counts as a win. For example, with three waves where the heroes fall in the
    /// second, EndBattle(false) stops the loop after i = 1 and OnBattleEnd receives false.
    /// </summary>
    IEnumerator MainBattleLoop(GameObject mapPrefab, CharLoader charLoader)
    {
        yield return Initialize(mapPrefab, charLoader);

        if (BattleScripter.s_ScriptedBattle)
        {
            yield break;
        }

        int waveCount = BattleInitData.enemies.Count;
        for (int i = 0; i < waveCount && !battleEnded; ++i)
        {
            yield return StartWave(i);
            yield return WaveBattleLoop(i);
        }

        //Simulated windup.
        if (!battleEnded)
        {
            EndBattle(true);
        }

        yield return OnBattleEnd(battleEndedWinFlag);
    }

    /// <summary>
    /// Returns true while the wave should go on. It returns false once the battle is over or the
    /// current wave's enemies are all dead, and if every hero is dead it calls EndBattle(false)
    /// first. Enemies are checked before heroes, so a turn that kills both sides at once is treated
    /// as a cleared wave, not a loss.
    /// </summary>
    private bool CheckWaveEndConditions()
    {
        if (battleEnded)
        {
            return false;
        }

        if (characterManager.isEnemyGroupDead(currentWave))
        {
            return false;
        }

        if (characterManager.areAllHeroesDead())
        {
            EndBattle(false);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Hands the wave's characters to the turn manager, then runs rounds until
    /// CheckWaveEndConditions fails. RoundBattleLoop also checks the condition before every turn,
    /// so a wave can end partway through a round.
    /// </summary>
    IEnumerator WaveBattleLoop(int waveNumber)
    {
        characterTurnManager.OnWaveStart(characterManager.getChars(waveNumber));

        while (CheckWaveEndConditions())
        {
            yield return OnRoundStart();

            yield return RoundBattleLoop();
        }

        yield return OnWaveEnd();
    }

    /// <summary>
    /// Strips charge-up and every inactive-rendering effect from living heroes, so neither a
    /// pending charged skill nor a disabling effect carries into the next wave. The end-of-wave
    /// stories are skipped only when the battle has ended in a loss.
    /// </summary>
    IEnumerator OnWaveEnd()
    {
        foreach (BattleCharacter battleChar in characterManager.heroes.Values)
        {
            if (!battleChar.character.isDead)
            {
                battleChar.character.RemoveEffect(EffectType.ChargeUp);
                battleChar.character.RemoveEffectsWhere(x => x.rendersInactive);
            }
        }

        if (!battleEnded || battleEndedWinFlag)
        {
            yield return WaitForWaveEndStory();
        }
    }

    IEnumerator WaitForWaveEndStory()
    {
        // End-of-wave stories are looked up with 1 as the last argument, while StartWave looks up
        // start stories with 0.
        bool hasStory = StoryDB.BattleWaveHasPreCutscene(BattleInitData.GetBattleID(), currentWave, 1);
        if (hasStory)
        {
            yield return StartCoroutine(PlayStory(StoryDB.GetStoryEntry(BattleInitData.GetBattleID(), currentWave, 1)));
        }

        // Event stories are skipped in draft dungeons; when one exists, its endId entry is fetched
        // twice, once to test it and once to play it.
        bool hasEventStory = BattleInitData.eventStories.ContainsKey(currentWave) && !BattleInitData.draftDungeon;
        if (hasEventStory && StoryDB.GetEventStoryEntry(BattleInitData.eventStories[currentWave].endId, currentWave, 0) != null)
        {
            yield return StartCoroutine(PlayStory(StoryDB.GetEventStoryEntry(BattleInitData.eventStories[currentWave].endId, currentWave, 0)));
        }

        // In a draft dungeon the battle is reported complete with the current heroes, then the
        // post-battle menu opens once any camera punch is over. This runs on every wave end that
        // reaches here, not only the last one.
        if (BattleInitData.draftDungeon)
        {
            DraftDungeonManager.Instance.CompleteBattle(Instance().characterManager.heroes, true);
            while (CameraMovementController.Instance().IsInPunch())
            {
                yield return null;
            }

            battleUIManager.draftDungeonPostBattle.Initialize();
            while (battleUIManager.draftDungeonPostBattle.isActiveAndEnabled)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Applies map weather at the start of a round when the map has a weather skill. A negative
    /// weatherDuration means weather every round; otherwise it runs while currentRound is at most
    /// the duration, so a duration of 2 covers rounds numbered up to 2 and skips round 3 onward.
    /// </summary>
    IEnumerator OnRoundStart()
    {
        if (!BattleInitData.map.weatherSkillID.IsEmpty())
        {
            if (BattleInitData.map.weatherDuration < 0
                || BattleInitData.map.weatherDuration >= characterTurnManager.currentRound)
            {
                yield return ApplyWeather();
            }
        }
    }

    IEnumerator RoundBattleLoop()
    {
        // Walks sortedCharacters by index, re-reading the count and the wave end conditions before
        // every turn. Characters added or removed mid-round change the loop, and a wave cleared
        // mid-round stops it.
        for (int i = 0; i < characterTurnManager.sortedCharacters.Count && CheckWaveEndConditions(); ++i)
        {
            // The active index and character are set before StartTurn, so everything called during
            // the turn sees them.
            characterTurnManager.activeCharacterIndex = i;
            characterTurnManager.activeCharacter = characterTurnManager.sortedCharacters[i];
            if (characterTurnManager.activeCharacter == null || characterTurnManager.activeCharacter.character.isDead)
            {
                // Character could have been removed from the battle during their turn, for instance if they
                // healed the rest of the party to max and then died, or even used an AoE attack on themselves.
                // e.g. Take Heart Mimon's healing recovery followed by Nanochin's dud bomb.
                continue;
            }

            characterTurnManager.StartTurn(i);

            // Every available character of the wave hears that the turn is starting before the
            // action is chosen, matching the loop in initNextCharTurn.
            PreTurnPhase();

            //If they're inactive, skip showing the action selection.
            if (!characterTurnManager.activeCharacter.character.IsRenderedInactive())
            {
                // SelectAction leaves its choice in selectedAction, and StartAction reads that
                // field only after the selection coroutine has finished.
                yield return SelectAction();
                yield return StartAction(selectedAction);
            }

            StartDebugTimer("PostTurnPhase");
            yield return PostTurnPhase();
            EndDebugTimer("PostTurnPhase");
        }
    }
    
    /// <summary>
    /// Passes the active character to each available character's newTurnStarting hook. It runs even
    /// when the active character is rendered inactive and so skips its action.
    /// </summary>
    void PreTurnPhase()
    {
        foreach (BattleCharacter c in characterManager.getAvailableChars(currentWave))
        {
            c.newTurnStarting(characterTurnManager.activeCharacter);
        }
    }

    /// <summary>
    /// Waits until the active character stops hiding, then decides how the action is chosen. A
    /// charge-up effect with a valid target is finished first and fills selectedAction through
    /// UseSkill. Enemies, and heroes under auto battle, go to the CPU controller once the select
    /// animation settles. A player turn opens the skill menu.
    /// </summary>
    IEnumerator SelectAction()
    {
        selectedAction = null;
        while (characterTurnManager.activeCharacter.battleChar.IsHiding())
        {
            yield return null;
        }

        if (characterTurnManager.activeCharacter.character.HasEffect(EffectType.ChargeUp)
            && FinishChargedSkill(characterTurnManager.activeCharacter))
        {
            yield break;
        }

        DialogueManager.Get().TurnStarting();
        characterManager.SetTargettingColors(characterTurnManager.activeCharacter, currentWave);
        // Refreshed every turn here; the chained path in initNextCharTurn sets it the same way.
        isHeroesTurn = characterTurnManager.activeCharacter.isHeroTeam;
        StartSelectAnimation();

        if (!isHeroesTurn)
        {
            currentState = BattleState.CPU_SKILL_SELECTION;
            yield return WaitForSelectAnimation();
            characterTurnManager.activeCharacter.cpuController.startCPUTurn();
        }
        else if (menu_BattleOptions.IsAutoBattleOn())
        {
            // Auto battle hands a hero's turn to the CPU controller exactly as an enemy turn is
            // handled.
            currentState = BattleState.CPU_SKILL_SELECTION;
            yield return WaitForSelectAnimation();
            characterTurnManager.activeCharacter.cpuController.startCPUTurn();
        }
        else
        {
            // The wait below has no timeout and ends only when UseSkill sets selectedAction, for
            // example from a confirming tap in charClicked.
            currentState = BattleState.PLAYER_SKILL_SELECTION;
            battleUIManager.initSkillMenu(characterTurnManager.activeCharacter.activeSkills,
                        characterTurnManager.activeCharacter.character);
            while (selectedAction == null)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Marks the turn done and clears isFirstTurn, then lets each available character finish its
    /// turn-end work one at a time, in order. Deaths gathered during the turn are resolved next,
    /// and the longest death animation is waited out before a draft dungeon offers replacements for
    /// fallen heroes.
    /// </summary>
    IEnumerator PostTurnPhase()
    {
        currentState = BattleState.ACTION_DONE;

        characterTurnManager.activeCharacter.isFirstTurn = false;

        StartDebugTimer("currentTurnEnding");
        foreach (BattleCharacter c in characterManager.getAvailableChars(currentWave))
        {
            yield return c.currentTurnEnding(characterTurnManager.activeCharacter);
        }
        EndDebugTimer("currentTurnEnding");

        StartDebugTimer("ResolveCharacterDeaths");
        float wait = ResolveCharacterDeaths();
        // Waiting only happens when some death reported a positive duration;
        // ResolveCharacterDeaths returns 0 when nobody died.
        if (wait > Util.EPSILON)
        {
            yield return new WaitForSeconds(wait);
        }
        EndDebugTimer("ResolveCharacterDeaths");
        StartDebugTimer("updateDraftDungeonBattleSelect");
        yield return updateDraftDungeonBattleSelect();
        EndDebugTimer("updateDraftDungeonBattleSelect");
    }

    /// <summary>
    /// Drops the UI reference and releases the managers so their objects can be collected, then
    /// forces a garbage collection and unloads unreferenced assets. Each manager is null-checked,
    /// so a second call skips them and only repeats the clearing and collection steps. Afterwards,
    /// GetActiveCharacter and GetAllCurrentCharacters return null.
    /// </summary>
    public void CleanUp()
    {
        battleUIManager = null;
        if (characterManager != null)
        {
            characterManager.CleanUp();
            characterManager = null;
        }

        if (characterTurnManager != null)
        {
            characterTurnManager.CleanUp();
            characterTurnManager = null;
        }

        if (skillManager != null)
        {
            skillManager.m_TargetedCharacter = null;
            skillManager = null;
        }

        defeatedEnemies.Clear();

        // Collecting before UnloadUnusedAssets lets assets that only the dropped managers were
        // holding count as unused.
        System.GC.Collect();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Static, so the event can be raised without an instance; nothing happens when there are no
    /// subscribers.
    /// </summary>
    public static void RewardsReceived(ServerObj_Response response, bool playerWin)
    {
        if (onRewardsReceived != null)
        {
            onRewardsReceived(response, playerWin);
        }
    }

    /// <summary>
    /// Only records the outcome. The battle loop, CheckWaveEndConditions and initNextCharTurn
    /// notice the flag and lead to OnBattleEnd. A later call overwrites the win flag, so a loss
    /// recorded after a win replaces it.
    /// </summary>
    public void EndBattle(bool win)
    {
        battleEnded = true;
        battleEndedWinFlag = win;
    }

    /// <summary>
    /// Switches the audio manager to the win or loss game state; OnBattleEnd calls this once
    /// animations settle.
    /// </summary>
    public void playBattleOverAudio(bool win)
    {
        Singleton<AudioManager>.Instance.SetGameState(win ? AudioManager.GameState.BATTLE_WIN : AudioManager.GameState.BATTLE_LOSS);
    }

    #region Battle Debug

    public static void StartDebugTimer(string name)
    {
    }

    public static void EndDebugTimer(string name)
    {
    }

    #endregion Battle Debug

    #region Unity

    void Awake()
    {
        // Publishes this instance before any coroutine starts, so code run during setup can reach
        // it through Instance().
        s_Singleton = this;
    }

    /// <summary>
    /// Releases the managers, then drops every subscriber of the static events, so handlers
    /// registered for this battle are not called by the next one.
    /// </summary>
    void OnDestroy()
    {
        CleanUp();
        s_Singleton = null;

        onWaveStart = null;
        onBattleOver = null;
        onRewardsReceived = null;
        onCharacterTapped = null;
    }

    void OnDisable()
    {
        // Unity also calls OnDisable just before destruction, so this line is logged when the
        // battle object goes away.
        Debug.Log("Battle \"" + BattleInitData.areaName + " " + BattleInitData.levelName + "\" Ended");
    }

    #endregion Unity

    /// <summary>
    /// Lets the player fill the empty hero slots of a draft dungeon before heroes are set up. The
    /// number of picks is MAX_UNITS minus the heroes already chosen, so a limit of 4 with one hero
    /// picked offers three picks. The first wave's enemies are shown and moved in first, and
    /// drafting waits for any running intro tutorial. Each pick opens the draft menu and waits for
    /// it to close.
    /// </summary>
    IEnumerator PerformInitialDraft()
    {
        List<Character> draftList = DraftDungeonManager.Instance.GenerateAvailableDraftList(true);
        // Starts from a copy of the existing heroes. The menu is handed this list with draftList,
        // and the copy replaces BattleInitData.heroes only after every pick.
        List<Character> draftedCharacters = new List<Character>(BattleInitData.heroes);
        int draftCount = subMenu_HeroPicker.MAX_UNITS - draftedCharacters.Count;
        // With nothing to offer or no free slot, the heroes stay as they were and the enemies are
        // not shown here.
        if (draftList.Count <= 0 || draftCount <= 0)
        {
            yield break;
        }

        foreach (BattleCharacter enemy in characterManager.enemies[0].Values)
        {
            if (!enemy.isHeroTeam)
            {
                enemy.gameObject.SetActive(true);
            }
        }

        float movementDuration = map.StartOpponentMovement(0);
        if (movementDuration > Util.LOW_PRECISION_EPSILON)
        {
            // Using the IntroManager's IsFinished method is not possible here. The check is made to ensure the first
            // entry has time to move to his position.
            yield return new WaitForSeconds(movementDuration);
        }

        while (IntroTutorialManager.isTutorial)
        {
            yield return null;
        }

        for (int i = 0; i < draftCount; ++i)
        {
            // draftList is checked before every pick, so the loop stops early once it is empty or
            // the battle has ended.
            if (draftList.Count <= 0
                || battleEnded)
            {
                break;
            }
            battleUIManager.draftDungeonMenu.DraftForCharacterSetup(draftedCharacters, draftList);
            while (battleUIManager.draftDungeonMenu.isActiveAndEnabled)
            {
                yield return null;
            }
        }

        BattleInitData.heroes = draftedCharacters;
    }

    /// <summary>
    /// Builds everything a battle needs, in an order later steps depend on: managers, map, static
    /// data, all enemy groups, then the heroes (after an optional draft) and mode-specific
    /// cooldowns. After the heroes are placed it sets loadingComplete. It then waits for intro
    /// battle readiness and the pre-battle story, and shows any map rule before the first wave.
    /// </summary>
    IEnumerator Initialize(GameObject mapPrefab, CharLoader charLoader)
    {
        Debug.Log("BattleManager.Initialize() " + Singleton<LoadingManager>.Instance.GetBigLoadTime());
        this.charLoader = charLoader;

        characterManager = new CharManager();
        characterManager.cs = new CharSetup();
        skillManager = SkillManager.createSkillManager();

        // Without a prefab the error is only logged and map stays null, and that null map is what
        // setupEnemies and later wave code receive.
        if (mapPrefab != null)
        {
            GameObject mapObj = Instantiate(mapPrefab);
            map = mapObj.GetComponent<RailManager>();
            map.m_MapID = BattleInitData.mapID;
        }
        else
        {
            Debug.LogError("Couldn't load the map prefab \"" + BattleInitData.map.assetName + "\" for map \"" + BattleInitData.map.name + "\" with id \"" + BattleInitData.mapID + "\"");
        }
        // Loading progress reaches 0.98 once the map exists and 1.0 just before the loading screen
        // is hidden.
        Singleton<LoadingManager>.Instance.progress = 0.98f;

        // Do this to make sure static data is available to this service.
        GSStaticData<GSEffectType>.EnsureLoadedFromBinary();
        GSStaticData<GSEffect>.EnsureLoadedFromBinary();
        GSStaticData<GSSkill>.EnsureLoadedFromBinary();

        // Enemies for every wave are built up front; the loop stops at the first group index for
        // which doesEnemyGroupExist is false.
        for (int c = 0; characterManager.doesEnemyGroupExist(c); ++c)
        {
            characterManager.setupEnemies(map, c, CharacterSetupError);
        }
        // One frame passes after enemy setup before the loading screen is hidden.
        yield return null;        

        Debug.Log("BattleManager.Initialize() Start Battle " + Singleton<LoadingManager>.Instance.GetBigLoadTime());
        Singleton<LoadingManager>.Instance.progress = 1.0f;
        Singleton<LoadingManager>.Instance.HideBigLoad();

        Singleton<AnalyticsManager>.Instance.area = "battle";

        // This is here because the opening of the dialog, ensuring that the speed is forced to 2x in tutorial battles, would make it look bad.
        battleUIManager.battleOptionsMenu.InitGameSpeed();

        // Acts here on a cancellation recorded in BattleInitData before this point, such as the
        // one CharacterSetupError sets while loading is incomplete.
        if (BattleInitData.battleCanceled)
        {
            battleUIManager.battleOptionsMenu.FleeNoQuestionsAsked();
        }

        // The draft must finish before setupHeroes, so that the drafted list is the one placed on
        // the map.
        if (BattleInitData.draftDungeon)
        {
            yield return PerformInitialDraft();
        }

        characterManager.setupHeroes(BattleInitData.heroes, map, CharacterSetupError);
        // Game-mode cooldowns are applied once heroes exist; tournaments also apply them to the
        // enemies.
        if (BattleInitData.gameMode == GameMode.DraftDungeon)
        {
            DraftDungeonManager.Instance.ApplyCooldowns(characterManager.heroes);
        }
        else if (BattleInitData.gameMode == GameMode.Tournament)
        {
            TournamentEvent.currentEvent.ApplyCooldowns(characterManager.heroes, characterManager.enemies);
        }

        loadingComplete = true;

        // In the intro battle, setup pauses here until the tutorial reports ready; loadingComplete
        // is already true, so a setup error from now on flees directly.
        while (IntroTutorialManager.isIntroBattle && !IntroTutorialManager.isIntroBattleReady)
        {
            yield return null;       
        }

        Singleton<AudioManager>.Instance.SetGameState(AudioManager.GameState.BATTLE);

        // The pre-battle story uses wave -1 and 0 as its key, apart from the per-wave stories
        // StartWave fetches.
        bool hasStory = StoryDB.BattleWaveHasPreCutscene(BattleInitData.GetBattleID(), -1, 0);
        if (hasStory)
        {
            yield return StartCoroutine(PlayStory(StoryDB.GetStoryEntry(BattleInitData.GetBattleID(), -1, 0)));
        }

        IntroTutorialManager.ForceConditionalTutorialCheck(IntroTutorialManager.ConditionalTutType.SPEED_AND_AUTOPLAY);

        if (BattleInitData.map.HasRuleToShow())
        {
            yield return battleUIManager.DisplayMapRule(BattleInitData.map);
        }
        // The screen is kept awake only when auto battle is on at this moment; OnBattleEnd
        // restores the system setting.
        Screen.sleepTimeout = menu_BattleOptions.IsAutoBattleOn() ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
    }

    public void DownloadSingleCharacter(Character c)
    {
        // Forwards to the CharLoader stored by Initialize.
        charLoader.DownloadSingleCharacter(c);
    }

    /// <summary>
    /// Replaces a dead hero mid-battle with another character in the same team slot. The dead hero
    /// leaves the manager first. The newcomer is then set up with passives applied and added to the
    /// turn order. Only after that is the dead one removed from the turn order, its UI handler
    /// cleared and its assets unloaded.
    /// </summary>
    public void SwapCharacter(Character character, BattleCharacter deadCharacter)
    {
        //Little bit of a hack. We need to remove them from the list first so that we don't duplicate the IDs.
        characterManager.removeHero(deadCharacter.character);
        BattleCharacter newChar = characterManager.setupHero(character, map, deadCharacter.teamIndex);
        newChar.ApplyPassives(true);
        characterTurnManager.AddCharacter(newChar);

        characterTurnManager.RemoveCharacter(deadCharacter);
        DMCharacterUIHandler charUI = BattleUIManager.Instance().FindCharacterUIHandler(deadCharacter);
        charUI.ClearBattleCharacter();
        charLoader.Unload(deadCharacter);
    }

    /// <summary>
    /// Logs the error and shows a retry-later popup. When the popup is closed, a tutorial battle
    /// stays put, a fully loaded battle flees at once, and a battle still loading is marked
    /// cancelled in BattleInitData.
    /// </summary>
    void CharacterSetupError(string error)
    {
        Debug.LogError("failed to set up characters: " + error);
        PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_Connection_ErrorLoadingCharacters, ScriptLocalization.TXT_SCRIPTS_Connection_PleaseRetryBattleLater, delegate ()
        {
            if (!isTutorialBattle)
            {
                if (loadingComplete)
                {
                    battleUIManager.battleOptionsMenu.FleeNoQuestionsAsked();
                }
                else
                {
                    BattleInitData.battleCanceled = true;
                }
            }
        });
    }

    /// <summary>
    /// Advances to the next wave on the chained path. It bumps currentWave, strips charge-up and
    /// inactive-rendering effects from living heroes as OnWaveEnd does, and starts StartWave as a
    /// separate coroutine without waiting for it.
    /// </summary>
    void groupFinished()
    {
        currentWave++;

        foreach (BattleCharacter battleChar in characterManager.heroes.Values)
        {
            if (!battleChar.character.isDead)
            {
                battleChar.character.RemoveEffect(EffectType.ChargeUp);
                battleChar.character.RemoveEffectsWhere(x => x.rendersInactive);
            }
        }

        StartCoroutine(StartWave(currentWave));
    }

    /// <summary>
    /// Runs the closing sequence. It waits up to five seconds for animations and camera punch,
    /// switches to win or loss audio and pauses a second. On a win it plays the final wave's end
    /// story and event story, then it raises onBattleOver. The timeout adds up Time.deltaTime,
    /// which Unity scales by Time.timeScale, so the cap shrinks in real time when the time scale is
    /// above 1.
    /// </summary>
    IEnumerator OnBattleEnd(bool win)
    {
        battleEndedWinFlag = win;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        Str.Add("PAT EXAMPLE DEBUG - Battle done sequence started.\n");

        float timeOutAfter = 5f; // Designer wants 5 seconds max to be increased if needed.
        float timer = 0.0f;
        while (WaitForAnimation.waiting || CameraMovementController.Instance().IsInPunch())
        {
            timer += Time.deltaTime;
            if (timer > timeOutAfter)
            {
                Debug.LogError("PAT EXAMPLE DEBUG - Wait for animation " + WaitForAnimation.waiting + "or camera punch " + CameraMovementController.Instance().IsInPunch() + " timed out.");
                break;
            }
            yield return null;
        }

        playBattleOverAudio(win);

        yield return new WaitForSeconds(1.0f); //pause a second after audio goes to main menu music

        Str.Add("PAT EXAMPLE DEBUG - Check for battle end story.\n");
        if (win)
        {
            bool hasStory = StoryDB.BattleWaveHasPreCutscene(BattleInitData.GetBattleID(), currentWave, 1);
            if (hasStory)
            {
                yield return StartCoroutine(PlayStory(StoryDB.GetStoryEntry(BattleInitData.GetBattleID(), currentWave, 1)));
            }

            bool hasEventStory = BattleInitData.eventStories.ContainsKey(currentWave) && !BattleInitData.draftDungeon;
            if (hasEventStory && StoryDB.GetEventStoryEntry(BattleInitData.eventStories[currentWave].endId, currentWave, 0) != null)
            {
                yield return StartCoroutine(PlayStory(StoryDB.GetEventStoryEntry(BattleInitData.eventStories[currentWave].endId, currentWave, 0)));
            }
        }

        // Set again because initNextCharTurn can start this coroutine directly, without EndBattle
        // having been called.
        battleEnded = true;

        Str.Add("PAT EXAMPLE DEBUG - Start setting up rewards sequence.\n");

        Debug.Log(Str.Finish());

        if (onBattleOver != null)
        {
            // Subscribers get the outcome, a new list of heroes and the shared defeatedEnemies
            // list, which CleanUp later clears.
            onBattleOver(win, GetHeroTeam(), defeatedEnemies);
        }
    }

    /// <summary>
    /// Prepares the given wave. The state goes to TRANSITION, the wave's enemies are shown,
    /// first-turn flags are set, heroes move to the group and the previous wave's enemies are
    /// removed. It then waits for movement beyond the wave indicator, any boss intro and pending
    /// animations, and brings in heroes due on this wave. After that it plays the start story and
    /// the wave indicator, and applies and plays passives before the event start story.
    /// </summary>
    IEnumerator StartWave(int waveNumber)
    {
        currentState = BattleState.TRANSITION;

        currentWave = waveNumber;
        // currentWave is set before this check, so when the battle has already ended, OnBattleEnd
        // looks up end stories for the wave that was about to start.
        if (battleEnded)
        {
            StartCoroutine(OnBattleEnd(battleEndedWinFlag));
            yield break;
        }

        endOfBattlePunch = false;

        if (isTutorialBattle || IntroTutorialManager.isIntroBattle)
        {
            Singleton<AnalyticsManager>.Instance.DoTutorialWave(BattleInitData.GetBattleID(), waveNumber + 1);
        }

        bool isBossWave = map.IsBossWave(waveNumber);
        if (isBossWave)
        {
            map.SetupBossIntro();
        }

        foreach (BattleCharacter enemy in characterManager.getChars(waveNumber))
        {
            if (!enemy.isHeroTeam)
            {
                enemy.gameObject.SetActive(true);
                if(enemy.character.classID == 294)
                {
                    enemy.gameObject.SetActive(false);
                }
            }
        }

        // Every character of the wave, heroes included, begins the wave with isFirstTurn set;
        // PostTurnPhase and charActionDone clear it after each character's turn.
        foreach (BattleCharacter b in characterManager.getChars(waveNumber))
        {
            b.isFirstTurn = true;
        }

        float moveTime = 0.0f;
        float enemyInstantiationDelay = 0.0f;
        //Move the heroes to the next spot.

        battleUIManager.hideAllOverheadPanels();
        characterManager.removeEffectsOnRoundOver();
        //Removing effect on round over needs to happen before we create the enemies.

        if (waveNumber > 0)
        {
            // After the first wave the heroes walk to the next enemy group; on the first wave only
            // the opponents move in.
            moveTime = characterManager.moveHeroesToNextGroup(map, waveNumber);
        }
        else
        {
            moveTime = map.StartOpponentMovement(0);
        }
        // Removes the previous wave's enemies; on wave 0 the index passed is -1.
        characterManager.removeEnemies(waveNumber - 1);

        float waveIndicatorDuration = 1.5f;
        float moveWaitTime = moveTime - enemyInstantiationDelay;
        // Only the part of the movement that outlasts the 1.5 s wave indicator is waited here. A
        // move of 4 s waits 2.5 s, and a move of 1 s waits nothing. enemyInstantiationDelay is
        // always 0 at this point, so moveWaitTime equals moveTime.
        if (moveWaitTime - waveIndicatorDuration > Util.SUPER_LOW_PRECISION_EPSILON)
        {
            yield return new WaitForSeconds(moveWaitTime - waveIndicatorDuration);
        }

        // Boss waves wait for IntroManager to report finished before the wave is announced.
        while (isBossWave && !IntroManager.IsFinished())
        {
            yield return null;
        }

        if (onWaveStart != null)
        {
            onWaveStart(waveNumber + 1);
        }
        battleUIManager.updateProgressText(waveNumber);
        while (WaitForAnimation.waiting)
        {
            yield return null;
        }

        bool battleSpeedReduced = false;
        // addDelayedHeroes is only tried after the first wave and is given the current hero count.
        // When it adds heroes, auto battle is switched off, the speed is saved and set to 0, and
        // the wait covers their walk in from offscreen.
        if (waveNumber > 0 && characterManager.addDelayedHeroes(waveNumber, map, characterManager.heroes.Count()))
        {
            if (menu_BattleOptions.IsAutoBattleOn())
            {
                menu_BattleOptions.ToggleAutoBattle(false);
                formerGameSpeed = menu_BattleOptions.Get().GetGameSpeed();
                menu_BattleOptions.Get().ChangeGameSpeed(0);
                battleSpeedReduced = true;
            }

            moveTime = map.EnterFromOffscreen();
            yield return new WaitForSeconds(moveTime);
        }
        
        bool hasStory = StoryDB.BattleWaveHasPreCutscene(BattleInitData.GetBattleID(), currentWave, 0);

        if (hasStory)
        {
            yield return StartCoroutine(PlayStory(StoryDB.GetStoryEntry(BattleInitData.GetBattleID(), currentWave, 0)));
        }
        
        yield return StartCoroutine(battleUIManager.ShowWaveIndicator(BattleInitData.areaName, BattleInitData.levelName, waveNumber + 1, BattleInitData.enemies.Count));

        // Passives apply to both teams on the first wave, and later only to the new enemies plus
        // heroes entering now. entersOnWave is one-based, so a hero with entersOnWave 3 is added
        // when waveNumber is 2.
        List<BattleCharacter> needPassives = (waveNumber == 0
            ? GetHeroTeam().Concat(GetEnemyTeam())
            : GetEnemyTeam()).ToList();

        // Add entering heroes
        foreach (BattleCharacter battleCharacter in GetHeroTeam())
        {
            // Avoid killing applied passive
            if (battleCharacter.character.entersOnWave > 0
                && battleCharacter.character.entersOnWave - 1 == waveNumber)
            {
                needPassives.Add(battleCharacter);
            }
        }

        // Every passive is applied in a first pass, before a second pass plays them one character
        // at a time.
        foreach (BattleCharacter bc in needPassives)
        {
            bc.ApplyPassives(false);
        }

        foreach (BattleCharacter bc in needPassives)
        {
            // Avoid passives on Hari characters
            if (!bc.gameObject.activeSelf)
            {
                bc.gameObject.SetActive(true);
            }
            yield return bc.PlayPassives();
        }

        // The event start story can be hidden for a user by its hideKey. Its id is keyed by
        // waveNumber while the entry is fetched with currentWave, and both hold the same value
        // here.
        bool hasEventStory = BattleInitData.eventStories.ContainsKey(waveNumber) && !BattleInitData.draftDungeon;
        if (hasEventStory && StoryDB.GetEventStoryEntry(BattleInitData.eventStories[waveNumber].startId, currentWave, 0) != null)
        {
            StoryDB.BattleStory story = StoryDB.GetEventStoryEntry(BattleInitData.eventStories[waveNumber].startId, currentWave, 0);
            if (!BlitzHelper.currentUser.HasKey(story.hideKey))
            {
                yield return StartCoroutine(PlayStory(story));
            }
        }

        // Restores the speed saved before the delayed heroes entered; auto battle stays off.
        if (battleSpeedReduced)
        {
            menu_BattleOptions.Get().ChangeGameSpeed(formerGameSpeed);
        }
    }

    /// <summary>
    /// Only runs in a draft dungeon. It records each dead hero with the draft manager, then offers
    /// a replacement for each one in turn. Before opening the menu it waits for that hero's death
    /// animation and any camera punch, and then waits for the menu to close. It stops early when
    /// the draft list is empty or the battle has ended.
    /// </summary>
    IEnumerator updateDraftDungeonBattleSelect()
    {
        if (!BattleInitData.draftDungeon)
        {
            yield break;
        }

        int activeCharacterCount = 0;
        List<BattleCharacter> deadCharacters = new List<BattleCharacter>(4);
        foreach (BattleCharacter bc in characterManager.heroes.Values)
        {
            if (bc.character.isDead)
            {
                deadCharacters.Add(bc);
                DraftDungeonManager.Instance.UpdateBattleCharacter(bc);
            }
            else
            {
                activeCharacterCount++;
            }
        }

        List<Character> draftList = DraftDungeonManager.Instance.GenerateAvailableDraftList();
        if (deadCharacters.Count <= 0
            || draftList.Count <= 0)
        {
            yield break;
        }

        for (int i = 0; i < deadCharacters.Count; ++i)
        {
            if (draftList.Count <= 0
                || battleEnded)
            {
                break;
            }
            while (deadCharacters[i].deathHandler.IsDying() || CameraMovementController.Instance().IsInPunch())
            {
                yield return null;
            }
            BattleUIManager.Instance().draftDungeonMenu.ReplaceDeadCharacter(deadCharacters[i], draftList);
            while (BattleUIManager.Instance().draftDungeonMenu.isActiveAndEnabled)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Plays the death of every character killed this turn and returns the longest duration any
    /// Killed call reports, so the caller waits once for all deaths together. Returns 0 at once
    /// when nobody died.
    /// </summary>
    private float ResolveCharacterDeaths()
    {
        if (charactersKilledThisTurn.Count <= 0)
        {
            return 0.0f;
        }

        string deathLog = "PAT EXAMPLE DEBUG - Resolved deaths: ";
        float wait = 0.0f;
        // i is raised and lowered in the same step, so it stays at 0: each pass takes the head of
        // the list and removes it, and the loop ends once the list is empty. A Killed call that
        // adds to this list extends the loop.
        for (int i = 0; i < charactersKilledThisTurn.Count; ++i, --i)
        {
            deathLog += "\n" + charactersKilledThisTurn[i].character.id;
            BattleCharacter dead = charactersKilledThisTurn[i];
            wait = Mathf.Max(dead.Killed(), wait);
            charactersKilledThisTurn.RemoveAt(i);
        }
        Debug.Log(deathLog);
        return wait;
    }

    //yield this from when the character has finished their action animation.
    public IEnumerator charActionDone()
    {
        // Ends the turn on the chained path with the same steps as PostTurnPhase, then starts
        // initNextCharTurn as a new coroutine instead of returning to RoundBattleLoop.
        currentState = BattleState.ACTION_DONE;

        characterTurnManager.activeCharacter.isFirstTurn = false;

        foreach (BattleCharacter c in characterManager.getAvailableChars(currentWave))
        {
            yield return c.currentTurnEnding(characterTurnManager.activeCharacter);
        }

        float wait = ResolveCharacterDeaths();
        if (wait > Util.EPSILON)
        {
            yield return new WaitForSeconds(wait);
        }

        yield return updateDraftDungeonBattleSelect();
        
        StartCoroutine(initNextCharTurn());
    }

    /// <summary>
    /// Shows a story popup and waits until its close callback runs; in battle test mode no story is
    /// shown at all.
    /// </summary>
    IEnumerator PlayStory(StoryDB.BattleStory story)
    {
        // Avoid stories in battle test mode.
        if (BattleInitData.isBattleTest)
        {
            yield break;
        }
        
        bool storyComplete = false;
        PopupManager.Instance().NewStoryPopup(story, delegate ()
        {
            storyComplete = true;
        }); 
        while (!storyComplete)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Applies the map's weather skill once. With numTargets of zero or below, every available
    /// character of the wave is hit. With a positive count, that many are drawn at random from each
    /// side without repeats: two heroes and two enemies when numTargets is 2, fewer if a side runs
    /// short. Weather deaths are then resolved, and the wait is the longer of their animations and
    /// the "weather round delay" property.
    /// </summary>
    IEnumerator ApplyWeather()
    {
        GSSkill weatherStaticSkill = GSStaticData<GSSkill>.ByID(BattleInitData.map.weatherSkillID);
        if (weatherStaticSkill == null)
        {
            yield break;
        }
        
        // The weather banner is shown only after any activation banner already on screen has
        // closed.
        while (battleUIManager.skillActivationPanel.isActiveAndEnabled)
        {
            yield return null;
        }

        battleUIManager.ShowSkillActivation(weatherStaticSkill);

        SpawnWeatherFX(weatherStaticSkill);

        List<BattleCharacter> availableCharacters = characterManager.getAvailableChars(currentWave);
        List<BattleCharacter> playerCharacters = new List<BattleCharacter>(availableCharacters.Count);
        List<BattleCharacter> opponentCharacters = new List<BattleCharacter>(availableCharacters.Count);
        foreach (BattleCharacter bc in availableCharacters)
        {
            if (weatherStaticSkill.numTargets > 0)
            {
                if (bc.isHeroTeam)
                {
                    playerCharacters.Add(bc);
                }
                else
                {
                    opponentCharacters.Add(bc);
                }
            }
            else
            {
                ApplyWeather(weatherStaticSkill, bc);
            }
        }

        if (weatherStaticSkill.numTargets > 0)
        {
            // Each pass takes at most one hero and one enemy, so the two sides are drawn in
            // alternation.
            for (int i = 0; i < weatherStaticSkill.numTargets; ++i)
            {
                if (playerCharacters.Count > 0)
                {
                    // Even the player should be random because we use caster effects.
                    int index = UnityEngine.Random.Range(0, playerCharacters.Count);
                    ApplyWeather(weatherStaticSkill, playerCharacters[index]);
                    playerCharacters.RemoveAt(index);
                }
                if (opponentCharacters.Count > 0)
                {
                    int index = UnityEngine.Random.Range(0, opponentCharacters.Count);
                    ApplyWeather(weatherStaticSkill, opponentCharacters[index]);
                    opponentCharacters.RemoveAt(index);
                }
            }
        }

        float waitTime = ResolveCharacterDeaths();
        waitTime = Mathf.Max(waitTime, GSProperties.ByIdAsFloat("weather round delay"));
        if (waitTime > Util.EPSILON)
        {
            yield return new WaitForSeconds(waitTime);
        }
    }

    /// <summary>
    /// Loads the weather effect prefab named by the skill's controller and places one instance at
    /// the player movement controller's position and rotation. Nothing happens when the skill has
    /// no controller or the prefab fails to load. The instance is destroyed after the lifetime
    /// GameUtil computes for it.
    /// </summary>
    void SpawnWeatherFX(GSSkill weatherStaticSkill)
    {
        if (weatherStaticSkill == null
            || weatherStaticSkill.controller.IsEmpty())
        {
            return;
        }
        GameObject fxObject = DMBundleUtil.LoadAsset<GameObject>(weatherStaticSkill.controller);
        if (fxObject == null)
        {
            Debug.LogError("BattleManager.SpawnWeatherFX: Could not load weather vfx named "
                + "\"" + weatherStaticSkill.controller + "\""
                + ", for weather skill with id \"" + weatherStaticSkill.id + "\"."
            );
            return;
        }

        //We don't want to make it follow the camera.
        CharacterMovementController playerCenter = map.GetPlayerMovementController();
        GameObject fxInstance = GameObject.Instantiate(fxObject);
        fxInstance.transform.position = playerCenter.transform.position;
        fxInstance.transform.rotation = playerCenter.transform.rotation;

        GameObject.Destroy(fxInstance, GameUtil.CalculateEffectLifetime(fxInstance));
    }

    /// <summary>
    /// Builds a skill for the target and runs it with that target as both caster and target, caster
    /// effects first; effects are processed as passive but may deliver hits.
    /// </summary>
    void ApplyWeather(GSSkill weatherStaticSkill, BattleCharacter target)
    {
        Skill skill = Skill.FromStaticSkill(weatherStaticSkill, target.character);
        EffectProcessor casterProcessor = new EffectProcessor(skill.SpawnCasterEffects(target, target), passive:true);
        EffectProcessor processor = new EffectProcessor(skill.SpawnEffects(target, target), passive:true);

        casterProcessor.processEverything(target, target, canDeliverHit: true);
        processor.processEverything(target, target, canDeliverHit: true);
    }

    /// <summary>
    /// Advances the chained turn flow after logging both teams. It stops through OnBattleEnd if the
    /// battle is over. On a cleared wave it declares victory when no next group exists, and
    /// otherwise runs end stories, the draft post-battle screen and groupFinished. When every hero
    /// is dead it stops through OnBattleEnd with a loss. Otherwise it moves the turn index, runs
    /// OnRoundStart on a new round and starts the next turn like SelectAction, except that a player
    /// turn returns once the menu is open.
    /// </summary>
    IEnumerator initNextCharTurn()
    {
        Str.Add("PAT EXAMPLE DEBUG - Starting next turn.\nPlayer characters: ");
        foreach (BattleCharacter bc in characterManager.heroes.Values)
        {
            Str.Add("\n   ", bc.character.id, ", dead: ", bc.character.isDead.ToString(), ", death animation finished: ", (bc.deathHandler.IsDead() && !bc.deathHandler.IsDying()).ToString());
        }

        Str.Add("\nEnemy wave ", (currentWave+1).ToString()," characters:");
        foreach (BattleCharacter bc in characterManager.enemies[currentWave].Values)
        {
            Str.Add("\n   ", bc.character.id, ", dead: ", bc.character.isDead.ToString(), ", death animation finished: ", (bc.deathHandler.IsDead() && !bc.deathHandler.IsDying()).ToString());
        }

        if (battleEnded)
        {
            Str.Add("\nPAT EXAMPLE DEBUG - Battle has been ended.");
            Debug.Log(Str.Finish());

            StartCoroutine(OnBattleEnd(battleEndedWinFlag));

            yield break;
        }

        // Enemies are checked before heroes, as in CheckWaveEndConditions, so a wave cleared in
        // the same turn the last hero died counts as won.
        if (characterManager.isEnemyGroupDead(currentWave))
        {
            Str.Add("\nPAT EXAMPLE DEBUG - Wave defeated.");
            
            currentState = BattleState.TRANSITION;

            if (!characterManager.doesEnemyGroupExist(currentWave + 1))
            {
                Str.Add("\nPAT EXAMPLE DEBUG - Player Victory.");
                StartCoroutine(OnBattleEnd(true));
            }
            else
            {
                //If there's more story added to the transition between waves, this'll need to go elsewhere.
                bool hasStory = StoryDB.BattleWaveHasPreCutscene(BattleInitData.GetBattleID(), currentWave, 1);
                if (hasStory)
                {
                    yield return StartCoroutine(PlayStory(StoryDB.GetStoryEntry(BattleInitData.GetBattleID(), currentWave, 1)));
                }

                bool hasEventStory = BattleInitData.eventStories.ContainsKey(currentWave) && !BattleInitData.draftDungeon;
                if (hasEventStory && StoryDB.GetEventStoryEntry(BattleInitData.eventStories[currentWave].endId, currentWave, 0) != null)
                {
                    yield return StartCoroutine(PlayStory(StoryDB.GetEventStoryEntry(BattleInitData.eventStories[currentWave].endId, currentWave, 0)));
                }

                if (BattleInitData.draftDungeon)
                {
                    DraftDungeonManager.Instance.CompleteBattle(Instance().characterManager.heroes, true);
                    while (CameraMovementController.Instance().IsInPunch())
                    {
                        yield return null;
                    }

                    battleUIManager.draftDungeonPostBattle.Initialize();
                    while (battleUIManager.draftDungeonPostBattle.isActiveAndEnabled)
                    {
                        yield return null;
                    }
                }

                groupFinished();
            }

            Debug.Log(Str.Finish());

            yield break;
        }
        if (characterManager.areAllHeroesDead())
        {
            StartCoroutine(OnBattleEnd(false));
            Debug.Log(Str.Finish());
            yield break;
        }

        Debug.Log(Str.Finish());

        // A true result from UpdateTurnIndex is treated as the start of a new round and applies
        // weather again.
        bool newRound = characterTurnManager.UpdateTurnIndex();
        if (newRound)
        {
            yield return OnRoundStart();
        }

        characterTurnManager.StartNextTurn();
        foreach (BattleCharacter c in characterManager.getAvailableChars(currentWave))
        {
            c.newTurnStarting(characterTurnManager.activeCharacter);
        }
        
        // Checks if full. If so, do charged skill and return.
        if (characterTurnManager.activeCharacter.character.HasEffect(EffectType.ChargeUp)
            && FinishChargedSkill(characterTurnManager.activeCharacter))
        {
            yield break;
        }

        // A character rendered inactive skips straight to ending its turn through charActionDone.
        if (characterTurnManager.activeCharacter.character.IsRenderedInactive())
        {
            StartCoroutine(charActionDone());
            yield break;
        }

        while (characterTurnManager.activeCharacter.battleChar.IsHiding())
        {
            yield return null;
        }

        characterManager.SetTargettingColors(characterTurnManager.activeCharacter, currentWave);
        DialogueManager.Get().TurnStarting();
        isHeroesTurn = characterTurnManager.activeCharacter.isHeroTeam;
        StartSelectAnimation();

        if (!isHeroesTurn)
        {
            currentState = BattleState.CPU_SKILL_SELECTION;
            yield return WaitForSelectAnimation();
            characterTurnManager.activeCharacter.cpuController.startCPUTurn();
        }
        else if (menu_BattleOptions.IsAutoBattleOn())
        {
            currentState = BattleState.CPU_SKILL_SELECTION;
            yield return WaitForSelectAnimation();
            characterTurnManager.activeCharacter.cpuController.startCPUTurn();
        }
        else
        {
            currentState = BattleState.PLAYER_SKILL_SELECTION;
            battleUIManager.initSkillMenu(characterTurnManager.activeCharacter.activeSkills,
                characterTurnManager.activeCharacter.character);
        }
    }

    // This wait make sure the characters enter the scene first before having their group go for select state
    void StartSelectAnimation()
    {
        // Update watches the animator and clears playingSelectAnimation, which lets
        // WaitForSelectAnimation return.
        characterTurnManager.activeCharacter.battleChar.TriggerAnimatorSelect();
        playingSelectAnimation = true;
        selectTimer = 0.0f;
    }

    /// <summary>
    /// Completes only when Update clears the flag: on reaching a select state, on leaving the
    /// selection states, or after two seconds.
    /// </summary>
    IEnumerator WaitForSelectAnimation()
    {
        StartDebugTimer("WaitForSelectAnimation");
        while (playingSelectAnimation)
        {
            yield return null;
        }
        EndDebugTimer("WaitForSelectAnimation");
    }

    /// <summary>
    /// Finds every possible target for the active character's selected skill and shows indicators
    /// for them, marking the skill manager's current target. The skill argument decides the marker
    /// style (multi-target unless it has exactly one target) and whether taunts are shown. For a
    /// single-target skill on enemies, the in-animation of the first taunt effect on each target is
    /// started and kept for ClearTauntFX; any other skill stops those animations.
    /// </summary>
    public List<BattleCharacter> setupTargetIndicators(Character character, Skill skill)
    {
        possibleTargets = SkillTargetManager.SkillTarget.ToCharacterList(SkillTargetManager.GetAllPossibleTargets(characterTurnManager.activeCharacter, characterTurnManager.activeCharacter.selectedSkill));
        characterManager.UpdateValidTargets();
        characterTurnManager.indicatorManager.addTargetIndicators(possibleTargets, character, skillManager.m_TargetedCharacter, skill.numTargets != 1);
        if (skill.targetType == SkillTargetType.Enemies && skill.numTargets == 1)
        {
            foreach (BattleCharacter bc in possibleTargets)
            {
                foreach (Effect e in bc.character.GetAllEffects())
                {
                    if (e.type == EffectType.Taunt)
                    {
                        e.caster.StartCoroutine(e.PlayInAnimation(true));
                        loopingFxEffects.Add(e);
                        break;
                    }
                }
            }
        }
        else
        {
            ClearTauntFX();
        }

        return possibleTargets;
    }

    /// <summary>
    /// Fires the skill stored on the first charge-up effect. If the stored target is no longer
    /// possible, a random possible target replaces it, the skill is queued through UseSkill as a
    /// charged action, and true is returned. With no possible target, or no charge-up effect at
    /// all, it returns false and the turn goes on normally.
    /// </summary>
    public bool FinishChargedSkill(BattleCharacter battleCharacter)
    {
        List<Effect> charging = battleCharacter.character.GetEffectsOfType(EffectType.ChargeUp);

        if (charging.Count == 0)
        {
            Debug.LogError(name + "." + GetType().Name + ".FinishChargedSkill: Trying to finish a charged skill with no charge up effect.");
            return false; // We couldn't find a charge-up effect for some reason
        }

        ChargeUpEffect chargeEffect = (ChargeUpEffect)charging[0];
        List<BattleCharacter> possibleTargets = SkillTargetManager.SkillTarget.ToCharacterList(SkillTargetManager.GetAllPossibleTargets(battleCharacter, chargeEffect.chargeUpSkill));
        if( possibleTargets.Count > 0 )
        {
            if (!possibleTargets.Contains(chargeEffect.target))
            {
                chargeEffect.target = possibleTargets[Random.Range(0, possibleTargets.Count)];
            }
            UseSkill(battleCharacter, chargeEffect.target, chargeEffect.chargeUpSkill, true);
            return true;
        }

        // No valid target, could happen on attack skill
        // More cases can be added later if needed
        return false;
    }

    /// <summary>
    /// Only records the choice; in RoundBattleLoop, SelectAction's wait sees the field set on its
    /// next frame and StartAction then runs the action.
    /// </summary>
    public void UseSkill(BattleCharacter battleCharacter, BattleCharacter target, Skill skill, bool chargedSkill = false)
    {
        selectedAction = new ActionUseData(battleCharacter, target, skill, chargedSkill);
    }

    public void SkipTurn()
    {
        // Ends the current turn on the chained path by starting charActionDone.
        StartCoroutine(charActionDone());
    }

    /// <summary>
    /// Runs each skill of the action's sequence against the primary target, waiting 2 seconds
    /// between skills but not before the first. Before each skill, the activation banner shows
    /// unless it is the basic attack, targets and taunt animations are cleared, and menus and
    /// indicators are hidden. The action becomes lastUsedSkill unless its skill is passive; an
    /// action missing its character, target or skill does nothing.
    /// </summary>
    public IEnumerator StartAction(ActionUseData action)
    {
        if (action.battleCharacter == null
            || action.primaryTarget == null
            || action.skill == null)
        {
            yield break;
        }

        currentState = BattleState.ACTION_IN_PROGRESS;
        bool firstSkill = true;

        foreach (Skill sequenceSkill in action.skill.sequence)
        {
            // Test to solve the long animation following a skill extra casting. (no sequence in new data)
            if (!firstSkill)
            {
                yield return new WaitForSeconds(2f);
            }
            firstSkill = false;
            if (sequenceSkill != action.battleCharacter.character.attackSkill)
            {
                battleUIManager.ShowSkillActivation(sequenceSkill);
            }
            possibleTargets = null;
            characterManager.UpdateValidTargets();
            ClearTauntFX();

            characterTurnManager.indicatorManager.hideTurnIndicator();
            characterTurnManager.indicatorManager.hideTargetIndicators();

            battleUIManager.hideSkillMenu();
            battleUIManager.clearBottomBar();
            battleUIManager.minimizeOverheadPanels();
            yield return skillManager.startSkill(action.battleCharacter, action.primaryTarget, sequenceSkill, this, true);
        }

        if (!action.skill.isPassive)
        {
            action.battleCharacter.lastUsedSkill = action;
        }
    }

    public void ClearTauntFX()
    {
        // Stops each looping taunt animation once and empties the list, so a second call does
        // nothing.
        if (loopingFxEffects.Count > 0)
        {
            foreach (Effect e in loopingFxEffects)
            {
                e.StopInAnimation();
            }
            loopingFxEffects.Clear();
        }
    }

    /// <summary>
    /// Turning auto battle on during a player's choice hands that turn to the CPU controller; in
    /// any other state, only later turns are affected.
    /// </summary>
    public void AutoBattleActivated()
    {
        if (currentState == BattleState.PLAYER_SKILL_SELECTION)
        {
            currentState = BattleState.CPU_SKILL_SELECTION;
            characterTurnManager.activeCharacter.cpuController.startCPUTurn();
        }
    }

    /// <summary>
    /// Handles a tap on a character while a target is being chosen. Taps are ignored when there is
    /// no skill manager or current target, and tutorial locks can block them or allow only one
    /// class. A tap on another unit moves the target and plays the select sound. A tap on the
    /// current target uses the selected skill, but only during the player's selection.
    /// </summary>
    public void charClicked(BattleCharacter target)
    {
        if (skillManager == null)
        {
            return;
        }
        if (skillManager.m_TargetedCharacter == null)
        {
            return;
        }
        if (IntroTutorialManager.blockCharacterSelection)
        {
            return;
        }
        if (IntroTutorialManager.lockSelectionClassID > 0)
        {
            if (IntroTutorialManager.lockSelectionClassID != target.character.classID)
            {
                return;
            }
        }

        if (onCharacterTapped != null)
        {
            onCharacterTapped(target);
        }

        // Units are compared by unitID, so tapping the unit already targeted counts as confirming
        // it.
        if (skillManager.m_TargetedCharacter.character.unitID != target.character.unitID)
        {
            skillManager.m_TargetedCharacter = target;

            BattleUIManager.Instance().SetTarget(target);
            Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.SELECT_ENEMY);
        }
        else if (currentState == BattleState.PLAYER_SKILL_SELECTION)
        {
            UseSkill(characterTurnManager.activeCharacter, target, characterTurnManager.activeCharacter.selectedSkill);
        }
    }

    public void OnCharacterKilled(BattleCharacter target)
    {
        // Heroes are never recorded, and an enemy is recorded at most once even if its death is
        // reported twice.
        if (!target.isHeroTeam && !defeatedEnemies.Contains(target))
        {
            defeatedEnemies.Add(target);
        }
    }

    public List<BattleCharacter> GetHeroTeam()
    {
        // Builds a new list on each call, so changing it leaves the manager's dictionary
        // untouched.
        return characterManager.heroes.Values.ToList();
    }

    public List<BattleCharacter> GetEnemyTeam()
    {
        // Empty list when no enemy groups were set up; otherwise the current wave's group, looked
        // up directly by currentWave.
        if (characterManager.enemies == null)
        {
            return new List<BattleCharacter>();
        }

        return characterManager.enemies[currentWave].Values.ToList();
    }

    /// <summary>
    /// Animator state hashes that count as the character having reached its select pose.
    /// </summary>
    static readonly List<int> HASHED_SELECT_STATE_NAMES = new List<int>()
    {
        Animator.StringToHash("Select_Loop"),
        Animator.StringToHash("idle2")
    };
    /// <summary>
    /// Seconds after which Update stops waiting for the select animation, whatever the animator
    /// shows.
    /// </summary>
    static readonly float FAIL_SAFE_SELECT_WAIT_TIME = 2f;
    /// <summary>
    /// Each frame while the select animation is pending, it advances the timer, which is scaled by
    /// Time.deltaTime. It ends the wait when the state leaves the selection phases, the animator
    /// reaches a select state or two seconds pass, and a timeout also logs a warning. Every frame
    /// it also lets the character manager clean up the waves before the current one.
    /// </summary>
    void Update()
    {
        if (playingSelectAnimation)
        {
            selectTimer += Time.deltaTime;

            if (currentState != BattleState.CPU_SKILL_SELECTION && currentState != BattleState.PLAYER_SKILL_SELECTION)
            {
                playingSelectAnimation = false;
            }

            if (HASHED_SELECT_STATE_NAMES.Contains(characterTurnManager.activeCharacter.battleChar.GetAnimatorCurrentStateHash()))
            {
                playingSelectAnimation = false;
            }

            if (selectTimer > FAIL_SAFE_SELECT_WAIT_TIME)
            {
                Debug.LogWarning("BattleManager.Update: Wait for select animation timed out for character with id \"" + characterTurnManager.activeCharacter.character.id + "\".");
                playingSelectAnimation = false;
            }
        }

        if (characterManager != null)
        {
            characterManager.CleanUpPreviousWaves(currentWave);
        }
    }

    private Dictionary<int, BundleAssetHandle<GameObject>> m_ModelHandles = new Dictionary<int, BundleAssetHandle<GameObject>>(20);
    private Dictionary<int, List<BundleAssetHandle<GameObject>>> m_SkillHandles = new Dictionary<int, List<BundleAssetHandle<GameObject>>>(20);
}
