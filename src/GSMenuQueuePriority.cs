/// <summary>
/// Static data row holding a menu priority and an enabled flag.
/// </summary>
[System.Serializable]
public class GSMenuQueuePriority : GSStaticData<GSMenuQueuePriority>
{
    public int priority;
    public bool enabled;
}
