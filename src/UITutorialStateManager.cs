/*
 * Tracks, per tutorial UI type, whether the element is enabled and whether it glows, and pushes
 * those states to registered handlers. Handlers register with CheckIn and leave with CheckOut.
 * SetGlowing and SetEnabled update the matching set, then call every handler listed for that type,
 * removing null entries on the way. IsSeen combines intro progress, a saved flag and a fixed list
 * of types.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


using System.Collections.Generic;

public class UITutorialStateManager : Singleton<UITutorialStateManager>
{
    /// <summary>
    /// The key is this prefix plus the enum name, for example "TutorialSeen_Village_ButtonShop".
    /// </summary>
    private static readonly string SEEN_PREFKEY = "TutorialSeen_";

    /// <summary>
    /// Only these types can ever be reported unseen. IsSeen returns true for any type not listed.
    /// </summary>
    private static readonly List<UITutorialType> NEEDS_TO_BE_SEEN = new List<UITutorialType>()
    {
        UITutorialType.Village_ButtonShop,
        UITutorialType.Village_ButtonArena,
        UITutorialType.Village_ButtonGuild,
        UITutorialType.Village_ButtonSummon,
        UITutorialType.Village_ButtonHeroes,
        UITutorialType.Village_ButtonWorld,
        UITutorialType.Village_ButtonGoals,
        UITutorialType.Village_ButtonMail,
        UITutorialType.Village_ButtonOptions,
        UITutorialType.Village_ButtonQuests,
        UITutorialType.Village_TopUI,
        // Could probably add more buttons, if they open menus, too.
    };

    HashSet<UITutorialType> m_EnabledObjects = new HashSet<UITutorialType>();
    HashSet<UITutorialType> m_GlowingObjects = new HashSet<UITutorialType>();
    /// <summary>
    /// Several handlers can share one type. CheckIn keeps each handler in its list at most once.
    /// </summary>
    Dictionary<UITutorialType, List<UITutorialStateHandler>> m_Handlers = new Dictionary<UITutorialType, List<UITutorialStateHandler>>();

    public void CheckIn(UITutorialStateHandler handler)
    {
        if (!m_Handlers.ContainsKey(handler.MyUIType))
        {
            m_Handlers.Add(handler.MyUIType, new List<UITutorialStateHandler>());
        }
        if (!m_Handlers[handler.MyUIType].Contains(handler))
        {
            m_Handlers[handler.MyUIType].Add(handler);
        }
    }

    public void CheckOut(UITutorialStateHandler handler)
    {
        if (m_Handlers.ContainsKey(handler.MyUIType) && m_Handlers[handler.MyUIType] != null)
        {
            if (m_Handlers[handler.MyUIType].Contains(handler))
            {
                m_Handlers[handler.MyUIType].Remove(handler);
            }
        }
    }

    public bool IsSeen(UITutorialType uiType)
    {
        // Once intro progress reaches the number of checkpoint keys, every type counts as seen,
        // whatever has been saved.
        if (IntroTutorialManager.GetIntroTutorialProgress() >= IntroTutorialManager.checkpointKeys.Keys.Count)
        {
            return true;
        }
        if (PlayerPrefs.GetInt(SEEN_PREFKEY + uiType.ToString(), 0) == 1)
        {
            return true;
        }
        if (!NEEDS_TO_BE_SEEN.Contains(uiType))
        {
            return true;
        }
        return false;
    }

    public bool IsEnabled(UITutorialType uiType)
    {
        return m_EnabledObjects.Contains(uiType);
    }

    public bool IsGlowing(UITutorialType uiType)
    {
        return m_GlowingObjects.Contains(uiType);
    }

    public void SetGlowing(UITutorialType uiType, bool enabled)
    {
        if (enabled)
        {
            m_GlowingObjects.Add(uiType);
        }
        else
        {
            m_GlowingObjects.Remove(uiType);
        }

        if (m_Handlers.ContainsKey(uiType) && m_Handlers[uiType] != null)
        {
            for (int i = 0; i < m_Handlers[uiType].Count; i++)
            {
                // A null entry is removed in place, and i-- keeps the index on the element that
                // shifted into slot i, so none are skipped.
                if (m_Handlers[uiType][i] == null)
                {
                    m_Handlers[uiType].RemoveAt(i);
                    i--;
                    continue;
                }
                m_Handlers[uiType][i].SetGlowing(enabled);
            }
        }
    }

    public void SetEnabled(UITutorialType uiType, bool enabled, bool trySetActive)
    {
        if (enabled)
        {
            // Enabling saves the seen flag, so IsSeen stays true afterwards. Disabling does not
            // clear that flag.
            PlayerPrefs.SetInt(SEEN_PREFKEY + uiType.ToString(), 1);
            m_EnabledObjects.Add(uiType);
        }
        else
        {
            m_EnabledObjects.Remove(uiType);
        }

        // With trySetActive false, only the enabled set changes and no handler is told.
        if (trySetActive && m_Handlers.ContainsKey(uiType) && m_Handlers[uiType] != null)
        {
            for (int i = 0; i < m_Handlers[uiType].Count; i++)
            {
                if (m_Handlers[uiType][i] == null)
                {
                    m_Handlers[uiType].RemoveAt(i);
                    i--;
                    continue;
                }
                m_Handlers[uiType][i].SetInteractableState(enabled);
            }
        }
    }
}
