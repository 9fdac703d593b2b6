using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The steal-token result over the caster: a text and, on success, the token's image.
/// </summary>
public class StealTokenFX : MonoBehaviour
{
    public Text m_Text;
    public SpriteSwapper m_Image;

    public void PlaySuccess(string text, string image)
    {
        m_Text.text = text;
        if (m_Image != null)
        {
            m_Image.gameObject.SetActive(true);
            m_Image.SetSprite(image);
        }
    }

    public void PlayFailure(string text)
    {
        m_Text.text = text;
        if (m_Image != null)
        {
            m_Image.gameObject.SetActive(false);
        }
    }
}
