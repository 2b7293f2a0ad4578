using System.Collections.Generic;

/// <summary>
/// The blocks of one spin, per reel, with the block each reel is at and the random cut times the
/// reels share.
/// </summary>
public class ReelSpinInfoContainer
{
    public List<ReelSpinInfo>[] _reels;
    public int[] _current;

    /// <summary>
    /// Distance the reel has moved in its current block.
    /// </summary>
    public float[] _moved;

    public List<RandomCutInfo> _randomCutInfos;

    public ReelSpinInfoContainer(int numReels)
    {
        _reels = new List<ReelSpinInfo>[numReels];
        _current = new int[numReels];
        _moved = new float[numReels];
        for (int i = 0; i < numReels; i++)
        {
            _reels[i] = new List<ReelSpinInfo>();
        }
    }
}
