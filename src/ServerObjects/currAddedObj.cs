namespace ServerObjects
{
    /// <summary>
    /// An amount of a currency a reply added (negative when spent).
    /// </summary>
    public class currAddedObj
    {
        public int currencyType;
        public int amount;
    }
}
