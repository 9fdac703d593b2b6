using Newtonsoft.Json;

/// <summary>
/// A scheduled event whose static row (title, texts, images) is a row of its own table. GSSchedule
/// builds it through FromStatic; its badge opens the event menu that GSEventBundle names for its
/// event type.
/// </summary>
[System.Serializable]
public abstract class GSEventSchedulable<T> : GSEvent<T>, ISchedulable where T : GSEventSchedulable<T>, new()
{
    [JsonIgnore] public GSSchedule schedule { get; set; }

    public static T FromStatic(string id, GSSchedule schedule)
    {
        // A JSON round trip keeps the static row untouched when the schedule is set.
        T schedulable = JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(ByID(id)));
        schedulable.schedule = schedule;
        return schedulable;
    }

    public virtual void BadgeClicked()
    {
        EventMenuOpener.Open((T)this);
    }

    public bool BadgeVisible()
    {
        return schedule.showsHudBadge == (int)HudBadgeMode.Enabled;
    }

    public void UpdateNotifications()
    {
    }

    public void MarkSeen()
    {
    }
}
