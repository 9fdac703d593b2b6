/*
 * Plays level-up reward sequences one level at a time. OnEnterVillage finds the highest level
 * whose level key the user lacks and queues this popup, and Setup works out the last level already
 * rewarded and opens the sequence there. Each step asks the server to run that level's crafting
 * entry, and the response fills the sequence with items, currencies and unlocks before it plays.
 * The OK buttons first finish a running animation, then advance, and the menu closes once the
 * counter reaches the target level.
 */
using ServerObjects;
using UnityEngine;

public class menu_UserLevelPopup : GameMenu, IGameMenu {

    [SerializeField] private LevelUpSequence m_LevelUpPrefab;

    private LevelUpSequence m_LevelUpSequence;

    /// <summary>
    /// Set when a level-up request is sent and cleared by its reply. ButtonOkAnim refreshes it from
    /// the sequence, and while it is set StartNextLevelUpSequence sends nothing.
    /// </summary>
    private bool m_IsAnimating;

    private int newLvl;
    private int currentLvl;
    private int tier = 1;

	public void Setup(int newLvl)
	{
        this.newLvl = newLvl;
        currentLvl = 0;

        // currentLvl ends as the highest level up to newLvl whose key the user holds, skipping
        // levels that have no key. For newLvl 4 with keys held for levels 1 and 2 it becomes 2, so
        // levels 3 and 4 are played.
        for (int i = 1; i <= newLvl; ++i)
        {       
            int keyID = DB.AccountLevelDB.GetAccountLevelData(i).keyID;
            if (keyID <= 0)
            {
                continue;
            }

            if (BlitzHelper.currentUser.keys.ContainsKey(keyID))
            {
                currentLvl = i;
            }        
        }

        // From level 2 upward, at least level 1 counts as done, so level 1 is never played here.
        if (newLvl >= 2 && currentLvl < 1)
        {
            currentLvl = 1;
        }

        LevelUpSequence levelUpSequence = Instantiate(m_LevelUpPrefab);
        if (levelUpSequence != null)
        {
            m_LevelUpSequence = levelUpSequence;
            m_LevelUpSequence.Init(currentLvl);
        }

        VillageManager.Instance.SetTopVisible(false, true, true, true, true, true,
        true, false, false, false, ReadoutEvent.ReadoutCategory.defaulted);

        StartNextLevelUpSequence();
    }

    void StartNextLevelUpSequence()
    {
        if (newLvl <= currentLvl)
        {
            m_LevelUpSequence.Close();
            CloseMenu();
            return;
        }
        else
        {
            currentLvl += 1;
        }
        
        AccountLevelObj levelObj = DB.AccountLevelDB.GetAccountLevelData(currentLvl);
        // A level with no data or no crafting ID still advances the counter, but sends no request
        // and shows nothing.
        if (levelObj != null && levelObj.craftingID != 0)
        {
            if (m_IsAnimating)
            {
                return;
            }

            m_IsAnimating = true;
            // The reply is handled in OnLevelUpResponse.
            ServerManager.Instance.SendMSG_villageCraft(levelObj.craftingID, Crafting.CraftMessageType.userLevelUp, -10, OnLevelUpResponse);
        }
    }

    void OnLevelUpResponse(ServerObj_Response respObj)
	{
        m_IsAnimating = false;
		if (respObj != null && respObj.success)
		{
            m_LevelUpSequence.Reset();

			if (respObj.itemsAdded != null)
			{
                foreach (itemsAddedObj item in respObj.itemsAdded)
				{
                    listItem_GenericItem itm = listItem_GenericItem.InstantiateAsItem(item.itemID, item.quantity, false);
                    m_LevelUpSequence.AddReward(itm);
				}
			}

			if (respObj.curAdded != null)
			{
                foreach (currAddedObj currency in respObj.curAdded)
				{
                    listItem_GenericItem itm = listItem_GenericItem.InstantiateAsCurrency(currency.currencyType, currency.amount, false, true);
                    m_LevelUpSequence.AddReward(itm);
				}
			}
		}

        // Unlocks are filled and the sequence plays even when the request failed, just without
        // reward entries.
        m_LevelUpSequence.PopulateUnlocks(currentLvl);

        if (m_LevelUpSequence != null)
        {
            m_LevelUpSequence.PlaySequence(currentLvl);
        }
    }

    public void ButtonOk()
	{
        if (m_IsAnimating)
        {
            StopAllCoroutines();
        }

        if (newLvl <= currentLvl)
        {
            CloseMenu();
        }
        else
        {
            StartNextLevelUpSequence();
        }
	}

	public void ButtonOkAnim()
	{
        // The flag comes from the sequence itself, so once the animation has finished the next
        // press advances through ButtonOk.
        m_IsAnimating                = m_LevelUpSequence.IsAnimating();

        if (m_IsAnimating)
        {
            StopAllCoroutines();
            m_LevelUpSequence.FinshAnimation();
        }
        else
        {
		    ButtonOk();
        }
	}

	public override void OnMenuClose ()
	{
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonType.GENERIC);
        if (m_LevelUpSequence != null)
        {
            m_LevelUpSequence.Close();
            Destroy(m_LevelUpSequence);
        }

		// The tutorial callback clears isShowingLevelUp, which OnEnterVillage set when it queued
		// this popup.
		DB.StoryDB.DoTutorialStoryIfNotDone("Level " + BlitzHelper.currentUser.GetLevel(), delegate() {
            IntroTutorialManager.isShowingLevelUp = false;
        });
        
        VillageManager.Instance.SetTopVisible(true, true, true, true, true, true,
        true, false, false, false, ReadoutEvent.ReadoutCategory.defaulted);

        IntroTutorialManager.ConditionalTutorialsCheck();
	}

    public void ChangeTopConfig()
    {
        if (VillageManager.Instance != null)
        {
        }
    }

    public override void OnEnterVillage()
	{
        bool hasNew = false;
        int newLevel = 1;
        for (int i = 1; i <= BlitzHelper.currentUser.GetLevel(); ++i)
		{
			AccountLevelObj levelData = DB.AccountLevelDB.GetAccountLevelData(i);
			if (levelData != null && levelData.keyID > 0 && !BlitzHelper.currentUser.keys.ContainsKey(levelData.keyID))
			{
                // During the tutorial, missing level rewards are claimed straight away with no
                // popup and no callback.
                if (IntroTutorialManager.isTutorial)
                {
                    AccountLevelObj levelObj = DB.AccountLevelDB.GetAccountLevelData(i);
                    ServerManager.Instance.SendMSG_villageCraft(levelObj.craftingID, Crafting.CraftMessageType.userLevelUp, -10, null);
                }
                else
				{
					hasNew = true;
					// Later levels overwrite this, so the popup targets the highest level still
					// lacking its key.
					newLevel = i;
				}
			}
		}

		if (hasNew)
		{
            IntroTutorialManager.isShowingLevelUp = true;
			VillageManager.MenuQueue.Add<menu_UserLevelPopup>(VillageManager.MenuType.Menu_UserLevelPopup, (menu_UserLevelPopup menu) =>
			{
				menu.Setup(newLevel);
			});
		}

	}
}
