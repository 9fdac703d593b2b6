/// <summary>
/// A pet's three stat slots; the lower-cased name is part of the pet power property keys.
/// </summary>
public enum PetStatSlot
{
    Primary,
    Secondary,
    Tertiary,
}
