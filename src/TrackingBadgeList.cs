/*
 * The village's column of event tracker badges. It tracks nothing until the tutorial has ended
 * (SetReadyToTrack); UpdateBadges then reloads the schedulables whose badges are visible now.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackingBadgeList : MonoBehaviour
{
    private bool m_ReadyToTrack;
    private List<ISchedulable> m_Tracked = new List<ISchedulable>();

    public void SetReadyToTrack()
    {
        m_ReadyToTrack = true;
        UpdateBadges();
    }

    public void UpdateBadges()
    {
        if (!m_ReadyToTrack)
        {
            return;
        }
        m_Tracked = GSSchedule.GetSchedulablesForTrackerBadges().FindAll(x => x.BadgeVisible());
    }

    /// <summary>
    /// A tap on the tracked badge of the schedule with that id.
    /// </summary>
    public void BadgeClicked(string scheduleID)
    {
        ISchedulable tracked = m_Tracked.Find(x => x.schedule.id == scheduleID);
        if (tracked != null)
        {
            tracked.BadgeClicked();
        }
    }
}
