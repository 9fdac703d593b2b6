using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the 3D models that menus show of heroes: the class's prefab from the asset bundles,
/// placed under a parent. Models are tracked by class ID so a menu can unload them. A class
/// whose prefab no loaded bundle holds gets a placeholder model: an object named after its
/// resource carrying what the menus use of a model (BattleChar, DeathEffects2, Animator), as
/// CharSetup builds the battle's models.
/// </summary>
public static class MenuModelLoader
{
    private static Dictionary<int, List<GameObject>> s_Loaded = new Dictionary<int, List<GameObject>>();

    /// <summary>
    /// The camera's place in front of a framed model: distance along the model's forward and
    /// height above its origin.
    /// </summary>
    private const float CAMERA_DISTANCE = 6f;
    private const float CAMERA_HEIGHT = 1.5f;

    /// <summary>
    /// Instantiates the class's model at the local position, rotation and uniform scale under
    /// parent (at the root when parent is null) and passes it to onLoaded; null when the class is
    /// unknown.
    /// </summary>
    public static void Load3DModel(int classID, Transform parent, Vector3 position, Quaternion rotation, float scale, Camera camera, GameObject owner, Action<GameObject> onLoaded, bool keepLoaded = false)
    {
        GSCharacter template = GSCharacter.ByClassID(classID);
        if (template == null)
        {
            if (onLoaded != null)
            {
                onLoaded(null);
            }
            return;
        }
        GameObject prefab = DMBundleUtil.IsAssetsBundleLoaded(template.resourceName) ? DMBundleUtil.LoadAsset<GameObject>(template.resourceName) : null;
        GameObject model = prefab != null ? UnityEngine.Object.Instantiate(prefab) : new GameObject(template.resourceName, typeof(BattleChar), typeof(DeathEffects2), typeof(Animator));
        if (parent != null)
        {
            model.transform.SetParent(parent, false);
        }
        model.transform.localPosition = position;
        model.transform.localRotation = rotation;
        model.transform.localScale = new Vector3(scale, scale, scale);
        if (!s_Loaded.ContainsKey(classID))
        {
            s_Loaded[classID] = new List<GameObject>();
        }
        s_Loaded[classID].Add(model);
        if (onLoaded != null)
        {
            onLoaded(model);
        }
    }

    /// <summary>
    /// Destroys every model of the class still loaded.
    /// </summary>
    public static void Unload3DModel(int classID)
    {
        List<GameObject> models;
        if (!s_Loaded.TryGetValue(classID, out models))
        {
            return;
        }
        foreach (GameObject model in models)
        {
            if (model != null)
            {
                UnityEngine.Object.Destroy(model);
            }
        }
        s_Loaded.Remove(classID);
    }

    /// <summary>
    /// Frames the model in the camera.
    /// </summary>
    public static void SetupCamera(GameObject model, Camera camera)
    {
        Transform target = model.transform;
        camera.transform.position = target.position + target.forward * CAMERA_DISTANCE + Vector3.up * CAMERA_HEIGHT;
        camera.transform.rotation = target.rotation * Quaternion.Euler(0f, 180f, 0f);
    }
}
