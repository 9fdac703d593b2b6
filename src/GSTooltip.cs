/*
 * Holds a tooltip row of the static tables; once the row is filled at runtime, its header and info
 * text keys are turned into localized text.
 */
using System;

///<summary>
/// GSTooltip database definition: a tooltip's header and text.
///</summary>
[Serializable]
public class GSTooltip : GSStaticData<GSTooltip>
{
    public string headerText;
    public string infoText;
    public string localizedHeaderText;
    public string localizedInfoText;
    public string image;
    public string heroID;

    public override void PostRuntimeFill()
    {
        // An empty key leaves its localized field as it was.
        if (!Core.Str.IsEmpty(headerText))
        {
            localizedHeaderText = LocUtil.Localize(headerText);
        }
        if (!Core.Str.IsEmpty(infoText))
        {
            localizedInfoText = LocUtil.Localize(infoText);
        }
    }
}
