using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The steal-token result over the caster: a text and, on success, the token's image, shown for
/// m_Duration seconds.
/// </summary>
public class StealTokenFX : MonoBehaviour
{
    public Text m_Text;
    public SpriteSwapper m_Image;
    public float m_Duration = 2f;

    public void PlaySuccess(string text, string image)
    {
        Debug.Log("Steal token: " + text);
        Destroy(gameObject, m_Duration);
        m_Text.text = text;
        if (m_Image != null)
        {
            m_Image.gameObject.SetActive(true);
            m_Image.SetSprite(image);
        }
    }

    public void PlayFailure(string text)
    {
        Debug.Log("Steal token: " + text);
        Destroy(gameObject, m_Duration);
        m_Text.text = text;
        if (m_Image != null)
        {
            m_Image.gameObject.SetActive(false);
        }
    }
}
