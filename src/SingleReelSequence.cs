using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How one reel spins and stops: its blocks, run one after the other.
/// </summary>
public class SingleReelSequence : ScriptableObject
{
    /// <summary>
    /// A block as this reel runs it, with its own timing, cut, effects and sounds on top of the
    /// block's.
    /// </summary>
    [Serializable]
    public class TimedReelSpinBlock
    {
        public ReelSpinBlock _block;

        /// <summary>
        /// When above 0, the time on the reel's clock at which this block ends; the block then
        /// lasts from where the blocks before it ended up to this time.
        /// </summary>
        public float _time;

        /// <summary>
        /// The block's time does not move the reel's clock on for the blocks after it.
        /// </summary>
        public bool _ignoreTime;

        public bool _cut;
        public float _cutTime;
        public List<ReelSpinVFXConfiguration> _vfx = new List<ReelSpinVFXConfiguration>();
        public ReelSpinSFX[] _sfx = new ReelSpinSFX[0];

        /// <summary>
        /// Reel strip positions the block may land on, one picked at random.
        /// </summary>
        public List<int> _reelPos = new List<int>();

        public SymbolValue _perReelReplacement;

        float _prevTime;

        public void SetPrevTime(float prevTime)
        {
            _prevTime = prevTime;
        }

        public float GetTime()
        {
            return Math.Max(0f, _time - _prevTime);
        }
    }

    public List<TimedReelSpinBlock> _blocks = new List<TimedReelSpinBlock>();
}
