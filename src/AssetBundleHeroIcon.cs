/*
 * Base of the hero icons that show one of the user's units (a class and a unit id).
 */
using UnityEngine;

public class AssetBundleHeroIcon : MonoBehaviour
{
    public int m_UnitID;
    public int m_ClassID;

    public virtual int GetUnitID()
    {
        return m_UnitID;
    }
}
