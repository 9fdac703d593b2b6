/*
 * Shows the rewards of a server response as a chest opening, in one of the chest skins. When the
 * screen closes the caller's callback runs and OnRewardSquenceCompleted is raised.
 */
using System;
using UnityEngine;

public class RewardSequenceScreen : GameMenu
{
    /// <summary>
    /// Chest skins; each name is the skin's name in the chest's Spine animation.
    /// </summary>
    public enum Skintype
    {
        Treasure,
        PVP,
        GotachBox
    }

    public delegate void RewardSquenceCompleted();

    public static event RewardSquenceCompleted OnRewardSquenceCompleted;

    [SerializeField] private ScrollBox m_Rewards;

    private ServerObjects.ServerObj_Response m_Response;
    private Skintype m_Skin;
    private Action m_OnComplete;

    /// <summary>
    /// The chest skin for an arena tier. The arena has one chest skin for every tier.
    /// </summary>
    public static Skintype GetSkinForPvpTier(int tier)
    {
        return Skintype.PVP;
    }

    public void Setup(ServerObjects.ServerObj_Response response, Skintype skin, Action onComplete = null)
    {
        m_Response = response;
        m_Skin = skin;
        m_OnComplete = onComplete;
        m_Rewards.Clear();
        if (response.itemsAdded != null)
        {
            foreach (ServerObjects.itemsAddedObj item in response.itemsAdded)
            {
                m_Rewards.AddItem(listItem_GenericItem.InstantiateAsItem(item.itemID, item.quantity, true).GetComponent<RectTransform>());
            }
        }
        if (response.curAdded != null)
        {
            foreach (ServerObjects.currAddedObj currency in response.curAdded)
            {
                m_Rewards.AddItem(listItem_GenericItem.InstantiateAsCurrency(currency.currencyType, currency.amount, true, true).GetComponent<RectTransform>());
            }
        }
    }

    /// <summary>
    /// The chest is tapped away: the screen closes.
    /// </summary>
    public void ButtonContinue()
    {
        CloseMenu();
    }

    public override void OnMenuClose()
    {
        base.OnMenuClose();
        Action onComplete = m_OnComplete;
        m_OnComplete = null;
        if (onComplete != null)
        {
            onComplete();
        }
        if (OnRewardSquenceCompleted != null)
        {
            OnRewardSquenceCompleted();
        }
    }
}
