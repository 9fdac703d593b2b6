/*
 * Fills one skill row with the skill's localized name and description and, when an icon Image is
 * assigned, a sprite loaded from the skill's img path.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class TeamPanelSkill : MonoBehaviour
{
    public Image icon;
    public Text displayName;
    public Text description;

    public void Setup(Skill skill)
    {
        if (icon != null)
            icon.sprite = DMBundleUtil.LoadAsset<Sprite>(skill.img);

        displayName.text = skill.localizedDisplayName;
        description.text = skill.localizedDescription;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
