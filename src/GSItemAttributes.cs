/*
 * An attribute row of an item (see DB.ItemDB.GetItemAttributes), e.g. the stamina or experience a
 * consumable gives in val1.
 */
[System.Serializable]
public class GSItemAttributes : GSStaticData<GSItemAttributes>
{
    public int itemID;
    public int val1;
    public int val2;
}
