/*
 * Shows one guild's details and its sorted member list, and lets the viewer join or request to
 * join, leave, edit the guild, and manage members. Setup hides every field and creates the
 * floating member-modify panel. It then restores the cached pending join-request IDs and either
 * uses members already on the Guild or fetches them from the server before filling the texts and
 * buttons. PopulateMembers builds one row per member and sets hasEditPrivilege, which SetButtons
 * reads, so members must be populated before SetDataForGuild runs. Clicking a row opens the modify
 * panel, whose promote, demote and kick callbacks call the server and then patch the local member,
 * its row and the panel buttons. Event points arrive asynchronously and wait for
 * m_MembersPopulated, and pending IDs are saved to prefs when the menu closes.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using ServerObjects;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;

public class menu_GuildMembers : GameMenu, IGameMenu
{
	/// <summary>
	/// IDs of guilds the player has asked to join and is still waiting on. They are loaded from and
	/// saved to the "PendingGuildIds" pref as JSON, and Setup empties the list when the player
	/// already belongs to a guild.
	/// </summary>
	public List<int> pendingGuildApprovalIds = new List<int>();

	/// <summary>
	/// Set by PopulateMembers when the GuildLeader entry belongs to the current user.
	/// </summary>
	bool isLeader = false;
	/// <summary>
	/// True when the current user's own rank is above Officer in this guild; SetButtons
	/// needs it to show the edit button.
	/// </summary>
	bool hasEditPrivilege = false;

	public GameObject guildMemberPrefab;
	public Transform guildMemberTransform;

	public GameObject joinButton;
	public GameObject requestJoinButton;
	public GameObject leaveButton;
	public GameObject editButton;
	public GuildMemberModify guildMemberModifyPrefab;

	public Text guildNameText;
	public Text guildLevelText;
	public Text guildTitanLevelText;
	public Text guildRankText;
	public Text guildMembersText;
	public Text guildType;
	public Text tagText;
	public Text languageText;
	public Text guildDescription;
	public SpriteSwapper guildProperty;
	public SpriteSwapper guildFlag;
	public SpriteSwapper guildTitanImage;
	public ScrollRect scrollRect;

	/// <summary>
	/// One row per displayed member, in display order; rank changes, kicks and event points find
	/// their row here by player or user ID.
	/// </summary>
	public List<GuildMemberItem> guildMembers = new List<GuildMemberItem>();
	Canvas canvas;
	/// <summary>
	/// Static, and read by the panel callbacks as the member the panel acts on; Update sets it to
	/// null on a tap outside the list and panel.
	/// </summary>
	public static GuildMemberItem currentSelected = null;

	/// <summary>
	/// Set once a join request is sent or the guild is in the cached pending list; from then on
	/// OnJoinClicked shows a tooltip instead of sending again.
	/// </summary>
	bool waitingForApproval = false;

	public CanvasGroup canvasGroup;

	public Transform m_FrameParent;

	/// <summary>
	/// Panel instantiated per Setup call under m_FrameParent; the gmm_ fields cache its parts for
	/// the Update hit test and the name label.
	/// </summary>
	GuildMemberModify guildMemberModify;
	GameObject gmm_guildMemberModifyGO;
	RectTransform gmm_guildMemberRect;
	Text gmm_modifyNameText;

	/// <summary>
	/// Event whose points are shown on rows; null means no event points are requested.
	/// </summary>
	GSLeaderboardEvent m_OverrideEvent = null;

	public GuildRankInfo guildRankInfo;

	/// <summary>
	/// Blocks a second kick request while one is outstanding.
	/// </summary>
	bool kickInProgress = false;

	/// <summary>
	/// Becomes true at the end of PopulateMembers; OnMemberPointsReceived uses it to update rows
	/// now or defer until they exist.
	/// </summary>
	bool m_MembersPopulated = false;

	/// <summary>
	/// Maps Titan affinity names to sprite names for guildTitanImage; an affinity missing from this
	/// map leaves that image hidden.
	/// </summary>
	public Dictionary<string, string> titanSprites = new Dictionary<string, string>{ { "Mirror", "guildgod_mirror" }, 
		{ "Dark", "guildgod_dark" }, { "Gaea", "guildgod_gaea" }, { "Elemental", "guildgod_elemental" }, { "Wyld", "guildgod_wyld" } };


    private Guild guild;

    /// <summary>
    /// Must run before the menu is used. When overrideEvent is given, it is handed to every row and
    /// triggers the event point request at the end.
    /// </summary>
    public void Setup(Guild guild, System.Action onCloseCallback = null, GSLeaderboardEvent overrideEvent = null)
	{
		m_OverrideEvent = overrideEvent;
		m_MembersPopulated = false;

		guildMemberModify = Instantiate(guildMemberModifyPrefab);
		guildMemberModify.transform.SetParent(m_FrameParent, false);
		guildMemberModify.gameObject.SetActive(false);

		// get component references from guildMemberModify
		gmm_guildMemberModifyGO = guildMemberModify.modifyGO;
		gmm_guildMemberRect = guildMemberModify.m_RectTransform;
		gmm_modifyNameText = guildMemberModify.m_Playername;
        
        // Everything starts hidden and the canvas group is faded to 0, so nothing stale shows
        // until SetDataForGuild fills the fields and alpha is raised to 1.
        guildNameText.gameObject.SetActive(false);
        guildLevelText.gameObject.SetActive(false);
        guildTitanLevelText.gameObject.SetActive(false);
        guildType.gameObject.SetActive(false);
        guildMembersText.gameObject.SetActive(false);
        guildProperty.gameObject.SetActive(false);
        guildTitanImage.gameObject.SetActive(false);
        guildDescription.gameObject.SetActive(false);
        guildFlag.gameObject.SetActive(false); 
        joinButton.SetActive(false);
        requestJoinButton.SetActive(false);
        leaveButton.SetActive(false);
        editButton.SetActive(false);

		gmm_guildMemberModifyGO.SetActive(true);

		guildRankInfo.Initialize();
		guildRankInfo.gameObject.SetActive(false);
		canvasGroup.alpha = 0f;
		// Its worldCamera is needed by Update to hit-test taps against the modify panel.
		canvas = Core.Util.GetComponentInHighestParent<Canvas>(transform);
		if (canvas == null) {
			Debug.LogError("Canvas is null!");
		}
		// With a null guild this returns after hiding, so the menu stays fully transparent.
		if (guild == null)
        {
            Debug.LogError("Guild is null!");
            return;
        }
        string savedPendingIds = BlitzPlayerPrefs.GetString("PendingGuildIds");
		if (!string.IsNullOrEmpty(savedPendingIds)) {
			pendingGuildApprovalIds = JsonConvert.DeserializeObject<List<int>>(savedPendingIds);
		}
		// A player who already has a guild cannot have a pending request, so the restored list is
		// emptied.
		if (BlitzHelper.currentUser.guild != null) {
			pendingGuildApprovalIds.Clear();
		}
        this.guild = guild;

        // Both paths run PopulateMembers before SetDataForGuild, because SetButtons reads the
        // hasEditPrivilege value that PopulateMembers sets.
        if(guild.Members != null)
        {
            PopulateMembers(guild.Members);
            SetDataForGuild();
            Singleton<LoadingManager>.Instance.HideSmallLoad();
            canvasGroup.alpha = 1;
        }
        else
        {
            //get members for this guild
            Singleton<GuildManager>.Instance.GetGuildInfo(guild.guildInfo.guildID, true, delegate (ServerObj_Response response) 
            {
                // Without members in the response no rows are built, but the texts are still
                // filled and the member count shows 0 if Members stays null.
                if(response.guildMembers != null)
                {
                    guild.SetMembers(response.guildMembers);
                    PopulateMembers(guild.Members);
                }
                if (response.guildInfo != null)
                {
                    guild.PopulateFromGuildInfo(response.guildInfo);
                }
                SetDataForGuild();
                Singleton<LoadingManager>.Instance.HideSmallLoad();
                canvasGroup.alpha = 1;
            });
        }
		// Runs without waiting for the member fetch; the points handler defers to a coroutine if
		// rows are not built yet.
		GetLeaderboardPoints();
    }

    /// <summary>
    /// Each field is null-checked on its own so a prefab lacking one still fills the rest; the two
    /// Titan images need guild.Titan to be present.
    /// </summary>
    private void SetDataForGuild()
    {
        if (guildNameText != null)
        {
            guildNameText.gameObject.SetActive(true);
            guildNameText.text = guild.guildInfo.name;
        }
        if (guildTitanLevelText != null)
        {
            guildTitanLevelText.gameObject.SetActive(true);
            guildTitanLevelText.text = "Lv " + guild.guildInfo.currentTitanLvl;
        }

        if (guildLevelText != null)
        {
            guildLevelText.gameObject.SetActive(true);
            guildLevelText.text = guild.guildInfo.level.ToString();
        }
        if (guildType != null)
        {
            guildType.gameObject.SetActive(true);
            // guildType 0 is shown as public, and any other value as private.
            guildType.text = guild.guildInfo.guildType == 0 ? ScriptLocalization.TXT_SCRIPTS_GuildMembers_Public : ScriptLocalization.TXT_SCRIPTS_GuildMembers_Private;
        }
        if (guildMembersText != null)
        {
            guildMembersText.gameObject.SetActive(true);
            // For example, 23 members and a "guild max members" property of 30 gives "23/30".
            guildMembersText.text = string.Format("{0}/{1}",
                guild.Members != null ? guild.Members.Count : 0,
                GSProperties.ByIdAsInt("guild max members"));
        }
        if (guildProperty != null && guild.Titan != null)
        {
            guildProperty.gameObject.SetActive(true);
            guildProperty.SetSprite(guild.Titan.affinityImage);
        }
        if (guildTitanImage != null && guild.Titan != null && titanSprites.ContainsKey(guild.Titan.affinity))
        {
            guildTitanImage.gameObject.SetActive(true);
            guildTitanImage.SetSprite(titanSprites[guild.Titan.affinity]);
        }
        if (guildDescription != null)
        {
            guildDescription.gameObject.SetActive(true);
            guildDescription.text = guild.guildInfo.description;
        }
        if (guildFlag != null)
        {
            guildFlag.gameObject.SetActive(true);
            guildFlag.SetSprite(VillageManager.Instance.GetGuildFlag(guild.guildInfo.flag));
        }
        if (languageText != null)
        {
            languageText.gameObject.SetActive(true);
            languageText.text = VillageManager.Instance.languages[guild.guildInfo.language];
        }

        SetButtons();
    }

    /// <summary>
    /// The join button shows for guildType 0 and the request button for guildType 1, both only when
    /// the player has no guild. Leave shows only when viewing the player's own guild, and edit also
    /// needs hasEditPrivilege.
    /// </summary>
    void SetButtons()
    {
        bool isPartOfGuild = BlitzHelper.currentUser.guild != null;
        joinButton.SetActive(!isPartOfGuild && guild.guildInfo.guildType == 0);
        requestJoinButton.SetActive(!isPartOfGuild && guild.guildInfo.guildType == 1);
		// A cached pending request greys the request button and marks waiting; nothing in this
		// method reverses it.
		if (pendingGuildApprovalIds.Contains(guild.guildInfo.guildID)) { // in cached pending join list? -> set waiting text, desaturate request join button
			UIDesaturater.SetDesaturated(requestJoinButton, true);
			waitingForApproval = true;
		}
        // The && short-circuit keeps currentUser.guild from being dereferenced when the player has
        // no guild.
        leaveButton.SetActive(isPartOfGuild && guild.guildInfo.guildID == BlitzHelper.currentUser.guild.guildInfo.guildID);
        editButton.SetActive(isPartOfGuild && guild.guildInfo.guildID == BlitzHelper.currentUser.guild.guildInfo.guildID && hasEditPrivilege);
    }

    void PopulateMembers(List<GuildMember> members)
    {
		// Two sorts: by donations, then by rank. OrderByDescending is stable, so members of equal
		// rank keep the donation order; two members of one rank with 500 and 200 donated list as
		// 500 first.
		List<GuildMember> memberList = members.OrderByDescending(o => o.guildPointsDonated).ToList();
		memberList = memberList.OrderByDescending(o => (int)o.MemberRank).ToList();

        foreach (GuildMember member in memberList)
        {
            GameObject entryGO = Instantiate(guildMemberPrefab);
			entryGO.name = member.Username;
			entryGO.transform.SetParent(guildMemberTransform, false);
			entryGO.transform.localScale = Vector3.one;
            GuildMemberItem entry = entryGO.GetComponent<GuildMemberItem>();
            // Row clicks route to OnMemberClicked with the tap position.
            entry.clickCallback = OnMemberClicked;
            entry.Initialize(member, m_OverrideEvent);
			guildMembers.Add(entry);
            if (member.MemberRank == GuildRank.GuildLeader)
            {
                isLeader = member.PlayerID == BlitzHelper.currentUser.ID;
            }
            // The edit privilege needs a rank above Officer.
            if (BlitzHelper.currentUser.ID == member.PlayerID && member.MemberRank > GuildRank.Officer)
            {
                hasEditPrivilege = true;
            }
        }

        m_MembersPopulated = true;
    }

	/// <summary>
	/// With enable true, the panel opens at position; with enable false, it closes. Promote, demote
	/// and kick are wired only when the selected player is in the current user's own guild, and
	/// other players get only the profile action.
	/// </summary>
	public void OnMemberClicked(Vector3 position, bool enable)
	{
        if(enable)
        {
            if (BlitzHelper.currentUser.guild != null && BlitzHelper.currentUser.guild.GetGuildMemberByID(currentSelected.GetMember().PlayerID) != null)
            {
                guildMemberModify.InitializeGuildMember(currentSelected.GetMember(), OnProfileClicked, OnDemote, OnKick, OnPromote);
            }
            else
            {
                guildMemberModify.InitializeNonMember(OnProfileClicked);
            }
            guildMemberModify.SetPosition(position);
            ZoopAnimation.StartZoop(guildMemberModify.gameObject, true);
            if (gmm_modifyNameText != null)
            {
                gmm_modifyNameText.text = currentSelected.nameText.text;
            }
        }
        else
        {
            ZoopAnimation.StartZoop(guildMemberModify.gameObject, false);
        }
    }

    /// <summary>
    /// Dragging the list closes the open panel so it doesn't stay over a row that has scrolled
    /// away.
    /// </summary>
    public void OnScrollViewDragged(BaseEventData data)
    {
        if (guildMemberModify.gameObject.activeSelf)
        {
            ZoopAnimation.StartZoop(guildMemberModify.gameObject, false);
        }
    }

    /// <summary>
    /// Serves both join buttons; guildType 0 joins at once, and any other type sends a request.
    /// </summary>
    public void OnJoinClicked()
    {
		if (waitingForApproval) {
			Tooltip.Get ().OpenTooltip ("GuildPendingJoin");
			return;
		}
        if(guild.guildInfo.guildType == 0)
        {
            //join guild right away since it is OPEN
            Singleton<GuildManager>.Instance.GuildJoinOpen(guild.guildInfo.guildID, delegate (ServerObj_Response response)
            {
                // On success, the viewed Guild becomes the user's guild with the server's
                // guildInfo and joined ID. The hub closes, the guild menu opens and this menu
                // closes; on failure nothing changes.
                if(response.success)
                {
                    BlitzHelper.currentUser.guild = guild;
                    BlitzHelper.currentUser.guild.guildInfo = response.guildInfo;
                    BlitzHelper.currentUser.guildId = response.joinedGuildID;
                    Singleton<AnalyticsManager>.Instance.GuildJoined(false);
                    VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_GuildHub);
					VillageManager.Instance.OpenMenu<menu_Guild>(VillageManager.MenuType.Menu_Guild, delegate (menu_Guild menu) {
						menu.Setup();
					});
					QuestManager.Instance.OnGuildJoinedOrCreated ();
                    CloseMenu();
                }
            });
        }
        else//request to join guild
        {
			// The button is greyed and the flag set before the reply arrives, so further taps show
			// the pending tooltip; a failed request undoes both. The ID joins the pending list only
			// on success and is persisted in OnMenuClose.
			UIDesaturater.SetDesaturated (requestJoinButton, true);
			waitingForApproval = true;
            Singleton<GuildManager>.Instance.GuildJoinRequest(guild.guildInfo.guildID, delegate (ServerObj_Response response)
            {
                if (response.success)
                {
					Tooltip.Get ().OpenTooltip ("JoinRequestConfirmed");
					if (!pendingGuildApprovalIds.Contains(guild.guildInfo.guildID)) {
						pendingGuildApprovalIds.Add (guild.guildInfo.guildID);
					}
                }
                else
                {
					UIDesaturater.SetDesaturated (requestJoinButton, false);
					waitingForApproval = false;
                }
            });
        }
    }

    /// <summary>
    /// Leaving goes through a yes/no popup; only a confirmed answer sends the request.
    /// </summary>
    public void OnLeaveClicked()
    {
        PopupManager.Instance().NewYesNoPopup(ScriptLocalization.TXT_SCRIPTS_GuildMembers_LeaveGuild, ScriptLocalization.TXT_SCRIPTS_GuildMembers_SureWantToLeave, OnLeaveConfirmed);
    }

    private void OnLeaveConfirmed(bool confirmed)
    {
        if (confirmed)
        {
			Singleton<GuildManager>.Instance.Leave(delegate (ServerObj_Response response)
			{
				// On success, the local guild state is cleared: the guild reference, the ID, the
				// join-notification pref set to 0, and the gift list emptied, then badges are
				// refreshed.
				if(response.success)
				{
					CloseMenu();
					VillageManager.Instance.CloseMenu(VillageManager.MenuType.Menu_Guild);
					Singleton<AnalyticsManager>.Instance.GuildLeft();
					BlitzHelper.currentUser.guild = null;
                    BlitzHelper.currentUser.guildId = 0;
					BlitzPlayerPrefs.SetInt(LoginManager.GUILD_ID_FOR_JOIN_NOTIFICATION, 0);
					BlitzHelper.currentUser.SetGuildGifts(new List<GuildGift>());
					VillageManager.Instance.m_TrackingBadgeList.UpdateBadges();
				}
			});
        }
    }

    public void OnRankInfoClicked()
    {
		// Opens only when hidden; Update closes it on a tap elsewhere.
		if (!guildRankInfo.gameObject.activeSelf) {
			ZoopAnimation.StartZoop (guildRankInfo.gameObject, true);
		}
    }

    /// <summary>
    /// On each press, this closes the modify panel and rank info. It leaves them open when the tap
    /// lands inside the panel rect, on an object named exactly "GuildMemberItem", or on any object
    /// whose name contains "Rank". Those checks match GameObject names, so renaming such objects in
    /// prefabs changes this behaviour.
    /// </summary>
    protected override void Update()
	{
		base.Update();

		if (Input.GetMouseButtonDown(0))
		{
			Debug.Log("GetMouseButtonDown(0)");
			// Screen-point test uses the top canvas's worldCamera found in Setup.
			if (RectTransformUtility.RectangleContainsScreenPoint(gmm_guildMemberRect, Input.mousePosition, canvas.worldCamera))
			{
				//tapping on guildMemberModify is allowed
				return;
			}
			PointerEventData pointer = new PointerEventData(EventSystem.current);
			pointer.position = Input.mousePosition;
			List<RaycastResult> raycastResultList = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pointer, raycastResultList);
			if (raycastResultList.Count > 0)
			{
				foreach(var raycastResult in raycastResultList)
				{
					if (raycastResult.gameObject.name == "GuildMemberItem")
					{
						//Tapping on an actual GuildMemberItem is allowed
						return;
					}
					if (raycastResult.gameObject.name.Contains("Rank"))
					{
						//Tapping on the rank row is allowed (to create the bubble)
						return;
					}
				}
			}
			currentSelected = null;
			if (guildMemberModify.gameObject.activeSelf) {
				// Called only while the panel is open, just before the panel is closed below.
				GuildMemberItem.IgnoreNextMouseUp (true);
			}
			if (guildMemberModify.gameObject.activeSelf)
			{
				ZoopAnimation.StartZoop(guildMemberModify.gameObject, false);
			}
			if (guildRankInfo.gameObject.activeSelf)
			{
				ZoopAnimation.StartZoop(guildRankInfo.gameObject, false);
			}
		}
	}

    public void EditClicked()
    {
        // The hub opens in Edit mode after the small load and its 0.6 argument, and this menu
        // closes in the same callback.
        Singleton<LoadingManager>.Instance.ShowSmallLoad(0.6f, delegate
        {
            VillageManager.Instance.OpenMenu<menu_GuildHub>(VillageManager.MenuType.Menu_GuildHub, delegate (menu_GuildHub menu)
            {
                menu.Setup(menu_GuildHub.GuildHubType.Edit);
            });
            CloseMenu();
        });
    }

    /// <summary>
    /// The button is disabled while the request is pending. The chosen rank must be strictly below
    /// the promoter's own rank; otherwise a popup shows, the button is re-enabled and nothing is
    /// sent.
    /// </summary>
    public void OnPromote()
    {
		Button button = guildMemberModify.promoteButton.GetComponentInChildren<Button> ();
		if (button != null) {
			button.interactable = false;
		}
        GuildMember member = currentSelected.GetMember();
        GuildMemberItem selected = currentSelected;
		GuildMember promotingMember = guild.GetGuildMemberByID(BlitzHelper.currentUser.ID);
        if(member != null && promotingMember != null)
        {
            GuildRank promotionRank = guildMemberModify.GetSelectedRank();
            if (promotionRank >= promotingMember.MemberRank)
            {
                PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotPromote, ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotPromoteHigherRank);
				if (button != null) {
					button.interactable = true;
				}
                return;
            }
            guildMemberModify.CloseRankSelector();
            Singleton<GuildManager>.Instance.AdjustRank(member.PlayerID, (int)promotionRank, delegate (ServerObj_Response response)
            {
				if (button != null)
				{
					button.interactable = true;
				}
                if (response.success)
                {
                    // On success, the local member takes the new rank, and its row text and the
                    // panel buttons are recomputed without reloading the guild.
                    GuildRank prevRank = member.MemberRank;
                    member.MemberRank = promotionRank;
                    // promotionRank is reused for the rank above the new one; promote stays
                    // visible only while that is still below the promoter's rank. For example,
                    // when the member is now one step below the promoter, the next rank equals the
                    // promoter's, so promote hides.
                    promotionRank = Guild.GetNextHigherRank(member.MemberRank);
                    GuildMemberItem memberListItem = guildMembers.FirstOrDefault(x => x.GetMember().PlayerID == member.PlayerID);
                    if(memberListItem != null)
                    {
                        memberListItem.rankText.text = menu_Guild.GetRankStringForRank(member.MemberRank);
                    }
                    // Demote hides once the member is at Goblin.
                    guildMemberModify.demoteButton.SetActive(member.MemberRank != GuildRank.Goblin);
					guildMemberModify.promoteButton.SetActive(promotionRank < promotingMember.MemberRank);
					Singleton<AnalyticsManager>.Instance.GuildManagement(member.PlayerID, (int)prevRank, (int)member.MemberRank);
                    selected.Initialize(member, m_OverrideEvent);
                }
            }); 
        }
    }

    /// <summary>
    /// Allowed only when the target's current rank is below the demoter's own; the new rank comes
    /// from the panel's rank selector and must be below the target's current rank.
    /// </summary>
    public void OnDemote()
    {
		Button button = guildMemberModify.demoteButton.GetComponentInChildren<Button> ();
		if (button != null) {
			button.interactable = false;
		}
        GuildMember member = currentSelected.GetMember();
        GuildMemberItem selected = currentSelected;
        GuildMember demotingMember = guild.GetGuildMemberByID(BlitzHelper.currentUser.ID);
        if (member != null && demotingMember != null)
        {
            GuildRank demotionRank = guildMemberModify.GetSelectedRank();
            if (member.MemberRank >= demotingMember.MemberRank || demotionRank >= member.MemberRank)
            {
                PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotDemote, ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotDemoteHigherRank);
				if (button != null) {
					button.interactable = true;
				}
                return;
            }
            guildMemberModify.CloseRankSelector();
            Singleton<GuildManager>.Instance.AdjustRank(member.PlayerID, (int)demotionRank, delegate (ServerObj_Response response)
            {
				if (button != null)
				{
					button.interactable = true;
				}
                if (response.success)
                {
                    GuildRank prevRank = member.MemberRank;
                    member.MemberRank = demotionRank;
                    GuildMemberItem memberListItem = guildMembers.FirstOrDefault(x => x.GetMember().PlayerID == member.PlayerID);
                    if (memberListItem != null)
                    {
                        memberListItem.rankText.text = menu_Guild.GetRankStringForRank(member.MemberRank);
                    }
                    guildMemberModify.demoteButton.SetActive(member.MemberRank != GuildRank.Goblin);
                    // Promote hides only when the member is at GuildLeader.
                    guildMemberModify.promoteButton.SetActive(member.MemberRank != GuildRank.GuildLeader);
					Singleton<AnalyticsManager>.Instance.GuildManagement(member.PlayerID, (int)prevRank, (int)member.MemberRank);
                    selected.Initialize(member, m_OverrideEvent);
                }
            });
        }
    }

    /// <summary>
    /// The kickInProgress flag and the disabled button stop repeats; the kick is allowed only when
    /// the target ranks below the kicker.
    /// </summary>
    public void OnKick()
    {
        if (kickInProgress)
        {
            return;
        }
		Button button = guildMemberModify.kickButton.GetComponentInChildren<Button> ();
		if (button != null) {
			button.interactable = false;
		}
        kickInProgress = true;
        GuildMember member = currentSelected.GetMember();
        GuildMemberItem selected = currentSelected;
        GuildMember kickingMember = guild.GetGuildMemberByID(BlitzHelper.currentUser.ID);
        if (member != null && kickingMember != null)
        {
            // Computed before the request and written to the local member object only after
            // success.
            GuildRank demotionRank = Guild.GetNextLowerRank(member.MemberRank);
			if (member.MemberRank >= kickingMember.MemberRank)
            {
                PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotKick, ScriptLocalization.TXT_SCRIPTS_GuildMembers_CannotKickHigherRank);
				if (button != null) {
					button.interactable = true;
				}
                kickInProgress = false;
                return;
            }
			Singleton<GuildManager>.Instance.KickMember(member.PlayerID, delegate(ServerObj_Response response)
			{
                // Cleared on every reply, success or failure, so later kicks can be sent.
                kickInProgress = false;
				if (button != null)
				{
					button.interactable = true;
				}
				if(response.success)
				{
                    GuildRank prevRank = member.MemberRank;
                    member.MemberRank = demotionRank;
                    // Analytics records a kick as a move to rank 0.
                    Singleton<AnalyticsManager>.Instance.GuildManagement(member.PlayerID, (int)prevRank, 0);
                    GuildMemberItem memberListItem = guildMembers.FirstOrDefault(x => x.GetMember().PlayerID == member.PlayerID);
					// The row is destroyed and removed from guildMembers and from the current
					// user's guild member list, then the panel closes.
					if (memberListItem != null && memberListItem.gameObject != null)
                    {
                        Destroy(memberListItem.gameObject);
                        guildMembers.Remove(memberListItem);
                        BlitzHelper.currentUser.guild.Members.Remove(member);
						ZoopAnimation.StartZoop (guildMemberModify.gameObject, false);
                    }
                    selected.Initialize(member, m_OverrideEvent);
                }
            });
        }
    }

	public void OnProfileClicked()
	{
        // Uses the member stored in currentSelected.
        VillageManager.Instance.OpenPlayerProfile(currentSelected.GetMember().PlayerID);
	}

	public void OnPropertyClicked()
	{
        // The tooltip key is the Titan's affinity string.
        Tooltip.Get().OpenTooltip(guild.Titan.affinity);
    }

	public override void OnMenuClose()
	{
		// Persists pending request IDs as JSON so the next Setup restores them.
		string guildApprovalValues = JsonConvert.SerializeObject(pendingGuildApprovalIds);
		BlitzPlayerPrefs.SetString("PendingGuildIds", guildApprovalValues);
		base.OnMenuClose();
	}

	public void ChangeTopConfig()
	{
		if(VillageManager.Instance != null)
		{
		}
	}

	void GetLeaderboardPoints()
	{
		// Only requested when an event was passed to Setup; the reply goes to
		// OnMemberPointsReceived.
		if (m_OverrideEvent != null)
			ServerManager.Instance.SendMSG_GetEventPointsForGuildUsers(m_OverrideEvent.id, guild.guildInfo.guildID, OnMemberPointsReceived);
	}

	void OnMemberPointsReceived(ServerObj_Response response)
	{
		if (response == null)
		{
			return;
		}

		// On success, the shared leaderboard entries under the master event ID are updated first,
		// then the row point texts.
		if (response.success)
		{
			string masterEventID = GSSchedule.GetMasterEventID(m_OverrideEvent.id);
			LeaderboardEvent.UpdateEntries(masterEventID, response);

			if (response.users != null)
			{
				// Rows may still be loading when Setup fetched members from the server; the
				// coroutine then waits for them.
				if (m_MembersPopulated)
				{
					UpdateMemberPoints(response.users);
				}
				else
				{
					StartCoroutine(UpdateMemberPointsCoroutine(response.users));
				}
			}
		}
	}

	IEnumerator UpdateMemberPointsCoroutine(List<LeaderboardUser> users)
	{
		// WaitUntil checks the flag once per frame until PopulateMembers sets it.
		yield return new WaitUntil(() => m_MembersPopulated);

		UpdateMemberPoints(users);
	}

	/// <summary>
	/// Matches each leaderboard user to a row by user ID; users without a row are skipped.
	/// </summary>
	void UpdateMemberPoints(List<LeaderboardUser> users)
	{
		for (int i = 0; i < users.Count; i++)
		{
			GuildMemberItem memberItem = guildMembers.Find(delegate (GuildMemberItem candidate) { return candidate.GetUserID() == users[i].userID; });
			if (memberItem != null)
			{
				memberItem.UpdatePointsText(users[i].points);
			}
		}
	}
}
