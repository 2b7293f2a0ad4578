/*
 * Tallies bonus credits and bonus points for each spin and drives the fake social party while
 * idle. After results are built, OnPostProcessSpinResults collects credit symbols on winning
 * paylines and point symbols on the board. It writes the bet-scaled credits, the point count and
 * the symbol positions into the spin summary. At end of spin those credits are added to a
 * persisted total. Party rewards become a weighted random banana amount for
 * _onGiveIdleSocialPoints listeners, and Update polls the party model, which can schedule an idle
 * bonus game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One value and its relative weight, fed into the shuffle bag that picks social banana amounts.
/// </summary>
[Serializable]
public class IntWeightPair {
    public int _integerValue;
    public int _weight;
}

public sealed class CustomBonusPoints : CustomMechanics {
    public const string POINTS_KEY = "SMB_BONUS_POINTS";
    /// <summary>
    /// CREDITS_KEY names both the spin summary entry and the persisted store entry.
    /// </summary>
    public const string CREDITS_KEY = "SMB_BONUS_CREDITS";
    public const string POINTS_SYMBOLS = "SMB_BONUS_POINTS_S";

    [HideInInspector] public List<SymbolValue> _bonusCreditSymbols = new List<SymbolValue>();
    public List<SymbolValue> _bonusPointsSymbols = new List<SymbolValue>();
    /// <summary>
    /// Indexed by the reel of each counted symbol, so the list needs an entry for every reel that
    /// can hold a credit symbol.
    /// </summary>
    public List<float> _pointsPerSymbol = new List<float>(); //multiply by which symbol number is landed on. Eg 0.15x
    public IntWeightPair[] _weightPerSocialBananaAmount; //the relation between banana amount and their weights 
    public bool _countSubstitutions = true;
    /// <summary>
    /// Reads and writes go straight through the persisted key-value collection, with 0 when no
    /// value is stored.
    /// </summary>
    public double _credits {
        get { return DataPersister.instance._data.genericKeyValueCollection.GetDoubleOrDefault(CREDITS_KEY, 0d); }
        private set { DataPersister.instance._data.genericKeyValueCollection.SafeSet(CREDITS_KEY, value); }
    }
    /// <summary>
    /// Point symbols counted on the last board, stopped at the _MaxPointsToGive limit.
    /// </summary>
    public int _lastPoints { get; private set; }
    public event Action<int, int> _onGiveIdleSocialPoints;
    /// <summary>
    /// Update and OnPostProcessSpinResults call these two events directly, so a listener must be
    /// attached before those run.
    /// </summary>
    public event Func<bool> _checkIfBonusIsReady;
    public event Func<int> _MaxPointsToGive;
    URandom.ShuffleBagCollection<int> _socialBananaWeights;
    /// <summary>
    /// Time.time after which idle reward checks run; float.MaxValue switches them off.
    /// </summary>
    float _idleTime;

    protected override void Init() {
        _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
        _model.OnEndOfSpin += OnModelEndOfSpin;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
        SlotMachine.instance.OnEndOfSpinSequenceDone += OnEndOfSpinSequenceDone;
        SlotMachine.instance.OnSpinStart += OnSpinStart;
        // The party instance may not exist yet, so registration waits for it in a coroutine.
        StartCoroutine(RegisterFakeSocialSlotsPartyModel());
        _idleTime = Time.time + 3f;
        //init weighted points chance
        _socialBananaWeights = new URandom.ShuffleBagCollection<int>(_brain._rnd._rand);
        for(int i = 0, n = _weightPerSocialBananaAmount.Length; i < n; i++)
            _socialBananaWeights.Add(_weightPerSocialBananaAmount[i]._integerValue, _weightPerSocialBananaAmount[i]._weight);
    }
    
    public override void Unload() {
        _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
        _model.OnEndOfSpin -= OnModelEndOfSpin;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
        SlotMachine.instance.OnEndOfSpinSequenceDone -= OnEndOfSpinSequenceDone;
        SlotMachine.instance.OnSpinStart -= OnSpinStart;
        if(FakeSocialSlotsParty._instance != null && FakeSocialSlotsParty._instance._model != null) {
            FakeSocialSlotsParty._instance._model.OnPlayerGiveReward -= OnSocialReward;
            MiniGameBase._OnMinigameDestroyed -= FakeSocialSlotsParty._instance._model.ResetRewardTimes;
        }
    }

    IEnumerator RegisterFakeSocialSlotsPartyModel() {
        while (FakeSocialSlotsParty._instance == null || FakeSocialSlotsParty._instance._model == null) yield return null;
        FakeSocialSlotsParty._instance._model.OnPlayerGiveReward += OnSocialReward; //a call of OnPlayerGiveReward from Model is our signal
        MiniGameBase._OnMinigameDestroyed += FakeSocialSlotsParty._instance._model.ResetRewardTimes;
    }
    
    void OnSocialReward(int playerIdx) {
        //instead of direct call, random call
        var randomPoints = _socialBananaWeights.Next();
        _onGiveIdleSocialPoints(playerIdx, randomPoints);
    }

    void OnSpinStart() {
        if (FakeSocialSlotsParty._instance != null && FakeSocialSlotsParty._instance._model != null)
            FakeSocialSlotsParty._instance._model.CheckForRewards();
    }
    
    void OnEndOfSpinSequenceDone() {
        // Idle checks resume 3 seconds after the spin sequence ends.
        _idleTime = Time.time + 3f; //for rewarding points in idle because wins fill progress
    }

    public void ResetBonusCredits() {
        _credits = 0;
    }

    void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons) {
        buttons.Add(debug.AddButton("Social Bonus Points", () => {
            FakeSocialSlotsParty._instance._model.ForceReward();
            DebugButtonsHandler.Hide();
        }));
    }
    
    public void GiveDebugCredits(float amt) {
        _credits += amt;
    }

    void OnModelEndOfSpin() {
        // Idle checks stay off from end of spin until the spin sequence finishes.
        _idleTime = float.MaxValue;
        double credits;
        // Adds to the persisted total only when post-processing stored credits for this spin.
        if (_model._currentSpinResultSummary.TryGetMechanicData(CREDITS_KEY, out credits)) _credits += credits;
    }

    void OnPostProcessSpinResults(List<PaylineResult> paylines, SpinResultSummary summary, SymbolSpriteData[][] board) {
        var creditsToGive = 0d;
        Dictionary<int, CustomBonusProgressSymbol> pointsSymbols = null;
        for (int i = 0; i < paylines.Count; i++) {
            var pr = paylines[i];
            // Each board position counts once, keyed by its unique int, even when it sits on
            // several paylines. For example, one credit symbol on reel 2 shared by two paylines
            // adds _pointsPerSymbol[2] once.
            if (_bonusCreditSymbols.Contains(pr._symbol)) {
                for (int j = 0; j < pr._count; j++) {
                    var reel = pr._reelPositions[j];
                    var pos = pr._symbolPositions[j];
                    var uPos = SymbolPosition.GetUniqueIntBoardPosition(reel, pos);
                    // When true, substituted positions count too. When false, a position counts
                    // only if the payline data exists and reports no substitution there.
                    if (_countSubstitutions) {
                        if (pointsSymbols == null) pointsSymbols = new Dictionary<int, CustomBonusProgressSymbol>();
                        if (!pointsSymbols.ContainsKey(uPos)) {
                            pointsSymbols.Add(uPos, new CustomBonusProgressSymbol {
                                _position = new SymbolPosition(reel, pos),
                                _type = CustomBonusProgressSymbolType.BonusCredits
                            });
                            creditsToGive += _pointsPerSymbol[reel];
                        }
                    } else {
                        if (pr._processPaylineData != null && !pr._processPaylineData.HasSymbolSubstitution(pr._symbol, new SymbolPosition(reel, pr._symbolPositions[j]))) {
                            if (pointsSymbols == null) pointsSymbols = new Dictionary<int, CustomBonusProgressSymbol>();
                            if (!pointsSymbols.ContainsKey(uPos)) {
                                pointsSymbols.Add(uPos, new CustomBonusProgressSymbol {
                                    _position = new SymbolPosition(reel, pos),
                                    _type = CustomBonusProgressSymbolType.BonusCredits
                                });
                                creditsToGive += _pointsPerSymbol[reel];
                            }
                        }
                    }
                }
            }
        }

        // The second pass walks the board reel by reel and counts point symbols until the limit is
        // reached.
        _lastPoints = 0;
        var pointsCounted = false;
        for (int i = 0, n = board.Length; i < n && !pointsCounted; i++) {
            for (int j = 0, m = board[i].Length; j < m; j++) {
                if (_bonusPointsSymbols.Contains(board[i][j]._symbolValue)) {
                    if (pointsSymbols == null) pointsSymbols = new Dictionary<int, CustomBonusProgressSymbol>();
                    var uPos = SymbolPosition.GetUniqueIntBoardPosition(i, j);
                    if(!pointsSymbols.ContainsKey(uPos)) {
                        pointsSymbols.Add(uPos, new CustomBonusProgressSymbol {
                            _position = new SymbolPosition(i, j),
                            _type = CustomBonusProgressSymbolType.BonusPoints
                        });
                    }
                    _lastPoints++; //if total banana counter is > max points then just don't add them to the dictionary "pointsSymbols"; placed here to ensure timespan for coming social bananas is not altered
                    if (!SlotMachine.instance._simulatorSkipLogs) ZENLANIX.Debug.Log($"CBP: _MaxPointsToGive={_MaxPointsToGive.Invoke()}, _lastPoints={_lastPoints}");
                    // With a limit of 3, the third symbol is recorded and counted first, then the
                    // inner loop breaks and pointsCounted ends the outer loop.
                    if (_lastPoints >= _MaxPointsToGive.Invoke()) {
                        pointsCounted = true;
                        break;
                    }
                }
            }
        }

        // Nothing is written in reel edit mode or when no symbol was found. Credits are scaled by
        // the last bet: two symbols at 0.15 on a bet of 100 give 30.
        if (!_model._inReelEditMode && pointsSymbols != null) {
            if (creditsToGive > 0f) {
                creditsToGive *= _model._lastBetAmount;
                summary.SetMechanicData(CREDITS_KEY, creditsToGive);
            }
            if(_lastPoints > 0)
                summary.SetMechanicData(POINTS_KEY, _lastPoints);
            summary.SetMechanicData(POINTS_SYMBOLS, pointsSymbols);
        }
    }

    void Update() {
        if (FakeSocialSlotsParty._instance != null && FakeSocialSlotsParty._instance._model != null) {
            // Idle rewards, party changes and banners run only when no window is shown and the
            // manager isn't blocked.
            if (!WindowManager.instance.IsShowingWindow() && !WindowManager.instance.IsBlocked()) {
                if (Time.time >= _idleTime) {
                    FakeSocialSlotsParty._instance._model.CheckForRewards();
                    // The bonus-ready check runs only on every 30th frame, and the idle bonus game
                    // is scheduled with a delay of 4.
                    if(Time.frameCount%30 == 0 && _checkIfBonusIsReady()) {
                        HelperMethods.CallAfterDelay(() => {
                            FakeSocialSlotsParty._instance.StartBonusGameWhileIdleImmediately();
                        }, 4);
                    }
                }
                FakeSocialSlotsParty._instance._model.CheckForPartyLeaveJoin();
                FakeSocialSlotsParty._instance.ProcessBannerQueue();
            } else if (SlotMachine.instance._state != SlotMachine.State.Spinning) {
                FakeSocialSlotsParty._instance._model.AddTimeToPlayerTimers(Time.deltaTime);
            }
        }
    }
}
