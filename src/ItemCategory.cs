/*
 * The category of an item (GSItem.category holds it as an int).
 */
public enum ItemCategory
{
    none = 0,
    Unit = 1,
    UnitPiece = 2,
    GiveCurrency = 3,
    SummonKey = 4,
    awakeGem = 5,
    staminaItem = 6,
    Xp = 7
}
