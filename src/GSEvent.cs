using Newtonsoft.Json;

/// <summary>
/// Static data row of a scheduled event: the texts and images its event menu shows. The getters
/// back the ISchedulable members of the runtime event classes.
/// </summary>
[System.Serializable]
public class GSEvent<T> : GSStaticData<T> where T : GSStaticData<T>, new()
{
    public string title;
    public string desc;
    public string mainBackgroundImage;
    public string actionButtonImage;
    public string infoTooltipID;
    public string rulesTitleText;
    public string rulesTooltipHeaderText;
    public string rulesTooltipInfoText;

    [JsonIgnore] public string Title { get { return title; } }
    [JsonIgnore] public string Desc { get { return desc; } }
    [JsonIgnore] public string MainBackgroundImage { get { return mainBackgroundImage; } }
    [JsonIgnore] public string ActionButtonImage { get { return actionButtonImage; } }
    [JsonIgnore] public string InfoTooltipID { get { return infoTooltipID; } }
    [JsonIgnore] public string RulesTitleText { get { return rulesTitleText; } }
    [JsonIgnore] public string RulesTooltipHeaderText { get { return rulesTooltipHeaderText; } }
    [JsonIgnore] public string RulesTooltipInfoText { get { return rulesTooltipInfoText; } }
}
