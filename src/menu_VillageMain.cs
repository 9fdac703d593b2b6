/*
 * Drives the main village header: username, level, experience bar, crowns and coins, both stamina
 * readouts, the player avatar and guild notification badges. Start fills everything from the
 * current user once. After that, callers and the LevelManager experience event keep the text and
 * bar current; the event is subscribed only while the object is enabled. GuildNotifCheck resets
 * the guild badges and rebuilds them from a guild info request, and the buttons open the shop, PvP
 * and the player's own profile.
 */
using UnityEngine;
using UnityEngine.UI;
using ServerObjects;

public class menu_VillageMain : MonoBehaviour
{
    [SerializeField] private Text txtCrowns;
    [SerializeField] private Text txtCoins;
	[SerializeField] private Text txtUsername;
    [SerializeField] private Text txtUserLevel;
    [SerializeField] private Text txtStaminaPVE;
    [SerializeField] private Text txtQuicklootStamina;
	[SerializeField] private Image userLevelProgressBar;
    [SerializeField] private Text userEXPText;
    [SerializeField] private RectTransform m_PlayerAvatarParent;

    private PlayerAvatar m_PlayerAvatar;
	
    void Start()
    {
		txtUsername.text = BlitzHelper.currentUser.GetUsername();
		LevelUpdated(BlitzHelper.currentUser.GetLevel(), DB.AccountLevelDB.GetAccountLevel(BlitzHelper.currentUser.exp));

        expUpdated(DB.AccountLevelDB.GetExpPctToNextLevel());

        txtQuicklootStamina.text = Mathf.Floor(Singleton<QuickLootStaminaManager>.Instance.GetQuickLootStamina()).ToString();

        m_PlayerAvatar = PlayerAvatar.Instantiate(m_PlayerAvatarParent);
        GuildNotifCheck();
    }

	void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a hidden header gets no experience updates
        // and re-enabling adds no second handler.
        LevelManager.OnEXPUpdated += expUpdated;
        // OnEnable runs before Start, so on the first enable the avatar is still null and nothing
        // happens; later enables refresh it.
        AvatarUpdate();
    }

	public void UsernameChanged()
	{
		txtUsername.text = BlitzHelper.currentUser.GetUsername();
	}

	public void VillageLoadingDone()
	{
		LevelManager.AddExp(0);
	}

	public void CurrencyUpdated(long crown , long coin)
	{
		txtCrowns.text = "" + crown;
		txtCoins.text = "" + coin;

        if (VillageManager.Instance != null)
        {
            // The extra-item readout in the top bar is refreshed whenever currencies change.
            VillageManager.Instance.UpdateReadout();
        }
	}

    public void AvatarUpdate()
    {
        if (m_PlayerAvatar != null)
        {
            m_PlayerAvatar.SetupForLocalUser(false, null);
        }
    }

    public void GuildNotifCheck()
    {
        // Both guild chat badges are cleared first, so the counts set in the response replace
        // earlier ones. If the user has no guild or the request fails, they stay cleared.
        InGameNotificationManager.Unnotify(
            InGameNotificationManager.NOTIFICATION_ID_FOR_GUILD_CHAT_MESSAGE,
            InGameNotificationManager.NotificationType.New,
            InGameNotificationManager.NotificationCategory.GuildChatMessage);

        InGameNotificationManager.Unnotify(
            InGameNotificationManager.NOTIFICATION_ID_FOR_GUILD_CHAT_MESSAGE,
            InGameNotificationManager.NotificationType.ActionAvailable,
            InGameNotificationManager.NotificationCategory.GuildChatMessage);

        int guildIdForJoinNotification = BlitzPlayerPrefs.GetInt(LoginManager.GUILD_ID_FOR_JOIN_NOTIFICATION, 0);
        // A stored guild ID of 0 or less means there is no pending join notice, so that badge is
        // cleared too.
        if (guildIdForJoinNotification <= 0)
        {
            InGameNotificationManager.Unnotify(
                InGameNotificationManager.NOTIFICATION_ID_FOR_GUILD_JOINED,
                InGameNotificationManager.NotificationType.New,
                InGameNotificationManager.NotificationCategory.GuildJoined);
        }

        if (BlitzHelper.currentUser.guild != null)
        {
            // The callback runs when the guild info arrives, after this method has returned.
            Singleton<GuildManager>.Instance.GetLocalGuildInfo(false, false, true, true,
                delegate(ServerObj_Response resp)
                {
                    int numNewGuildChatMessages = 0;

                    if (resp != null && resp.success)
                    {
                        if (resp.msgs != null)
                        {
                            // Messages numbered above the last one read count as new: with 40
                            // read, messages 39, 41 and 42 give 2.
                            int lastMessageRead = BlitzPlayerPrefs.GetInt("LastGuildMessageRead", 0);
                            for (int i = 0; i < resp.msgs.Length; i++)
                            {
                                GuildChatMessage gcm = null;
                                if (!string.IsNullOrEmpty(resp.msgs[i]))
                                {
                                    try
                                    {
                                        gcm = Newtonsoft.Json.JsonConvert.DeserializeObject<GuildChatMessage>(resp.msgs[i]);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        // A message that fails to parse is logged and not counted;
                                        // empty entries are skipped before parsing.
                                        Debug.LogError("<color=green>[GUILD]<-- </color> could not parse chat message: " + resp.msgs[i] + "\nerror: " + ex);
                                    }

                                    if (gcm != null && gcm.msgNum > lastMessageRead)
                                    {
                                        numNewGuildChatMessages += 1;
                                    }
                                }
                            }
                        }
                    }

                    if (resp != null && resp.gGifts != null && resp.gGifts.Count > 0)
                    {
                        // Pending guild gifts show as an action-available badge carrying the gift
                        // count.
                        InGameNotificationManager.Notify(
                            InGameNotificationManager.NOTIFICATION_ID_FOR_GUILD_CHAT_MESSAGE,
                            resp.gGifts.Count,
                            InGameNotificationManager.NotificationType.ActionAvailable,
                            InGameNotificationManager.NotificationCategory.GuildChatMessage);
                    }

                    if (numNewGuildChatMessages > 0)
                    {
                        InGameNotificationManager.Notify(
                            InGameNotificationManager.NOTIFICATION_ID_FOR_GUILD_CHAT_MESSAGE,
                            numNewGuildChatMessages,
                            InGameNotificationManager.NotificationType.New,
                            InGameNotificationManager.NotificationCategory.GuildChatMessage);
                    }
                }
            );
        }
    }

	public void LevelUpdated(int lvl, long exp)
    {
        // The text and bar come from the current user and AccountLevelDB, not from lvl and exp.
        txtUserLevel.text = LocUtil.Localize("Text_LVL_Abreviated", BlitzHelper.currentUser.GetLevel());
		Vector2 scaleAmt = userLevelProgressBar.rectTransform.anchorMax;
		scaleAmt.x = DB.AccountLevelDB.GetExpPctToNextLevel();
		// The bar grows by moving its right anchor: 0.25 puts its right edge a quarter of the way
		// across its parent.
		userLevelProgressBar.rectTransform.anchorMax = scaleAmt;
    }

    public void expUpdated(float expPercent)
    {
		Vector2 scaleAmt = userLevelProgressBar.rectTransform.anchorMax;
		scaleAmt.x = expPercent;
		userLevelProgressBar.rectTransform.anchorMax = scaleAmt;

		userEXPText.text = DB.AccountLevelDB.GetExpTextToNextLevel();
    }

    public void StaminaUpdated(float cur, float max)
    {
		// Both values are floored, so 12.7 of 30 shows as 12/30.
		txtStaminaPVE.text = (Mathf.Floor(cur) + "/" + Mathf.Floor(max));
    }

    public void QuicklootStaminaUpdated(float quickLootStamina, string source)
    {
        // The source argument does not affect what is shown.
        txtQuicklootStamina.text = Mathf.Floor(quickLootStamina).ToString();
    }

    public void OnDisable()
    {
        LevelManager.OnEXPUpdated -= expUpdated;
    }

    public void Button_OpenShop()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

        VillageManager.Instance.OpenMenu<menu_Shop>(VillageManager.MenuType.Menu_Shop, (menu_Shop menu) =>
        {
            menu.Setup(menu_Shop.StoreCategory.deals, false, false, LocalUser.UserResoureType.none);
        });
    }

    public void Button_OpenPvp()
    {
        Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);

        VillageManager.Instance.OpenMenu<menu_Pvp>(VillageManager.MenuType.Menu_Pvp, (menu_Pvp menu) =>
        {
            menu.Setup();
        });
    }

    public void Button_ShowPlayerProfile()
    {
        VillageManager.Instance.OpenPlayerProfile(BlitzHelper.currentUser.ID);
    }
}
