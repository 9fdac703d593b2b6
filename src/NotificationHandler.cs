/*
 * Shows notification badges on a UI element. Start sizes a count grid indexed by notification type
 * and category, creates or adopts a New badge and an action-available badge, and checks in with
 * InGameNotificationManager. The manager calls UpdateNotifications with the active notifications
 * for one type and category. The handler sums their quantities, filtered by m_AssociatedID when it
 * is ID-based, stores the sum and redraws both badges. The static setters change the ID or
 * categories of handlers under a GameObject and ask the manager to push fresh updates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationHandler : MonoBehaviour
{
    /// <summary>
    /// When true, the handler counts only notifications whose m_AssociatedID matches its own, and
    /// only such handlers respond to the ID setters. When false, every notification it is given
    /// counts.
    /// </summary>
    [SerializeField]
    private bool m_IDBasedHandler;

    /// <summary>
    /// Optional hand-placed badges. If either one is set, Start instantiates no prefabs and uses
    /// both references as they are, so a null one simply has no badge. Their text is never written.
    /// </summary>
    [SerializeField]
    private GameObject m_CustomNewNotification;

    [SerializeField]
    private GameObject m_CustomActionAvailableNotification;

    private GameObject m_NewNotification;

    private GameObject m_ActionAvailableNotification;

    /// <summary>
    /// Categories this handler follows. ButtonClearNewNotifications clears these categories, and
    /// the setters push updates for them.
    /// </summary>
    [SerializeField]
    private InGameNotificationManager.NotificationCategory[] m_AssociatedCategories = new InGameNotificationManager.NotificationCategory[0];

    /// <summary>
    /// An update whose type index matches any entry here is dropped before counting, so the stored
    /// count for that type stays unchanged.
    /// </summary>
    [SerializeField]
    private InGameNotificationManager.NotificationType[] m_IgnoredTypes = new InGameNotificationManager.NotificationType[0];

    /// <summary>
    /// Added to the prefab badge's anchored position after it is parented. Custom badges are not
    /// moved.
    /// </summary>
    [SerializeField]
    private Vector2 m_NewNotificationOffset = Vector2.zero;

    [SerializeField]
    private Vector2 m_ActionAvailableNotificationOffset = Vector2.zero;

    /// <summary>
    /// A negative value means no ID has been set. ButtonClearNewNotifications refuses to clear for
    /// an ID-based handler in that state.
    /// </summary>
    [NonSerialized]
    public int m_AssociatedID = -1;

    /// <summary>
    /// Sums indexed as [type, category]. The grid is 0 by 0 until Start allocates it, so updates
    /// must arrive only after the check-in at the end of Start.
    /// </summary>
    private int[,] m_NotificationCounts = new int[0, 0];

    /// <summary>
    /// Sets the ID only on ID-based handlers in the hierarchy, inactive ones included, that list
    /// the given category. It then pushes an update for each of their categories so the badges
    /// recount with the new ID. Example: a handler listing A and B, given an ID for B, takes the ID
    /// and gets updates for both A and B.
    /// </summary>
    public static void SetAssociatedID(GameObject gameObject, InGameNotificationManager.NotificationCategory category, int associatedID)
    {
        NotificationHandler[] handlers = gameObject.GetComponentsInChildren<NotificationHandler>(true);
        for (int i = 0; i < handlers.Length; i++)
        {
            NotificationHandler notificationHandler = handlers[i];
            if (!notificationHandler.m_IDBasedHandler)
            {
                continue;
            }
            bool listsCategory = false;
            for (int j = 0; j < notificationHandler.m_AssociatedCategories.Length; j++)
            {
                listsCategory = (listsCategory || notificationHandler.m_AssociatedCategories[j] == category);
            }
            if (!listsCategory)
            {
                continue;
            }
            notificationHandler.m_AssociatedID = associatedID;
            if (InGameNotificationManager.Get() != null)
            {
                InGameNotificationManager.NotificationCategory[] associatedCategories = notificationHandler.m_AssociatedCategories;
                for (int k = 0; k < associatedCategories.Length; k++)
                {
                    InGameNotificationManager.NotificationCategory notificationCategory = associatedCategories[k];
                    InGameNotificationManager.Get().PushNotificationUpdate(notificationCategory);
                }
            }
        }
    }

    /// <summary>
    /// Every handler under the object, ID-based or not, receives the same array reference, so all
    /// of them share it. Each then requests updates for its new categories. Counts already stored
    /// for categories that are no longer listed stay in the grid.
    /// </summary>
    public static void SetAssociatedCategory(GameObject gameObject, InGameNotificationManager.NotificationCategory[] category)
    {
        NotificationHandler[] handlers = gameObject.GetComponentsInChildren<NotificationHandler>(true);
        for (int i = 0; i < handlers.Length; i++)
        {
            NotificationHandler notificationHandler = handlers[i];
            notificationHandler.m_AssociatedCategories = category;
            if (InGameNotificationManager.Get() != null)
            {
                InGameNotificationManager.NotificationCategory[] associatedCategories = notificationHandler.m_AssociatedCategories;
                for (int j = 0; j < associatedCategories.Length; j++)
                {
                    InGameNotificationManager.NotificationCategory notificationCategory = associatedCategories[j];
                    InGameNotificationManager.Get().PushNotificationUpdate(notificationCategory);
                }
            }
        }
    }

    /// <summary>
    /// Same as the category-filtered overload, except that every ID-based handler takes the ID
    /// whatever its categories.
    /// </summary>
    public static void SetAssociatedID(GameObject gameObject, int associatedID)
    {
        NotificationHandler[] handlers = gameObject.GetComponentsInChildren<NotificationHandler>(true);
        for (int i = 0; i < handlers.Length; i++)
        {
            NotificationHandler notificationHandler = handlers[i];
            if (!notificationHandler.m_IDBasedHandler)
            {
                continue;
            }
            notificationHandler.m_AssociatedID = associatedID;
            if (InGameNotificationManager.Get() != null)
            {
                InGameNotificationManager.NotificationCategory[] associatedCategories = notificationHandler.m_AssociatedCategories;
                for (int j = 0; j < associatedCategories.Length; j++)
                {
                    InGameNotificationManager.NotificationCategory notificationCategory = associatedCategories[j];
                    InGameNotificationManager.Get().PushNotificationUpdate(notificationCategory);
                }
            }
        }
    }

    public int GetAssociatedID()
    {
        return m_AssociatedID;
    }

    public InGameNotificationManager.NotificationCategory[] GetAssociatedCategories()
    {
        return m_AssociatedCategories;
    }

    /// <summary>
    /// For each associated category, clears New notifications: only this ID's when ID-based,
    /// otherwise all of them. It logs an error and clears nothing when an ID-based handler has no
    /// ID or the category list is empty.
    /// </summary>
    public void ButtonClearNewNotifications()
    {
        if (InGameNotificationManager.Get() == null)
        {
            return;
        }
        if (m_IDBasedHandler && m_AssociatedID < 0)
        {
            Debug.LogError("NotificationHandler.ClearNewNotification: Failed to clear new notification because no associated id has been set.", this);
            return;
        }
        if (m_AssociatedCategories.Length <= 0)
        {
            Debug.LogError("NotificationHandler.ClearNewNotification: Failed to clear new notification because no associated categories have been set.", this);
            return;
        }
        if (m_IDBasedHandler)
        {
            InGameNotificationManager.NotificationCategory[] associatedCategories = m_AssociatedCategories;
            for (int i = 0; i < associatedCategories.Length; i++)
            {
                InGameNotificationManager.NotificationCategory notificationCategory = associatedCategories[i];
                InGameNotificationManager.Get().ClearNotification(m_AssociatedID, InGameNotificationManager.NotificationType.New, notificationCategory, true);
            }
            return;
        }
        InGameNotificationManager.NotificationCategory[] associatedCategories2 = m_AssociatedCategories;
        for (int j = 0; j < associatedCategories2.Length; j++)
        {
            InGameNotificationManager.NotificationCategory category = associatedCategories2[j];
            InGameNotificationManager.Get().ClearNotifications(InGameNotificationManager.NotificationType.New, category, true);
        }
    }

    /// <summary>
    /// The sum replaces the cell's previous value rather than adding to it, so the list must hold
    /// every active notification for this type and category. Example: quantities 2 and 3 with
    /// matching IDs store 5. A notification carrying another ID adds nothing for an ID-based
    /// handler.
    /// </summary>
    public void UpdateNotifications(int notificationTypeIndex, int notificationCategoryIndex, List<InGameNotificationManager.Notification> activeNotifications)
    {
        foreach (InGameNotificationManager.NotificationType notificationType in m_IgnoredTypes)
        {
            if (notificationTypeIndex == (int)notificationType)
            {
                return;
            }
        }
        int count = 0;
        foreach (InGameNotificationManager.Notification activeNotification in activeNotifications)
        {
            if (!m_IDBasedHandler || m_AssociatedID == activeNotification.m_AssociatedID)
            {
                count += activeNotification.m_Quantity;
            }
        }
        m_NotificationCounts[notificationTypeIndex, notificationCategoryIndex] = count;
        DisplayNotifications();
    }

    /// <summary>
    /// Sums one type's row across all categories. Before Start the grid has no columns, so the
    /// result is 0.
    /// </summary>
    private int GetNotificationCount(int typeIndex)
    {
        int count = 0;
        for (int i = 0; i < m_NotificationCounts.GetLength(1); i++)
        {
            count += m_NotificationCounts[typeIndex, i];
        }
        return count;
    }

    private void DisplayNotifications()
    {
        // The New type feeds the New badge and the ActionAvailable type the action-available badge.
        int newCount = GetNotificationCount((int)InGameNotificationManager.NotificationType.New);
        int actionAvailableCount = GetNotificationCount((int)InGameNotificationManager.NotificationType.ActionAvailable);
        if (m_NewNotification != null)
        {
            m_NewNotification.SetActive(newCount > 0);
            // Only prefab badges get the count written into their first Text child, which is found
            // even when inactive. Custom badges keep their own content.
            if (m_CustomNewNotification == null)
            {
                m_NewNotification.GetComponentInChildren<Text>(true).text = newCount.ToString();
            }
        }
        if (m_ActionAvailableNotification != null)
        {
            // The action badge yields to the New badge. Example: New 2 and action 3 shows only the
            // New badge reading 2; New 0 and action 3 shows the action badge reading 3.
            m_ActionAvailableNotification.SetActive(actionAvailableCount > 0 && (newCount <= 0 || m_NewNotification == null));
            if (m_CustomActionAvailableNotification == null)
            {
                m_ActionAvailableNotification.GetComponentInChildren<Text>(true).text = actionAvailableCount.ToString();
            }
        }
    }

    /// <summary>
    /// Custom badges start hidden so that they appear only once a positive count arrives.
    /// </summary>
    private void Awake()
    {
        if (m_CustomNewNotification != null)
        {
            m_CustomNewNotification.SetActive(false);
        }
        if (m_CustomActionAvailableNotification != null)
        {
            m_CustomActionAvailableNotification.SetActive(false);
        }
    }

    private void Start()
    {
        // Enum values are cast and used as indices, so each enum must be numbered from 0 without
        // gaps for this sizing to cover them.
        int typeCount = Enum.GetValues(typeof(InGameNotificationManager.NotificationType)).Length;
        int categoryCount = Enum.GetValues(typeof(InGameNotificationManager.NotificationCategory)).Length;
        m_NotificationCounts = new int[typeCount, categoryCount];
        for (int i = 0; i < typeCount; i++)
        {
            for (int j = 0; j < categoryCount; j++)
            {
                m_NotificationCounts[i, j] = 0;
            }
        }
        if (m_CustomNewNotification == null && m_CustomActionAvailableNotification == null)
        {
            // Each prefab badge is parented without keeping its world position, shifted by its
            // offset, and hidden until counts arrive.
            RectTransform badgeRect = (m_NewNotification = UnityEngine.Object.Instantiate(InGameNotificationManager.Get().m_NewNotificationPrefab)).GetComponent<RectTransform>();
            m_NewNotification.transform.SetParent(base.transform, false);
            badgeRect.anchoredPosition += m_NewNotificationOffset;
            m_NewNotification.SetActive(false);
            badgeRect = (m_ActionAvailableNotification = UnityEngine.Object.Instantiate(InGameNotificationManager.Get().m_ActionAvailableNotificationPrefab)).GetComponent<RectTransform>();
            m_ActionAvailableNotification.transform.SetParent(base.transform, false);
            badgeRect.anchoredPosition += m_ActionAvailableNotificationOffset;
            m_ActionAvailableNotification.SetActive(false);
        }
        else
        {
            m_NewNotification = m_CustomNewNotification;
            m_ActionAvailableNotification = m_CustomActionAvailableNotification;
        }
        // Registering last means any update the manager sends finds the grid and badges ready.
        InGameNotificationManager.Get().NotificationHandlerCheckIn(this);
    }

    private void OnDestroy()
    {
        if (InGameNotificationManager.Get() != null)
        {
            InGameNotificationManager.Get().NotificationHandlerCheckOut(this);
        }
    }
}
