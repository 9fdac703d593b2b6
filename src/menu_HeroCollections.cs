/*
 * The hero collection: the hero grid with the new-heroes strip, and the selected hero with its
 * rank-up. The rank-up button pays the hero's GSCharacterRankUp cost on the server, then the
 * rank-up scene (RankupCameraController) plays over the hero's model and counts its stats up.
 * rankupTutDone is set once a rank-up has been done while the menu was opened for the tutorial.
 */
using System.Collections;
using ServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class menu_HeroCollections : GameMenu
{
    public Button m_ButtonRankup;
    public bool rankupTutDone;
    [SerializeField] private Image m_WhiteFlash;
    public menu_HeroGrid m_HeroGrid;
    [SerializeField] private Text m_NameText;
    [SerializeField] private Text m_RankupCostText;
    [SerializeField] private RankStars m_Stars;
    [SerializeField] private Transform m_ModelAnchor;
    [SerializeField] private Camera m_Camera;
    public RankupCameraController m_RankupPrefab;

    private bool m_IsTutorial;
    private int m_SelectedUnitID = -1;
    private GameObject m_Model;

    /// <summary>
    /// Opens the collection on the unit; isTutorial opens it for the rank-up tutorial.
    /// </summary>
    public void Setup(bool isTutorial, int unitID)
    {
        m_IsTutorial = isTutorial;
        m_SelectedUnitID = unitID;
        rankupTutDone = false;
        ShowSelectedHero();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        ShowSelectedHero();
    }

    /// <summary>
    /// Shows the selected hero (the first owned one when none is selected): name, rank, what the
    /// next rank costs against the tokens held, and its model.
    /// </summary>
    private void ShowSelectedHero()
    {
        if (BlitzHelper.currentUser == null || BlitzHelper.currentUser.units.Count == 0)
        {
            return;
        }
        if (!BlitzHelper.currentUser.units.ContainsKey(m_SelectedUnitID))
        {
            m_SelectedUnitID = int.MaxValue;
            foreach (int unitID in BlitzHelper.currentUser.units.Keys)
            {
                m_SelectedUnitID = Mathf.Min(m_SelectedUnitID, unitID);
            }
        }
        Character character = BlitzHelper.currentUser.units[m_SelectedUnitID];
        m_NameText.text = character.localizedDisplayName + " " + character.localizedName;
        m_Stars.SetStars(character.rank);
        GSCharacterRankUp costs = character.isMaxRank ? null : GSCharacterRankUp.GetRankUpCosts(character);
        int tokens;
        BlitzHelper.currentUser.items.TryGetValue(character.tokenItemID, out tokens);
        m_RankupCostText.text = costs != null ? tokens + "/" + costs.tokenQuantity + " " + costs.coinCost : string.Empty;
        m_ButtonRankup.interactable = character.canRankUp;
        if (m_Model != null)
        {
            Destroy(m_Model);
        }
        MenuModelLoader.Load3DModel(character.classID, m_ModelAnchor, Vector3.zero, Quaternion.identity, 1f, m_Camera, gameObject, delegate (GameObject model)
        {
            m_Model = model;
        });
    }

    /// <summary>
    /// Ranks the selected hero up when it holds the tokens and coins for it.
    /// </summary>
    public void ButtonRankup()
    {
        Character character = BlitzHelper.currentUser.units[m_SelectedUnitID];
        if (!character.canRankUp || !BlitzHelper.currentUser.UserHasResources(LocalUser.UserResoureType.coins, GSCharacterRankUp.GetRankUpCosts(character).coinCost, true))
        {
            return;
        }
        m_ButtonRankup.interactable = false;
        ServerManager.Instance.SendMSG_rankUpUnit(character.unitID, delegate (ServerObj_Response response)
        {
            OnRankedUp(character, response);
        });
    }

    /// <summary>
    /// The server took the cost: the tokens go, the rank-up scene starts on the hero before its
    /// new rank (it shows the stars of the rank reached) and the hero takes the new rank before
    /// the scene reads its stats.
    /// </summary>
    private void OnRankedUp(Character character, ServerObj_Response response)
    {
        if (response == null || !response.success)
        {
            ShowSelectedHero();
            return;
        }
        BlitzHelper.currentUser.items[character.tokenItemID] -= GSCharacterRankUp.GetRankUpCosts(character).tokenQuantity;
        RankupCameraController rankup = Instantiate(m_RankupPrefab);
        rankup.Setup(m_Model, character, m_Camera);
        character.rank++;
        if (m_IsTutorial)
        {
            rankupTutDone = true;
        }
        ShowSelectedHero();
    }

    /// <summary>
    /// Flashes the screen white and fades the flash out over half a second.
    /// </summary>
    public void StartWhiteFlash()
    {
        StartCoroutine(WhiteFlash());
    }

    private IEnumerator WhiteFlash()
    {
        const float duration = 0.5f;
        m_WhiteFlash.gameObject.SetActive(true);
        float elapsed = 0f;
        while (elapsed < duration)
        {
            m_WhiteFlash.color = new Color(1f, 1f, 1f, 1f - elapsed / duration);
            yield return null;
            elapsed += Time.deltaTime;
        }
        m_WhiteFlash.gameObject.SetActive(false);
    }
}
