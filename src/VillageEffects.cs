using UnityEngine;

/// <summary>
/// The village's effect spawner: instantiates a named effect prefab in the world or on a UI
/// element and destroys it after its lifetime.
/// </summary>
public class VillageEffects : MonoBehaviour
{
    public enum EffectType
    {
        FX_Magic_YellowFlash_Small,
        FX_Magic_RankUp,
    }

    private static VillageEffects s_Instance;

    private void Awake()
    {
        s_Instance = this;
    }

    public static VillageEffects Get()
    {
        if (s_Instance == null)
        {
            s_Instance = FindObjectOfType<VillageEffects>();
        }
        return s_Instance;
    }

    /// <summary>
    /// The effect on a UI element, offset from its position.
    /// </summary>
    public GameObject InstantiateUIEffect(EffectType type, RectTransform parent, Vector2 offset, float lifetime)
    {
        GameObject effect = Spawn(type, lifetime);
        if (effect != null)
        {
            effect.transform.SetParent(parent, false);
            effect.transform.localPosition = new Vector3(offset.x, offset.y, 0f);
        }
        return effect;
    }

    /// <summary>
    /// The effect at a world position and rotation.
    /// </summary>
    public GameObject InstantiateEffect(EffectType type, Vector3 position, Vector3 rotation, float lifetime)
    {
        GameObject effect = Spawn(type, lifetime);
        if (effect != null)
        {
            effect.transform.position = position;
            effect.transform.localRotation = Quaternion.Euler(rotation);
        }
        return effect;
    }

    private GameObject Spawn(EffectType type, float lifetime)
    {
        GameObject prefab = DMBundleUtil.LoadAsset<GameObject>(type.ToString());
        if (prefab == null)
        {
            return null;
        }
        GameObject effect = Instantiate(prefab);
        Destroy(effect, lifetime);
        return effect;
    }
}
