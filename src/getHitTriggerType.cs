/// <summary>
/// What an action controller's hit triggers on its target.
/// </summary>
public enum getHitTriggerType
{
    none,
    getHit,
}
