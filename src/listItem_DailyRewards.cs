/*
 * Builds and displays one day of the daily login reward strip. A static factory loads the prefab
 * and fills the quantity, day label, icon and tooltip. SetDisplayValues then picks the today,
 * collected or pending look, and DoAnim later replays the transition into the today state.
 */
using I2.Loc;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class listItem_DailyRewards : MonoBehaviour {

	[SerializeField] private CanvasGroup canvasGroup;
	[SerializeField] private RectTransform done;
	[SerializeField] private Image dayBanner;
	[SerializeField] private Image todayBackground;
	[SerializeField] private Image normalBackground;
	[SerializeField] private Text txtQ;
	[SerializeField] private Text txtDay;		// the number of days the player has played for the game. can be used to show which day we are at.
	[SerializeField] private SpriteSwapper itemAvatar;	// item/currency we are going to get
	[SerializeField] private TooltipButton tooltip;
	[SerializeField] private Color bannerColor_Normal = new Color(0.992f, 0.377f, 0.365f); // red
	[SerializeField] private Color bannerColor_Today = new Color(0.992f, 0.377f, 0.365f);

	/// <summary>
	/// Loads the prefab from Resources on every call; the day label set here is overwritten with
	/// the today text when isToday is true.
	/// </summary>
	public static listItem_DailyRewards Instantiate(GSItem anItem, int quantity, int day, bool isToday, bool isCollected, bool isBonus) {
		listItem_DailyRewards li = Instantiate(Resources.Load<listItem_DailyRewards>(ResourcePaths.LISTITEM_DAILYREWARDS_RESOURCES_PATH));
		li.txtQ.text = "x" + quantity;
		LocUtil.AssignText(li.txtDay, ScriptLocalization.TXT_SCRIPTS_Rewards_Day.ToUpper() + " " + day);
		li.itemAvatar.SetSprite(DB.ItemDB.LoadSpriteImageName(anItem.ID, bigImage: true));
		li.tooltip.SetCustomTooltipWithImage(anItem.localizedDisplayName, anItem.localizedDisplayDescription, anItem.img, null);
		li.SetDisplayValues(isToday, isCollected);

		return li;
	}

	public void SetDisplayValues(bool isToday, bool isCollected) {
		done.gameObject.SetActive(isCollected);
		dayBanner.gameObject.SetActive(!isCollected || isToday);
		todayBackground.gameObject.SetActive(isToday);
		normalBackground.gameObject.SetActive(!isToday);
		dayBanner.color = isToday ? bannerColor_Today : bannerColor_Normal;
		// Past collected days are dimmed, with panel alpha 0.7 and icon alpha 0.55, while today
		// stays fully opaque even when collected.
		canvasGroup.alpha = isCollected && !isToday ? 0.7f : 1f;
		itemAvatar.myImg.color = isCollected && !isToday ? new Color(1f, 1f, 1f, 0.55f) : Color.white;
		if (isToday) {
			LocUtil.AssignText(txtDay, ScriptLocalization.TXT_SCRIPTS_Rewards_Today.ToUpper());
		}
	}

	/// <summary>
	/// Only doneIn animates: it switches to the uncollected today look and pops the day text from
	/// scale 0.1 to 1.7 in 0.2s, then back to 1 in 0.08s. Every type waits 0.5s plus one frame, so
	/// a caller yielding on it is paced the same either way.
	/// </summary>
	public IEnumerator DoAnim(AnimType anim) {
		if (anim == AnimType.doneIn) {
			SetDisplayValues(true, false);

			txtDay.rectTransform.localScale = new Vector3(0.1f, 0.1f, 1f);
			txtDay.rectTransform.DOScale(1.7f, 0.2f).OnComplete(() => {
				txtDay.rectTransform.DOScale(1f, 0.08f);
			});
		}
		yield return new WaitForSeconds(0.5f);
		yield return null;
	}

	public enum AnimType {
		none,
		doneIn,
		nextIn
	}
}
