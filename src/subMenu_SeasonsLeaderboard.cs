/*
 * Shows the results screen after a brawl or a season: the player's rank and points, a chest
 * animation, two tabs and the top few players. It also hands out the rewards. Setup stores the
 * server response and picks the first state: brawl when the player has a brawl ranking, otherwise
 * world. SetupState then redraws the tabs, ranking and leaderboard for that state. Leaderboard
 * replies arrive through callbacks and are cached so a later switch can reuse them. Collecting a
 * reward blocks both buttons and opens the reward sequence; when that closes, the screen moves to
 * the other state if it still has an unclaimed ranked reward, or closes the menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class subMenu_SeasonsLeaderboard : SubMenu, IGameMenu
{
    [Header("Tabs")]
    [SerializeField] private RectTransform m_ActiveTabParent;
    [SerializeField] private RectTransform m_InactiveTabParent;

    [SerializeField] private GameObject m_BrawlTab;
    [SerializeField] private Image m_BrawlTabImage;
    [SerializeField] private GameObject m_WorldTab;
    [SerializeField] private Image m_WorldTabImage;

    [Header("Ranking")]
    [SerializeField] private Text m_BannerText;
    [SerializeField] private Text m_RankTitleText;
    [SerializeField] private Text m_RankValueText;
    [SerializeField] private GameObject m_GoldOverlay;

    [SerializeField] private Text m_PointsTitleText;
    [SerializeField] private SpriteSwapper m_PointsImage;
    [SerializeField] private Text m_PointsValueText;

    [SerializeField] private Button m_CollectRewardsButton;

    [Header("Animation")]
    [SerializeField] private UIAnimationSequence m_ChestSpawnSequence;
    [SerializeField] private UIAnimationSequence m_ChestDespawnSequence;
    
    [Header("Leaderboards")]
    [SerializeField] private Button m_ViewLeaderboardsButton;
    [SerializeField] private GameObject m_LeaderboardItemPrefab;
    [SerializeField] private RectTransform m_LeaderboardItemParent;

    private const string BRAWL_STATE = "brawl";
    private const string WORLD_STATE = "world";

    /// <summary>
    /// Either BRAWL_STATE or WORLD_STATE. It decides which tab, ranking, leaderboard and reward
    /// path are used, and lets server callbacks skip redraws meant for the other state.
    /// </summary>
    private string m_State;

    /// <summary>
    /// Upper bound on the leaderboard rows built; fewer are built when the server sends fewer
    /// users.
    /// </summary>
    [SerializeField] private int m_MaxLeaderboardItems = 4;

    /// <summary>
    /// Assigned only from the world ranking points.
    /// </summary>
    private int m_Trophies;

    private ServerObjects.LeaderboardRanking m_BrawlRanking;
    private ServerObjects.LeaderboardRanking m_WorldRanking;

    private ServerObjects.ServerObj_Response m_BrawlLeaderboardResponse;
    private ServerObjects.ServerObj_Response m_WorldLeaderboardResponse;
    private ServerObjects.ServerObj_Response m_CollectRewardResponse;
    
    /// <summary>
    /// Record which reward was claimed so OnRewardSequenceClosed does not send the player back to
    /// it.
    /// </summary>
    private bool m_WorldRewardCollected;
    private bool m_BrawlRewardCollected;

    private ServerObjects.ServerObj_Response m_BrawlRewards;
    private ServerObjects.ServerObj_Response m_WorldRewards;

    /// <summary>
    /// m_InCollectSequence blocks both buttons from the start of a collect until the reward
    /// sequence closes, or until the claim fails.
    /// </summary>
    private bool m_ChestIsDespawned;
    private bool m_InCollectSequence;

    /// <summary>
    /// Listeners are added once here; Setup adds none, so setting the screen up again does not
    /// stack handlers.
    /// </summary>
    private void Awake()
    {
        m_CollectRewardsButton.onClick.AddListener(OnCollectRewardsButtonClicked);

        m_ViewLeaderboardsButton.onClick.AddListener(OnViewLeaderboardsButtonClicked);
    }
    
    #region SETUP
    /// <summary>
    /// Setup SeasonsLeaderboard
    /// From BrawlResults:
    ///     Show Brawl Leaderboard View
    /// From WorldResults:
    ///     Show World Leaderboard View
    /// </summary>
    public void Setup(ServerObjects.ServerObj_Response resp)
    {
        // Without both the brawl rank info and the season, the screen stays inactive and no field
        // changes.
        if (resp.rank_info == null || resp.season == null)
        {
            return;
        }

        m_BrawlLeaderboardResponse = resp;
        m_BrawlRanking = resp.rank_info;
        m_WorldRanking = resp.season.RankInfo;

        // World is set up first and its leaderboard requested. When a brawl ranking exists, the
        // second SetupState replaces it, so brawl is shown first and world comes up after the
        // brawl reward is collected.
        if (m_WorldRanking != null)
        {
            m_Trophies = m_WorldRanking.Points;
            m_PointsValueText.text = m_Trophies.ToString();
            SetupState(WORLD_STATE);
        }
        if (m_BrawlRanking != null)
        {
            SetupState(BRAWL_STATE);
        }

        gameObject.SetActive(true);
    }

    private void SetupState(string state)
    {
        m_State = state;

        // The chest skin follows the tier of the ended brawl in brawl state and stays PVP for
        // world; the spawn animation replays on every state change.
        RewardSequenceScreen.Skintype skinType = RewardSequenceScreen.Skintype.PVP;
        if (state == BRAWL_STATE)
        {
            skinType = RewardSequenceScreen.GetSkinForPvpTier(m_BrawlLeaderboardResponse.endedBrawl.tier);
        }
        m_ChestSpawnSequence.SetSpineSkin(0, skinType.ToString());
        m_ChestSpawnSequence.Play();
        
        SetUpTabs();

        if (m_State == BRAWL_STATE)
        {
            m_BannerText.text = LocUtil.Localize("TXT_UI_ArenaSeason_BrawlResults");
            m_GoldOverlay.SetActive(false);
            SetUpRanking(m_BrawlRanking, true);
            if (m_BrawlLeaderboardResponse != null)
            {
                SetUpBrawlLeaderboards();
            }
        }
        else if (m_State == WORLD_STATE)
        {
            m_BannerText.text = LocUtil.Localize("TXT_UI_ArenaSeason_SeasonResults");
            m_GoldOverlay.SetActive(true);
            SetUpRanking(m_WorldRanking, false);
            // With no cached world response, a request is sent and OnWorldLeaderboardReceived
            // draws the rows when it arrives, if world is still the state.
            if (m_WorldLeaderboardResponse != null)
            {
                SetUpWorldLeaderboards();
            }
            else
            {
                GetWorldLeaderboard();
            }            
        }
        else
        {
            Debug.LogWarningFormat("Received invalid state for setup: {0}", m_State);
        }
    }

    private void SetUpTabs()
    {
        m_BrawlTab.SetActive(true);
        m_WorldTab.SetActive(true);
        
        // Reparenting keeps the world position, so the tabs switch containers without jumping; the
        // active tab is drawn white and the other grey.
        if (m_State == BRAWL_STATE)
        {
            m_BrawlTab.transform.SetParent(m_ActiveTabParent, true);
            m_WorldTab.transform.SetParent(m_InactiveTabParent, true);

            m_BrawlTabImage.color = Color.white;
            m_WorldTabImage.color = Color.grey;
        }
        else if (m_State == WORLD_STATE)
        {
            m_WorldTab.transform.SetParent(m_ActiveTabParent, true);
            m_BrawlTab.transform.SetParent(m_InactiveTabParent, true);

            m_WorldTabImage.color = Color.white;
            m_BrawlTabImage.color = Color.grey;
        }
    }

    private void SetUpRanking(ServerObjects.LeaderboardRanking ranking, bool isBrawl)
    {
        // The title and record labels come from localisation keys picked by isBrawl; the rank
        // value comes from the ranking passed in.
        string rankKey = isBrawl ? "TXT_UI_Pvp_YourRank" : "TXT_UI_ArenaSeason_BrawlRank";
        string pointsKey = isBrawl ? "TXT_UI_ArenaSeason_BrawlRecord" : "TXT_UI_ArenaSeason_SeasonRecord";
        
        m_RankTitleText.text = LocUtil.Localize(rankKey);
        m_RankValueText.text = ranking.Rank.ToString();
        m_PointsTitleText.text = LocUtil.Localize(pointsKey);
        m_PointsValueText.text = ranking.Points.ToString();
    }

    private void SetUpBrawlLeaderboards()
    {
        if (m_BrawlLeaderboardResponse != null
            && m_BrawlLeaderboardResponse.endedBrawl != null
            && m_BrawlLeaderboardResponse.endedBrawl.users != null
            && m_BrawlLeaderboardResponse.endedBrawl.users.Count > 0)
        {
            // Old rows are removed only when there are users to show, so an empty reply leaves the
            // previous rows in place.
            ClearLeaderboard();

            // Sorts the response's own list by ascending rank, then builds rows for the first
            // entries. With 10 users and m_MaxLeaderboardItems at 4, ranks 1 to 4 are shown.
            m_BrawlLeaderboardResponse.endedBrawl.users.Sort((BrawlUser x, BrawlUser y) => { return x.rank.CompareTo(y.rank); });
            for (int i = 0, itemsToLoad = Mathf.Min(m_MaxLeaderboardItems, m_BrawlLeaderboardResponse.endedBrawl.users.Count); i < itemsToLoad; i++)
            {
                GameObject row = Instantiate(m_LeaderboardItemPrefab);
                // With worldPositionStays false the row takes its layout from the parent instead
                // of keeping the prefab's world placement.
                row.transform.SetParent(m_LeaderboardItemParent, false);

                var item = row.GetComponent<listItem_SeasonsLeaderboard>();
                SeasonRankedItemData data = new SeasonRankedItemData();
                data.user = m_BrawlLeaderboardResponse.endedBrawl.users[i];
                item.Setup(data);
            }
        }
    }

    private void SetUpWorldLeaderboards()
    {
        if (m_WorldLeaderboardResponse != null
            && m_WorldLeaderboardResponse.leaderboardUsers != null
            && m_WorldLeaderboardResponse.leaderboardUsers.Count > 0)
        {
            ClearLeaderboard();

            // Same ordering and cap as the brawl list, but each row takes the user field inside
            // the full leaderboard entry.
            m_WorldLeaderboardResponse.leaderboardUsers.Sort((LeaderboardUserDataFull x, LeaderboardUserDataFull y) => { return x.user.rank.CompareTo(y.user.rank); });
            for (int i = 0, itemsToLoad = Mathf.Min(m_MaxLeaderboardItems, m_WorldLeaderboardResponse.leaderboardUsers.Count); i < itemsToLoad; i++)
            {
                GameObject row = Instantiate(m_LeaderboardItemPrefab);
                row.transform.SetParent(m_LeaderboardItemParent, false);

                var item = row.GetComponent<listItem_SeasonsLeaderboard>();
                SeasonRankedItemData data = new SeasonRankedItemData();
                data.user = m_WorldLeaderboardResponse.leaderboardUsers[i].user;
                item.Setup(data);
            }
        }
    }

    private void ClearLeaderboard()
    {
        // Destroy takes effect at the end of the frame, so the children can be walked while they
        // are being destroyed. The prefab is skipped in case it sits under the same parent.
        foreach (Transform child in m_LeaderboardItemParent)
        {
            GameObject childObject = child.gameObject;
            if (childObject != m_LeaderboardItemPrefab)
            {
                Destroy(child.gameObject);
            }
        }
    }
    #endregion SETUP
    
    #region SERVER
    
    private void GetBrawlLeaderboard()
    {
        ServerManager.Instance.SendMSG_pvpGetBrawl(OnBrawlLeaderboardReceived);
    }

    private void GetWorldLeaderboard()
    {
        // Reads the season ID from the response stored by Setup, so Setup must have set
        // m_BrawlLeaderboardResponse first.
        ServerManager.Instance.SendMSG_getBigBrawlRankings(m_BrawlLeaderboardResponse.season.ID, 0, 5, OnWorldLeaderboardReceived, true);
    }

    /// <summary>
    /// The reply is cached even while world is shown and drawn only if brawl is the current state.
    /// </summary>
    private void OnBrawlLeaderboardReceived(ServerObjects.ServerObj_Response response)
    {
        if (response != null && response.success)
        {
            m_BrawlLeaderboardResponse = response;
            if (m_State == BRAWL_STATE)
            {
                SetUpBrawlLeaderboards();
            }
        }
    }

    /// <summary>
    /// A reply without leaderboardUsers is ignored, which keeps any earlier cached world list.
    /// </summary>
    private void OnWorldLeaderboardReceived(ServerObjects.ServerObj_Response response)
    {
        if (response != null && response.success && response.leaderboardUsers != null)
        {
            m_WorldLeaderboardResponse = response;
            if (m_State == WORLD_STATE)
            {
                SetUpWorldLeaderboards();
            }
        }
    }

    /// <summary>
    /// Splits the items in the stored response between world and brawl rewards. An item goes to
    /// m_WorldRewards if its database item ID is among the season's reward items, otherwise to
    /// m_BrawlRewards. Both arrays are sized to the season reward count, and slots left unfilled
    /// stay null.
    /// </summary>
    private void SeparateRewardItems()
    {
        // Get Rewards for Season Id
        GSBigTournamentWeekReward.SeasonRewards rewards = GSBigTournamentWeekReward.GetRewardsForSeason(m_BrawlLeaderboardResponse.season.ID);

        // If we received invalid season data, use the default one
        if (rewards == null)
        {
            rewards = GSBigTournamentWeekReward.GetRewardsForSeason(0);
        }

        if (rewards != null)
        {
            m_WorldRewards = new ServerObjects.ServerObj_Response();
            m_BrawlRewards = new ServerObjects.ServerObj_Response();

            List<int> worldRewards = new List<int>();
            foreach (GSBigTournamentWeekReward reward in rewards.rewards)
            {
                worldRewards.Add(reward.itemID);
            }

            m_WorldRewards.itemsAdded = new ServerObjects.itemsAddedObj[worldRewards.Count];
            m_BrawlRewards.itemsAdded = new ServerObjects.itemsAddedObj[worldRewards.Count];

            int worldIndex = 0;
            int brawlIndex = 0;
            // Separate reward items
            foreach (ServerObjects.itemsAddedObj item in m_BrawlLeaderboardResponse.itemsAdded)
            {
                int itemId = DB.ItemDB.GetItem(item.itemID).ID;
                if (worldRewards.Contains(itemId))
                {
                    m_WorldRewards.itemsAdded[worldIndex] = item;
                    worldIndex++;
                }
                else
                {
                    m_BrawlRewards.itemsAdded[brawlIndex] = item;
                    brawlIndex++;
                }
            }
        }
    }
    #endregion SERVER

    #region BUTTONS
    /// <summary>
    /// Ignored while a collect sequence runs, so repeated taps cannot start a second claim.
    /// </summary>
    public void OnCollectRewardsButtonClicked()
    {
        if (!m_InCollectSequence)
        {
            if (m_BrawlRewards != null && m_WorldRewards == null)
            {
            }

            if (m_State == BRAWL_STATE)
            {
                CollectBrawlRewards();
            }
            else if (m_State == WORLD_STATE)
            {
                CollectWorldRewards();
            }
        }
    }

    public void OnViewLeaderboardsButtonClicked()
    {
        if (!m_InCollectSequence)
        {
            VillageManager.Instance.OpenMenu<menu_PvpLeaderboard>(VillageManager.MenuType.Menu_PvpLeaderboard, menu =>
            {
                // Opens the leaderboard menu for the current state and the season from the Setup
                // response.
                menu.Setup(null, m_State, m_BrawlLeaderboardResponse.season.ID);
            });
        }
    }

    /// <summary>
    /// Brawl rewards are already in the Setup response, so they go straight to OnRewardReceived
    /// without a server call.
    /// </summary>
    private void CollectBrawlRewards()
    {
        m_InCollectSequence = true;

        m_ChestDespawnSequence.Play();

        m_ChestIsDespawned = false;

        m_ChestIsDespawned = true;
        m_BrawlRewardCollected = true;
        OnRewardReceived(m_BrawlLeaderboardResponse);
    }

    private void CollectWorldRewards()
    {
        m_InCollectSequence = true;

        m_ChestDespawnSequence.Play();

        m_ChestIsDespawned = false;

        m_ChestIsDespawned = true;
        m_WorldRewardCollected = true;
        // World rewards are claimed from the server; the reward sequence opens when a successful
        // reply comes back.
        ServerManager.Instance.SendMSG_claimBigBrawlRewards(OnRewardReceived);
    }
    // END BUTTONS
    #endregion BUTTONS

    private void OnRewardReceived(ServerObjects.ServerObj_Response response)
    {
        // A null or failed response stores nothing and opens no sequence; it frees the buttons again.
        if (response != null && response.success)
        {
            m_CollectRewardResponse = response;
            if (m_ChestIsDespawned)
            {
                OpenRewardSequence();
            }
        }
        else
        {
            m_InCollectSequence = false;
        }
    }

    /// <summary>
    /// Uses the same skin choice as SetupState so the reward sequence matches the chest that was
    /// shown.
    /// </summary>
    private void OpenRewardSequence()
    {
        RewardSequenceScreen.Skintype skinType = RewardSequenceScreen.Skintype.PVP;
        if (m_State == BRAWL_STATE)
        {
            skinType = RewardSequenceScreen.GetSkinForPvpTier(m_BrawlLeaderboardResponse.endedBrawl.tier);
        }
        VillageManager.Instance.OpenMenu<RewardSequenceScreen>(VillageManager.MenuType.Menu_RewardSequence, menu =>
        {
            menu.Setup(m_CollectRewardResponse, skinType, OnRewardSequenceClosed);
        });
    }

    /// <summary>
    /// Moves to the other state only if it is ranked and its reward is still unclaimed. When both
    /// are ranked, brawl is shown first, collecting it switches to world, and collecting that
    /// closes the menu.
    /// </summary>
    private void OnRewardSequenceClosed()
    {
        //Reset Chest State before closing
        m_ChestIsDespawned = false;
        m_InCollectSequence = false;
        if (m_State == WORLD_STATE && m_BrawlRanking != null && m_BrawlRanking.IsRanked && !m_BrawlRewardCollected)
        {
            SetupState(BRAWL_STATE);
        }
        else if (m_State == BRAWL_STATE && m_WorldRanking != null && m_WorldRanking.IsRanked && !m_WorldRewardCollected)
        {
            SetupState(WORLD_STATE);
        }
        else
        {
            CloseMenu();
        }
    }

    /// <summary>
    /// Hides the top bar while this menu is open.
    /// </summary>
    public virtual void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
            VillageManager.Instance.SetTopVisible(false);
        }
    }
    protected override void OnEnable()
    {
        base.OnEnable();
    }
}
