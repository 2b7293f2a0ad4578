using UnityEngine;

/// <summary>
/// A stencil mask: the renderers under it draw with its stencil id, so art is clipped to it.
/// </summary>
public class FCSymbolMask : MonoBehaviour
{
	private static int _stencilId;
	private static int _stencilReadMaskId;
	private static int _stencilWriteMaskId;

	/// <summary>
	/// Looks the stencil property ids up once, at startup.
	/// </summary>
	public static void CacheShaderProperties()
	{
		_stencilId = Shader.PropertyToID("_Stencil");
		_stencilReadMaskId = Shader.PropertyToID("_StencilReadMask");
		_stencilWriteMaskId = Shader.PropertyToID("_StencilWriteMask");
	}

	/// <summary>
	/// Gives the mask and everything under it the stencil id and mask, so masks with different
	/// ids do not clip each other's art.
	/// </summary>
	public void SetUniqueId(int id, int mask)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			Material material = renderers[i].material;
			if (material == null)
			{
				continue;
			}

			material.SetFloat(_stencilId, id);
			material.SetFloat(_stencilReadMaskId, mask);
			material.SetFloat(_stencilWriteMaskId, mask);
		}
	}
}
