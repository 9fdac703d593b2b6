/*
 * One account level (see DB.AccountLevelDB): the key that marks its rewards as given and the
 * crafting entry that gives them.
 */
[System.Serializable]
public class AccountLevelObj : GSStaticData<AccountLevelObj>
{
    public int level;
    public int exp;
    public int keyID;
    public int craftingID;
}
