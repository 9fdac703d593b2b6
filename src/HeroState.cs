/// <summary>
/// A hero's promotional state from GSCharacterStatus.
/// </summary>
public enum HeroState
{
    None,
    New,
    LimitedTime,
}
