namespace ServerObjects
{
    /// <summary>
    /// An item a reply added to the player's inventory.
    /// </summary>
    public class itemsAddedObj
    {
        public int itemID;
        public int quantity;
    }
}
