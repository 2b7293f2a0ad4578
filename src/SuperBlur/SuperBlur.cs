using UnityEngine;

namespace SuperBlur
{
    [AddComponentMenu(("Effects/Super Blur"), -1)]
    [RequireComponent(typeof (Camera))]
    public class SuperBlur : SuperBlurBase
    {
		/// <summary>
		/// Each downsample step halves both sides: 1920x1080 with downsample 2 gives 480x270.
		/// </summary>
		private void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			if(blurMaterial == null || UIMaterial == null)
			{
				return;
			}
			
            // Create Temporary RenderTexture
			RenderTexture rt = RenderTexture.GetTemporary(source.width >> downsample, source.height >> downsample, 0, source.format);
			
			// Copy source to the rt RenderTexture:
			Graphics.Blit(source, rt);

			// Standard writes the blur to destination. UI blurs only for UIMaterial and copies the
			// sharp source through. OnlyUI writes nothing to destination.
			if(renderMode == RenderMode.Standard)
			{
                // Blur rt and render it to destination:
				Blur(rt, destination);
			}
			else if(renderMode == RenderMode.UI)
			{
				// Blur rt:
				Blur(rt, rt);
				// Assign rt as UIMaterial's texture:
				UIMaterial.SetTexture(Uniforms._BackgroundTexture, rt);
				// Render source to destination normally to make sure the background is visible:
				Graphics.Blit(source, destination);
			}
			else if(renderMode == RenderMode.OnlyUI)
			{
				// Blur rt:
				Blur(rt, rt);
				// Assign rt as UIMaterial's texture:
				UIMaterial.SetTexture(Uniforms._BackgroundTexture, rt);
			}
            // Release rt RenderTexture:
			RenderTexture.ReleaseTemporary(rt);
		}
    }
}
