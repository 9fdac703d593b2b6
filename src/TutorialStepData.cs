/*
 * One step of a tutorial sequence, read from the tutorial data (TutorialData.steps, keyed by step
 * id). IntroTutorialManager.DoTutorialStep runs a step by its type; the other fields are the
 * parameters that the step types read.
 */
using System.Collections.Generic;

[System.Serializable]
public class TutorialStepData
{
    // Identity and type.
    public string id;
    public string name;
    public string type;
    public string specialAction;
    public int stepNumber;

    // Battle steps.
    public Character character;
    public int battleID;
    public string mapID;
    public bool useHeroPicker;
    public List<int> stepSummonedHero;

    // Interface state during the step.
    public bool showVillageHud;
    public bool useSafeZone;
    public bool blackoutAfter;
    public bool hideBattleUI;
    public UITutorialType[] allowedUIButtons;
    public UITutorialType[] enabledUITypes;
    public string glowFocus;
    public TipArrowData tipArrowData;

    // Prefab screens.
    public string prefab;
    public float prefabScale = 1f;
    public List<string> texts;
    public float prefabTimescale = 1f;
    public List<TutorialLabelData> labels;
    public float duration;
    public float nonSkipableDuration;

    // Stories.
    public int storyGroup;
    public int storySpawnOn;
    public List<DB.StoryDB.StoryLine> story;
    public int heroPieceQuantity;
}
