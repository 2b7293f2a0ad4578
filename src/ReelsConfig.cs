using System;
using UnityEngine;

/// <summary>
/// The layout of a machine's reels: per reel, the symbols in view and the hidden ones above and
/// below; the prefabs of a reel and of a symbol on it.
/// </summary>
public class ReelsConfig : MonoBehaviour
{
    /// <summary>
    /// The reel layouts a footprint can hold a config for.
    /// </summary>
    public enum ReelsConfiguration
    {
    }

    [Serializable]
    public class Reel
    {
        public int _numSymbolsVisible = 3;
        public int _extraSymbolsTop = 1;
        public int _extraSymbolsBot = 1;

        public int _NumSymbolsVisible
        {
            get { return _numSymbolsVisible; }
        }

        public int _ExtraSymbolsTop
        {
            get { return _extraSymbolsTop; }
        }

        public int _ExtraSymbolsBot
        {
            get { return _extraSymbolsBot; }
        }

        public int _NumTotalSymbols
        {
            get { return _extraSymbolsTop + _numSymbolsVisible + _extraSymbolsBot; }
        }

        /// <summary>
        /// The index of the middle symbol: symbols sit at their index less this, in symbol heights.
        /// </summary>
        public float _CenterOffset
        {
            get { return (_NumTotalSymbols - 1) / 2; }
        }
    }

    public int _NumReels;
    public Reel[] _Reels;
    public Vector3 _ReelsOffset;
    public ReelController _ReelPrefab;
    public ReelSymbol _SymbolPrefab;

    /// <summary>
    /// The most symbols any reel shows.
    /// </summary>
    public int _MaxSymbolsPerReel
    {
        get
        {
            int max = 0;
            foreach (Reel reel in _Reels)
            {
                max = Mathf.Max(max, reel._NumSymbolsVisible);
            }
            return max;
        }
    }
}
