using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of menu_GuildGifts: a gift, or a stack of gifts of one kind whose giver is hidden. Redeem
/// claims it from the server (the whole stack at once), shows the rewards and tells the menu.
/// </summary>
public class listItem_GuildGifts : MonoBehaviour
{
    public Text titleText;

    public Text descText;

    public Text giverText;

    public Text counterText;

    public SpriteSwapper giftImage;

    private GuildGift m_Gift;

    private GSGuildGifts m_Data;

    private menu_GuildGifts m_Menu;

    private int m_Count;

    private bool m_Redeeming;

    public GuildGift Gift
    {
        get { return m_Gift; }
    }

    public string GiftID
    {
        get { return m_Gift.giftId; }
    }

    public void Init(GuildGift gift, menu_GuildGifts menu, GSGuildGifts data)
    {
        m_Gift = gift;
        m_Menu = menu;
        m_Data = data;
        m_Count = 1;
        m_Redeeming = false;

        if (titleText != null)
        {
            titleText.text = LocUtil.Localize(data.title);
        }
        if (descText != null)
        {
            descText.text = LocUtil.Localize(data.desc);
        }
        if (giverText != null)
        {
            giverText.gameObject.SetActive(data.show_giver);
            giverText.text = data.show_giver ? GameUtil.DecodeNonAsciiString(gift.giverName) : string.Empty;
        }
        if (giftImage != null)
        {
            giftImage.SetSprite(data.img);
        }
        UpdateCounter();
    }

    /// <summary>
    /// Adds one more gift of this kind to the stack.
    /// </summary>
    public void IncrementCounter()
    {
        m_Count++;
        UpdateCounter();
    }

    /// <summary>
    /// Redeem button.
    /// </summary>
    public void OnRedeemClicked()
    {
        if (m_Redeeming)
        {
            return;
        }

        m_Redeeming = true;
        bool all = m_Count > 1;
        Singleton<LoadingManager>.Instance.EnableInputBlocker();
        Singleton<GuildManager>.Instance.RedeemGift(m_Gift, all, (ServerObj_Response response) =>
        {
            Singleton<LoadingManager>.Instance.DisableInputBlocker();
            m_Redeeming = false;
            if (!response.success)
            {
                Debug.LogError("Could not redeem guild gift " + m_Gift.giftId);
                return;
            }

            m_Menu.GiftRedeemed(this, all);
            VillageManager.Instance.OpenMenu<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, (RewardSequenceScreen menu) =>
            {
                menu.Setup(response, m_Data.chestArt);
            });
        });
    }

    private void UpdateCounter()
    {
        if (counterText != null)
        {
            counterText.gameObject.SetActive(m_Count > 1);
            counterText.text = "x" + m_Count;
        }
    }
}
