/*
 * Builds and runs a popup where the player donates hero tokens to the guild titan. Init stores the
 * bonus, shows the window and fills a scroll box from GetUnits, with the bonus hero first and the
 * rest sorted by token count. MoveDonator places the donate panel over a tapped entry. Each Donate
 * tap adds one token to a pending batch, shows the reward and spawns coins whose queued shares
 * UpdateCurrency adds to the displayed total. SendDonation sends the batch when Update's
 * five-second timer runs out, and also when the panel closes, the filter changes, the list scrolls
 * or the component is disabled; waitingForServerResponse blocks Close and further timed sends
 * until the reply arrives.
 */
using System;
using System.Collections.Generic;
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;
using UI;
using DG.Tweening;
using I2.Loc;

public class DonationsPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Window;

    [SerializeField]
    private ScrollBox2 m_ScrollBox;

    [SerializeField]
    private GameObject m_Container;

    [SerializeField]
    private GameObject m_EntryPrefab;

    [SerializeField]
    private GameObject m_DonatePanel;

    [SerializeField]
    private SpriteSwapper m_HeroImage;

    [SerializeField]
    private Button m_DonateButton;

    [SerializeField]
    private Image m_TokenProgress;

    [SerializeField]
    private Text m_TokenCount;

    [SerializeField]
    private Image m_CoinAnchor;

    [SerializeField]
    private Text m_Coins;
    [SerializeField]
    private UIColorAnimationHandler m_CoinAnim;

    [SerializeField]
    private Text m_DonationCoinRewardText;

    [SerializeField]
    private float m_DonationCoinRewardDuration = 2.0f;

    private WaitForSeconds m_Wait = new WaitForSeconds(0.6f);

    /// <summary>
    /// Null when no reward text is counting down; otherwise the seconds left before Update hides
    /// the reward text.
    /// </summary>
    private float? m_DonationCoinTimer;

    private DonationBonus m_DonationBonus;

    /// <summary>
    /// Coin total shown in m_Coins, kept as a float so fractional coin shares add up; it is
    /// truncated to long for display.
    /// </summary>
    private float m_CoinCount;

    /// <summary>
    /// Per-coin reward shares queued by Donate and consumed one at a time, from the end, by
    /// UpdateCurrency.
    /// </summary>
    private List<float> m_CoinCollections = new List<float>();

    /// <summary>
    /// Tokens tapped but not yet sent; SendDonation resets it to 0 as soon as the request goes out,
    /// before the reply.
    /// </summary>
    private int m_CurrentDonations;
    private int m_SelectedClassID;

    /// <summary>
    /// Seconds until Update sends the batch; every Donate tap resets it to 5, so the batch goes 5
    /// seconds after the last tap.
    /// </summary>
    private float m_TimeToSend;

    /// <summary>
    /// Set only by Update's timed send and cleared in the server callback.
    /// </summary>
    private bool waitingForServerResponse;

    /// <summary>
    /// Set by the server callback when the titan level changed; Close or CloseDonate plays the
    /// guild menu explosion once and clears it.
    /// </summary>
    private bool titanLevelledUp;

    // Use this for initialization
    void Awake()
    {
        m_DonationCoinRewardText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reads the real coin balance so the counter starts from it before any donation coins land.
    /// </summary>
    private void Open()
    {
        this.m_Window.SetActive(true);
        m_CoinCount = CurrencyManager.getCurrency(CurrencyManager.CurrencyType.coins);
        m_Coins.text = ((long)m_CoinCount).ToString();
    }

    public void Close()
    {
        // While a timed send awaits its reply the popup refuses to close.
        if (waitingForServerResponse)
        {
            return;
        }

        if (titanLevelledUp)
        {
            menu_Guild guildMenu = VillageManager.Instance.GetMenu<menu_Guild>(VillageManager.MenuType.Menu_Guild);
            if (guildMenu != null)
            {
                guildMenu.PlayLevelUpExplosion();
            }
            titanLevelledUp = false;
        }

        this.m_Window.SetActive(false);
        gameObject.SetActive(false);
        WorldUINotificationManager.Get().PurgeIcons();
    }

    // Update is called once per frame
    public void Update()
    {
        // When nothing is pending or a request is in flight the timer keeps falling, even below
        // zero; the next Donate sets it back to 5. Example: taps at 0s and 3s send one batch of 2
        // at about 8s.
        if (m_CurrentDonations > 0 && m_TimeToSend <= 0 && !waitingForServerResponse)
        {
            waitingForServerResponse = true;
            SendDonation(false);
        }
        else
        {
            m_TimeToSend -= Time.deltaTime;
        }

        if (m_DonationCoinTimer.HasValue)
        {
            // Clamped at 0 so the null check below sees the countdown end, after which the reward
            // text zoops out.
            m_DonationCoinTimer = Mathf.Max(0f, m_DonationCoinTimer.Value - Time.deltaTime);
            if (m_DonationCoinTimer <= 0f)
            {
                m_DonationCoinTimer = null;
                ZoopAnimation.StartZoop(m_DonationCoinRewardText.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Returns one CharacterCount per token item: the first loop adds visible heroes the user holds
    /// a token entry for, the second adds owned units with no token entry at count 0 and attaches
    /// each owned instance. If the bonus hero is also owned, the second loop replaces its
    /// first-loop entry with one of count 0 holding the instance.
    /// </summary>
    public List<CharacterCount> GetUnits()
    {
        Dictionary<int, CharacterCount> countsByTokenID = new Dictionary<int, CharacterCount>();
        CharacterCount favourite = null;
        foreach (GSCharacter data in GSStaticData<GSCharacter>.data.Values)
        {
            if (!data.visible)
            {
                continue;
            }

            if (BlitzHelper.currentUser.items.ContainsKey(data.tokenItemID))
            {
                int count = BlitzHelper.currentUser.items[data.tokenItemID];
                // The bonus hero is kept out of countsByTokenID so the sort can't move it.
                if (m_DonationBonus != null && data.tokenItemID == m_DonationBonus.itemID)
                {
                    favourite = new CharacterCount(data, count);
                }
                else if (!countsByTokenID.ContainsKey(data.tokenItemID))
                {
                    countsByTokenID.Add(data.tokenItemID, new CharacterCount(data, count));
                }
            }
        }

        foreach (Character charInstance in BlitzHelper.currentUser.units.Values)
        {
            if (m_DonationBonus != null && charInstance.tokenItemID == m_DonationBonus.itemID)
            {
                favourite = new CharacterCount(charInstance, 0);
                favourite.characterInstance = charInstance;
                continue;
            }

            // Owned heroes with no token entry still get a row, with count 0, so they sort toward
            // the end.
            if (!BlitzHelper.currentUser.items.ContainsKey(charInstance.tokenItemID) && !countsByTokenID.ContainsKey(charInstance.tokenItemID))
            {
                countsByTokenID.Add(charInstance.tokenItemID, new CharacterCount(charInstance, 0));
            }

            CharacterCount chara = null;
            if (countsByTokenID.TryGetValue(charInstance.tokenItemID, out chara))
            {
                chara.characterInstance = charInstance;
            }
        }

        List<CharacterCount> characters = new List<CharacterCount>(countsByTokenID.Values);
        // Sorts by count, highest first; List.Sort is not stable, so heroes with equal counts may
        // come in any order.
        characters.Sort((x, y) => y.count.CompareTo(x.count));

        if (favourite != null)
        {
            characters.Insert(0, favourite);
        }

        return characters;
    }

    /// <summary>
    /// Closing the donate panel first flushes any pending batch before the list is rebuilt.
    /// </summary>
    private void CreateGridList()
    {
        CloseDonate();

        List<CharacterCount> characters = GetUnits();

        List<DonationItemData> characterInfo = new List<DonationItemData>();
        for (int i = 0; i < characters.Count; i++)
        {
            var isFavorite = m_DonationBonus != null && characters[i].character.tokenItemID == m_DonationBonus.itemID;
            characterInfo.Add(new DonationItemData(characters[i].character, this, characters[i].characterInstance, isFavorite));
        }

        m_ScrollBox.AddItems(characterInfo, m_EntryPrefab, false);
    }

    /// <summary>
    /// Filters by affinity rather than sorting; a null or empty affinity removes the filter. The
    /// pending batch is flushed first.
    /// </summary>
    public void ChangeSort(string affinity = null)
    {
        CloseDonate();

        if (String.IsNullOrEmpty(affinity))
        {
            m_ScrollBox.ClearFilter();
        }
        else
        {
            m_ScrollBox.ApplyFilter((data) =>
            {
                return DataIsValidForAffinity(data, affinity);
            });
        }
    }

    private bool DataIsValidForAffinity(ScrollBox2DataSource dataSource, string affinity)
    {
        DonationItemData donationData = dataSource as DonationItemData;
        if (donationData != null)
        {
            return donationData.StaticCharacter.affinity == affinity;
        }

        // Entries that aren't DonationItemData never pass an affinity filter.
        return false;
    }

    public bool Init(DonationBonus bonus)
    {
        m_DonationBonus = bonus;
        m_Window.SetActive(false);
        gameObject.SetActive(true);
        m_DonatePanel.SetActive(false);

        // With no entry prefab the popup is left active but its window hidden, and false is
        // returned.
        if (m_EntryPrefab == null)
        {
            return false;
        }

        m_Coins.text = ((long)m_CoinCount).ToString();

        // Open runs before the list is built so the coin counter holds the real balance.
        Open();
        CreateGridList();
        m_EntryPrefab.SetActive(false);
        return true;
    }

    public void MoveDonator(int classID)
    {
        // The old batch must be sent before m_SelectedClassID changes, because SendDonation looks
        // up the hero by that ID; swapping the order would send the old count under the new hero's
        // token.
        SendDonation(true);
        m_DonatePanel.SetActive(false);
        m_SelectedClassID = classID;

        DonationListItem item = m_ScrollBox.FindListItem<DonationListItem>(match => match.Character.classID == m_SelectedClassID);

        if (item == null)
        {
            return;
        }
        // Parenting to the entry and zeroing the local position puts the panel over it;
        // reparenting with world position kept then lifts it out of the scroll content while
        // leaving it on screen at that spot.
        m_DonatePanel.transform.SetParent(item.transform, true);
        m_DonatePanel.transform.localPosition = Vector3.zero;
        m_DonatePanel.transform.SetParent(m_Container.transform.parent.parent, true);

        string imagePath = item.Character.image;
        m_HeroImage.SetSprite(imagePath, false);

        // Stays 0 when the user has no entry for this token or holds none, which disables and
        // greys the button.
        float haveTokens = 0;
        if (BlitzHelper.currentUser.items.ContainsKey(item.Character.tokenItemID))
        {
            if (BlitzHelper.currentUser.items[item.Character.tokenItemID] > 0)
            {
                haveTokens = BlitzHelper.currentUser.items[item.Character.tokenItemID];
            }
        }

        m_DonateButton.enabled = haveTokens > 0;
        UIDesaturater.SetDesaturated(m_DonateButton.image.gameObject, haveTokens <= 0);

        m_TokenProgress.fillAmount = item.Fill;
        m_TokenCount.text = item.Readout;

        m_DonatePanel.SetActive(true);
        // Hides a reward text left over from a previous hero and cancels its countdown.
        m_DonationCoinRewardText.gameObject.SetActive(false);
        m_DonationCoinTimer = null;
    }

    public void Donate()
    {
        // Reset before any check, so even a tap that adds nothing delays the timed send.
        m_TimeToSend = 5.0f;

        DonationItemData item = m_ScrollBox.Find(delegate (DonationItemData match)
        {
            return (match.StaticCharacter.classID == m_SelectedClassID);
        });

        if (item == null)
        {
            return;
        }

        // Rank is capped at 5 for the rank-up cost lookup; a hero not owned counts as rank 1.
        GSCharacterRankUp rankCost = GSCharacterRankUp.GetRankUpCosts(item.StaticCharacter.id, item.StaticCharacter.rarity, Mathf.Min(item.CharacterInstance != null ? item.CharacterInstance.rank : 1, 5));

        if (BlitzHelper.currentUser.items.ContainsKey(item.StaticCharacter.tokenItemID))
        {
            // The batch never exceeds the tokens held for this hero; a tap past them adds nothing.
            if (m_CurrentDonations < BlitzHelper.currentUser.items[item.StaticCharacter.tokenItemID])
            {
                m_CurrentDonations += 1;
                Debug.Log("Donate() m_CurrentDonations = " + m_CurrentDonations + " max = " + BlitzHelper.currentUser.items[item.StaticCharacter.tokenItemID]);
            }
            else
            {
                return;
            }
        }

        GSGuildDonation donation = GSGuildDonation.ByRarity(item.StaticCharacter.rarity);
        // The bonus hero pays double; for example, a coinReward of 100 shows as "+200".
        int favouriteMultiplier = (m_DonationBonus != null && item.StaticCharacter.tokenItemID == m_DonationBonus.itemID) ? 2 : 1;
        float totalCoinReward = donation.coinReward * favouriteMultiplier;

        m_DonationCoinRewardText.text = "+" + GameUtil.FormatNumber(Mathf.RoundToInt(totalCoinReward));
        // A reward text still showing is hidden before it zoops in again, and its countdown
        // restarts at m_DonationCoinRewardDuration.
        if (m_DonationCoinRewardText.gameObject.activeSelf)
        {
            m_DonationCoinRewardText.gameObject.SetActive(false);
        }
        ZoopAnimation.StartZoop(m_DonationCoinRewardText.gameObject, true);
        m_DonationCoinTimer = m_DonationCoinRewardDuration;

        // Integer division gives more coins for higher rarity: rarity 1 gives 15/5 = 3, rarity 3
        // gives 15/3 = 5, rarity 5 gives 15/1 = 15.
        int numCoins = 15 / (6 - item.StaticCharacter.rarity);
        // Devices reporting under 1536 MB of system memory spawn a single coin carrying the whole
        // reward.
        if (SystemInfo.systemMemorySize < 1536)
        {
            numCoins = 1;
        }

        // The reward is split evenly across the coins; for example, 200 over 5 coins queues five
        // shares of 40, so the counter grows by 200 once all have landed.
        totalCoinReward = totalCoinReward / numCoins;
        for (int i=0; i<numCoins; i++)
        {
            m_CoinCollections.Add(totalCoinReward);
        }

        DonationListItem listItem = m_ScrollBox.FindListItem<DonationListItem>(match => match.Character.classID == m_SelectedClassID);

        if (listItem == null)
        {
            return;
        }

        // Coins fly from the entry's image to the coin anchor, with UpdateCurrency as the
        // callback; each call takes one queued share.
        WorldUINotificationManager.Get().SpawnCurrencyExplosion(listItem.ImageTrans(), m_CoinAnchor.rectTransform, m_CoinAnchor.sprite, numCoins, UpdateCurrency);

        float fill = 0f;
        float tokenCount = 0f;
        if (BlitzHelper.currentUser.items.ContainsKey(item.StaticCharacter.tokenItemID))
        {
            if (BlitzHelper.currentUser.items[item.StaticCharacter.tokenItemID] > 0)
            {
                // Tokens left are those held minus the pending batch, since the server hasn't been
                // told yet. Example: 12 held, 3 pending and a rank cost of 20 give a count of 9
                // and a fill of 0.45.
                tokenCount = (float)BlitzHelper.currentUser.items[item.StaticCharacter.tokenItemID] - m_CurrentDonations;
                fill = Mathf.Clamp(tokenCount / rankCost.tokenQuantity, 0f, 1f);
                tokenCount = Mathf.Min(BlitzHelper.currentUser.items[item.StaticCharacter.tokenItemID], tokenCount);
            }
        }

        // Heroes whose maxRank is 6 or more show only the token count, with the bar either full or
        // empty.
        if (item.StaticCharacter.maxRank < 6)
        {
            m_TokenProgress.fillAmount = fill;
            m_TokenCount.text = string.Format("<color=#fff985>{0} </color><size=20>/ {1} </size>", tokenCount, rankCost.tokenQuantity);
        }
        else
        {
            m_TokenProgress.fillAmount = tokenCount > 0 ? 1f : 0f;
            m_TokenCount.text = string.Format("<color=#fff985>{0} </color>", tokenCount);
        }
        UIDesaturater.SetDesaturated(m_DonateButton.image.gameObject, tokenCount <= 0);
        m_DonateButton.enabled = tokenCount > 0;

        listItem.ChangeFill(m_CurrentDonations);
    }

    /// <summary>
    /// Each call adds the last queued share to the counter; once the queue is empty, further calls
    /// do nothing.
    /// </summary>
    public void UpdateCurrency() 
    {
        if (m_CoinCollections.Count > 0)
        {
            m_CoinCount += m_CoinCollections[m_CoinCollections.Count - 1];
            m_CoinCollections.RemoveAt(m_CoinCollections.Count - 1);
            m_Coins.text = ((long)m_CoinCount).ToString();
            m_CoinAnim.PlayAnimation(true);
        }
    }

    /// <summary>
    /// The level-up flag is set in an async callback, so it may still be false here and be picked
    /// up later by Close.
    /// </summary>
    public void CloseDonate()
    {
        SendDonation(true);
        m_DonatePanel.SetActive(false);

        if (titanLevelledUp)
        {
            menu_Guild guildMenu = VillageManager.Instance.GetMenu<menu_Guild>(VillageManager.MenuType.Menu_Guild);
            if (guildMenu != null)
            {
                guildMenu.PlayLevelUpExplosion();
            }
            titanLevelledUp = false;
        }
    }

    /// <summary>
    /// Sends the pending count for the selected hero's token to the guild's titan. The count is
    /// zeroed right after the request goes out, so taps made during the round trip start a new
    /// batch.
    /// </summary>
    private void SendDonation(bool reinit)
    {
        if (m_CurrentDonations > 0)
        {
            DonationListItem item = m_ScrollBox.FindListItem<DonationListItem>(delegate (DonationListItem match)
            {
                return (match.Character.classID == m_SelectedClassID);
            });

            if (item == null)
            {
                Debug.LogWarningFormat("Couldn't find donation item data at with classID {0}", m_SelectedClassID);
                return;
            }

            ServerManager.Instance.SendMSG_DonateTokens(item.Character.tokenItemID, m_CurrentDonations, BlitzHelper.currentUser.guild.guildInfo.guildTitanID, delegate (ServerObj_Response response)
            {
                // On a reply with donation data, the guild menu's points, chest, level text, bars
                // and bonus text are updated; a level change also sets titanLevelledUp.
                if (response.donationData != null)
                {
                    menu_Guild menu = VillageManager.Instance.GetMenu<menu_Guild>(VillageManager.MenuType.Menu_Guild);
                    menu.cachedDonationPoints += response.donationData.points;

                    if (response.donationData.chestAdded)
                    {
                        menu.AddChest(response.donationData.chestTitanID, response.donationData.chestTitanExp);
                    }

                    if (BlitzHelper.currentUser.guild.guildInfo.currentTitanLvl != response.donationData.titan.level)
                    {
                        BlitzHelper.currentUser.guild.guildInfo.currentTitanLvl = response.donationData.titan.level;
                        menu.titanLevelText.text = "Lv " + response.donationData.titan.level;

                        menu.UpdatePointsBar(response.donationData.titan.level, response.donationData.points, true);
                        titanLevelledUp = true;
                        menu_Guild.SetTitanBonusText(menu.titanBonusText, BlitzHelper.currentUser.guild.guildInfo.guildTitanID, BlitzHelper.currentUser.guild.guildInfo.currentTitanLvl);
                    }
                    else
                    {
                        menu.UpdatePointsBar(response.donationData.titan.level, response.donationData.points);
                    }

                    menu.SetTitanXPBar(response.donationData.titan.level, response.donationData.titan.exp);

                    Singleton<AnalyticsManager>.Instance.GuildDonate(response.donationData);
                }

                // Only sends from MoveDonator and CloseDonate rebuild the list entry; timed and
                // OnDisable sends leave it as it is.
                if (reinit)
                {
                    item.ReInit(item.Character, m_DonationBonus != null && item.Character.tokenItemID == m_DonationBonus.itemID);
                }

                m_Coins.text = ((long)m_CoinCount).ToString();
                // Clearing the flag here lets Update send the next batch and Close proceed.
                waitingForServerResponse = false;
            });

            m_CurrentDonations = 0;
        }
    }

    public void Scrolling()
    {
        // Touching or holding the left mouse button while scrolling closes the panel, unless a
        // request is in flight.
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            if (!waitingForServerResponse)
            {
                CloseDonate();
            }
        }
    }

    private void OnDisable()
    {
        // Close deactivates this object, so this flushes any pending batch when the popup closes.
        SendDonation(false);
    }

    /// <summary>
    /// Pairs a hero's static data with its token count and, if owned, its unit instance.
    /// </summary>
    public class CharacterCount
    {
        public GSCharacter character;
        public int count;
        public Character characterInstance;

        public CharacterCount(GSCharacter chara, int amount)
        {
            character = chara;
            count = amount;
        }
    }
}
