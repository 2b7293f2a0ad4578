/*
 * Plays reel symbol animations on copies kept away from the reels and shows each copy through a
 * per-cell tk2d camera aimed so it appears where the real symbol sits. InitForTheme must run
 * first, because it sizes the camera array and builds the reel/row-to-camera-id table that
 * PlayAnimation, UpdateReelSymbol and PauseAnimation index into. PlayAnimation reuses a cached
 * SymbolEntry when one matches; otherwise it builds a new animation, with an optional frame, in a
 * free slot from the pool Awake creates. ResetForSpin, PauseAnimation and DisableSpecificAnimation
 * hide flagged cameras and animations, and CleanAnimationsAndCameras destroys them and frees every
 * slot.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;
using System;

public class OffScreenCameras : MonoBehaviour {
	public tk2dCamera _cameraPrefab;
	public tk2dCamera _secondaryCameraPrefab;
	public Transform _camerasRoot;
	public Transform _animationsRoot;
	/// <summary>
	/// Within this class only PlayAnimation adds entries and only CleanAnimationsAndCameras clears
	/// them, so dirty or disabled entries stay in the list.
	/// </summary>
	private List<SymbolEntry> _animations = new List<SymbolEntry>();
	public List<SymbolPos> _positions;
	/// <summary>
	/// Indexed by camera id; InitForTheme allocates it with null slots, which PlayAnimation fills
	/// when a cell first plays.
	/// </summary>
	public CameraEntry[] _cameras;
	/// <summary>
	/// Maps [reel, visible row] to a camera id; null after CleanAnimationsAndCameras until
	/// InitForTheme runs again.
	/// </summary>
	public int[,] _symbolPositionToCameraId;
	private SlotMachine _slotMachine;
	public static OffScreenCameras instance;
	protected float _defaultDepth;
	private int _numReels;
	private int _maxSymbolsPerReel;
	/// <summary>
	/// Added to every camera position in PlayAnimation; Start sets it, so calls made before Start
	/// use zero.
	/// </summary>
	[HideInInspector] public Vector3 _camOffset = Vector3.zero;

	/// <summary>
	/// Cameras for the Reels path get the higher depth, so they render after those at symbols
	/// depth.
	/// </summary>
	private const float _REELS_CAMERA_DEPTH = 3.5f;
	private const float _SYMBOLS_CAMERA_DEPTH = 3f;

	public enum AnimationSource {
		Normal,
		Expanding,
		Special,
		Small,
		Special2,
	}

	[Serializable]
	public class CameraEntry {
		public tk2dCamera _camera;
		public Camera _unityCamera;
		public Transform _t;
		public SymbolPosition _symbolPos;
		public ReelSymbol _reelSymbol;
		/// <summary>
		/// Read by ResetForSpin; PauseAnimation sets it back to true unless told not to.
		/// </summary>
		public bool _disableOnSpinStart;

		/// <summary>
		/// Created once as a child of _t, then only toggled on and off.
		/// </summary>
		[HideInInspector]
		public GameObject _secondaryCamera;
	}

	[Serializable]
	public class SymbolEntry {
		public SymbolValue _symbolValue;
		public SymbolAnimation _animation;
		public FrameAnimation _frameAnimation;
		public AnimationSource _source;
		/// <summary>
		/// Left at 0 when the symbol's height is not positive; the cache match treats 0 and 1 as
		/// the same single height.
		/// </summary>
		public int _tallSymbolHeight;
		public bool _disableOnSpinStart;
		public string _customSizedSymbolId;
		/// <summary>
		/// Set by MarkDirty; a dirty entry is never matched again, so the next request builds a
		/// fresh animation instead.
		/// </summary>
		public bool _isDirty;
		public bool _useSecondaryCamera;
	}

	[Serializable]
	public class SymbolPos {
		public Transform _pos;
		public Transform _reelsHolderT;
		/// <summary>
		/// Claimed by PlayAnimation and released only by CleanAnimationsAndCameras.
		/// </summary>
		public bool _busy;
	}

	/// <summary>
	/// Builds 60 slots 2000 apart along x, all at y 5000: slot 0 sits at x -65000 and slot 59 at x
	/// 53000.
	/// </summary>
	void Awake() {
		OffScreenCameras.instance = this;
		_positions = new List<SymbolPos>();
		float offset = -65000;
		for (int i = 0; i < 60; ++i) {
			GameObject g = new GameObject();
			Transform t = g.transform;
			t.parent = _animationsRoot;
			t.localPosition = new Vector3(offset + i * 2000, 5000, 0);
			_positions.Add(new SymbolPos() { _pos = t });
		}
	}

	void Start() {
		_camOffset = new Vector3(512, 384, 0);
	}

	/// <summary>
	/// Only flags entries; they stay cached until CleanAnimationsAndCameras.
	/// </summary>
	public void MarkDirty(Predicate<SymbolEntry> condition) {
		foreach (SymbolEntry s in _animations) {
			if (condition(s)) {
				s._isDirty = true;
			}
		}
	}

	/// <summary>
	/// Returns -2 for the main symbols camera, the bound symbol's unique mask id and mask for an
	/// offscreen camera that has one, and -1 otherwise.
	/// </summary>
	public int GetOffscreenCameraId(Camera cam, out int mask) {
		if (cam == CameraLocator.instance._symbols) {
			mask = -2;
			return -2;
		}

		for (int i = 0, count = _cameras.Length; i < count; ++i) {
			CameraEntry c = _cameras[i];
			if (c != null && c._unityCamera == cam) {
				if (c._reelSymbol != null) {
					mask = c._reelSymbol._UniqueMaskMask;
					return c._reelSymbol._UniqueMaskId;
				}
				FC.Debug.LogError("GetOffscreenCameraId: not supported", cam);
			}
		}
		mask = -1;
		return -1;
	}

	/// <summary>
	/// Rebinds the camera at the symbol's cell without touching its animation; with
	/// allowNullCamera, a cell whose camera was never created is skipped without a warning.
	/// </summary>
	public void UpdateReelSymbol(ReelSymbol reelSymbol, bool allowNullCamera = false) {
		int visibleId = GetVisibleId(reelSymbol._SymbolVisibleId);
		int id = _symbolPositionToCameraId[reelSymbol._ReelId, visibleId];
		CameraEntry cam = _cameras[id];
		if (cam != null) {
			cam._reelSymbol = reelSymbol;
		} else if (!allowNullCamera) {
			FC.Debug.LogWarning("OffscreenCameras.UpdateReelSymbol: out of range! symbol=" + reelSymbol._ReelId + "," + visibleId + ", maskId=" + reelSymbol._UniqueMaskId, reelSymbol);
		}
	}

	/// <summary>
	/// Clamps into 0.._maxSymbolsPerReel-1: with 4 rows, -1 becomes 0 and 6 becomes 3, so rows
	/// outside the window share an edge cell's camera.
	/// </summary>
	private int GetVisibleId(int visibleId) {
		if (visibleId < 0) {
			visibleId = 0;
		} else if (visibleId >= _maxSymbolsPerReel) {
			visibleId = _maxSymbolsPerReel - 1;
		}
		return visibleId;
	}

	private Color _paylineColor {
		get {
			if (_slotMachine._themeConfig._useCustomPaylinesColor) {
				return _slotMachine._themeConfig._customPaylinesColor;
			} else {
				return Color.white;
			}
		}
	}

	/// <summary>
	/// Readies the cell's camera, finds or builds the animation copy, then sets the camera's depth
	/// and position from the real symbol.
	/// </summary>
	public void PlayAnimation(ReelSymbol reelSymbol, AnimationSource source = AnimationSource.Normal,
		PaylineController.PaylineAnimationState state = null, SymbolAnimation customAnim = null, bool disableOnSpinStart = true,
		bool useSecondaryCamera = false) {
		if (_slotMachine == null) {
			_slotMachine = SlotMachine.instance;
		}
		CameraEntry cameraEntry = null;

		int visibleId = GetVisibleId(reelSymbol._SymbolVisibleId);

		int id = _symbolPositionToCameraId[reelSymbol._ReelId, visibleId];
		cameraEntry = _cameras[id];
		// An entry whose transform was destroyed is dropped here and rebuilt just below.
		if (cameraEntry != null && cameraEntry._t == null) {
			FC.Debug.LogWarning("OffscreenCameras.PlayAnimation: camera " + id + " is messed up! null transform!");
			cameraEntry = null;
			_cameras[id] = null;
		}
		if (cameraEntry == null) {
			tk2dCamera cam = Instantiate(_cameraPrefab);
			cameraEntry = new CameraEntry();
			_cameras[id] = cameraEntry;
			cameraEntry._camera = cam;
			cameraEntry._unityCamera = cam.GetComponent<Camera>();
			_defaultDepth = cameraEntry._unityCamera.depth;
			cameraEntry._symbolPos = reelSymbol._VisibleSymbolPosition;
			cameraEntry._t = cam.transform;
			cameraEntry._t.parent = _camerasRoot;
			cameraEntry._camera.ZoomFactor = CameraLocator.instance._zoomFactor;
		} else {
			EnableCamera(cameraEntry);
		}
		cameraEntry._reelSymbol = reelSymbol;
		cameraEntry._disableOnSpinStart = disableOnSpinStart;

		// Ignored when no secondary prefab is assigned.
		if (useSecondaryCamera && _secondaryCameraPrefab != null) {
			if (cameraEntry._secondaryCamera == null) {
				tk2dCamera cam = Instantiate(_secondaryCameraPrefab);
				cam.transform.SetParent(cameraEntry._t, false);
				cam.ZoomFactor = CameraLocator.instance._zoomFactor;
				cameraEntry._secondaryCamera = cam.gameObject;
			} else {
				cameraEntry._secondaryCamera.SetActive(true);
			}
		}

		SymbolEntry entry = null;
		// Reuse needs the same symbol value, source and secondary flag, a compatible height (both
		// at most 1, or equal and above 1), the same custom size id, and a clean entry.
		foreach (SymbolEntry e in _animations) {
						if (e._symbolValue == reelSymbol._SymbolValue && e._source == source && e._useSecondaryCamera == useSecondaryCamera) {
								if (reelSymbol._TallSymbolHeight <= 1 && e._tallSymbolHeight <= 1
									|| reelSymbol._TallSymbolHeight > 1 && e._tallSymbolHeight == reelSymbol._TallSymbolHeight) {
										if (reelSymbol._CustomSizedSymbolId == e._customSizedSymbolId && !e._isDirty) {
												entry = e;
												break;
										}
								}
						}
		}

		if (entry == null) { // doesn't exist
			SymbolAnimation anim = null;
			if (customAnim == null) {
								switch (source) {
									case AnimationSource.Normal: // payline/scatter/wild info
									case AnimationSource.Special:
									case AnimationSource.Small:
									case AnimationSource.Special2:
											anim = reelSymbol._SpriteData.GetAnimationPrefab(-1);
											break;
									case AnimationSource.Expanding: // features: expanding symbol(s)
											anim = reelSymbol._SpriteData._expandingSymbolAnimation;
											break;
								}
			} else {
				anim = customAnim;
			}
			if (anim == null) {
				FC.Debug.LogError("No animation associated with symbol: " + reelSymbol._SymbolValue);
				return;
			}

			// The height-indexed table wins over anim, including a custom one: height 3 picks
			// index 2, and an index past the table keeps anim.
			if (reelSymbol._TallSymbolHeight > 0
				&& reelSymbol._SpriteData._dynamicHeightTallSymbols != null
				&& reelSymbol._SpriteData._dynamicHeightTallSymbols.Length > 0) {
				// the assigned prefab is a 2x tall symbol,
				// try to lookup the prefab of the size we want
				int symbolHeightIndex = reelSymbol._TallSymbolHeight - 1;
				if (symbolHeightIndex < reelSymbol._SpriteData._dynamicHeightTallSymbols.Length) {
					anim = reelSymbol._SpriteData._dynamicHeightTallSymbols[symbolHeightIndex];
				}
			}
			SymbolAnimation animCopy = Instantiate(anim);
			animCopy._t.parent = _animationsRoot;

			// Only a custom animation kept as-is gets its layer changed here, since a table lookup
			// makes anim differ from customAnim.
			if (anim == customAnim) {
				animCopy.gameObject.layer = LayerMask.NameToLayer(Layers.offScreenSymbols);

				// the custom animation and all its children render on the offscreen symbols layer
				foreach (Transform childT in animCopy.gameObject.GetComponentsInChildren<Transform>(true)) {
					childT.gameObject.layer = animCopy.gameObject.layer;
				}
			}

			SkeletonRenderer[] skels = animCopy.GetComponentsInChildren<SkeletonRenderer>(true);
			foreach (SkeletonRenderer sk in skels) {
				// Masked skeletons are switched to run their masked-object render callback.
				if (sk.useMaskMaterial) {
					sk.runOnRenderMaskedObjectCallback = true;
				}
			}

			FrameAnimation frame = null;
			// A regular frame for symbols with _TallPos -1, the tall frame otherwise and for
			// Expanding, none when the theme frames on the symbol itself; Hi_Scatter never gets
			// one.
			FrameAnimation framePrefab = reelSymbol._TallPos == -1 ?
				_slotMachine._themeConfig._fxSymbolFramePrefab : _slotMachine._themeConfig._fxTallSymbolFramePrefab;
			if (source == AnimationSource.Expanding) {
				framePrefab = _slotMachine._themeConfig._fxTallSymbolFramePrefab;
			}
			if (_slotMachine._themeConfig._handleFrameOnSymbol) {
				framePrefab = null;
			}
			if (framePrefab != null && reelSymbol._SymbolValue != SymbolValue.Hi_Scatter) {
				frame = Instantiate(framePrefab);
				frame.transform.parent = animCopy._t;
				frame.transform.localPosition = new Vector3(0, 0, -150);
				frame.transform.localScale = Vector3.one;

				// The frame is tinted with the theme's payline colour, or white.
				ColorableObject rend = frame.GetComponent<ColorableObject>();
				if (rend != null) {
					rend._color = _paylineColor;
				}
			}

			SymbolPos freePos = null;
			// Takes the first free slot; its holder is made once, then re-parented and rescaled to
			// match the real reels holder on every claim.
			foreach (var symbolPos in _positions) {
				if (!symbolPos._busy) {
					symbolPos._busy = true;
					freePos = symbolPos;
					if (symbolPos._reelsHolderT == null) {
						GameObject holder = new GameObject();
						symbolPos._reelsHolderT = holder.transform;
					}
					symbolPos._reelsHolderT.parent = _animationsRoot;
					symbolPos._reelsHolderT.localScale = _slotMachine._reelsHolder.localScale;
					symbolPos._reelsHolderT.localPosition = symbolPos._pos.localPosition;
					break;
				}
			}
			// Each new entry claims a slot that is freed only on clean, so more than 60 new
			// entries between cleans end here.
			if (freePos == null) {
				throw new Exception("Error: out of _positions!");
			}

			// represent a certain symbol animation in a fake environment: the reels holder
			// which mimics the position and scale of the actual reels holder;
			// this reels holder is always relative to the OffscreenAnimations holder;
			animCopy._t.parent = freePos._reelsHolderT;

			// correctly position the anim within the fake
			animCopy._t.localPosition = Vector3.zero;
			animCopy._t.localScale = Vector3.one;

						// Special, Special2 and Small call their own play methods; every other
						// source plays normally with the payline state.
						switch (source) {
							case AnimationSource.Special:
									animCopy.PlaySpecialAnimation1(reelSymbol, state);
									break;
							case AnimationSource.Special2:
									animCopy.PlaySpecialAnimation2(reelSymbol, state, reelSymbol._ReelId);
									break;
							case AnimationSource.Small:
									FC.Debug.LogError("small", reelSymbol);
									animCopy.PlaySmallAnim();
									break;
							default:
									animCopy.Play(reelSymbol, state);
									break;
						}

			entry = new SymbolEntry();
			entry._symbolValue = reelSymbol._SymbolValue;
			entry._animation = animCopy;
			entry._frameAnimation = frame;
			entry._source = source;
			entry._customSizedSymbolId = reelSymbol._CustomSizedSymbolId;
			entry._useSecondaryCamera = useSecondaryCamera;
			// Non-positive heights leave the field at 0 for the match above.
			if (reelSymbol._TallSymbolHeight > 0) {
				entry._tallSymbolHeight = reelSymbol._TallSymbolHeight;
			}

			_animations.Add(entry);
		} else {
					// Reused entry: reactivate it, then decide whether to replay.
					entry._animation.gameObject.SetActive(true);

					// Without a state it always replays; an animation that doesn't rewind each
					// pulse replays only on pulse 0 and otherwise keeps running.
					bool doAnim = true;
					if (!entry._animation._rewindOnEachPulse
						&& state != null) {
							if (state._pulseNumber == 0) {
									doAnim = true;
							} else {
									doAnim = false;
							}
					}

					// Cached Special and Special2 entries are only reactivated, never replayed.
					if (doAnim && source != AnimationSource.Special && source != AnimationSource.Special2) {
							// stand in itself doesn't have a state, so in this case play animation
							entry._animation.Rewind();
							entry._animation.Play(reelSymbol, state);
					}
					if (entry._frameAnimation != null) {
					entry._frameAnimation.Restart();
				}
		}
		// Also updated for reused entries, so the latest call decides whether spin start hides
		// this animation.
		entry._disableOnSpinStart = disableOnSpinStart;

		ReelsConfig.Reel reel = _slotMachine._model._reelsConfig._Reels[reelSymbol._ReelId];

		if (reelSymbol._AttachedTallSymbol != null) {
			// Reels camera only if the tall symbol's span fits the window: visible id 2, height 3,
			// tall pos 0 gives rows 0..2, inside a 3-row reel; tall pos 1 gives 1..3, so it uses
			// Symbols.
			int downXRow = reelSymbol._SymbolVisibleId - (reelSymbol._TallSymbolHeight - 1) + reelSymbol._TallPos;

			int upXRow = reelSymbol._SymbolVisibleId + reelSymbol._TallPos;
			if (downXRow >= 0 && upXRow < reel._NumSymbolsVisible) {
				entry._animation._usedCamera = SymbolAnimation.UsedCamera.Reels;
			} else {
				entry._animation._usedCamera = SymbolAnimation.UsedCamera.Symbols;
			}
		} else {
			entry._animation._usedCamera = SymbolAnimation.UsedCamera.Reels;
		}

		// Example: Reels path, sprite offset 0, symbol id 7 gives depth 3.5 + 0 + 0.07 = 3.57.
		float depthOffset = 0.01f * reelSymbol._SymbolId;
		// set depth for camera
		cameraEntry._unityCamera.depth = (entry._animation._usedCamera == SymbolAnimation.UsedCamera.Reels ?
			_REELS_CAMERA_DEPTH + reelSymbol._SpriteData._offscreenCameraDepthOffset :
			_SYMBOLS_CAMERA_DEPTH + reelSymbol._SpriteData._offscreenCameraDepthOffset)
		 + depthOffset;

		// set symbol position
		Transform symbolT;
		// Small sources and non-tall symbols anchor on the symbol root; tall ones anchor on the
		// attached tall symbol.
		if (reelSymbol._AttachedTallSymbol == null || source == AnimationSource.Small) {
			symbolT = reelSymbol._SymbolRoot;
		} else {
			symbolT = reelSymbol._AttachedTallSymbol.transform;
		}
		Vector3 offset = new Vector3(-symbolT.position.x, -symbolT.position.y, 0);
		Transform midSymbol = null;
		if (source == AnimationSource.Expanding) {
			// with expanding symbols we need the middle symbol to get the Y offset
			// and the middle symbol of the aggregated symbol to get the X offset
			// in theory it would be better if we could determine the middle symbol between
			// multiple aggregated symbols with odd counts e.g. 3 symbols: the middle
			// symbol would be the symbol in the middle of the middle symbol. since such
			// a configuration is currently not available, we go with a simpler approach
			// in which we just work with the middle of the middle symbol
			midSymbol = ReelManagerView.instance.GetSymbols(reelSymbol._ReelId, false)[reel._NumSymbolsVisible / 2]._SymbolRoot;
			offset = new Vector3(-reelSymbol._SymbolRoot.position.x, -midSymbol.position.y, 0);
		}
		// The camera sits at the copy's position, shifted by the anchor's negated position, a
		// fixed z offset and _camOffset.
		cameraEntry._t.position = entry._animation.transform.position + new Vector3(0, 0, -1750) + offset + _camOffset;

		OffScreenCameraUpdatePosition upd = cameraEntry._t.GetComponent<OffScreenCameraUpdatePosition>();
		// The follow component is added only when the reels holder animates and this animation
		// ends at spin start; otherwise any existing one is removed.
		if (SlotMachine.instance._themeConfig._reelsHolderAnimates && disableOnSpinStart) {
			if (upd == null) {
				upd = cameraEntry._t.gameObject.AddComponent<OffScreenCameraUpdatePosition>();
			}
			upd._offScreenSymbol = entry._animation.transform.position;
			upd._cameraOffset = _camOffset;
			upd._midSymbol = midSymbol;
			upd._symbol = symbolT;
		} else if (upd != null) {
			Destroy(upd);
		}
	}

	/// <summary>
	/// Lists only entries whose animation object is itself active.
	/// </summary>
	public List<Transform> GetActiveAnimationTransforms() {
		List<Transform> list = new List<Transform>();
		for (int i = 0, count = _animations.Count; i < count; ++i) {
			if (_animations[i]._animation.gameObject.activeSelf) {
				list.Add(_animations[i]._animation._t);
			}
		}
		return list;
	}

	/// <summary>
	/// Hides the cell's cameras but leaves its animation running.
	/// </summary>
	public void PauseAnimation(SymbolPosition symbolPos, bool resetDisableOnSpinStart = true) {
		int visibleId = GetVisibleId(symbolPos._position);
		int id = _symbolPositionToCameraId[symbolPos._reel, visibleId];
		CameraEntry c = _cameras[id];
		if (c != null) {
			DisableCamera(c);
			if (resetDisableOnSpinStart) {
				c._disableOnSpinStart = true;
			}
			FCUtils.SafeSetStatus(c._secondaryCamera, false);
		}
	}

	private void EnableCamera(CameraEntry cam) {
		if (cam != null && cam._camera != null) {
			cam._camera.gameObject.SetActive(true);
		}
	}

	private void DisableCamera(CameraEntry cam) {
		if (cam != null && cam._camera != null) {
			cam._camera.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides only cameras and animations flagged for spin start; frames of hidden animations are
	/// stopped too.
	/// </summary>
	public void ResetForSpin() {
			foreach (var child in _cameras) {
					if (child != null && child._disableOnSpinStart) {
							if (child._camera != null && child._camera.gameObject != null) {
									DisableCamera(child);
									FCUtils.SafeSetStatus(child._secondaryCamera, false);
							}
					}
			}
			foreach (var child in _animations) {
					if (child._disableOnSpinStart) {
							if (child._frameAnimation != null) {
									child._frameAnimation.Stop();
							}
							FCUtils.SafeSetStatus(child._animation, false);
					}
			}
	}

	/// <summary>
	/// When pred is given it alone decides and value is ignored; matches are also flagged so later
	/// spins keep them hidden.
	/// </summary>
	public void DisableSpecificAnimation(SymbolValue value, Func<SymbolEntry, bool> pred = null) {
		foreach (SymbolEntry entry in _animations) {
			bool cond = false;
			if (pred != null) {
				cond = pred(entry);
			} else {
				cond = entry._symbolValue == value;
			}
			if (cond) {
				entry._disableOnSpinStart = true;
				FCUtils.SafeSetStatus(entry._animation, false);
			}
		}
	}

	/// <summary>
	/// Destroys every copy and camera and frees all slots; InitForTheme must run before the next
	/// PlayAnimation.
	/// </summary>
	public void CleanAnimationsAndCameras() {
		for (int i = 0, count = _animations.Count; i < count; ++i) {
			SymbolEntry entry = _animations[i];
							Destroy(entry._animation.gameObject);
		}
		_animations.Clear();
		for (int i = 0, count = _positions.Count; i < count; ++i) {
			SymbolPos symbolPos = _positions[i];
			symbolPos._busy = false;
		}

		if (_cameras != null) {
			for (int i = 0, count = _cameras.Length; i < count; ++i) {
				CameraEntry cameraEntry = _cameras[i];
				if (cameraEntry != null && cameraEntry._camera != null) {
					Destroy(cameraEntry._camera.gameObject);
				}
			}
		}
		_cameras = null;
		_symbolPositionToCameraId = null;
	}

	/// <summary>
	/// Reads the reel layout and rebuilds the cell-to-camera table.
	/// </summary>
	public void InitForTheme(SlotMachineThemeConfig config) {
		ReelsConfig.Reel[] reels = config._reelsConfig._Reels;
		_numReels = config._reelsConfig._NumReels;
		_maxSymbolsPerReel = config._reelsConfig._MaxSymbolsPerReel;

		int numCameras = 0;
		// Each visible cell gets its own sequential camera id, reel by reel. For example, reels
		// showing 3, 4 and 3 symbols use ids 0-2, 3-6 and 7-9. Map cells past a reel's visible
		// count share its last cell's camera, as GetVisibleId's clamp means.
		_symbolPositionToCameraId = new int[_numReels, _maxSymbolsPerReel];
		for (int reelId = 0; reelId < _numReels; reelId++) {
			ReelsConfig.Reel r = reels[reelId];
			for (int i = 0, count = r._NumSymbolsVisible; i < count; i++) {
				_symbolPositionToCameraId[reelId, i] = numCameras;
					numCameras++;
			}
			for (int i = r._NumSymbolsVisible; i < _maxSymbolsPerReel; i++) {
				_symbolPositionToCameraId[reelId, i] = numCameras - 1;
			}
		}

			// One slot per visible cell; reels showing 3, 4 and 3 symbols need 10.
			_cameras = new CameraEntry[numCameras];
	}

	/// <summary>
	/// Returns the live list, so callers see and affect the cache directly.
	/// </summary>
	public List<SymbolEntry> GetAnimations() {
		return _animations;
	}
}
