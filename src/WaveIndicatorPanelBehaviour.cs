/*
 * Shows an animated banner with the area name and either a wave count or a draft-dungeon battle
 * number, or an event title. Both show methods set the texts, resize the labels to fit their text,
 * and shift them to either side of the centre before playing the sequence. Awake hides the object
 * until then.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class WaveIndicatorPanelBehaviour : MonoBehaviour
{
    public Core.UI.UISizeFromText area;

    public Text areaText;
    public Text fightText;
    public Text eventText;
    public GameObject icon;

    public Core.UI.UISizeFromText wave;
    public Text waveText;
    public GameObject waveIconContainer;
    public SpriteSwapper waveIcon;
    public UIAnimationSequence sequence;
	public Color fightColor;
	public Color waveColor;

	public void Awake()
    {
        gameObject.SetActive(false);
    }

    public void ShowWaveMessage(string areaName, string levelName, int waveNumber, int maxWaves)
    {
        areaText.text = areaName;
		if ( BattleInitData.draftDungeon )
		{
			// Adds one to the manager's index for display, so index 2 shows battle 3.
			int battleIndex = Singleton<DraftDungeonManager>.Instance.GetBattleIndex() + 1;
			waveText.AssignText( string.Format( ScriptLocalization.TXT_SCRIPTS_DraftDungeon_BattleNumber, GameUtil.FormatNumber( battleIndex ) ) );
		}
		else
		{
			waveText.LocalizeAndAssignText ("TXT_SCRIPTS_BattleUI_Wave", waveNumber, maxWaves);
		}
        // re-center the area and wave texts
        area.SetSizeFromText();
        RectTransform areaTrans = area.GetComponent<RectTransform>();
        // Moves the area label left by half its width and the wave label right by half its width;
        // widths of 300 and 200 give x positions of -150 and 100.
        areaTrans.anchoredPosition = new Vector2(-areaTrans.rect.width / 2, areaTrans.anchoredPosition.y);
        wave.SetSizeFromText();
        RectTransform waveTrans = wave.GetComponent<RectTransform>();
        waveTrans.anchoredPosition = new Vector2(waveTrans.rect.width / 2, waveTrans.anchoredPosition.y);

        sequence.Play();
    }
    public void ShowEventBanner(string eventID)
    {
        GSInvasionEvent evt = GSStaticData<GSInvasionEvent>.ByID(eventID);
        // For an unknown event ID, the earlier texts and icon stay as they were, but the banner
        // still resizes and plays.
        if (evt != null)
        {
            // update init strings
            eventText.LocalizeAndAssignText(evt.waveStartTitle);
            if (waveIcon != null)
            {
                if (!string.IsNullOrEmpty(evt.waveStartImage))
                {
                    waveIcon.SetSprite(evt.waveStartImage);
                    if (waveIconContainer != null)
                    {
                        waveIconContainer.SetActive(true);
                    }
                }
                else
                {
                    if (waveIconContainer != null)
                    {
                        waveIconContainer.SetActive(false);
                    }
                }
            }           
        }

        area.SetSizeFromText();
        RectTransform areaTrans = area.GetComponent<RectTransform>();
        areaTrans.anchoredPosition = new Vector2(-areaTrans.rect.width / 2, areaTrans.anchoredPosition.y);
        sequence.Play();
    }

    public void FightSoundEvent()
    {
        // Skips the sound when no audio manager exists.
        if (Singleton<AudioManager>.Instance != null)
        {
            Singleton<AudioManager>.Instance.PlaySoundAndForget("ui_badge_fight");
        }
    }
}
