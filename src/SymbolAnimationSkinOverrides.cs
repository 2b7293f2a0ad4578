using System;
using UnityEngine;

/// <summary>
/// The skins a theme dresses its symbols in: per symbol (and tag), the name of the skin its art
/// shows. The theme's machine holds one while it is loaded.
/// </summary>
public class SymbolAnimationSkinOverrides : MonoBehaviour
{
	public static SymbolAnimationSkinOverrides instance;

	[Serializable]
	public class SkinSettings
	{
		public SymbolValue _symbol;
		public string _tag = string.Empty;
		public string _name;
	}

	public SkinSettings[] _skins = new SkinSettings[0];

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// The skin set for the symbol under the tag (no tag: the untagged one); null when it has none.
	/// </summary>
	public SkinSettings GetSkin(SymbolValue val, string tag)
	{
		tag = tag ?? string.Empty;
		for (int i = 0; i < _skins.Length; i++)
		{
			if (_skins[i]._symbol == val && (_skins[i]._tag ?? string.Empty) == tag)
			{
				return _skins[i];
			}
		}
		return null;
	}
}
