/*
 * Shows the reward tooltip for one challenge checkpoint. Setup moves it under the checkpoint's
 * tooltip anchor and shifts it so it stays fully on screen. It then fills hero or hero-token art
 * and rarity text according to the reward category, and picks a collect title or a battle-reward
 * title from the beaten and collected flags. Last, it plays the zoop animation. Tapped passes the
 * stored checkpoint back to the callback given in Setup, so Setup must run first; Close plays the
 * zoop out.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using System.Linq;

public class EventChallengeTooltip : MonoBehaviour
{
    public GameObject heroPieceBG;
    public SpriteSwapper heroImage, heroTokenImage, heroRarity;
    public Text title, collectTitle, hero, rarity, quantity;
    public ZoopAnimation zoop;
    public GameObject behindCollectDark;

    /// <summary>
    /// Both fields are set only by Setup and read by Tapped.
    /// </summary>
    System.Action<listItem_EventChallengeCheckpoint> onTap;
    listItem_EventChallengeCheckpoint checkpoint;

    public void Setup(listItem_EventChallengeCheckpoint checkpoint, System.Action<listItem_EventChallengeCheckpoint> onTap)
    {
        this.onTap = onTap;
        this.checkpoint = checkpoint;

        transform.SetParent(checkpoint.tooltipPosition);
        RectTransform rt = transform as RectTransform;
        rt.anchoredPosition = Vector2.zero;

        // Measures the tooltip in screen space and builds r2 with the same size, but with its
        // corner clamped inside the screen. For example, on a 1080-wide screen a 400-wide rect at
        // x 900 clamps to x 680.
        Rect r = rt.ScreenRectForRectTransform();
        Rect r2 = new Rect(
            new Vector2(
                Mathf.Clamp(r.x, 0, Screen.width - r.width),
                Mathf.Clamp(r.y, 0, Screen.height - r.height)),
            r.size);
        // Adds the clamped offset (here -220 in x), turned from screen pixels into the parent's
        // units, onto the anchored position.
        Vector3 parentScale = rt.parent.lossyScale;
        rt.anchoredPosition += new Vector2((r2.x - r.x) / parentScale.x, (r2.y - r.y) / parentScale.y);

        // Zeroes local depth, since reparenting can leave a non-zero z that anchoredPosition does
        // not touch.
        Vector3 pos = transform.localPosition;
        pos.z = 0;
        transform.localPosition = pos;

        // SetParent keeps world scale, so the local scale is reset to avoid inheriting a rescaled
        // size from the anchor.
        transform.localScale = Vector3.one;

        switch ((ItemCategory)checkpoint.rewardItem.category)
        {
           case ItemCategory.Unit:
                heroImage.SetSprite(checkpoint.staticCharacter.image);
                heroRarity.SetSprite(checkpoint.staticCharacter.rarityIcon);
                heroImage.gameObject.SetActive(true);
                heroPieceBG.gameObject.SetActive(false);
                quantity.gameObject.SetActive(false);
                LocUtil.AssignText(rarity, checkpoint.staticCharacter.localizedRarityName.ToUpper() + " " + I2.Loc.ScriptLocalization.TXT_SCRIPTS_ItemDetails_Hero.ToUpper());
                break;

           case ItemCategory.UnitPiece:
                heroTokenImage.SetSprite(checkpoint.staticCharacter.image);
                heroPieceBG.SetActive(true);
                heroImage.gameObject.SetActive(false);
                // Looks up this reward's quantity range among the flattened items of the battle's
                // reward.
                DB.CraftingDB.QuantityChanceItem qc = DB.CraftingDB.FlattenItemQC(checkpoint.challengeBattle.rewardItemID).FirstOrDefault((x) => x.item.ID == checkpoint.rewardItem.ID);
                // Shows the midpoint of the range using integer division; for example, min 3 and
                // max 6 give "x4".
                quantity.text = "x" + (qc.minQuantity + qc.maxQuantity) / 2;
                quantity.gameObject.SetActive(true);
                LocUtil.AssignText(rarity, checkpoint.staticCharacter.localizedRarityName.ToUpper() + " " + I2.Loc.ScriptLocalization.TXT_SCRIPTS_ItemDetails_Token.ToUpper());
                break;

           default:
                // Other categories only log, which leaves the art, the quantity and the rarity
                // text as they were.
                Debug.LogError("Unhandled challenge event tooltip item category: " + (ItemCategory)checkpoint.rewardItem.category);
                break;
        }

        // canCollect is true only when the battle is beaten and its reward is not yet collected; in that
        // case the collect title replaces the battle-reward title.
        bool canCollect = checkpoint.beaten && !checkpoint.collected;
        if (!canCollect)
        {
            LocUtil.AssignText(title, I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_Battle.ToUpper() + " " + checkpoint.challengeBattle.battleIndex + " " + I2.Loc.ScriptLocalization.TXT_SCRIPTS_Generic_Reward.ToUpper());
            // behindCollectDark is only ever switched off here, so in the collect case it keeps
            // whatever state it already had.
            behindCollectDark.SetActive(false);
        }
        title.gameObject.SetActive(!canCollect);
        collectTitle.gameObject.SetActive(canCollect);

        hero.text = checkpoint.staticCharacter.localizedDisplayName + " " + checkpoint.staticCharacter.localizedName;
        rarity.color = checkpoint.staticCharacter.rarityColor;

        zoop.ZoopEvent();
    }

    public void Tapped()
    {
        if (onTap != null)
            onTap(checkpoint);
    }

    public void Close()
    {
        ZoopAnimation.StartZoop(gameObject, false);
    }
}
