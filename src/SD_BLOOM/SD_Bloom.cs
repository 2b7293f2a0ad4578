/*
 * Applies bloom and optional lens dirt as a camera image effect. Init turns the inspector settings
 * into keywords and values on the shared Mat material and passes the bloom parameters to the
 * SD_BloomHelper singleton; OnEnable and OnValidate both call it. With _UsesCommandBuffers off,
 * OnRenderImage downsamples each frame through TapMat, has the helper render a bloom texture,
 * binds it as _BloomTex and blits the source through Mat. With it on, OnRenderObject instead
 * records a half-resolution blur chain in a command buffer that runs after image effects.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace SD_BLOOM
{
	/// <summary>
	/// Serializable so it shows as a nested group in the inspector; the Range attributes bound its
	/// sliders, e.g. the threshold stays within 0 to 0.99.
	/// </summary>
	[System.Serializable]
	public class SD_BloomHelperParams
	{
		public SD_BloomQuality Quality;

		[UnityEngine.Range(0f, 0.99f)]
		public float BloomThreshold = 0.8f;
	
		[UnityEngine.Range(0f, 10f)]
		public float BloomIntensity = 1.5f;

		[UnityEngine.Range(0.01f, 3.0f)]
		public float BloomSoftness = 0.5f;
	}

	/// <summary>
	/// Instance builds one T per closed generic type on first read, using its public parameterless
	/// constructor.
	/// </summary>
	public abstract class Singleton<T> where T : class, new()
	{
		private static T instance;

		protected Singleton ()
		{
		}

		/// <summary>
		/// With the class constraint, == here compares references only and never calls an operator
		/// overloaded by T.
		/// </summary>
		private static bool Compare<U> (U x, U y) where U : class
		{
			return x == y;
		}

		public static T Instance
		{
			get
			{
				if (Compare<T> (null, instance))
				{
					instance = Activator.CreateInstance<T> ();
				}
				return instance;
			}
		}
	}
	
}

[ExecuteInEditMode]
[RequireComponent (typeof (Camera))]
[AddComponentMenu ("Image Effects/SD BLOOM")]
public class SD_Bloom : MonoBehaviour
{
	public SD_BLOOM.SD_BloomQuality Quality = SD_BLOOM.SD_BloomQuality.Normal;
	public bool BloomEnabled = true;
	public bool LensDirtEnabled = true;
	public SD_BLOOM.SD_BloomHelperParams BloomParams = new SD_BLOOM.SD_BloomHelperParams ();
	
	[UnityEngine.Range (0f, 2f)]
	public float LensDirtIntensity = 1f;

	// Shaders & materials
	static Material _mat;
	/// <summary>
	/// Created on first access and shared by every SD_Bloom; Unity's == treats a destroyed Material
	/// as null, so the getter builds a new one after OnDisable destroys it.
	/// </summary>
	public static Material Mat
	{
		get
		{
			if (null == _mat) 
			{
				_mat = new Material(Shader.Find("Hidden/SD_PostProcessFX"));
				_mat.hideFlags = HideFlags.HideAndDontSave;
			}
			return _mat;
		}
	}

	static Material _tapMat;
	static Material TapMat
	{
		get
		{
			if (null == _tapMat) 
			{
				_tapMat = new Material(Shader.Find("Hidden/SD_Tap"));
				_tapMat.hideFlags = HideFlags.HideAndDontSave;
			}
			return _tapMat;
		}
	}

	//___________________________________________________________________________________________________

	//*
	//			GLOBALS
	//#*

	Material m_Material;
	/// <summary>
	/// Selects the render path: true builds the command buffer in OnRenderObject and makes
	/// OnRenderImage do nothing; false does the work in OnRenderImage.
	/// </summary>
	public bool _UsesCommandBuffers = false;

	//*
	//		INITIALISATION
	//#*

	public void Start ()
	{
		// Turns the component off when the platform lacks image effects or render textures, so
		// none of the render callbacks run.
		if (!SystemInfo.supportsImageEffects || !SystemInfo.supportsRenderTextures)
		{
			FC.Debug.LogError ("Image effects are not supported on this platform.");
			enabled = false;
			return;
		}
	}

	private Camera _camera;
	
	public void Init (bool searchForNonDepthmapAlphaObjects)
	{	
		_camera = this.gameObject.GetComponent<Camera>();

		// Set before the branch so the value is current even when dirt is off; the curve maps 0 to
		// 0, 1 to about 1.72 and 2 to about 6.39.
		Mat.SetFloat ("_DirtIntensity", Mathf.Exp (LensDirtIntensity) - 1f);
		// Dirt is off if there is no texture, the intensity is 0 or less, or the flag is cleared;
		// each pair of keywords is set together so exactly one variant is active.
		if (null == LensDirtTexture || LensDirtIntensity <= 0f || !LensDirtEnabled) 
		{
			Mat.DisableKeyword ("LENS_DIRT_ON");
			Mat.EnableKeyword ("LENS_DIRT_OFF");
		} 
		else 
		{
			Mat.SetTexture ("_LensDirtTex", LensDirtTexture);
			Mat.EnableKeyword ("LENS_DIRT_ON");
			Mat.DisableKeyword ("LENS_DIRT_OFF");
		}

		if (BloomEnabled == true)		
		{
			// Copies the component's Quality into the params before SetParams, so the helper sees
			// this value instead of the one stored in BloomParams.
			BloomParams.Quality = this.Quality;
			SD_BLOOM.Singleton<SD_BLOOM.SD_BloomHelper>.Instance.SetParams (this.BloomParams);
			SD_BLOOM.Singleton<SD_BLOOM.SD_BloomHelper>.Instance.Init ();

			Mat.DisableKeyword ("BLOOM_DISABLED");
			Mat.EnableKeyword ("BLOOM_ENABLED");
		}	
		else
		{
			Mat.EnableKeyword ("BLOOM_DISABLED");
			Mat.DisableKeyword ("BLOOM_ENABLED");
		}
	}

	//*
	//		CLEANUP
	//#*

	void Cleanup ()
	{
		// Only the command buffer path attaches buf, so there is nothing to remove otherwise.
		if (!_UsesCommandBuffers) return;

		if (this._camera.commandBufferCount > 0)
		{
			this._camera.RemoveCommandBuffer (CameraEvent.AfterImageEffects, this.buf);
		}

		if (this.m_Material != null) 
		{
			DestroyImmediate (this.m_Material);
		}
	}
	
	public void OnEnable ()
	{
		// Init runs first so the material state is rebuilt, then Cleanup detaches any buffer left
		// from an earlier enable.
		this.Init (true);
		this.Cleanup ();
	}
	
	public void OnDisable ()
	{	
		if (null != Mat) 
		{
			DestroyImmediate (Mat);
		}

		SD_BLOOM.SD_RenderTexture.Instance.Dispose ();
		SD_BLOOM.Singleton<SD_BLOOM.SD_BloomHelper>.Instance.Dispose ();

		this.Cleanup ();
	}

	//*
	//		UPDATE
	//#*

	public void OnValidate ()
	{
		// Runs on every inspector edit, so keywords and helper params follow the new values in
		// edit mode as well.
		this.Init (false);
	}
	
	//*
	//		MISC
	//#*
	
	public static RenderTexture DownsampleTex (RenderTexture input, float downsampleBy)
	{
		// Size is rounded from width and height divided by the factor, e.g. 1920x1080 by 4 gives
		// 480x270; the caller must hand the result back to the pool.
		RenderTexture DownsampledTex = SD_BLOOM.SD_RenderTexture.Instance.RequestRenderTexture 
		(
		 	Mathf.RoundToInt (input.width / downsampleBy),
		 	Mathf.RoundToInt (input.height / downsampleBy),
		 	input.depth,
		 	input.format);

		DownsampledTex.filterMode = FilterMode.Bilinear;
		Graphics.BlitMultiTap (input, DownsampledTex, TapMat, new Vector2[]
		{
			new Vector2 (-1, -1),
			new Vector2 (-1, +1),
			new Vector2 (1,  +1),
			new Vector2 (1,  -1)
		});

		return DownsampledTex;
	}

	RenderTexture CameraRenderTarget ()
	{
		RenderTexture rt = RenderTexture.GetTemporary (Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);

		return rt;
	}

	CommandBuffer buf;
	void OnRenderObject ()
	{
		if (this._UsesCommandBuffers)
		{
			// Returns whenever the camera already has any command buffer, so the chain is recorded
			// once and not added again each frame.
			if (this._camera.commandBufferCount > 0)
			{
				return;
			}
			
			// init materials
			if (!this.m_Material)
			{
				this.m_Material = new Material (Shader.Find ("Hidden/SD_PostProcessFX"));
				this.m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			
			const string cname = "Bloom FX layer";

			this.buf = new CommandBuffer ();
			this.buf.name = cname;

			float ScaleFactor = 4;
			

			buf.Clear ();
			// set up temp textures
			int tempTex = Shader.PropertyToID ("_ScreenCopyTexture");
			// A size of -1 means the camera's pixel size and -2 means half of it, so the blur runs
			// at half resolution.
			buf.GetTemporaryRT (tempTex, -1, -1, 0, FilterMode.Bilinear);
			buf.Blit (BuiltinRenderTextureType.CurrentActive, tempTex);
			
			int temp1 = Shader.PropertyToID ("_Temp1");
			int temp2 = Shader.PropertyToID ("_Temp2");
			buf.GetTemporaryRT (temp1, -2, -2, 0, FilterMode.Bilinear);
			
			buf.GetTemporaryRT (temp2, -2, -2, 0, FilterMode.Bilinear);
			
			// downsample screen copy into smaller RT, release screen RT
			buf.Blit (tempTex, temp1);
			buf.ReleaseTemporaryRT (tempTex);
			
			// horizontal blur
			buf.SetGlobalVector ("_BlurOffsets", new Vector4 ((2.0f / Screen.width), 0, 0, 0));
			buf.Blit (temp1, temp2, this.m_Material);
			buf.SetGlobalVector ("_BlurOffsets", new Vector4 (0, (2.0f / Screen.height), 0, 0));
			buf.Blit (temp2, temp1, this.m_Material);
			// The second horizontal and vertical pair doubles the step, e.g. 4/1920 is about
			// 0.0021 of the width, widening the blur; the chain ends in temp1, which is then bound
			// as _BloomTex.
			buf.SetGlobalVector ("_BlurOffsets", new Vector4 ((4.0f / Screen.width), 0, 0, 0));
			buf.Blit (temp1, temp2, this.m_Material);
			buf.SetGlobalVector ("_BlurOffsets", new Vector4 (0, (4.0f / Screen.height), 0, 0));
			buf.Blit (temp2, temp1, this.m_Material);
			
			buf.SetGlobalTexture ("_BloomTex", temp1);
			
			this._camera.AddCommandBuffer (CameraEvent.AfterImageEffects, buf);
		}
	}

	//*
	//		ON GUI
	//#*
	
	public Texture2D LensDirtTexture;
	public RenderTexture debugRT;
	public RenderTexture debugRT2;
	
	void OnGUI () 
	{
		// Two 130x100 thumbnails stacked at the top left, showing the last source and bloom
		// textures assigned in OnRenderImage.
		GUI.DrawTexture(new Rect(0,0, 130, 100), debugRT);
		GUI.DrawTexture(new Rect(0,100, 130, 100), debugRT2);
	}

	//*
	//		ON PRE RENDER
	//#*
	
	void OnPreRender () 
	{
	}
	
	//*
	//		GENERATE RT
	//#*

	void generateRT () 
	{
		_camera = this.gameObject.GetComponent<Camera>();
		
		// The camera target is cleared before the old texture is released, so the camera does not
		// keep rendering into a destroyed texture.
		if (debugRT != null) 
		{
			_camera.targetTexture = null;
			debugRT.Release ();
			DestroyImmediate (debugRT);
		}
		
		debugRT = new RenderTexture(_camera.pixelWidth, _camera.pixelHeight, 24);
		debugRT.Create ();
	}

	//*
	//		ON RENDER IMAGE
	//#*

	public void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		if(!this._UsesCommandBuffers)
		{
			source.filterMode = FilterMode.Bilinear;

			float downsampleBy = 4f;
			// Factor by quality: Fastest 8, Fast 4, Normal 2, Reference 1, any other value keeps
			// 4; e.g. Normal turns 1920x1080 into 960x540.
			if (Quality == SD_BLOOM.SD_BloomQuality.Fastest) downsampleBy = 8f;
			else if (Quality == SD_BLOOM.SD_BloomQuality.Fast) downsampleBy = 4f;
			else if (Quality == SD_BLOOM.SD_BloomQuality.Normal) downsampleBy = 2f;
			else if (Quality == SD_BLOOM.SD_BloomQuality.Reference) downsampleBy = 1f;

			RenderTexture DownsampledTex = DownsampleTex (source, downsampleBy);
			if (BloomEnabled == true)
			{
				// Matches the downsampled texture in size, depth and format, so the helper reads
				// and writes at the same resolution.
				RenderTexture BloomTexture = SD_BLOOM.SD_RenderTexture.Instance.RequestRenderTexture 
				(
				 	DownsampledTex.width,
				 	DownsampledTex.height,
				 	DownsampledTex.depth,
				 	DownsampledTex.format);

				SD_BLOOM.Singleton<SD_BLOOM.SD_BloomHelper>.Instance.RenderBloomTexture (DownsampledTex, BloomTexture);

				Mat.SetTexture ("_BloomTex", BloomTexture);

				debugRT = source;
				debugRT2 = BloomTexture;

				// Pass 0 of Mat runs with _BloomTex set just above and the dirt texture, intensity
				// and keywords set by Init.
				Graphics.Blit (source, destination, Mat, 0);
			}

			// Hands the downsampled texture back, then calls ReleaseAllRenderTextures on the pool
			// at the end of the frame.
			SD_BLOOM.SD_RenderTexture.Instance.ReleaseRenderTexture (DownsampledTex);
			SD_BLOOM.SD_RenderTexture.Instance.ReleaseAllRenderTextures ();
		}
	}
}
