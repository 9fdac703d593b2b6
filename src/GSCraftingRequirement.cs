using System;

///<summary>
/// GSCraftingRequirement database definition: one requirement of a crafting recipe. Type 1 is an
/// item: reqVal of item reqKey.
///</summary>
[Serializable]
public class GSCraftingRequirement : GSStaticData<GSCraftingRequirement>
{
    public int craftingID;
    public int craftingReqType;
    public int reqKey;
    public int reqVal;
}
