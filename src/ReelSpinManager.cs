using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks how the reels spin and stop for a spin: the loaded theme's sequences, suspense and
/// conditions. Brain makes the one instance from the prefab in scene 1. Each frame it moves every
/// spinning reel through the blocks of its sequence, cuts it so that it lands on the final board,
/// and reports when the last reel has landed.
/// </summary>
public class ReelSpinManager : MonoBehaviour
{
    /// <summary>
    /// The clips of a reel sound, one picked when it plays.
    /// </summary>
    [Serializable]
    public class ReelSound
    {
        public ReelSpinSFX _sfx;
        public List<FCSoundClip> _clips = new List<FCSoundClip>();
    }

    public static ReelSpinManager instance;

    /// <summary>
    /// A reel starts a block that shows a symbol of its own in place of the reel's special ones.
    /// </summary>
    public event Action<int, SymbolValue> OnPerReelReplacement;

    public ReelSpinList _reelSpinList;

    /// <summary>
    /// The speeds of each movement, unless the theme's reel spin list overrides them.
    /// </summary>
    public ReelSpinMovementConfiguration[] _movementConfigs = new ReelSpinMovementConfiguration[0];

    public ReelSound[] _sounds = new ReelSound[0];

    /// <summary>
    /// The machine's voice.
    /// </summary>
    public ReelSpinAudio _audio;

    ReelSpinSequence _currentSequence;
    ReelSpinInfoContainer _infos;
    Action _onReelsStopped;
    int[] _scatterCount = new int[2];
    float _lastLandingSoundTime;
    int _reelsSpinning;

    public bool _isSpinning
    {
        get { return _reelsSpinning > 0; }
    }

    void Awake()
    {
        instance = this;
        ReelSpinInfo.sfxDict = new Dictionary<ReelSpinSFX, List<FCSoundClip>>();
        foreach (ReelSound sound in _sounds)
        {
            ReelSpinInfo.sfxDict[sound._sfx] = sound._clips;
        }
    }

    /// <summary>
    /// True when the spin meets every condition of the block; reel -1 checks the whole board.
    /// </summary>
    public bool CheckSingleConditionBlock(ReelSpinConditionBlock block, FullSpinData spinData, int[] scatterCount, int reel)
    {
        if (block._symbol != SymbolValue.None)
        {
            int count = 0;
            int lastReel = reel >= 0 ? reel : spinData._board.Length - 1;
            for (int r = 0; r <= lastReel; r++)
            {
                foreach (SymbolSpriteData cell in spinData._board[r])
                {
                    if (cell._symbolValue == block._symbol)
                    {
                        count++;
                    }
                }
            }
            if (count < block._minCount || (block._maxCount >= 0 && count > block._maxCount))
            {
                return false;
            }
        }

        double bet = SlotMachine.instance._model._currentBetAmount;
        double ratio = bet > 0d ? spinData._summary._totalPayout / bet : 0d;
        return ratio >= block._minWinRatio && (block._maxWinRatio <= 0f || ratio <= block._maxWinRatio);
    }

    /// <summary>
    /// The sequence for the spin: the quick stop sequence for a quick stop; one the debug buttons
    /// force; the spin doctor's sequence a server spin names; the free or special spin sequence for
    /// those spins; else one of the generic sequences whose win ratio range holds the spin's, by
    /// their probabilities, played without suspense as often as its share says; else the normal
    /// spin without suspense.
    /// </summary>
    public ReelSpinSequence PickSequence(SlotMachineModel model, bool quickStop)
    {
        ReelSpinList list = _reelSpinList;
        if (quickStop && list._quickStop != null)
        {
            return list._quickStop;
        }
        ReelSpinSequence forced = DebugButtonsHandler.TakeForcedSequence();
        if (forced != null)
        {
            return forced;
        }
        ReelSpinSequence server = model._symbolCollectionManagerModel._serverSpin ? ServerSpinsManager.GetSpinSequence(list) : null;
        if (server != null)
        {
            FC.Debug.Log("ReelSpinManager.PickSequence: the server spin plays its sequence " + server._statsName);
            return server;
        }
        if (model._spinType == SlotMachineModel.SpinType.FreeSpin && list._freeSpinSequence != null)
        {
            return list._freeSpinSequence;
        }
        if (model._spinType == SlotMachineModel.SpinType.Special && list._specialSpinSequence != null)
        {
            return list._specialSpinSequence;
        }

        double winRatio = model._lastBetAmount > 0 ? model._currentSpinResultSummary._totalPayout / model._lastBetAmount : 0d;
        List<ReelSpinSequenceWithProbability> candidates = new List<ReelSpinSequenceWithProbability>();
        float total = 0f;
        foreach (ReelSpinSequenceWithProbability s in list._genericSequences ?? new List<ReelSpinSequenceWithProbability>())
        {
            if (s.minWinRatio <= winRatio && winRatio <= s.maxWinRatio)
            {
                candidates.Add(s);
                total += s.probability;
            }
        }

        System.Random rand = Brain.instance._rnd._rand;
        float pick = (float)rand.NextDouble() * total;
        foreach (ReelSpinSequenceWithProbability s in candidates)
        {
            pick -= s.probability;
            if (pick < 0f)
            {
                return rand.NextDouble() * 100d < s.percentNoSuspense ? list._normalSpinNoSuspense : s.sequence;
            }
        }
        return list._normalSpinNoSuspense;
    }

    /// <summary>
    /// Starts every reel on its blocks of the sequence; onReelsStopped runs when the last lands.
    /// </summary>
    public void StartSpin(ReelSpinSequence sequence, Action onReelsStopped)
    {
        ReelController[] reels = ReelManagerView.instance._reels;
        _currentSequence = sequence;
        _onReelsStopped = onReelsStopped;
        _infos = new ReelSpinInfoContainer(reels.Length);
        _scatterCount = new int[2];
        _lastLandingSoundTime = -1f;

        for (int reel = 0; reel < reels.Length; reel++)
        {
            SingleReelSequence single = sequence._reels[Mathf.Min(reel, sequence._reels.Length - 1)];
            float prevTime = 0f;
            foreach (SingleReelSequence.TimedReelSpinBlock timed in single._blocks)
            {
                ReelSpinInfo info = new ReelSpinInfo(timed, GetConfig(timed._block._movement), timed._block._movement, 0f, prevTime, reel);
                _infos._reels[reel].Add(info);
                if (!info._ignoreTime)
                {
                    prevTime += info._totalTime;
                }
            }
        }
        _reelsSpinning = reels.Length;
    }

    ReelSpinMovementConfiguration GetConfig(ReelSpinMovement movement)
    {
        if (_reelSpinList._movementConfigOverrides != null)
        {
            foreach (ReelSpinMovementConfiguration config in _reelSpinList._movementConfigOverrides)
            {
                if (config._movement == movement)
                {
                    return config;
                }
            }
        }
        return Array.Find(_movementConfigs, c => c._movement == movement);
    }

    /// <summary>
    /// The reels still spinning run the rest of their travel at once, then land as usual.
    /// </summary>
    public void QuickStop()
    {
        for (int reel = 0; _isSpinning && reel < _infos._reels.Length; reel++)
        {
            List<ReelSpinInfo> blocks = _infos._reels[reel];
            for (int i = _infos._current[reel]; i < blocks.Count; i++)
            {
                if (blocks[i].DoesPassSymbols())
                {
                    blocks[i].DoQuickStop();
                }
            }
        }
    }

    void Update()
    {
        if (!_isSpinning)
        {
            return;
        }

        ReelController[] reels = ReelManagerView.instance._reels;
        for (int reel = 0; reel < reels.Length; reel++)
        {
            if (_infos._current[reel] < _infos._reels[reel].Count)
            {
                MoveReel(reel, reels[reel], Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Runs the reel's current block on by the time: its sounds and effects as it starts, the cut
    /// once its cut time has come, the distance it has reached; at its end the next block, or the
    /// reel lands after its last.
    /// </summary>
    void MoveReel(int reelIndex, ReelController reel, float deltaTime)
    {
        List<ReelSpinInfo> blocks = _infos._reels[reelIndex];
        ReelSpinInfo info = blocks[_infos._current[reelIndex]];
        if (!info._started)
        {
            info._started = true;
            _infos._moved[reelIndex] = 0f;
            reel.SetReelVFX(info._vfx);
            if (info._perReelReplacement != SymbolValue.None && OnPerReelReplacement != null)
            {
                OnPerReelReplacement(reelIndex, info._perReelReplacement);
            }
            info.PlaySFX(reelIndex, _reelSpinList, _currentSequence, ref _scatterCount, ref _lastLandingSoundTime);
        }

        if (info._cut && (info._quickStop || info._elapsedTime >= info._cutTime))
        {
            info._cut = false;
            reel.Cut(SymbolsUntilEnd(reelIndex), info._reelPos);
        }

        if (!info._quickStop)
        {
            info._elapsedTime = Mathf.Min(info._elapsedTime + deltaTime, info._totalTime);
            info._elapsedDistance = Distance(info, info._elapsedTime);
        }
        float target = info._elapsedTime >= info._totalTime ? Distance(info, info._totalTime) : info._elapsedDistance;
        reel.Spin(target - _infos._moved[reelIndex]);
        _infos._moved[reelIndex] = target;

        if (info._elapsedTime >= info._totalTime)
        {
            _infos._current[reelIndex]++;
            if (_infos._current[reelIndex] == blocks.Count)
            {
                reel.ReelHasStopped();
                _reelsSpinning--;
                if (_reelsSpinning == 0 && _onReelsStopped != null)
                {
                    _onReelsStopped();
                }
            }
        }
    }

    /// <summary>
    /// How far the block has moved the reel by the time, in symbols. A spin moves at its speed;
    /// the bounces swing out at that speed and come back to where they started.
    /// </summary>
    static float Distance(ReelSpinInfo info, float time)
    {
        if (info.DoesPassSymbols())
        {
            return info._speed * time;
        }
        float swing = info._totalTime > 0f ? info._speed * info._totalTime / (float)Math.PI * Mathf.Sin((float)Math.PI * time / info._totalTime) : 0f;
        switch (info._movement)
        {
            case ReelSpinMovement.BounceStop:
                return swing;
            case ReelSpinMovement.ReverseBounceStop:
            case ReelSpinMovement.BreatheUp:
                return -swing;
            default:
                return 0f;
        }
    }

    /// <summary>
    /// The whole symbols the reel still passes in its current and later blocks.
    /// </summary>
    int SymbolsUntilEnd(int reelIndex)
    {
        List<ReelSpinInfo> blocks = _infos._reels[reelIndex];
        float distance = -_infos._moved[reelIndex];
        for (int i = _infos._current[reelIndex]; i < blocks.Count; i++)
        {
            if (blocks[i].DoesPassSymbols())
            {
                distance += Distance(blocks[i], blocks[i]._totalTime);
            }
        }
        return Mathf.RoundToInt(distance);
    }
}
