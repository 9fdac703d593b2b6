/*
 * Shows one hero's experience reward after a battle. The static factory loads the prefab and calls
 * Setup, which draws the portrait, sets the bar at the new XP total, and fills in the level text,
 * hero power and any bonus-XP banner. StartAnim then plays the bar's gain animation and subscribes
 * LevelUp to the bar's OnLevelUp event, so each level the bar reports refreshes the level text,
 * hero power and level-up effect. Setup must run before StartAnim, because StartAnim reads the
 * character and the XP total that Setup stores.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class listItem_RewardUnit : MonoBehaviour
{
	[SerializeField] private SimpleCharacterPortrait m_CharacterPortrait;
	[SerializeField] private Text m_TxtLvl;
	[SerializeField] private Text m_TxtExp;
	[SerializeField] private Text m_HeroPower;
	[SerializeField] private RankStars m_Stars;
	[SerializeField] private RewardXPBar m_ExpBar;
	[SerializeField] private RectTransform m_FXAnchor;
	[SerializeField] private GameObject m_LevelUpFX;
	[SerializeField] private GameObject mPrefabFXNumberCount;
	[SerializeField] private TooltipButton m_XPLock;
	[SerializeField] private GameObject m_MaxLevelLabel;
	[SerializeField] private GameObject m_BonusXPBanner;
	[SerializeField] private GameObject m_BonusLegendaryBanner;
	[SerializeField] private Text m_BonusXPText;

	Character m_Character;
	int m_CurrentUnitExp;
	int m_newXp;

	float m_ExpAnimationTimer = float.MaxValue;
	float m_ExpAnimationDuration = 1f;

	/// <summary>
	/// Loads the prefab from Resources, clones it and runs Setup on the clone; an xpMultiplier of
	/// zero or below leaves both bonus banners hidden.
	/// </summary>
	public static listItem_RewardUnit Instantiate(Character c, int currXP, int newXP, float xpMultiplier = 0)
	{
		listItem_RewardUnit item = Instantiate(Resources.Load<listItem_RewardUnit>("UI/ListItems/listItem_RewardUnit"));
		item.Setup(c, currXP, newXP, xpMultiplier);
		return item;
	}

	public void Setup(Character c, int currXP, int newXP, float xpMultiplier)
	{
		m_Character = c;
		m_CharacterPortrait.InitializeStaticCharacter(m_Character);

		// Set the xp gain fx color
		SkeletonGraphic fxSkeletonGraphic = mPrefabFXNumberCount.GetComponent<SkeletonGraphic>();
		// The tint is applied only when the referenced number-count object carries a
		// SkeletonGraphic.
		if (fxSkeletonGraphic)
		{
			fxSkeletonGraphic.color = ColorConstants.xpBarRewardGain;
		}

		m_ExpBar.ShowExp(m_Character, newXP);

		// The level here is the bar's level after newXP, not the character's stored level, so a
		// hero who reaches 60 with this reward already shows the max-level label, and the bar is
		// hidden whenever that label shows.
		m_MaxLevelLabel.SetActive((m_ExpBar.GetCurrentLevel() >= 60));
		m_ExpBar.gameObject.SetActive(!m_MaxLevelLabel.activeSelf);

		// Level update
		if (m_Character.level >= m_Character.maxLevel)
		{
			// At max level the whole row becomes a button that opens the max-level tooltip with a
			// bloop effect, and the level text shows the localized lock header instead of the
			// usual level and max.
			Button btn = gameObject.AddComponent<Button>();
			btn.onClick.AddListener(delegate { Tooltip.Get().OpenTooltip("MaxHeroLevel"); });
			gameObject.AddComponent<UIButtonBloop>();

			m_TxtLvl.text = LocUtil.Localize("Data_GSTooltip_headerText_xplock").ToUpper();
		}
		else
		{
			// For example, a bar level of 12 with maxLevel 40 gives the generic LV prefix followed
			// by " 12 / 40".
			m_TxtLvl.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_LV + " " + m_ExpBar.GetCurrentLevel() + " / " + m_Character.maxLevel.ToString();
		}

		// Hero power update
		if (m_HeroPower != null)
		{
			string strHeroPowerNumberColorName;
			// Power uses the bar's level rather than m_Character.level, so the number already
			// includes the gained XP; the color-name output is not used here.
			float heroPower = Character.Power(m_ExpBar.GetCurrentLevel(), m_Character.rarity, m_Character.awakenedLevel, m_Character.maxAwakeningLevel, m_Character.rank, m_Character.multiplier, out strHeroPowerNumberColorName);
			float displayHeroPower = Character.DisplayPower(heroPower, m_Character.awakenedLevel, m_Character.maxAwakeningLevel, m_Character.activePet);
			m_HeroPower.text = Mathf.RoundToInt(displayHeroPower).ToString();
		}

		m_newXp = newXP;

		// Banners appear only with a positive multiplier and a hero below max level; rarity 5 and
		// above gets the legendary banner, and lower rarity gets the regular one.
		if (xpMultiplier > 0 && m_Character.level != m_Character.maxLevel)
		{
			if (m_Character.rarity >= 5)
			{
				m_BonusLegendaryBanner.SetActive(true);
			}
			else
			{
				m_BonusXPBanner.SetActive(true);
			}

			m_BonusXPText.gameObject.SetActive(true);
			m_BonusXPText.text = LocUtil.Localize("TXT_UI_ExpEvent_SideQuestBanner", xpMultiplier);
		}
		else
		{
			// Every bonus element is reset explicitly, so a reused item drops a banner left from
			// an earlier Setup.
			m_BonusXPBanner.SetActive(false);
			m_BonusLegendaryBanner.SetActive(false);
			m_BonusXPText.gameObject.SetActive(false);
			m_BonusXPText.text = string.Empty;
		}
	}

	public void StartAnim()
	{
		m_ExpBar.ShowExpGainAnimated(m_Character, m_newXp);
		// Because the handler is added after ShowExpGainAnimated returns, LevelUp only hears
		// level-ups that the bar raises after this point.
		m_ExpBar.OnLevelUp += LevelUp;
	}

	/// <summary>
	/// The bar calls this with each new level; it plays the sound, turns on the effect object, and
	/// recomputes the text and power for newLvl.
	/// </summary>
	void LevelUp(int newLvl)
	{
		AudioManager.Instance.PlaySoundAndForget("!ui_victorypanel_character_levelup");

		m_LevelUpFX.gameObject.SetActive(true);

		// Unlike Setup, which tests level >= maxLevel, this branch picks the lock header only when
		// newLvl equals maxLevel exactly.
		if (newLvl == m_Character.maxLevel)
		{
			m_TxtLvl.text = LocUtil.Localize("Data_GSTooltip_headerText_xplock").ToUpper();
		}
		else
		{
			m_TxtLvl.text = I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_LV + " " + newLvl.ToString() + " / " + m_Character.maxLevel.ToString();
		}

		string strHeroPowerNumberColorName;
		float heroPower = Character.Power(newLvl, m_Character.rarity, m_Character.awakenedLevel, m_Character.maxAwakeningLevel, m_Character.rank, m_Character.multiplier, out strHeroPowerNumberColorName);
		float displayHeroPower = Character.DisplayPower(heroPower, m_Character.awakenedLevel, m_Character.maxAwakeningLevel, m_Character.activePet);
		if (m_HeroPower != null)
		{
			m_HeroPower.text = Mathf.RoundToInt(displayHeroPower).ToString();
		}
	}

}
