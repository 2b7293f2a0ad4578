/// <summary>
/// A cut time drawn at random and shared by the reels whose blocks name it: the first reel to ask
/// (the master reel) draws it, within the time of its block.
/// </summary>
public class RandomCutInfo
{
    public string _name;
    public int _masterReelId;

    float _maxTime;
    float _cutTime = -1f;

    public RandomCutInfo(string name, ReelSpinInfo info, int reelId)
    {
        _name = name;
        _masterReelId = reelId;
        _maxTime = info._totalTime;
    }

    /// <summary>
    /// True until the cut time has been drawn.
    /// </summary>
    public bool HasMoreCuts()
    {
        return _cutTime < 0f;
    }

    public void SetRandomCutTime()
    {
        _cutTime = (float)Brain.instance._rnd._rand.NextDouble() * _maxTime;
    }

    public float GetCutTime()
    {
        return _cutTime < 0f ? 0f : _cutTime;
    }
}
