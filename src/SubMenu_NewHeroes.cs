/*
 * Decides whether the new-heroes panel should appear and fills it with one entry per unseen New or
 * LimitedTime character status that no kept hero carries. CheckIfMenuShouldOpen builds the
 * kept-hero ID list, walks the active statuses, passes qualifying ones through SetupWithNewHeroes
 * to AddHeroToList, marks each one seen and then toggles the GameObject. CloseSubMenu hides the
 * panel, and OpenInfoTooltip and Update zoom a tooltip in and out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Random = System.Random;

public class SubMenu_NewHeroes : MonoBehaviour 
{
    public static string s_STATUSPROPERTY = "Character_Status_Prefs_";
	/// <summary>
	/// Notification ID cleared from the Hero/New category each time CheckIfMenuShouldOpen runs.
	/// </summary>
	public static int s_STATICNOTIFICATIONINT = 454656;

    public Transform m_ScrollBox;
    public menu_HeroGrid m_HeroGrid;
    public ScrollRect m_ScrollRect;
	public GameObject m_NewHeroTooltip;


///////////////
//Check if NewHero menu should open

    public bool CheckIfMenuShouldOpen()
    {
		//removing the Status notifications
		InGameNotificationManager.Unnotify(s_STATICNOTIFICATIONINT, InGameNotificationManager.NotificationType.New, InGameNotificationManager.NotificationCategory.Hero);
        bool menuShouldOpen = false;

        List<Character> heroList = new List<Character>(BlitzHelper.currentUser.units.Values);
        List<string> heroIDList = new List<string>();
        
        // During the tutorial, heroes whose class is not in the tutorial's available classes are
        // dropped. Decrementing i after RemoveAt keeps the next element from being skipped, and
        // only kept heroes enter heroIDList.
        for(int i=0; i<heroList.Count; i++)
        {
            if(IntroTutorialManager.isTutorial && !IntroTutorialManager.availableClasses.Contains(heroList[i].classID))
            {
                heroList.RemoveAt(i);
                i--;
            }
            else
            {
                heroIDList.Add(heroList[i].id);
            }
        }

        List<GSCharacterStatus> currentStatusList = GSCharacterStatus.GetActiveStatusesForAllCharacters();

        foreach(GSCharacterStatus status in currentStatusList)
        {
            if(status.characterState == HeroState.New || status.characterState == HeroState.LimitedTime)
            {
                bool characterResponsible = false;

                foreach(string heroID in heroIDList)
                {
                    if(status.characterID == heroID)
                    {
                        //someone named hero ID as currently having this status, so it doesn't need to show
                        characterResponsible = true;
                    }
                }
                //if no one has the status, plus they've never seen it, set up the status
                if(!characterResponsible 
                        && !GSCharacterStatus.HasPlayerSeenThisStatus(status))
                {
                    //setup the heroes here
                    SetupWithNewHeroes(status);
                    menuShouldOpen = true;
                }

                // Runs for every New or LimitedTime status, whether it was shown or not. A status
                // covered by a kept hero, or met during the tutorial, is therefore marked seen and
                // cannot open the menu later.
                GSCharacterStatus.PlayerHasSeenStatus(status);
            }
        }

        //no new heroes in 1a
        if (IntroTutorialManager.isTutorial) {
            // Entries may already have been added to the scroll box above; only the panel's
            // visibility is suppressed.
            menuShouldOpen = false;
        }

        gameObject.SetActive(menuShouldOpen);

		if (menuShouldOpen) 
		{
			//On iPhone 6 and higher the menu was spilling over and causing an Assert
			if (m_ScrollRect.viewport.rect.width < m_ScrollRect.content.rect.width) {
				m_ScrollRect.horizontalNormalizedPosition = 0;
				m_ScrollRect.velocity = new Vector2(0, 0);
			}
		}

        return menuShouldOpen;
    }

    public void SetupWithNewHeroes(GSCharacterStatus status)
    {
        if (status.characterState == HeroState.LimitedTime || status.characterState == HeroState.New)
        {
            AddHeroToList(status);
        }
    }

    public void AddHeroToList(GSCharacterStatus status)
    {
        GSCharacter character = GSStaticData<GSCharacter>.ByID(status.characterID);
        listItem_Character newHero = listItem_Character.InstantiateAsNewHero(character, m_HeroGrid.LockedUnitSelected, GSCharacterStatus.GetCharacterStateIfActive(character.id));
        // worldPositionStays is false, so the entry takes its local layout under the scroll box
        // instead of keeping its world transform.
        newHero.transform.SetParent(m_ScrollBox, false);

    }

    public void CloseSubMenu()
    {
        gameObject.SetActive(false);
    }

	public void OpenInfoTooltip() 
	{
		ZoopAnimation.StartZoop (m_NewHeroTooltip, true);
	}

	public void Update()
	{
		// Any left click or tap anywhere while the tooltip is showing zooms it closed.
		if(Input.GetMouseButtonDown(0) && m_NewHeroTooltip.activeSelf)
		{
			ZoopAnimation.StartZoop(m_NewHeroTooltip, false);
		}
	}

}
