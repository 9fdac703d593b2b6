/*
 * Notifications sit in a static table indexed by type and category, one list per cell. Notify,
 * Unnotify and the clear methods edit a cell and then push that category to the registered
 * handlers. A handler joins through NotificationHandlerCheckIn, which at once sends it every
 * category it lists, and leaves through NotificationHandlerCheckOut. Because the table is static,
 * entries added while no manager exists stay there until a handler checks in.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the in-game badges: active notifications per type and category, and the NotificationHandlers
/// that show them. Notifications live in static lists, so they can be raised before the manager's
/// object exists; a handler is updated when it checks in and whenever its category changes.
/// </summary>
public class InGameNotificationManager : MonoBehaviour
{
    // Type indexes 1 and 2 are read by NotificationHandler, so the values must stay as they are.
    public enum NotificationType
    {
        /// <summary>
        /// The values index the table's first dimension, sized by the value count, so they must run
        /// from 0 without gaps.
        /// </summary>
        None = 0,
        New = 1,
        ActionAvailable = 2
    }

    /// <summary>
    /// Each value, cast to int, indexes the table's second dimension, so the default numbering from
    /// 0 must be kept.
    /// </summary>
    public enum NotificationCategory
    {
        Hero,
        GuildJoined,
        GuildChatMessage,
        GuildGifts,
        Achievement,
        DailyGoal,
        Upgrade
    }

    public class Notification
    {
        /// <summary>
        /// Used by the overloads that take no unique id, so all of their notifications for one
        /// associated id share a single slot.
        /// </summary>
        public const int DEFAULT_UNIQUE_ID = -1;
        public const int DEFAULT_QUANTITY = 1;

        public int m_AssociatedID;
        public int m_UniqueID;
        public int m_Quantity;

        public Notification(int associatedID, int uniqueID, int quantity)
        {
            m_AssociatedID = associatedID;
            m_UniqueID = uniqueID;
            m_Quantity = quantity;
        }
    }

    public const int NOTIFICATION_ID_FOR_GUILD_JOINED = 17;
    public const int NOTIFICATION_ID_FOR_GUILD_CHAT_MESSAGE = 18;

    public GameObject m_NewNotificationPrefab;
    public GameObject m_ActionAvailableNotificationPrefab;

    private static InGameNotificationManager s_Instance;
    /// <summary>
    /// These counts size the table, so they must be declared above s_Notifications: static fields
    /// initialise in textual order.
    /// </summary>
    private static readonly int s_TypeCount = System.Enum.GetValues(typeof(NotificationType)).Length;
    private static readonly int s_CategoryCount = System.Enum.GetValues(typeof(NotificationCategory)).Length;
    private static List<Notification>[,] s_Notifications = NewTable();

    private readonly List<NotificationHandler> m_Handlers = new List<NotificationHandler>();

    private static List<Notification>[,] NewTable()
    {
        List<Notification>[,] table = new List<Notification>[s_TypeCount, s_CategoryCount];
        for (int t = 0; t < s_TypeCount; t++)
        {
            for (int c = 0; c < s_CategoryCount; c++)
            {
                table[t, c] = new List<Notification>();
            }
        }
        return table;
    }

    public static InGameNotificationManager Get()
    {
        // The scene is searched only while nothing is cached; the result stays null when the scene
        // has no manager, which callers check for.
        if (s_Instance == null)
        {
            s_Instance = FindObjectOfType<InGameNotificationManager>();
        }
        return s_Instance;
    }

    public static void Notify(int associatedID, NotificationType type, NotificationCategory category)
    {
        Notify(associatedID, Notification.DEFAULT_UNIQUE_ID, Notification.DEFAULT_QUANTITY, type, category);
    }

    public static void Notify(int associatedID, int quantity, NotificationType type, NotificationCategory category)
    {
        Notify(associatedID, Notification.DEFAULT_UNIQUE_ID, quantity, type, category);
    }

    /// <summary>
    /// Adds a notification. One with the same id and unique id replaces the earlier one.
    /// </summary>
    public static void Notify(int associatedID, int uniqueID, int quantity, NotificationType type, NotificationCategory category)
    {
        // Example: Notify(5, 2, New, Hero) then Notify(5, 3, New, Hero) leave one entry for id 5
        // with quantity 3, because both use the default unique id.
        List<Notification> list = s_Notifications[(int)type, (int)category];
        list.RemoveAll(x => x.m_AssociatedID == associatedID && x.m_UniqueID == uniqueID);
        list.Add(new Notification(associatedID, uniqueID, quantity));
        // With no manager the entry still stays in the table, and a handler receives it when it
        // later checks in.
        if (Get() != null)
        {
            Get().PushNotificationUpdate(category);
        }
    }

    public static void Unnotify(int associatedID, NotificationType type, NotificationCategory category)
    {
        // Removes every entry with the id, whatever its unique id.
        s_Notifications[(int)type, (int)category].RemoveAll(x => x.m_AssociatedID == associatedID);
        if (Get() != null)
        {
            Get().PushNotificationUpdate(category);
        }
    }

    /// <summary>
    /// Refreshes the upgrade badges after the daily reset.
    /// </summary>
    public static void UpdateUpgradeNotifications()
    {
        if (Get() != null)
        {
            Get().PushNotificationUpdate(NotificationCategory.Upgrade);
        }
    }

    /// <summary>
    /// With pushUpdate false, handlers keep showing the old state until a later push for this
    /// category.
    /// </summary>
    public void ClearNotification(int associatedID, NotificationType type, NotificationCategory category, bool pushUpdate)
    {
        s_Notifications[(int)type, (int)category].RemoveAll(x => x.m_AssociatedID == associatedID);
        if (pushUpdate)
        {
            PushNotificationUpdate(category);
        }
    }

    public void ClearNotifications(NotificationType type, NotificationCategory category, bool pushUpdate)
    {
        s_Notifications[(int)type, (int)category].Clear();
        if (pushUpdate)
        {
            PushNotificationUpdate(category);
        }
    }

    /// <summary>
    /// Hands every type's notifications of the category to the handlers showing that category.
    /// </summary>
    public void PushNotificationUpdate(NotificationCategory category)
    {
        // Enumerates a copy, so a handler that checks in or out during its update does not change
        // the list being looped over.
        foreach (NotificationHandler handler in m_Handlers.ToArray())
        {
            if (System.Array.IndexOf(handler.GetAssociatedCategories(), category) >= 0)
            {
                UpdateHandler(handler, category);
            }
        }
    }

    public void NotificationHandlerCheckIn(NotificationHandler handler)
    {
        // The Contains check prevents double registration, so a repeated check-in only refreshes
        // the handler.
        if (!m_Handlers.Contains(handler))
        {
            m_Handlers.Add(handler);
        }
        foreach (NotificationCategory category in handler.GetAssociatedCategories())
        {
            UpdateHandler(handler, category);
        }
    }

    public void NotificationHandlerCheckOut(NotificationHandler handler)
    {
        m_Handlers.Remove(handler);
    }

    private static void UpdateHandler(NotificationHandler handler, NotificationCategory category)
    {
        // Every type index is sent, None included, and the handler receives the table's own list,
        // not a copy.
        for (int t = 0; t < s_TypeCount; t++)
        {
            handler.UpdateNotifications(t, (int)category, s_Notifications[t, (int)category]);
        }
    }
}
