using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts a sprite, loaded by name from the asset bundles, on an Image. While sprites are unloaded
/// (during scene changes) the name is only remembered.
/// </summary>
public class SpriteSwapper : MonoBehaviour
{
    public Image myImg;

    private static bool s_SpritesLoaded = true;

    private string m_SpriteName;

    public static void SetSpritesLoaded(bool loaded)
    {
        s_SpritesLoaded = loaded;
    }

    /// <summary>
    /// With setNativeSize, the image is resized to the sprite's own size.
    /// </summary>
    public void SetSprite(string spriteName, bool setNativeSize = false)
    {
        m_SpriteName = spriteName;
        if (!s_SpritesLoaded || string.IsNullOrEmpty(spriteName))
        {
            return;
        }

        if (myImg == null)
        {
            myImg = GetComponent<Image>();
        }
        if (myImg == null)
        {
            Debug.LogWarning("SpriteSwapper.SetSprite() " + name + " has no Image for " + spriteName);
            return;
        }

        Sprite sprite = DMBundleUtil.LoadAsset<Sprite>(spriteName);
        if (sprite == null)
        {
            Debug.LogWarning("SpriteSwapper.SetSprite() cannot find sprite " + spriteName);
            return;
        }
        myImg.sprite = sprite;
        if (setNativeSize)
        {
            myImg.SetNativeSize();
        }
    }
}
