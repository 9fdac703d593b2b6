/*
 * Copies each rendered camera frame to the destination through m_Material.
 */
using UnityEngine;

public class PostEffectBehaviour : MonoBehaviour
{
	public Material m_Material;

	private void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		Graphics.Blit(src, dest, m_Material);
	}
}
