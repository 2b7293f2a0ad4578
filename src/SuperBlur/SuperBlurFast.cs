using UnityEngine;

namespace SuperBlur
{
    [AddComponentMenu("Effects/Super Blur Fast", -1)]
    [RequireComponent(typeof (Camera))]
    public class SuperBlurFast : SuperBlurBase
    {
		//*
		//		GLOBALS
		//#*
		
		private Camera m_Camera;
		private RenderTexture rt;

		//*
		//		INITIALIZATION
		//#*
		
		void OnEnable () 
		{
			this.m_Camera = GetComponent<Camera>();
		}
		
		//*
		//		ON PRE-CULL
		//#*
		
		void OnPreCull ()
		{
			// The camera renders straight into the small rt, so there is no full-size copy before
			// blurring.
			if(blurMaterial == null || UIMaterial == null)
			{
				return;
			}
			
			// Shifts halve per step: 1920 >> 2 = 480.
			int width = Screen.width >> downsample;
			int height = Screen.height >> downsample;
			// Create Temporary RenderTexture:
			rt = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.Default);
			// Override camera's targetTexture when rendering:
			this.m_Camera.targetTexture = rt;
		}
		
		//*
		//		ON POST RENDER
		//#*
		
		void OnPostRender () 
		{
			if(blurMaterial == null || UIMaterial == null)
			{
				return;
			}
			
			// The target is cleared first so a Blit to null reaches the screen rather than rt.
			this.m_Camera.targetTexture = null;

			// Standard blurs straight to the screen. UI blurs rt in place for UIMaterial, then
			// draws it with pass 0. OnlyUI only feeds UIMaterial.
			if(renderMode == RenderMode.Standard)
			{
				// Blur RT and automatically render to screen:
				Blur(rt, null);
			}
			else if(renderMode == RenderMode.UI)
			{
				// Blur rt:
				Blur(rt, rt);
				// Assign rt as UIMaterial's texture:
				UIMaterial.SetTexture(Uniforms._BackgroundTexture, rt);
				// Render rt to screen with the blur material's first pass:
				Graphics.Blit(rt, null, blurMaterial, 0);
			}
			else if(renderMode == RenderMode.OnlyUI)
			{
				// Blur RT:
				Blur(rt, rt);
				// Assign rt as UIMaterial's texture:
				UIMaterial.SetTexture(Uniforms._BackgroundTexture, rt);
			}
			
			// Release RT:
			RenderTexture.ReleaseTemporary(rt);
		}
    }
}
