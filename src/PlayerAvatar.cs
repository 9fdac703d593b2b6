using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's avatar: the portrait of the hero class the player picked, the level and an outline.
/// Tapping it runs the callback given at setup.
/// </summary>
public class PlayerAvatar : MonoBehaviour
{
    /// <summary>
    /// Sizes in pixels.
    /// </summary>
    public enum AvatarSize
    {
        SmlRdd = 86,
    }

    private const string PREFAB_PATH = "UI/PlayerAvatar";

    [SerializeField] private SpriteSwapper m_Portrait;
    [SerializeField] private Text m_LevelText;
    [SerializeField] private GameObject m_Outline;
    [SerializeField] private Button m_Button;

    private Action m_OnClick;

    /// <summary>
    /// Creates an avatar from its prefab under the parent.
    /// </summary>
    public static PlayerAvatar Instantiate(Transform parent)
    {
        PlayerAvatar prefab = Resources.Load<PlayerAvatar>(PREFAB_PATH);
        PlayerAvatar avatar = UnityEngine.Object.Instantiate(prefab);
        avatar.transform.SetParent(parent, false);
        return avatar;
    }

    /// <summary>
    /// Shows the local player.
    /// </summary>
    public void SetupForLocalUser(bool showLevel = true, Action onClick = null)
    {
        LocalUser user = BlitzHelper.currentUser;
        Setup(user.avatarID, user.GetLevel(), showLevel, onClick);
    }

    /// <summary>
    /// Shows another player; a level of 0 or less is hidden.
    /// </summary>
    public void SetupForRemoteUser(int avatarID, int level = 0, int size = (int)AvatarSize.SmlRdd, Action onClick = null)
    {
        Setup(avatarID, level, level > 0, onClick);
        RectTransform rt = transform as RectTransform;
        if (rt != null)
        {
            rt.sizeDelta = new Vector2(size, size);
        }
    }

    public void SetOutlineActive(bool active)
    {
        if (m_Outline != null)
        {
            m_Outline.SetActive(active);
        }
    }

    private void Setup(int avatarID, int level, bool showLevel, Action onClick)
    {
        GSCharacter character = GSCharacter.ByClassID(avatarID);
        if (character != null && m_Portrait != null)
        {
            m_Portrait.SetSprite(character.image);
        }

        if (m_LevelText != null)
        {
            m_LevelText.text = level.ToString();
            m_LevelText.gameObject.SetActive(showLevel);
        }

        m_OnClick = onClick;
        if (m_Button != null)
        {
            m_Button.onClick.RemoveAllListeners();
            m_Button.onClick.AddListener(OnClicked);
        }
    }

    private void OnClicked()
    {
        if (m_OnClick != null)
        {
            m_OnClick();
        }
    }
}
