/*
 * Runs the guild screen. It fetches guild data from the server and fills a scrolling feed with
 * activity logs, join requests and chat messages. It renders the guild titan through a dedicated
 * camera into a RawImage, and lets the player open pending titan chests and manage members. Setup
 * starts the work: it creates the member popup, requests guild info, sizes the render texture a
 * frame later and starts periodic activity log refreshes. Update then polls chat, keeps the feed
 * scrolled and offers the next chest, while the lastEntryId and lastChatMessageID watermarks stop
 * repeated server batches from adding entries twice.
 */
using DB;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using UI;
using UnityEngine;
using UnityEngine.UI;

using Spine.Unity;
using UnityEngine.EventSystems;

public class menu_Guild : GameMenu, IGameMenu
{
	[SerializeField]
	public UIAnimationSequence gauntletChestDespawnAnimation;

	[SerializeField]
	public UIAnimationSequence gauntletChestSpawnAnimation;

	[SerializeField]
	public SkeletonGraphic chestSkeletonGraphic;

	[SerializeField]
	public SkeletonGraphic buttonSkeletonGraphic;

	[SerializeField]
	public SkeletonGraphic explosionGraphic;

	[SerializeField]
	public SkeletonGraphic floorGraphic;

	/// <summary>
	/// Activity log items created by PopulateActivityLogs. CombineDonationLogs searches this list
	/// to merge a new donation into an existing entry. Join request and chat items are not added
	/// here.
	/// </summary>
	private List<GuildActivityLogItem> activityLogs = new List<GuildActivityLogItem>();

	/// <summary>
	/// Unopened titan chests in arrival order. Update makes the first one currentChest, and the
	/// reward sequence callback removes index 0 once it has been shown, so the list works as a
	/// queue.
	/// </summary>
	public List<ServerObjects.GuildUnopenedChest> chests = new List<ServerObjects.GuildUnopenedChest>();

    [SerializeField]
    public GuildMemberModify guildMemberModifyPrefab;
    /// <summary>
    /// Popup instance created in Setup from guildMemberModifyPrefab. Most click handlers first
    /// close it with a zoop animation when it is showing.
    /// </summary>
    GuildMemberModify guildMemberModify;

    /// <summary>
    /// Parts of the popup, cached in Setup. gmm_modifyNameText receives the selected player's name
    /// in OnActivityLogClicked.
    /// </summary>
    GameObject gmm_guildMemberModifyGO;
    RectTransform gmm_guildMemberRect;
    Text gmm_modifyNameText;

    [SerializeField]
	public Transform frameParent;

	[SerializeField]
	public Button gauntletChestButton;

	[SerializeField]
	public GameObject donationArea;

	[SerializeField]
	public GameObject titleBanner;

	[SerializeField]
	public DonationsPopup donateTokenGO;

	[SerializeField]
	public RectTransform rawImageRect;

	[SerializeField]
	public RawImage rawImage;

	[SerializeField]
	public CanvasGroup canvasGroup;

	[SerializeField]
	public GuildActivityLogItem guildMessagePrefab;

	[SerializeField]
	public GuildActivityLogItem guildJoinRequestPrefab;

	[SerializeField]
	public GuildActivityLogItem guildChatMessagePrefab;

	[SerializeField]
	public GuildActivityLogItem guildOwnChatMessagePrefab;

	[SerializeField]
	public Transform activityLogTransform;

	[SerializeField]
	public ScrollRect activityLogScrollRect;

	/// <summary>
	/// Chest being offered, or null when there is none. Update sets it from chests[0], and the
	/// reward sequence callback clears it so that Update can pick the next one.
	/// </summary>
	private ServerObjects.GuildUnopenedChest currentChest;

	/// <summary>
	/// Successful OpenChest response, held until InitializeRewardsSequenceEvent passes it to the
	/// reward screen.
	/// </summary>
	private ServerObjects.ServerObj_Response currentResponse;

	[SerializeField]
	public Text titanName;

	[SerializeField]
	public Text titanLevelText;

	[SerializeField]
	public Text titanBonusText;

	[SerializeField]
	public SpriteSwapper titanProperty;

	[SerializeField]
	public Image titanBG;

	[SerializeField]
	public GameObject leaderboardButton;

	[SerializeField]
	public GameObject guildWarsButton;

	[SerializeField]
	public GameObject borrowHeroesButton;

    /// <summary>
    /// Donation bonus from the last guild info response. DonateTokenClick hands it to the donation
    /// popup, so it stays null until a response arrives that carries a bonus.
    /// </summary>
    ServerObjects.DonationBonus m_DonationBonus;
	/// <summary>
	/// Maximum number of characters kept in the touch keyboard text. Update trims longer input
	/// while the keyboard is active.
	/// </summary>
	int chatCharacterLimit = 140;

	[SerializeField]
	public SpriteSwapper guildFlag;

	[SerializeField]
	public Text guildName;

	private TouchScreenKeyboard chatKeyboard;

	private string chatInput;

	[SerializeField]
	public GameObject titanChestCollectButton;

	[SerializeField]
	public int currentPoints;

	public int cachedDonationPoints;

	[SerializeField]
	public Image progressBar;

	[SerializeField]
	public Text progressText;

	[SerializeField]
	public Text memberCountText;

	[SerializeField]
	private SpriteSwapper m_HeroImage;

	[SerializeField]
	private TooltipButton m_TT;

	/// <summary>
	/// Highest chat msgNum already shown. Chat polling asks the server for messages after it, and
	/// PopulateChatMessages skips any message at or below it.
	/// </summary>
	private int lastChatMessageID;

	/// <summary>
	/// Seconds since the last chat poll. Update polls once this exceeds the user's
	/// guildChatUpdateTime, and SendChatMessage pushes it close to that limit.
	/// </summary>
	private float chatUpdateTimer;

	private float repeatTime = 5f;

	/// <summary>
	/// Id of the last activity log added. PopulateActivityLogs ignores any log whose id is not
	/// above this value at the moment the log is checked.
	/// </summary>
	public int lastEntryId;

	[SerializeField]
	public InputField input;

	[SerializeField]
	public GameObject topGradient;

	[SerializeField]
	public GameObject bottomGradient;

	/// <summary>
	/// Player picked in the feed. It is static, so all instances share it. The profile, promote,
	/// demote and kick handlers act on this player.
	/// </summary>
	public static int currentSelectedUserID;

	/// <summary>
	/// Normalized scroll position written after each new feed item. A ScrollRect's bottom is 0, so
	/// this value lies past the bottom end.
	/// </summary>
	private float scrollBottomPosition = -0.2f;

	/// <summary>
	/// When true, Update scrolls the feed to the bottom as soon as its content is taller than the
	/// viewport. Setup and each filter change set it again.
	/// </summary>
	private bool needInitialScrollDown = true;

	/// <summary>
	/// Fill amounts that stand for 0% and 100% of a titan level on titanXPImage. SetTitanXPBar
	/// scales progress into the range between them.
	/// </summary>
	private float startPoint = 0.047f;

	private float endPoint = 0.957f;

    /// <summary>
    /// Titan whose model is loaded, or 0 when none is. LoadTitan unloads this id before replacing
    /// it, and DelayExplosion picks its burst animation from it.
    /// </summary>
    public int currentTitanID;

    public Image titanXPImage;

	/// <summary>
	/// Limit on new donation logs from other players added per PopulateActivityLogs call. The
	/// player's own donations are not limited.
	/// </summary>
	static readonly int kMAX_DONATION_LOGS = 3;

	/// <summary>
	/// Placement for one titan id. It is used both for the model (titanValues) and for the guild
	/// camera (cameraValues); for the camera, size becomes the orthographic size.
	/// </summary>
	[Serializable]
	public class PositionData
	{
		public int id;

		public Vector3 pos;

		public Vector3 rot;

		public float size;
	}

	/// <summary>
	/// LoadTitan looks entries up by id with FirstOrDefault, so only the first entry for an id
	/// counts.
	/// </summary>
	public PositionData[] titanValues;

	public PositionData[] cameraValues;

	/// <summary>
	/// Background tint per titan id, parsed with ColorConstants.FromHex in LoadTitan. LoadTitan
	/// indexes this dictionary directly, so a titan id outside these five keys throws
	/// KeyNotFoundException.
	/// </summary>
	public Dictionary<int, string> titanBGColor = new Dictionary<int, string>
	{
		{
			295,
			"#2CB0FFFF"
		},
		{
			296,
			"#2A722AFF"
		},
		{
			297,
			"#633F00FF"
		},
		{
			298,
			"#3A2A79FF"
		},
		{
			299,
			"#974128FF"
		}
	};

	/// <summary>
	/// Content height when Update last forced the feed to the bottom. Any growth past it scrolls
	/// down again, so new entries stay in view.
	/// </summary>
	private float lastLogContentHeight;

	/// <summary>
	/// Prepares the menu and starts its loading work. It clears the guild gift and chat
	/// notification badges and hides the titan and header widgets until data arrives. It then
	/// creates the member popup under frameParent and requests guild info. WaitAFrame sizes the
	/// render texture after layout, and CycleRefresh keeps polling the activity log. If the event
	/// tournament menu is open, it is set up again.
	/// </summary>
	public void Setup()
	{
		InGameNotificationManager.Unnotify(19, InGameNotificationManager.NotificationType.ActionAvailable, InGameNotificationManager.NotificationCategory.GuildGifts);

		InGameNotificationManager.Unnotify(InGameNotificationManager.NOTIFICATION_ID_FOR_GUILD_CHAT_MESSAGE, InGameNotificationManager.NotificationType.New, InGameNotificationManager.NotificationCategory.GuildChatMessage);
		InGameNotificationManager.Unnotify(InGameNotificationManager.NOTIFICATION_ID_FOR_GUILD_CHAT_MESSAGE, InGameNotificationManager.NotificationType.ActionAvailable, InGameNotificationManager.NotificationCategory.GuildChatMessage);

		input.gameObject.SetActive(false);

		gauntletChestButton.gameObject.SetActive(false);

		titanProperty.gameObject.SetActive(false);
		titanName.gameObject.SetActive(false);
		titanLevelText.gameObject.SetActive(false);
		titanBG.gameObject.SetActive(false);
		titanBonusText.gameObject.SetActive(false);

		guildName.gameObject.SetActive(false);
		guildFlag.gameObject.SetActive(false);

		progressBar.fillAmount = 0f;
		progressText.text = String.Empty;

		// The popup is created from a prefab and placed under frameParent. worldPositionStays is
		// false so the popup keeps its prefab layout.
		guildMemberModify = Instantiate(guildMemberModifyPrefab);
        guildMemberModify.transform.SetParent(frameParent, false);
        guildMemberModify.gameObject.SetActive(false);

        gmm_guildMemberModifyGO = guildMemberModify.modifyGO;
        gmm_guildMemberRect = guildMemberModify.m_RectTransform;
        gmm_modifyNameText = guildMemberModify.m_Playername;

		// This call is asynchronous. The header, titan and feed fill in from the response
		// callback, and guildInfoLoaded turns true there.
		LoadGuildData();

		StartCoroutine(WaitAFrame());

		if (VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_EventTournament))
		{
			VillageManager.Instance.GetMenu<menu_EventTournament>(VillageManager.MenuType.Menu_EventTournament).ReSetup();
		}

		StartCoroutine(CycleRefresh());



		UIDesaturater.SetDesaturated(guildWarsButton, true);
		UIDesaturater.SetDesaturated(borrowHeroesButton, true);

		needInitialScrollDown = true;

		InGameNotificationManager.Get().ClearNotification(InGameNotificationManager.NOTIFICATION_ID_FOR_GUILD_JOINED, InGameNotificationManager.NotificationType.New, InGameNotificationManager.NotificationCategory.GuildJoined, true);
	}

	/// <summary>
	/// Redraws the header and member count from the cached guild info, without a server call. With
	/// didTitanChange true it also resets the points bar to the stored titan experience, redraws
	/// the XP bar and reloads the titan model.
	/// </summary>
	public void RefreshGuildInfo(bool didTitanChange = false)
	{
		if (didTitanChange)
		{
			titanLevelText.text = "Lv " + BlitzHelper.currentUser.guild.guildInfo.currentTitanLvl;
			UpdatePointsBar(BlitzHelper.currentUser.guild.guildInfo.currentTitanLvl, BlitzHelper.currentUser.guild.guildInfo.currentTitanExp, false , true);
			SetTitanXPBar(BlitzHelper.currentUser.guild.guildInfo.currentTitanLvl, BlitzHelper.currentUser.guild.guildInfo.currentTitanExp);
			LoadTitan(BlitzHelper.currentUser.guild.guildInfo.guildTitanID);
		}

		SetGuildHeader(BlitzHelper.currentUser.guild.guildInfo.name, BlitzHelper.currentUser.guild.guildInfo.flag);
		SetMemberAndPointText(BlitzHelper.currentUser.guild.guildInfo.numMembers, GSProperties.ByIdAsInt("guild max members"), BlitzHelper.currentUser.guild.guildInfo.currentTitanExp);
	}

	/// <summary>
	/// Requests the local guild info and applies the response to both the cached user guild and the
	/// screen. A null response is ignored, and an unsuccessful one is only logged. Each part of the
	/// response is applied only when present, so a partial response leaves the other parts as they
	/// were.
	/// </summary>
	public void LoadGuildData()
	{
		Singleton<GuildManager>.Instance.GetLocalGuildInfo(true, true, true, true, delegate(ServerObjects.ServerObj_Response resp)
		{
			if (resp != null)
			{
				// Error code 6 clears the cached guild, opens the guild hub in create mode and
				// closes this menu. The success branch below is still checked afterward.
				if (resp.errorCode == 6)
				{
					BlitzHelper.currentUser.guild = null;

                    Debug.Log("Closing menu)Guild errorCode 6");
                    VillageManager.Instance.OpenMenu<menu_GuildHub>(VillageManager.MenuType.Menu_GuildHub, (menu_GuildHub menu) =>
                    {
                        menu.Setup(menu_GuildHub.GuildHubType.Create);
                    });

                    this.CloseMenu();
				}

				if (resp.success)
				{
					Debug.Log("Received guild info response.\n" + resp.ToString());
					if (resp.guildInfo != null)
					{
						// The cached guild is updated before the screen, so helpers that read
						// BlitzHelper.currentUser.guild, such as LoadTitan, see the new values.
						BlitzHelper.currentUser.guild.PopulateFromGuildInfo(resp.guildInfo);
						if (resp.guildMembers != null)
						{
							BlitzHelper.currentUser.guild.guildInfo.guildMembers = new List<ServerObjects.GuildMemberEntry>(resp.guildMembers);
						}

						SetGuildHeader(resp.guildInfo.name, resp.guildInfo.flag);

						SetMemberAndPointText(resp.guildInfo.numMembers, GSProperties.ByIdAsInt("guild max members"), resp.guildInfo.currentTitanExp);

						Debug.Log("Titan Level       : " + resp.guildInfo.currentTitanLvl);
						titanLevelText.text = "Lv " + resp.guildInfo.currentTitanLvl;
						// Passing useAbsoluteValue true replaces currentPoints with the server's
						// titan experience instead of adding to it.
						UpdatePointsBar(resp.guildInfo.currentTitanLvl, resp.guildInfo.currentTitanExp,false , true);
						SetTitanXPBar(resp.guildInfo.currentTitanLvl, resp.guildInfo.currentTitanExp);

                        // currentTitanID is 0 at each opening (OnMenuClose resets it), so the first
                        // response always loads the model. Later refreshes reload only when the
                        // guild's titan changes.
                        if (currentTitanID != resp.guildInfo.guildTitanID)
                        {
                            LoadTitan(resp.guildInfo.guildTitanID);
                        }

						if (resp.guildInfo.donationBonus != null)
						{
							m_DonationBonus = resp.guildInfo.donationBonus;

							// The bonus item is a hero token, and its character supplies the icon
							// and the tooltip. A missing character only logs an error and leaves
							// the previous icon.
							GSCharacter gsc = GSCharacter.ByTokenID(m_DonationBonus.itemID);
							if (gsc != null)
							{
								string characterImage = gsc.image;

								m_HeroImage.SetSprite(characterImage);
								m_TT.SetCustomTooltipWithHeroToken(LocUtil.Localize("Text_ToolTip_Bonus_Title"), LocUtil.Localize("Text_ToolTip_Bonus_Desc",gsc.localizedName), gsc.id);
							}
							else
							{
								Debug.LogError("Missing GSCharacter for itemID " + m_DonationBonus.itemID);
							}
						}
					}

					if (resp.gGifts != null)
					{
						// The badge count is the number of gifts in the response.
						InGameNotificationManager.Notify(19, resp.gGifts.Count, InGameNotificationManager.NotificationType.ActionAvailable, InGameNotificationManager.NotificationCategory.GuildGifts);
					}

					if (resp.guildMembers != null)
					{
						BlitzHelper.currentUser.guild.SetMembers(resp.guildMembers);
					}

					if (resp.guildActivityLog != null)
					{
						PopulateActivityLogs(resp.guildActivityLog);
					}

					if (resp.joinRequests != null)
					{
						PopulateJoinRequests(resp.joinRequests);
					}

					if (resp.msgs != null && resp.msgs.Length > 0)
					{
						// Messages go into the cached guild first, and the feed is built from its
						// full Messages list. PopulateChatMessages skips the messages already
						// shown.
						BlitzHelper.currentUser.guild.SetChatMessages(resp.msgs);
						PopulateChatMessages(BlitzHelper.currentUser.guild.Messages);
					}

					if (resp.unopenedChests != null)
					{
					    chests.Clear(); // clear before refilling with the ones the server has

						// AddChest drops any entry whose titanExp matches a chest already in the
						// list.
						for (int i = 0; i < resp.unopenedChests.Length; i++)
						{
							AddChest(resp.unopenedChests[i].titanID, resp.unopenedChests[i].titanExp);
						}
					}

					// A successful response without guild info closes the menu. Otherwise the
					// guild id is stored for the join notification check.
					if (resp.guildInfo == null)
					{
						CloseMenu();
					}
					else
					{
						BlitzPlayerPrefs.SetInt(LoginManager.GUILD_ID_FOR_JOIN_NOTIFICATION, resp.guildInfo.guildID);
					}

					// Together with titanLoaded, this flag lets Update hide the small loader and
					// show the canvas.
					guildInfoLoaded = true;
				}
				else
				{
					Debug.LogError("GetGuildInfo failed response false");
				}
			}
		});
	}

	/// <summary>
	/// Waits until the end of the frame so rawImageRect has its laid-out size. It then gives the
	/// guild camera a new render texture of that pixel size, with a 24-bit depth buffer, and shows
	/// it in rawImage. Width and height are truncated to whole pixels: an 812.6 by 400.2 rect gives
	/// 812 by 400.
	/// </summary>
	private IEnumerator WaitAFrame()
	{
		yield return new WaitForEndOfFrame();

		// Cleanup existing targetTexture to resize it.
		if ( VillageManager.Instance.menuGuildCamera.targetTexture != null)
		{
			VillageManager.Instance.menuGuildCamera.targetTexture.Release();
			Destroy(VillageManager.Instance.menuGuildCamera.targetTexture);
		}

		VillageManager.Instance.menuGuildCamera.targetTexture = new RenderTexture((int) rawImageRect.rect.width, (int) rawImageRect.rect.height , 24);
		rawImage.texture = VillageManager.Instance.menuGuildCamera.targetTexture;

		VillageManager.Instance.SetGuildCamera(true);
	}

    private GameObject currentTitanGO;

    /// <summary>
    /// Replaces the displayed titan with the model for id. The camera is placed from cameraValues
    /// and the model from titanValues at scale 1. The model loads asynchronously, and its callback
    /// sets titanLoaded even when no object comes back, so the canvas can still appear. Name,
    /// affinity icon and bonus text come from the cached guild, and the background tint comes from
    /// titanBGColor.
    /// </summary>
    public void LoadTitan(int id)
	{
		// This must run before currentTitanID is overwritten, because currentTitanID identifies
		// the model to unload.
		MenuModelLoader.Unload3DModel(currentTitanID);
		currentTitanID = id;
        if( currentTitanGO != null )
        {
            Destroy(currentTitanGO);
        }
        float scale = 1.0f;
        PositionData posData = titanValues.Where(x => x.id == id).FirstOrDefault();

		PositionData camData = cameraValues.Where(x => x.id == id).FirstOrDefault();

		VillageManager.Instance.menuGuildCamera.transform.position = camData.pos;
		VillageManager.Instance.menuGuildCamera.transform.rotation = Quaternion.Euler(camData.rot);
		VillageManager.Instance.menuGuildCamera.orthographicSize = camData.size;

        if (posData != null)
        {
            MenuModelLoader.Load3DModel(id, null, posData.pos, Quaternion.Euler(posData.rot), scale, VillageManager.Instance.menuGuildCamera, gameObject, delegate(GameObject go)
            {
                titanLoaded = true;
                if (go)
                {
                    Core.Util.SetLayer(go, LayerMask.NameToLayer("character layer"), true);
                    currentTitanGO = go;
                    go.transform.localScale = new Vector3(scale, scale, scale);
                }
            });
        }
        else
		{
			Debug.LogError("LoadTitan position data not found!");
		}

		if (BlitzHelper.currentUser.guild != null && BlitzHelper.currentUser.guild.Titan != null)
		{
			Debug.Log("Refreshing Titan Data on Menu_Guild");
			titanProperty.gameObject.SetActive(true);
			titanName.gameObject.SetActive(true);
			titanLevelText.gameObject.SetActive(true);
			titanBonusText.gameObject.SetActive(true);

			// The bonus text depends on both titan id and level, so it is recomputed here from the
			// cached guild info.
			SetTitanBonusText(titanBonusText,BlitzHelper.currentUser.guild.guildInfo.guildTitanID,BlitzHelper.currentUser.guild.guildInfo.currentTitanLvl);

			if (titanProperty != null)
			{
				titanProperty.SetSprite(BlitzHelper.currentUser.guild.Titan.affinityImage);
				titanProperty.gameObject.AddComponent<TooltipButton>().SetTooltip(BlitzHelper.currentUser.guild.Titan.affinity);
			}
			if (titanName != null)
			{
				titanName.text = BlitzHelper.currentUser.guild.Titan.localizedDisplayName.ToUpper();
			}
		}
		titanBG.gameObject.SetActive(true);
		titanBG.color = ColorConstants.FromHex(titanBGColor[id]);
	}

	/// <summary>
	/// Runs each frame. It shows or hides the canvas, finishes chat keyboard input and polls chat
	/// on a timer. It also keeps the feed scrolled to new content, updates the scroll gradients and
	/// offers the next chest.
	/// </summary>
	private void Update()
	{
		// While the guild gods menu is open, this screen stays fully transparent. Otherwise it
		// becomes visible only once both guild info and the titan have loaded, which also hides
		// the small loading indicator.
		if (VillageManager.Instance != null && VillageManager.Instance.IsMenuOpen(VillageManager.MenuType.Menu_GuildGods))
		{
			canvasGroup.alpha = 0f;
		}
		else
		{
			if (titanLoaded && guildInfoLoaded)
			{
				Singleton<LoadingManager>.Instance.HideSmallLoad();
				canvasGroup.alpha = 1f;
			}
		}

		if (chatKeyboard != null)
		{
			// A keyboard that finished without being cancelled sends its text with leading and
			// trailing line breaks trimmed. The keyboard is then dropped so the text is sent only
			// once.
			if (chatKeyboard.done && !chatKeyboard.wasCanceled)
			{
				string message = FilterBullshit(chatKeyboard.text);

				SendChatMessage(message);
				chatKeyboard = null ;
			}
			else if(chatKeyboard.active)
			{
				// While the player types, text over chatCharacterLimit is cut back; for example,
				// 150 characters become the first 140.
				if (chatKeyboard.text.Length > chatCharacterLimit)
					chatKeyboard.text = chatKeyboard.text.Substring(0, chatCharacterLimit);
			}
		}

		// The poll runs at most once per guildChatUpdateTime seconds and sends only
		// lastChatMessageID. New messages come back through PopulateChatMessages, which advances
		// that id.
		chatUpdateTimer += Time.deltaTime;
		if (chatUpdateTimer > BlitzHelper.currentUser.guildChatUpdateTime)
		{
			chatUpdateTimer = 0f;
			Singleton<GuildManager>.Instance.GetLatestChatMessages(lastChatMessageID, delegate(ServerObjects.ServerObj_Response resp)
			{
				if (resp != null && resp.success && resp.msgs != null && resp.msgs.Length > 0)
				{
					BlitzHelper.currentUser.guild.SetChatMessages(resp.msgs);
					PopulateChatMessages(BlitzHelper.currentUser.guild.Messages);
				}
			});
		}

		// Scrolls to the bottom in two cases: once, when content first overflows the viewport, and
		// whenever content grows taller than it was at the last forced scroll. Shrinking content,
		// as after a filter change, does not scroll by this second rule.
		if((needInitialScrollDown && activityLogScrollRect.content.rect.height > activityLogScrollRect.viewport.rect.height) 
			|| activityLogScrollRect.content.rect.height > lastLogContentHeight)
		{
			activityLogScrollRect.verticalNormalizedPosition = 0;
			needInitialScrollDown = false;
			lastLogContentHeight = activityLogScrollRect.content.rect.height;
		}

		// The gradients hint at more content. Above 0.95 (near the top) only the bottom gradient
		// shows, below 0.05 (near the bottom) only the top one shows, and both show in between.
		if (activityLogScrollRect.verticalNormalizedPosition > 0.95f)
		{
			topGradient.SetActive(false);
			bottomGradient.SetActive(true);
		}
		else if (activityLogScrollRect.verticalNormalizedPosition < 0.05f)
		{
			topGradient.SetActive(true);
			bottomGradient.SetActive(false);
		}
		else
		{
			topGradient.SetActive(true);
			bottomGradient.SetActive(true);
		}

		// Chests are offered one at a time. The first in the queue stays current until the reward
		// sequence clears it.
		if (chests.Count > 0 && currentChest == null)
		{
			currentChest = chests[0];
			SetChestReadyToOpen();
		}
	}

	/// <summary>
	/// Removes only newline and carriage return characters from both ends of the text. Inner line
	/// breaks and all spaces are kept.
	/// </summary>
	private string FilterBullshit(string raw)
	{
		string filteredString = raw.Trim(new char[]{'\n', '\r'});
		return filteredString;
	}

	/// <summary>
	/// Shows the chest button in place of the donation area. TitanChestCollectButton brings the
	/// donation area back after the server replies.
	/// </summary>
	private void SetChestReadyToOpen()
	{
		Debug.Log("SetChestReadyToOpen()");
		ActivateChestButton();
		donationArea.SetActive(false);
	}

	/// <summary>
	/// Each part is shown only if its field is assigned. The flag sprite for flagId comes from
	/// VillageManager.
	/// </summary>
	public void SetGuildHeader(string name, int flagId)
	{
		if (guildName != null)
		{
			guildName.gameObject.SetActive(true);
			guildName.text = name;
		}

		if (guildFlag != null)
		{
			guildFlag.gameObject.SetActive(true);
			guildFlag.SetSprite(VillageManager.Instance.GetGuildFlag(flagId));
		}
	}
    /// <summary>
    /// Current feed filter. New items take their visibility from it as they are created, and
    /// FilterActivityLog changes it and reapplies it to existing items.
    /// </summary>
    LogFilterState filterState = LogFilterState.ShowAll;
    private int id = 295;

    enum LogFilterState
    {
	    ShowAll,
	    OnlyChat,
	    OnlyDonations
    }
	

	/// <summary>
	/// Adds new activity log entries to the feed. Logs are sorted by elapsedTime and walked from
	/// the largest value to the smallest. Matching donations merge into existing items, and
	/// donations from other players beyond the third in this call are dropped. A titan level-up log
	/// for the guild's current titan, with a level above the cached one, updates the level text and
	/// bonus.
	/// </summary>
	private void PopulateActivityLogs(ServerObjects.GuildActivityLog[] logs)
	{

		List<ServerObjects.GuildActivityLog> logList = logs.OrderBy(o => o.elapsedTime).ToList();

		int donationCount = 0;

		for (int i = logList.Count-1; i > -1; i--)
		{
			// we may get overlapping logs from the server, in which case the client shouldn't add
			// the log items because they've already been added
			if (logList[i].id > lastEntryId)
			{
				// A merged donation creates no item and does not move lastEntryId.
				if (CombineDonationLogs(logList[i]))
				{
					continue;
				}

				// Example: with five new donations from others that match no existing item, the
				// first three are shown and the fourth and fifth are skipped. Skipped logs leave
				// lastEntryId unchanged.
				if (logList[i].activityType == ServerObjects.GuildActivityLog.TYPE_DONATION)
				{
					donationCount++;

					if(donationCount > kMAX_DONATION_LOGS && logList[i].userID != BlitzHelper.currentUser.ID)
					{
						continue;
					}
				}

				GuildActivityLogItem  item = Instantiate(guildMessagePrefab);

				item.gameObject.transform.SetParent(activityLogTransform, false);
				item.gameObject.transform.localScale = Vector3.one;

				// Under OnlyChat, new activity logs are hidden; under OnlyDonations, only donation
				// logs are shown.
				if (filterState == LogFilterState.ShowAll || (filterState == LogFilterState.OnlyDonations && logList[i].activityType == ServerObjects.GuildActivityLog.TYPE_DONATION))
				{
					item.gameObject.SetActive(true);
				}
				else
				{
					item.gameObject.SetActive(false);
				}

				item.Initialize(logList[i]);
				item.clickCallback = OnActivityLogClicked;
				activityLogs.Add(item);

				// Because lastEntryId follows the walk order, a later log in the same batch is
				// added only if its id is higher. Ids 10, 11, 12 in walk order are all added, but
				// 12, 11, 10 add only 12.
				lastEntryId = logList[i].id;

				if(activityLogScrollRect != null)
				{
					activityLogScrollRect.verticalNormalizedPosition = scrollBottomPosition;
				}

				if(logList[i].activityType == ServerObjects.GuildActivityLog.TYPE_TITAN_LEVEL_UP)
				{
					Debug.Log("TITAN_LEVELUP");
					// val1 holds the titan id and val2 the new level, both as strings. A failed
					// parse leaves 0.
					int lev = 0;
					int.TryParse(logList[i].val2, out lev);
					int titan_id = 0;
					int.TryParse(logList[i].val1, out titan_id); 

					if (titan_id == BlitzHelper.currentUser.guild.guildInfo.guildTitanID)
					{
						Debug.Log("lev = " + lev + " titan_id = " + titan_id);

						if(lev > BlitzHelper.currentUser.guild.guildInfo.currentTitanLvl)
						{
							Debug.Log("The titan Levelled, update stats n shit");
							BlitzHelper.currentUser.guild.guildInfo.currentTitanLvl = lev ;
							titanLevelText.text = "Lv "+lev;
							SetTitanBonusText(titanBonusText,titan_id,BlitzHelper.currentUser.guild.guildInfo.currentTitanLvl);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Passes the new log to the first existing activity item whose IsDonationMatch accepts it and
	/// returns true. A false result means the caller must create a new item.
	/// </summary>
	private bool CombineDonationLogs(ServerObjects.GuildActivityLog log)
	{
		foreach(GuildActivityLogItem item in activityLogs)
		{
			if (item.IsDonationMatch(log))
			{
				item.CombineDonationLog(log);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Creates one feed item per join request, visible only under ShowAll. These items have no id
	/// watermark and are not kept in activityLogs, so each call adds every request it is given.
	/// </summary>
	private void PopulateJoinRequests(ServerObjects.JoinRequest[] requests)
	{
		for(int i=0; i < requests.Length; i++)
		{
			GuildActivityLogItem item = Instantiate(guildJoinRequestPrefab);
			item.gameObject.transform.SetParent(activityLogTransform, false);
			item.gameObject.transform.localScale = Vector3.one;
			item.gameObject.SetActive(filterState == LogFilterState.ShowAll);
			
			item.Initialize(requests[i]);

			item.clickCallback = OnActivityLogClicked;

			if (activityLogScrollRect != null)
			{
				activityLogScrollRect.verticalNormalizedPosition = scrollBottomPosition;
			}
		}
	}

	/// <summary>
	/// Creates feed items, in ascending msgNum order, for messages whose msgNum is above
	/// lastChatMessageID. The current player's messages use the own-message prefab. Chat items are
	/// hidden only under OnlyDonations. The highest msgNum in the whole list, shown or not, is
	/// saved as LastGuildMessageRead.
	/// </summary>
	private void PopulateChatMessages(List<GuildChatMessage> messages)
	{
		int messageNumber = 0;
		List<GuildChatMessage> itemList  = messages.OrderBy(o => o.msgNum).ToList();

		for(int i=0; i < itemList.Count; i++)
		{
			// Example: for msgNum values 3, 5 and 8 with lastChatMessageID 5, only 8 is added, and
			// both lastChatMessageID and the saved value become 8.
			messageNumber = Math.Max(messageNumber, itemList[i].msgNum);

			if (itemList[i].msgNum > lastChatMessageID)
			{
				GuildActivityLogItem item = null;
				if (itemList[i].userID == BlitzHelper.currentUser.ID)
				{
					item = Instantiate(guildOwnChatMessagePrefab);
				}
				else
				{
					item = Instantiate(guildChatMessagePrefab);
				}

				if (item != null)
				{
					item.gameObject.transform.SetParent(activityLogTransform, false);
					item.gameObject.transform.localScale = Vector3.one;

					item.Initialize(itemList[i]);

					item.clickCallback = OnActivityLogClicked;

					lastChatMessageID = Mathf.Max(itemList[i].msgNum, lastChatMessageID);

					if (activityLogScrollRect != null)
					{
						activityLogScrollRect.verticalNormalizedPosition = scrollBottomPosition;
					}

					item.gameObject.SetActive(filterState != LogFilterState.OnlyDonations);
				}
			}
		}

		BlitzPlayerPrefs.SetInt("LastGuildMessageRead", messageNumber);
	}

	/// <summary>
	/// Destroys the titan object before the base close. OnMenuClose unloads the model and turns off
	/// the guild camera.
	/// </summary>
	public override void CloseMenu()
	{
		if( currentTitanGO != null )
		{
			Destroy(currentTitanGO);
		}

		base.CloseMenu();
	}

	/// <summary>
	/// Closes the member popup if it is showing, then opens the member list for the cached guild.
	/// </summary>
	public void MembersClick()
	{
		if(guildMemberModify.gameObject.activeSelf)
		{
			ZoopAnimation.StartZoop(guildMemberModify.gameObject, false);        
		}
		VillageManager.Instance.OpenMenu<menu_GuildMembers>(VillageManager.MenuType.Menu_GuildMembers, delegate(menu_GuildMembers menu)
		{
			menu.Setup(BlitzHelper.currentUser.guild, null, null);
		});
	}

	public void SearchClick()
	{
		if(guildMemberModify.gameObject.activeSelf)
		{
			ZoopAnimation.StartZoop(guildMemberModify.gameObject, false);
		}

		VillageManager.Instance.OpenMenu<menu_GuildHub>(VillageManager.MenuType.Menu_GuildHub, delegate(menu_GuildHub menu)
		{
			menu.Setup(menu_GuildHub.GuildHubType.Search);
		});
	}

	/// <summary>
	/// Opens the donation popup with the current donation bonus, which stays null until a guild
	/// info response provides one.
	/// </summary>
	public void DonateTokenClick()
	{
		if(guildMemberModify.gameObject.activeSelf)
		{
			ZoopAnimation.StartZoop(guildMemberModify.gameObject, false);
		}

		donateTokenGO.Init(m_DonationBonus);
    }

    public void DonateTokenClose()
    {
        donateTokenGO.Close();
    }

    /// <summary>
    /// Releases the titan: destroys its object, unloads its model and resets currentTitanID to 0 so
    /// the next opening loads the model again. The guild camera is switched off.
    /// </summary>
    public override void OnMenuClose()
    {
        base.OnMenuClose();
        if (currentTitanGO != null)
        {
            Destroy(currentTitanGO);
        }
        MenuModelLoader.Unload3DModel(currentTitanID);
        currentTitanID = 0;
        VillageManager.Instance.SetGuildCamera(false);
    }

	/// <summary>
	/// Shows the possible rewards for the titan's current level. Nothing opens when the reward
	/// table returns null.
	/// </summary>
	public void OpenRewardToolTip()
	{
		List<CraftingDB.QuantityChanceItem> rewardItems = GSGuildTitanReward.GetRewardQuantityChanceItemsForTitan(BlitzHelper.currentUser.guild.guildInfo.guildTitanID,BlitzHelper.currentUser.guild.guildInfo.currentTitanLvl);
		if (rewardItems != null)
		{
			RewardTooltip.Get().OpenTooltip(rewardItems, RewardTooltip.InMenu.SideQuests);
		}
	}

	/// <summary>
	/// Asks the server to open currentChest, identified by its titan experience and titan id. Input
	/// stays blocked until the reply arrives. On success the response is kept for the reward
	/// sequence and the chest fade plays, and the chest stays current until the reward sequence
	/// closes. In both cases the donation area returns and input is unblocked.
	/// </summary>
	public void TitanChestCollectButton()
	{
		if (currentChest != null)
		{
			Singleton<LoadingManager>.Instance.EnableInputBlocker();

			Singleton<GuildManager>.Instance.OpenChest(currentChest.titanExp, currentChest.titanID, delegate(ServerObjects.ServerObj_Response resp)
			{
				if(resp.success)
				{
					currentResponse = resp;
					PlayChestAnimation();
					Singleton<AnalyticsManager>.Instance.GuildRewardCollected(BlitzHelper.currentUser.guild.guildInfo);
				}
				else
				{
					Debug.LogError("No Chest Items!");
				}
				donationArea.SetActive(true);
				Singleton<LoadingManager>.Instance.DisableInputBlocker();
			});
		}
	}

	private void PlayChestAnimation()
	{
		gauntletChestDespawnAnimation.Play() ;

		StartCoroutine(FadeOutChest());
	}

	/// <summary>
	/// Lowers the chest's alpha by 0.15 every 0.1 seconds and keeps its colour. The loop writes 1,
	/// 0.85, 0.7 and so on down to about 0.1, then stops when alpha drops below 0. The chest
	/// therefore ends faintly visible after about 0.7 seconds, and the reward sequence callback
	/// restores alpha 1.
	/// </summary>
	public IEnumerator FadeOutChest()
	{
		float alpha = 1;
		float r = chestSkeletonGraphic.color.r;
		float g = chestSkeletonGraphic.color.g;
		float b = chestSkeletonGraphic.color.b;

		while (alpha >= 0)
		{
			chestSkeletonGraphic.color = new Color(r, g, b, alpha);
			
			alpha -= .15f;

			yield return new WaitForSeconds(.1f);
		}

		yield return null;
	}

	/// <summary>
	/// Opens the reward screen for currentResponse, so it must run after a successful OpenChest.
	/// Its close callback hides the chest button and removes chests[0]. It also clears
	/// currentResponse and currentChest so Update can offer the next chest, and it resets both
	/// chest skeletons and the chest alpha.
	/// </summary>
	public void InitializeRewardsSequenceEvent()
	{
		VillageManager.Instance.OpenMenu<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, delegate(RewardSequenceScreen menu)
		{
			menu.Setup(currentResponse, RewardSequenceScreen.Skintype.Treasure ,delegate
			{
				// force chest area to deactivate

				gauntletChestButton.gameObject.SetActive(false);

				// remove chest from chests list, clear out current rewards
				chests.RemoveAt(0);
				currentResponse = null;
				currentChest = null;

				// reset the skeleton graphics
				chestSkeletonGraphic.Skeleton.SetToSetupPose();
				buttonSkeletonGraphic.startingAnimation = "Idle";
				buttonSkeletonGraphic.startingLoop = true;
				buttonSkeletonGraphic.Skeleton.SetToSetupPose();

				// Restore full alpha to skeleton sprite
				chestSkeletonGraphic.color = new Color(chestSkeletonGraphic.color.r, chestSkeletonGraphic.color.g, chestSkeletonGraphic.color.b, 1);

			});
		});
	}

	/// <summary>
	/// Opens the touch keyboard. Update reads its text and sends it when the keyboard finishes.
	/// </summary>
	public void OnChatClicked()
	{
		if(guildMemberModify.gameObject.activeSelf)
		{
			ZoopAnimation.StartZoop(guildMemberModify.gameObject, false);
		}
		chatKeyboard = TouchScreenKeyboard.Open(chatInput, TouchScreenKeyboardType.Default);
	}

	/// <summary>
	/// Click handler for feed items. With enable true it selects memberID and fills the popup with
	/// rank actions for a guild member, or only the profile action for anyone else. It then places
	/// the popup at position and animates it in. The current player's name comes from their own
	/// username rather than the item's name. With enable false it hides the popup if it is showing.
	/// </summary>
	public void OnActivityLogClicked(Vector3 position, int memberID, string name, bool enable)
	{
		// toggle activation of dialog
		if (enable)
		{
			currentSelectedUserID = memberID;
			GuildMember member = BlitzHelper.currentUser.guild.GetGuildMemberByID(memberID);

			if (member != null)
			{
				guildMemberModify.InitializeGuildMember(member,
														OnProfileClicked,
														OnDemote,
														OnKick,
														OnPromote);
			}
			else
			{
				guildMemberModify.InitializeNonMember(OnProfileClicked);
			}

			guildMemberModify.SetPosition(position);

			ZoopAnimation.StartZoop(guildMemberModify.gameObject, true);

			if (gmm_modifyNameText != null)
			{
				if (memberID == BlitzHelper.currentUser.ID)
				{
					gmm_modifyNameText.text = GameUtil.DecodeNonAsciiString(BlitzHelper.currentUser.GetUsername());
				}
				else
				{
					gmm_modifyNameText.text = name;
				}
			}
		}
		else
		{
			if (guildMemberModify.gameObject.activeSelf)
			{
				ZoopAnimation.StartZoop(guildMemberModify.gameObject, false);
			}
		}
	}

	public void OnProfileClicked()
	{
		ZoopAnimation.StartZoop(guildMemberModify.gameObject, false);

		VillageManager.Instance.OpenPlayerProfile(currentSelectedUserID);
	}

	/// <summary>
	/// Promotes the selected member to the rank chosen in the popup. The checks treat a greater
	/// GuildRank value as more senior, and the new rank must stay below the promoter's own. On
	/// success the cached rank changes locally and chat items show the new rank. The promote button
	/// stays only if the next higher rank is still below the promoter's, and the demote button
	/// hides at Goblin.
	/// </summary>
	public void OnPromote()
	{
		// The button is disabled to stop double submits. It is re-enabled on refusal or on the
		// server's reply.
		Button button = guildMemberModify.promoteButton.GetComponentInChildren<Button>();
		if (button != null)
		{
			button.interactable = false;
		}

		GuildMember member = BlitzHelper.currentUser.guild.GetGuildMemberByID(currentSelectedUserID);
		GuildMember promotingMember = BlitzHelper.currentUser.guild.GetGuildMemberByID(BlitzHelper.currentUser.ID);

		if (member != null && promotingMember != null)
		{
			GuildRank promotionRank = guildMemberModify.GetSelectedRank();

			// Example: a promoter who is an Officer cannot pick Officer. Doing so shows a popup
			// and re-enables the button.
			if (promotionRank >= promotingMember.MemberRank)
			{
				PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotPromote, ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotPromoteHigherRank);
				if (button != null)
				{
					button.interactable = true;
				}
				return;
			}

			guildMemberModify.CloseRankSelector();

			Singleton<GuildManager>.Instance.AdjustRank(member.PlayerID, (int)promotionRank, 
				delegate(ServerObjects.ServerObj_Response response)
				{
					if (button != null)
					{
						button.interactable = true;
					}
					if (response.success)
					{

						GuildRank oldRank = member.MemberRank;
						member.MemberRank = promotionRank;

						promotionRank = Guild.GetNextHigherRank(member.MemberRank);

						guildMemberModify.demoteButton.SetActive(member.MemberRank != GuildRank.Goblin);

						guildMemberModify.promoteButton.SetActive(promotionRank < promotingMember.MemberRank);

						Singleton<AnalyticsManager>.Instance.GuildManagement(member.PlayerID, (int)oldRank, (int)member.MemberRank);

						UpdateRankOnAllChatMessages(member.PlayerID);
					}
				});
		}
	}
		
	/// <summary>
	/// Demotes the selected member to the rank chosen in the popup, after the check below. The
	/// button is disabled during the request and re-enabled on refusal or on the reply. On success
	/// the cached rank changes and chat items show the new rank. The demote button hides at Goblin
	/// and the promote button hides at GuildLeader.
	/// </summary>
	public void OnDemote()
	{
		Button button = guildMemberModify.demoteButton.GetComponentInChildren<Button>();
		if (button != null)
		{
			button.interactable = false;
		}
		GuildMember member = BlitzHelper.currentUser.guild.GetGuildMemberByID(currentSelectedUserID);
		GuildMember demotingMember = BlitzHelper.currentUser.guild.GetGuildMemberByID(BlitzHelper.currentUser.ID);

		if (member != null && demotingMember != null)
		{
			GuildRank demotionRank = guildMemberModify.GetSelectedRank();

			// Only a member whose current rank is below the demoter's can be demoted, and only
			// to a rank below the current one.
			if (member.MemberRank >= demotingMember.MemberRank || demotionRank >= member.MemberRank)
			{
				PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotDemote, ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotDemoteHigherRank);
				if (button != null)
				{
					button.interactable = true;
				}
				return;
			}

			guildMemberModify.CloseRankSelector();

			Singleton<GuildManager>.Instance.AdjustRank(member.PlayerID, (int)demotionRank,
				delegate (ServerObjects.ServerObj_Response response)
				{
					if (button != null)
					{
						button.interactable = true;
					}
					if (response.success)
					{

						GuildRank oldRank = member.MemberRank;
						member.MemberRank = demotionRank;

						guildMemberModify.demoteButton.SetActive(member.MemberRank != GuildRank.Goblin);

						guildMemberModify.promoteButton.SetActive(member.MemberRank != GuildRank.GuildLeader);

						Singleton<AnalyticsManager>.Instance.GuildManagement(member.PlayerID, (int)oldRank, (int)member.MemberRank);

						UpdateRankOnAllChatMessages(member.PlayerID);
					}
				});
		}
	}

	/// <summary>
	/// Removes the selected member from the guild if their rank is below the kicker's. The button
	/// is disabled for the request. On success the kick, promote and demote buttons hide and the
	/// cached rank drops one step. Analytics records the new rank as 0.
	/// </summary>
	public void OnKick()
	{
		Button button = guildMemberModify.kickButton.GetComponentInChildren<Button>();
		if (button != null)
		{
			button.interactable = false;
		}
		GuildMember member = BlitzHelper.currentUser.guild.GetGuildMemberByID (currentSelectedUserID);
		GuildMember demotingMember = BlitzHelper.currentUser.guild.GetGuildMemberByID (BlitzHelper.currentUser.ID);


		if (member != null && demotingMember != null) 
		{
			GuildRank demotionRank = Guild.GetNextLowerRank(member.MemberRank);

			if (member.MemberRank >= demotingMember.MemberRank)
			{
				PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotKick, ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotKickHigherRank);
				if (button != null)
				{
					button.interactable = true;
				}
				return;
			}

			Singleton<GuildManager>.Instance.KickMember(member.PlayerID,
				delegate(ServerObjects.ServerObj_Response response)
				{
					if (button != null)
					{
						button.interactable = true;
					}
					if (response.success)
					{
						if (button != null)
						{
							guildMemberModify.kickButton.SetActive(false);
						}

						guildMemberModify.promoteButton.SetActive(false);
						guildMemberModify.demoteButton.SetActive(false);

						GuildRank oldRank = member.MemberRank;
						member.MemberRank = demotionRank;

						Singleton<AnalyticsManager>.Instance.GuildManagement(member.PlayerID, (int)oldRank, 0);
					}

				});
		}
	}

	/// <summary>
	/// Finds every feed item, hidden ones included, and rewrites the rank label on chat items from
	/// memberID. It reads the rank from the cached guild, so it runs after the promote and demote
	/// callbacks have changed that rank.
	/// </summary>
	private void UpdateRankOnAllChatMessages(int memberID)
	{
		GuildMember member = BlitzHelper.currentUser.guild.GetGuildMemberByID(memberID);
		string memberRank = GetRankStringForRank(member.MemberRank);

		GuildActivityLogItem[] logItems = GetComponentsInChildren<GuildActivityLogItem>(true);
		for (int i = 0; i < logItems.Length; i++)
		{
			if (logItems[i].Itemtype == GuildActivityLogItem.GuildLogItemType.Chat &&
				logItems[i].GetUserID() == memberID)
			{
				logItems[i].messagePlayerRankText.text = memberRank;
			}
		}
	}

	/// <summary>
	/// Sends one chat message. On success the poll timer is set one second short of
	/// guildChatUpdateTime, so Update fetches the new message about a second later instead of after
	/// a full interval.
	/// </summary>
	public void SendChatMessage(string chatText)
	{
		Debug.Log("[GUILD] sending chat message with content " + chatText);

		Singleton<GuildManager>.Instance.SendChatMessage(chatText, delegate(ServerObjects.ServerObj_Response resp)
		{
			if (resp.success)
			{
				Debug.Log("[GuildChat] chat message send successful!");
				chatUpdateTimer = BlitzHelper.currentUser.guildChatUpdateTime - 1;
			}
		});
	}
    
    /// <summary>
    /// Shows how far currentPoints has progressed within its current chest step. Floor and ceiling
    /// come from GetDonationXPFloor. Example: with a floor of 400 and a ceiling of 600, 450 points
    /// fill the bar to (450 - 400) / (600 - 400) = 0.25 and the text reads 50/200.
    /// </summary>
    public void UpdatePointsBar(int titanLevel , int pointsToAdd, bool levelledUp = false, bool useAbsoluteValue = false)
	{
		// With the absolute value the server's value replaces the current points instead of being added to them
		if (useAbsoluteValue)
		{
			currentPoints = pointsToAdd;	
		}
		else
		{
			currentPoints += pointsToAdd;
		}
		// Floor and ceiling are recomputed from the new total, so crossing a step boundary
		// restarts the bar from the next step.
		float donationXPCeiling = GetDonationXPCeiling(currentPoints);
		float donationXPFloor = GetDonationXPFloor(currentPoints);

		float newFillAmount = (currentPoints - donationXPFloor)/ (donationXPCeiling - donationXPFloor);

		progressBar.fillAmount = newFillAmount;
		progressText.text = (currentPoints - donationXPFloor) + "/" + (donationXPCeiling - donationXPFloor);
	}

	/// <summary>
	/// Writes the member count as count/max, with the count coloured by a rich text tag.
	/// </summary>
	public void SetMemberAndPointText(int memberCount, int memberMax, int points)
	{
		string memberText = "<color=#04e0b9>" + memberCount + "</color>/" + memberMax;

		if (memberCountText != null)
		{
			memberCountText.text = memberText;
		}
	}

	public void ClickAllFilter()
	{
		FilterActivityLog(false, false); 
	}

	public void ClickChatOnly()
	{
		FilterActivityLog(false, true); 
	}

	public void ClickDonationsOnly()
	{
		FilterActivityLog(true, false); 
	}

	/// <summary>
	/// Sets filterState and applies it to every existing feed item, inactive ones included.
	/// OnlyDonations keeps items whose Itemtype is Donation, OnlyChat keeps Chat items, and ShowAll
	/// shows everything; onlyDonations wins if both flags are true. Any child that is one of the
	/// four prefab references is left alone. Setting needInitialScrollDown afterward makes Update
	/// scroll down once the filtered content overflows.
	/// </summary>
	private void FilterActivityLog(bool onlyDonations, bool onlyChat)
	{
        if (guildMemberModify.gameObject.activeSelf)
        {
            ZoopAnimation.StartZoop(guildMemberModify.gameObject, false);
        }

        if (onlyDonations)
		{
			filterState = LogFilterState.OnlyDonations;
		}
		else if (onlyChat)
		{
			filterState = LogFilterState.OnlyChat;
		}
		else
		{
			filterState = LogFilterState.ShowAll;
		}

		GuildActivityLogItem[] logItems = GetComponentsInChildren<GuildActivityLogItem>(true);
		if (logItems != null)
		{
			for (int i = 0; i < logItems.Length; i++)
			{
				if (logItems[i] == guildMessagePrefab ||
				   logItems[i] == guildJoinRequestPrefab ||
				   logItems[i] == guildChatMessagePrefab ||
				   logItems[i] == guildOwnChatMessagePrefab)
				{
					continue;
				}

				if (onlyDonations)
				{
					logItems[i].gameObject.SetActive(logItems[i].Itemtype == GuildActivityLogItem.GuildLogItemType.Donation);
				}
				else if (onlyChat)
				{
					logItems[i].gameObject.SetActive(logItems[i].Itemtype == GuildActivityLogItem.GuildLogItemType.Chat);
				}
				else
				{
					logItems[i].gameObject.SetActive(true);
				}
			}

			needInitialScrollDown = true;
		}
	}

	/// <summary>
	/// Applies the same gradient rule as Update at the moment the drag event arrives.
	/// </summary>
	public void OnScrollViewDragged(BaseEventData data)
	{
		if (activityLogScrollRect.verticalNormalizedPosition > 0.95f)
		{
			topGradient.SetActive(false);
			bottomGradient.SetActive(true);
		}
		else if (activityLogScrollRect.verticalNormalizedPosition < 0.05f)
		{
			topGradient.SetActive(true);
			bottomGradient.SetActive(false);
		}
		else
		{
			topGradient.SetActive(true);
			bottomGradient.SetActive(true);
		}
	}

    /// <summary>
    /// Sets titanXPImage to the titan's progress within its level, mapped between startPoint and
    /// endPoint. A level at or above the number of level rows leaves the bar unchanged. Above level
    /// 1, the experience is first reduced by that level's exp_required. Example: if level 2 needs
    /// 1000 and level 3 needs 2000, 1500 experience gives 500 / 1000 = 0.5, scaled by 0.91 to 0.455
    /// and offset to 0.502.
    /// </summary>
    public void SetTitanXPBar(int titanLevel, int currentXP)
    {
        int maxTitanLevel = GSGuildTitanLevels.data.Count;
        
        // do nothing if the titan is already at max level
        if (titanLevel < maxTitanLevel)
        {
            GSGuildTitanLevels currentLevelData = GSGuildTitanLevels.ByLevel(titanLevel);
            GSGuildTitanLevels nextLevelData = GSGuildTitanLevels.ByLevel(titanLevel + 1);

            if (currentLevelData != null)
            {
                if (titanLevel != 1)
                    currentXP = currentXP - currentLevelData.exp_required;
                Debug.Log("titan currentXP = " + currentXP);
                float percent = currentXP / ((float)nextLevelData.exp_required - currentLevelData.exp_required);
                percent = percent * (endPoint - startPoint);
                percent += startPoint;
                Debug.Log("percent = " + percent);
                titanXPImage.fillAmount = percent;
            }
            else
            {
                Debug.Log("titanXP fillamount = startpoint ");
                titanXPImage.fillAmount = startPoint;
            }
        }
    }

    /// <summary>
    /// Writes the description of the first skill in the passive bonus for titanID at level. A
    /// missing bonus, a missing skill list, an empty list or a null skill only logs an error and
    /// leaves the text as it was.
    /// </summary>
    public static void SetTitanBonusText(Text bonusText, int titanID, int level)
    {
        GSGuildTitanPassiveBonus passiveBonus = GSGuildTitanPassiveBonus.ByTitanIDLevel(titanID, level);
        if (passiveBonus == null)
        {
            Debug.LogError("Missing Passive Bonus for TitanID: " + titanID + " level:" + level);
            return;
        }

        List<GSSkill> skills = GSSkill.BySkillID(passiveBonus.skillID, false);
        if (skills == null)
        {
            Debug.LogError("Missing skillID: " + passiveBonus.skillID + " for TitanID: " + titanID + " level:" + level);
            return;
        }

        if (skills.Count > 0)
        {
            GSSkill skill = skills[0];
            if (skill != null)
            {
                bonusText.text = skill.localizedDescription;
            }
            else
            {
                Debug.LogError("SkillToUse is null!!");
            }
        }
        else
        {
            Debug.LogError("no skill found for level "+level);
        }
    }


    /// <summary>
    /// Set when the guild info response succeeds. Update checks both flags before showing the
    /// canvas.
    /// </summary>
    private bool guildInfoLoaded = false;

    /// <summary>
    /// Set by the model load callback in LoadTitan, even when no model object comes back.
    /// </summary>
    private bool titanLoaded = false;

    /// <summary>
    /// Polls the activity log every guildActivityLogUpdateTime seconds, rereading that interval on
    /// each pass, and passes successful results to PopulateActivityLogs. PopulateActivityLogs uses
    /// its id watermark to drop entries already shown. The loop has no exit of its own and runs
    /// until the coroutine is stopped with the menu's object.
    /// </summary>
    private IEnumerator CycleRefresh()
	{
		while (true)
		{
			yield return new WaitForSeconds(BlitzHelper.currentUser.guildActivityLogUpdateTime);
			Singleton<GuildManager>.Instance.GetActivityLogs(delegate(ServerObjects.ServerObj_Response resp)
				{
					if (resp.success && resp.guildActivityLog != null)
					{
						PopulateActivityLogs(resp.guildActivityLog);
					}
				});
		}
	}

	/// <summary>
	/// Queues a chest unless one with the same titanExp is already queued. The titan id is not
	/// compared, so two chests with equal experience count as the same.
	/// </summary>
	public void AddChest(int titanID, int exp)
	{
		ServerObjects.GuildUnopenedChest existingChest = chests.Where(x => x.titanExp == exp).FirstOrDefault();
		if(existingChest == null)
		{
			ServerObjects.GuildUnopenedChest newChest = new ServerObjects.GuildUnopenedChest();
			newChest.titanExp = exp;
			newChest.titanID = titanID;
			chests.Add(newChest);
		}
	}

	/// <summary>
	/// Maps a rank to its localized label. Any value not listed falls back to the Goblin label.
	/// </summary>
	public static string GetRankStringForRank(GuildRank memberRank)
	{
		switch (memberRank)
		{
		    case GuildRank.GuildLeader:
			    return ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_GuildLeader;
		    case GuildRank.ViceLeader:
			    return ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_ViceLeader;
		    case GuildRank.Officer:
			    return ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Officer;
		    case GuildRank.KeyMaster:
			    return ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_KeyMaster;
		    case GuildRank.Reaper:
			    return ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Reaper;
		    case GuildRank.Scaleguard:
			    return ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Scaleguard;
		    case GuildRank.Mercenary:
			    return ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Mercenary;
		    case GuildRank.Lancer:
			    return ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Lancer;
		    case GuildRank.Scholar:
			    return ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Scholar;
		    case GuildRank.Goblin:
		    default:
			    return ScriptLocalization.TXT_SCRIPTS_GuildMemberItem_Goblin;
		}
	}

	/// <summary>
	/// Shows the chest button and plays its spawn animation with the Treasure skin.
	/// </summary>
	public void ActivateChestButton()
	{
		gauntletChestButton.gameObject.SetActive(true);
		gauntletChestSpawnAnimation.SetSpineSkin(0, RewardSequenceScreen.Skintype.Treasure.ToString());
		gauntletChestSpawnAnimation.Play();
	}

	public void PlayLevelUpExplosion()
	{
		StartCoroutine(DelayExplosion());
	}
	/// <summary>
	/// After a 0.2-second delay, enables the explosion and floor graphics and starts their burst
	/// animations, choosing the colour suffix from currentTitanID. An id outside the five handled
	/// leaves the suffix empty, which gives names such as Sphere_Burst_.
	/// </summary>
	private IEnumerator DelayExplosion()
	{
		yield return new WaitForSeconds(.2f);
		Debug.Log("PlayLevelUpExplosion!!!");
		explosionGraphic.enabled = true;
		floorGraphic.enabled = true;
		string titanColor = string.Empty;
		if (currentTitanID == 295)
		{
			titanColor = "Green";
		}
		else if (currentTitanID == 296)
		{
			titanColor = "Green_Poison";
		}
		else if (currentTitanID == 297)
		{
			titanColor = "Yellow";
		}
		else if (currentTitanID == 298)
		{
			titanColor = "Purple";
		}
		else if (currentTitanID == 299)
		{
			titanColor = "Red";
		}
		explosionGraphic.startingAnimation = "Sphere_Burst_" + titanColor;
		floorGraphic.startingAnimation = "Floor_Burst_" + titanColor;
		explosionGraphic.Initialize(true);
		floorGraphic.Initialize(true);
	}

	/// <summary>
	/// Finds the chest step that contains currentXP. It first finds the highest level whose
	/// exp_required is reached, then adds whole steps of that level's points_per_chest above it. It
	/// returns the start of the step, or its end when getCeiling is true. Example: if level 1 needs
	/// 0, level 2 needs 1000 and level 1 gives 200 per chest, 450 XP stops at level 1. Steps reach
	/// 200, then 400, and 600 is not reached, so the floor is 400 and the ceiling is 600.
	/// </summary>
	private int GetDonationXPFloor(int currentXP, bool getCeiling = false)
	{
		int lastHighestFixedTotal = 0;
		int lastHighestLevel = 0;
		// first loop through each level equalling our current xp until we reach the total max added xp of that level
		for (int i = 1; i <= GSGuildTitanLevels.data.Count; i++)
		{
			// if we are greater than level i's fixed exp, mark this level as the one we need to start dynamically pointing from
			if (currentXP >= GSGuildTitanLevels.ByLevel(i).exp_required)
			{
				lastHighestFixedTotal = GSGuildTitanLevels.ByLevel(i).exp_required;
				lastHighestLevel = i;
			}
			else
			{
				// if we are not greater than the fixed exp for this level, our baseline must be the last level's base
				break;
			}
		}

		GSGuildTitanLevels lastFixedLevelData = GSGuildTitanLevels.ByLevel(lastHighestLevel);

		bool breakLoop = false;

		while (!breakLoop)
		{
			// Each pass moves up one chest step. The loop stops at the first step whose end lies
			// beyond currentXP.
			if (currentXP >= lastHighestFixedTotal + lastFixedLevelData.points_per_chest)
			{
				lastHighestFixedTotal += lastFixedLevelData.points_per_chest;
			}
			else
			{
				// For the ceiling, one more step is added. XP exactly on a step boundary, such as
				// 600, counts as the start of the next step: floor 600, ceiling 800.
				if (getCeiling)
				{
					lastHighestFixedTotal += lastFixedLevelData.points_per_chest;
				}

				breakLoop = true;
			}
		}

		return lastHighestFixedTotal;
	}

	/// <summary>
	/// Returns the end of the chest step that contains currentXP, using the same walk as
	/// GetDonationXPFloor.
	/// </summary>
	private int GetDonationXPCeiling(int currentXP)
	{
		return GetDonationXPFloor(currentXP, true);
	}

	/// <summary>
	/// Applies this menu's fixed set of top bar visibility flags. Nothing happens when no
	/// VillageManager instance exists.
	/// </summary>
	public void ChangeTopConfig()
	{
		if(VillageManager.Instance != null)
		{
			VillageManager.Instance.SetTopVisible(false,true,true,true,true,true,true,false,false,false,ReadoutEvent.ReadoutCategory.defaulted);
		}
	}

	/// <summary>
	/// Requests the guild items, then opens the gifts menu from the reply callback, whatever the
	/// reply contains.
	/// </summary>
	public void OpenGuildItemMenu()
	{
		ServerManager.Instance.SendMSG_getGuildItem(delegate(ServerObjects.ServerObj_Response resp)
		{
			VillageManager.Instance.OpenMenu<menu_GuildGifts>(VillageManager.MenuType.Menu_GuildGifts, delegate(menu_GuildGifts menu)
			{
				menu.Init();
			});
		});
	}
}
