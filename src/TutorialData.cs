/*
 * The tutorial definitions: every step by id, the intro sequence and the step lists of the
 * conditional tutorials. init reads them from the tutorial asset bundle as JSON whose keys are the
 * field names below; a step's character gives only classID and rank.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class TutorialData : SingletonWithoutMonoBehaviour<TutorialData>
{
    public static readonly string TUTORIAL_DATA_ASSET = "tutorial_data";

    [JsonIgnore]
    public bool initialized;

    public float timescale = 1f;
    public string firstBattleStep;
    public Dictionary<string, TutorialStepData> steps = new Dictionary<string, TutorialStepData>();
    public List<string> introSequence = new List<string>();

    public List<string> rankupSequence = new List<string>();
    public List<string> firstDefeatSequence = new List<string>();
    public List<string> petSequence = new List<string>();
    public List<string> arenaFirstBattleSequence = new List<string>();
    public List<string> arenaFirstWinSequence = new List<string>();
    public List<string> arenaPostFirstBattle = new List<string>();
    public List<string> arenaEndSequence = new List<string>();
    public List<string> skillGemSequence = new List<string>();
    public List<string> preCaerProperties = new List<string>();
    public List<string> hardmode = new List<string>();
    public List<string> slot4unlock = new List<string>();
    public List<string> summonerReview = new List<string>();
    public List<string> sideQuest_Part1Start = new List<string>();
    public List<string> sideQuest_Part1SpeedUp = new List<string>();
    public List<string> sideQuest_Part1Collect = new List<string>();
    public List<string> sideQuest_Part1End = new List<string>();
    public List<string> sideQuest_Part2Start = new List<string>();
    public List<string> sideQuest_Part2End = new List<string>();
    public List<string> sideQuest_FirstLoss = new List<string>();
    public List<string> draftDungeon_Part1Start = new List<string>();
    public List<string> lootToken = new List<string>();
    public List<string> quickLoot = new List<string>();
    public List<string> speedAndAutoPlay = new List<string>();

    /// <summary>
    /// Reads the tutorial JSON once; later calls only run the callback. Each step's id is set from
    /// its key when the data leaves it out.
    /// </summary>
    public void init(Action onComplete)
    {
        if (!initialized)
        {
            TextAsset asset = DMBundleUtil.LoadAsset<TextAsset>(TUTORIAL_DATA_ASSET);
            if (asset == null)
            {
                Debug.LogError("TutorialData.init: " + TUTORIAL_DATA_ASSET + " not found.");
                return;
            }
            JsonConvert.PopulateObject(asset.text, this);
            foreach (KeyValuePair<string, TutorialStepData> step in steps)
            {
                if (string.IsNullOrEmpty(step.Value.id))
                {
                    step.Value.id = step.Key;
                }
                // A step's hero is named by class and rank; its stats come from GSCharacter.
                if (step.Value.character != null)
                {
                    step.Value.character = Character.FromCharacter(GSCharacter.ByClassID(step.Value.character.classID), 0, step.Value.character.rank);
                }
            }
            initialized = true;
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
