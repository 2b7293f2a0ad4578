/*
 * Plays the game end to end with seeded spins to check the themes' custom mechanics. It covers
 * mystery-symbol replacement, per-reel wild multipliers and board darkening, free-spin multiplier
 * draws, whole-type symbol replacement, saved theme data, the higher-bet guide, the forced big win
 * with the admin debug buttons, and forced odds with their bet rule. Each public fact hands a
 * static scenario to NewPlayer.Run, which plays it in the booted game. Scenarios enter a theme
 * through Enter and seed Brain's random source before each spin, so a given seed always yields the
 * same board. Strips maps final-board cells back to the reel strip file, so a test can tell which
 * cells began as the mystery symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class MechanicsTests
    {
        /// <summary>
        /// UI root of the instantiated slot machine; button paths such as Spin and BetUp are
        /// appended to it.
        /// </summary>
        const string Machine = "Cameras/Root/slot-machine(Clone)/UI/";

        /// <summary>
        /// Boots to the lobby and waits up to 10 s until the lobby can be left and tuning data
        /// exists. It then taps the theme's tile, waits up to 5 s for its config and steps two
        /// frames. The caller owns the returned server and disposes it through using.
        /// </summary>
        static GameServer.Server Enter(string theme)
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/" + theme);
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            return server;
        }

        /// <summary>
        /// Seeding the random source before pressing Space makes the spin's board depend only on
        /// seed. The two frame steps come before the wait, so the spin has begun when
        /// IsSpinningOrEndOfSpin is first read.
        /// </summary>
        static void SpinToEnd(int seed)
        {
            Brain.instance._rnd = new UnityRandom(seed);
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
        }

        /// <summary>The strip symbol under each cell of the final board.</summary>
        static SymbolValue[][] Strips(SymbolCollectionManagerModel scmm)
        {
            // The strip file holds one line per reel, with its symbols separated by tabs.
            string[] lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, "data", "mech-reels.txt"));
            return scmm._finalBoard.Select((reel, r) => reel.Select(c => SlotMachineSpinResolverModel.StringToSymbolValue(lines[r].Split('\t')[c._reelStripPosition])).ToArray()).ToArray();
        }

        [Fact]
        public void TaxiSpinsShowTheMysterySymbolsReplacedByTheirWeights() { NewPlayer.Run(typeof(MechanicsTests), nameof(Taxi)); }

        /// <summary>
        /// Four seeded Taxi spins must each show at most one symbol on the strip's mystery cells,
        /// taken from Mid7, Mid6 or Hi_Wild, and every reel view must show the model's board.
        /// </summary>
        static void Taxi()
        {
            using GameServer.Server server = Enter("Taxi");
            SlotMachineModel model = SlotMachine.instance._model;
            // A zero trigger chance keeps CustomAllSymbolTypeReplace from overwriting the board,
            // so the symbols seen on mystery cells come only from the mystery replacement.
            model.GetCustomMechanics<CustomAllSymbolTypeReplace>()._triggerChance = 0f;
            int mysteries = 0;
            for (int seed = 1; seed <= 4; seed++)
            {
                SpinToEnd(seed);
                SymbolCollectionManagerModel scmm = model._symbolCollectionManagerModel;
                SymbolValue[][] strips = Strips(scmm);
                // Gathers the distinct final symbols on every cell whose strip symbol is
                // Hi_Special1. One value means every mystery cell on the board became the same
                // symbol; zero means the board had no mystery cell.
                SymbolValue[] picks = scmm._finalBoard.SelectMany((reel, r) => reel.Where((c, row) => strips[r][row] == SymbolValue.Hi_Special1)).Select(c => c._symbolValue).Distinct().ToArray();
                Assert.True(picks.Length <= 1);
                Assert.All(picks, p => Assert.Contains(p, new[] { SymbolValue.Mid7, SymbolValue.Mid6, SymbolValue.Hi_Wild }));
                mysteries += picks.Length;
                // Each reel's displayed symbols must match the model's final board, in the same
                // order.
                for (int reel = 0; reel < 5; reel++)
                    Assert.Equal(scmm._finalBoard[reel].Select(c => c._symbolValue), ReelManagerView.instance.GetSymbols(reel).Select(s => s._SymbolValue));
            }
            // At least one of the four seeds must land a mystery cell, or the checks above would
            // have tested nothing.
            Assert.True(mysteries > 0);
        }
    
        /// <summary>
        /// Flattens GetSymbols(r, true) over all five reels and casts the symbols to ReelSymbol2D,
        /// so their darkening fields can be read.
        /// </summary>
        static ReelSymbol2D[] ReelSymbols() { return Enumerable.Range(0, 5).SelectMany(r => ReelManagerView.instance.GetSymbols(r, true)).Cast<ReelSymbol2D>().ToArray(); }

        [Fact]
        public void UeSpinsReplacePerReelMultiplyWildWinsAndDarkenTheBoardWhileWinsShow() { NewPlayer.Run(typeof(MechanicsTests), nameof(Ue)); }

        /// <summary>
        /// Plays up to 40 seeded UE spins and stops as soon as both a multiplied win and a darkened
        /// board have been seen.
        /// </summary>
        static void Ue()
        {
            using GameServer.Server server = Enter("UE");
            SlotMachineModel model = SlotMachine.instance._model;
            WildsMultiplier wilds = model.GetCustomMechanics<WildsMultiplier>();
            // Line bet used to rebuild each payout: a current bet of 100 gives 10.
            double lineBet = model._currentBetAmount / 10;
            bool multiplied = false, darkened = false;
            for (int seed = 1; seed <= 40 && !(multiplied && darkened); seed++)
            {
                SpinToEnd(seed);
                SymbolCollectionManagerModel scmm = model._symbolCollectionManagerModel;
                SymbolValue[][] strips = Strips(scmm);
                for (int reel = 0; reel < 5; reel++)
                {
                    // Here mystery cells are grouped per reel, so each reel may show its own pick;
                    // only reels 1 to 3 may show Mid6.
                    SymbolValue[] picks = scmm._finalBoard[reel].Where((c, row) => strips[reel][row] == SymbolValue.Hi_Special1).Select(c => c._symbolValue).Distinct().ToArray();
                    Assert.True(picks.Length <= 1);
                    SymbolValue[] allowed = reel >= 1 && reel <= 3 ? new[] { SymbolValue.Mid4, SymbolValue.Mid5, SymbolValue.Mid7, SymbolValue.Hi_Wild, SymbolValue.Mid6 } : new[] { SymbolValue.Mid4, SymbolValue.Mid5, SymbolValue.Mid7, SymbolValue.Hi_Wild };
                    Assert.All(picks, p => Assert.Contains(p, allowed));
                }

                // Only results with a non-negative payline index are checked as line wins. Every
                // result still counts toward the board state further down.
                foreach (PaylineResult result in model._currentPaylineResults.Where(r => r._paylineIndex >= 0))
                {
                    // The expected multiplier is the product of the multipliers of every wild
                    // standing on one of the payline's first _count cells. A win through an x2 and
                    // an x3 wild gives 6; a win through no wild keeps the Aggregate seed of 1.
                    int product = wilds._wilds.Where(w => Enumerable.Range(0, result._count).Any(i => result._reelPositions[i] == w._position._reel && result._symbolPositions[i] == w._position._position)).Aggregate(1, (m, w) => m * w._multiplier);
                    Assert.Equal(product, result._multiplier);
                    // The payout is the paytable entry for the symbol and count (count 1 at index
                    // 0), times the line bet, times that product.
                    Assert.Equal(Brain.instance._slotMachineSpinResolverModel._paytable[result._symbol][result._count - 1] * lineBet * product, result._payOut);
                    multiplied |= product > 1;
                }

                int[][] state = model.GetCustomMechanics<CustomAnimationsBoardState>()._state;
                // Expected board state has five reels of three rows, where 0 means the cell is in
                // no win.
                int[][] expected = Enumerable.Range(0, 5).Select(r => new int[3]).ToArray();
                foreach (PaylineResult result in model._currentPaylineResults)
                {
                    // A special win symbol with a count of 3 marks every position the result lists
                    // with 2. Any other win marks only its first _count cells with 1, and Math.Max
                    // keeps a 2 that an earlier special win set.
                    bool special = CustomAnimationsBoardState._specialWinSymbols.Contains(result._symbol) && result._count == 3;
                    for (int i = 0; i < (special ? result._reelPositions.Length : result._count); i++)
                        expected[result._reelPositions[i]][result._symbolPositions[i]] = special ? 2 : Math.Max(1, expected[result._reelPositions[i]][result._symbolPositions[i]]);
                }
                Assert.Equal(expected, state);

                // Any result, line win or not, must darken every reel symbol and show its tint.
                // Tapping Spin must clear the darkening at once, before the new spin is waited
                // out.
                if (model._currentPaylineResults.Count > 0)
                {
                    darkened = true;
                    Assert.All(ReelSymbols(), s => Assert.True(s._darkened && s._symbolAnimation._reelTint.activeSelf));
                    Player.Tap(Machine + "Spin");
                    Assert.All(ReelSymbols(), s => Assert.False(s._darkened));
                    Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
                }
                else Assert.DoesNotContain(ReelSymbols(), s => s._darkened);
            }
            // Both cases must have occurred within the 40 seeds.
            Assert.True(multiplied && darkened);
        }
    
        [Fact]
        public void WildMultipliersDrawFromTheFreeSpinWeightsInFreeSpinsWhereWinsPayTheExtraToo() { NewPlayer.Run(typeof(MechanicsTests), nameof(FreeSpinMultipliers)); }

        /// <summary>
        /// Records, at each spin start, the spin type and the current wild multipliers. For free
        /// spins it also records the line results the model holds at that moment, with their
        /// rebuilt payouts. Everything is checked once the free spins are over.
        /// </summary>
        static void FreeSpinMultipliers()
        {
            using GameServer.Server server = Enter("UE");
            SlotMachine machine = SlotMachine.instance;
            SlotMachineModel model = machine._model;
            WildsMultiplier wilds = model.GetCustomMechanics<WildsMultiplier>();
            double lineBet = model._currentBetAmount / 10;
            var drawn = new List<(SlotMachineModel.SpinType type, int[] wilds)>();
            var lines = new List<(int multiplier, double payout, double paid)>();
            // The handler is subscribed before the first spin. Entry 0 is the forced scatter spin,
            // entries 1 to 7 are the free spins, and entry 8 is the paid spin played afterwards.
            machine.OnSpinStart += () =>
            {
                drawn.Add((model._spinType, wilds._wilds.Select(w => w._multiplier).ToArray()));
                if (model._spinType == SlotMachineModel.SpinType.FreeSpin)
                    lines.AddRange(model._currentPaylineResults.Where(r => r._paylineIndex >= 0).Select(r => (r._multiplier, Brain.instance._slotMachineSpinResolverModel._paytable[r._symbol][r._count - 1] * lineBet * r._multiplier, r._payOut)));
            };

            // Scatters win free spins; from then on every spin wins through a wild not drawn x3 (x2 of the paid weights, x5 of the free spins').
            Brain.instance._rnd = new UnityRandom(1);
            // ForceScatters applies to the next board. After the Spin tap, ForceCustom receives a
            // condition: wilds triggered, at least one multiplier other than 3, and no free spins
            // won.
            DebugButtonsHandler.instance.ForceScatters();
            Player.Tap(Machine + "Spin");
            DebugButtonsHandler.instance.ForceCustom(() => wilds._triggered && wilds._wilds.Exists(w => w._multiplier != 3) && model._currentSpinResultSummary._freeSpins == 0, false);
            const string Start = "Cameras/Root/slot-machine(Clone)/Reels/free-spins-intro-fairygrove(Clone)/Background/Start";
            // Waits up to 20 s for the free-spin intro's Start button, then taps it to begin the
            // free spins.
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Start) != null, 20f));
            Player.Tap(Start);
            // Allows up to 120 s for every free spin to play out and the machine to stop. One more
            // paid spin with seed 1 then adds entry 8.
            Assert.True(NewPlayer.RunUntil(() => !model._isFreeSpinningOrWonFreeSpins && !machine.IsSpinningOrEndOfSpin, 120f));
            SpinToEnd(1);

            // All 7 free spins, the last too, draw x5 and pay twice more; the next paid spin draws x2 again.
            Assert.Equal(Enumerable.Repeat(SlotMachineModel.SpinType.FreeSpin, 7), drawn.Skip(1).Take(7).Select(d => d.type));
            Assert.All(drawn.Skip(1).Take(7), d => Assert.Contains(5, d.wilds));
            // Every recorded free-spin line multiplier must be even, and its payout must equal
            // paytable × line bet × multiplier.
            Assert.All(lines, l => Assert.True(l.multiplier % 2 == 0 && l.payout == l.paid));
            Assert.Equal(SlotMachineModel.SpinType.Paid, drawn[8].type);
            Assert.Contains(2, drawn[8].wilds);
        }

        [Fact]
        public void AllMidSymbolsBecomeOneOnlyOnLosingBoardsThatPassTheConditionAndNeverInRespins() { NewPlayer.Run(typeof(MechanicsTests), nameof(AllOfATypeReplaced)); }

        /// <summary>
        /// Generates Taxi boards directly through GenerateFinalBoard, without playing spins, while
        /// the whole-type replacement is always allowed to trigger.
        /// </summary>
        static void AllOfATypeReplaced()
        {
            using GameServer.Server server = Enter("Taxi");
            SlotMachineModel model = SlotMachine.instance._model;
            SymbolCollectionManagerModel scmm = model._symbolCollectionManagerModel;
            CustomAllSymbolTypeReplace fall = model.GetCustomMechanics<CustomAllSymbolTypeReplace>();
            fall._triggerChance = 1f;
            model.GetCustomMechanics<CustomSymbolReplacement>().GenerateNewMysts();
            int fell = 0, kept = 0;
            // The loop stops at the first replaced board. So kept counts only the boards before
            // it, and the final assert needs at least one earlier seed that was left alone.
            for (int seed = 1; seed <= 100 && fell == 0; seed++)
            {
                Brain.instance._rnd = new UnityRandom(seed);
                SymbolSpriteData[][] board = scmm.GenerateFinalBoard(SlotMachineModel.SpinType.Paid);
                SymbolSpriteData[] cells = board.SelectMany(r => r).ToArray();
                // A non-null _currentReplacement after GenerateFinalBoard marks a board on which
                // the replacement happened.
                if (fall._currentReplacement != null)
                {
                    fell++;
                    Assert.Equal(SymbolType.Mid, Symbol.GetSymbolType(fall._currentReplacement._value));
                    // Every Mid cell must now show the replacement, which is itself a Mid symbol.
                    // Every triggered position must hold it, and a replaced board never holds a
                    // scatter.
                    Assert.All(cells.Where(c => Symbol.GetSymbolType(c._symbolValue) == SymbolType.Mid), c => Assert.Equal(fall._currentReplacement._value, c._symbolValue));
                    Assert.All(fall._triggeredPositions, p => Assert.Equal(fall._currentReplacement._value, board[p._reel][p._position]._symbolValue));
                    Assert.DoesNotContain(cells, c => c._symbolValue == SymbolValue.Hi_Scatter);
                }
                else
                {
                    kept++;
                    // A board that kept its symbols must either win or carry a scatter, so
                    // replacement only ever hits losing boards without scatters.
                    Assert.True(model.GetSpinResults(board).Count > 0 || cells.Any(c => c._symbolValue == SymbolValue.Hi_Scatter));
                }
            }
            Assert.True(fell > 0 && kept > 0);

            // With respins active, twenty further seeded boards must never get a replacement.
            model.GetCustomMechanics<CustomRespins>()._active = true;
            for (int seed = 1; seed <= 20; seed++)
            {
                Brain.instance._rnd = new UnityRandom(seed);
                scmm.GenerateFinalBoard(SlotMachineModel.SpinType.Paid);
                Assert.Null(fall._currentReplacement);
            }
        }
    
        [Fact]
        public void TheThemesSavedDataIsKeptAcrossARestart()
        {
            // Both runs share one data directory, so the second boot reads whatever the first one
            // saved.
            string dir = NewPlayer.NewDataDir();
            NewPlayer.Run(typeof(MechanicsTests), nameof(MarkTutorialShownAndQuit), dir);
            NewPlayer.Run(typeof(MechanicsTests), nameof(TutorialStillShown), dir);
        }

        static void MarkTutorialShownAndQuit()
        {
            using GameServer.Server server = Enter("UE");
            UEThemeSaves saves = SlotMachine.instance._model.GetCustomMechanics<UEThemeSaves>();
            // The flag starts false on a fresh data directory; it is set in memory, a spin is
            // played and the game quits.
            Assert.False(saves._data._tutorialShown);
            saves._data._tutorialShown = true;
            SpinToEnd(1);
            Player.Quit();
        }

        static void TutorialStillShown()
        {
            using GameServer.Server server = Enter("UE");
            // In the second run the flag must still read true.
            Assert.True(SlotMachine.instance._model.GetCustomMechanics<UEThemeSaves>()._data._tutorialShown);
        }

        [Fact]
        public void UeShowsTheHigherBetGuideWhileTheBetPanelIsOpenFollowingTheBetUntilASpin() { NewPlayer.Run(typeof(MechanicsTests), nameof(Guide)); }

        static void Guide()
        {
            using GameServer.Server server = Enter("UE");
            // Tap returns whether the path was found. After it, 1 s passes for the panel to open
            // before the guide text is read.
            Assert.True(Player.Tap(Machine + "BetPanel/Open"));
            Player.Run(1f);
            Assert.Equal("10", Player.Find("higher-bet-guide(Clone)/Image/Value").GetComponent<TextBoxProxy>().text);
            // Raising the bet once, with the panel still open, must change the guide's value from
            // 10 to 20.
            Player.Tap(Machine + "BetUp");
            Assert.Equal("20", Player.Find("higher-bet-guide(Clone)/Image/Value").GetComponent<TextBoxProxy>().text);
            SpinToEnd(1);
            // After a spin the guide object no longer exists.
            Assert.Null(Player.Find("higher-bet-guide(Clone)"));
        }

        [Fact]
        public void TaxiForcesABigWinAfterSixPaidSpinsWithoutOneAndItsDebugButtonsTurnTheStreetAndForceASequence() { NewPlayer.Run(typeof(MechanicsTests), nameof(TaxiForcedWinAndDebugButtons)); }

        static void TaxiForcedWinAndDebugButtons()
        {
            using GameServer.Server server = Enter("Taxi");
            SlotMachineModel model = SlotMachine.instance._model;
            // The tuning's forced win: never six paid spins in a row without a big win; the count is saved.
            int since = 0;
            for (int seed = 1; seed <= 14; seed++)
            {
                SpinToEnd(seed);
                since = model._gotBigWin ? 0 : since + 1;
                Assert.True(since < 6);
            }
            // The ForcedWin stored as JSON under "fw_Taxi" in the generic key-value collection
            // must hold the same count.
            Assert.Equal(since, JsonFx.Json.JsonReader.Deserialize<ForcedWin>(Brain.instance.GetGenericKeyValueCollection()._values["fw_Taxi"])._spinsSinceWin);

            // The admin's Turn Right: the cameras turn once the taxi reaches the turn; Full Reels Respin: the next spin plays it.
            const string page = "Cameras/Root/ui-manager(Clone)/Windows/options-screen(Clone)/DebugButtons/options-debug-buttons(Clone)/FirstPage/";
            // The admin flag makes the options screen's debug page reachable. Each button below is
            // pressed after opening Options and waiting 1 s.
            DataPersister.IsAdmin = true;
            Player.Tap("Cameras/Root/top-bar(Clone)/Options");
            Player.Run(1f);
            Assert.True(Player.Tap(page + "Turn Right"));
            Transform cameras = TaxiController.instance._cameraRoot;
            // Waits up to 15 s for the camera root's yaw to come within 0.1 degrees of 90.
            Assert.True(NewPlayer.RunUntil(() => Math.Abs(cameras.eulerAngles.y - 90f) < 0.1f, 15f));
            Player.Tap("Cameras/Root/top-bar(Clone)/Options");
            Player.Run(1f);
            Assert.True(Player.Tap(page + "Full Reels Respin"));
            // Reads the private _currentSequence through reflection; its _statsName names the
            // sequence the last spin played.
            Func<string> played = () => ((ReelSpinSequence)typeof(ReelSpinManager).GetField("_currentSequence", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ReelSpinManager.instance))._statsName;
            SpinToEnd(1);
            // The forced sequence plays on the next spin only; the spin after it is back to
            // "normal".
            Assert.Equal("CTFullReelsRespin", played());
            SpinToEnd(2);
            Assert.Equal("normal", played());
        }
    
        [Fact]
        public void DynamicTuningKeepsTheBestOrWorstOfItsDrawsOnlyForValidBetsAndChances() { NewPlayer.Run(typeof(MechanicsTests), nameof(ForcedOdds)); }

        static void ForcedOdds()
        {
            using GameServer.Server server = Enter("Sonic");
            SlotMachineModel model = SlotMachine.instance._model;
            SymbolCollectionManagerModel scmm = model._symbolCollectionManagerModel;
            // payout(seed, positive) optionally forces odds toward better (true) or worse (false)
            // boards, passing 3 and "test". It then reseeds, generates a paid board and sums its
            // GetSpinResults payouts; null plays the seed unforced.
            Func<int, bool?, double> payout = (seed, positive) =>
            {
                if (positive != null) scmm.ForceOdds(positive.Value, 3, "test");
                Brain.instance._rnd = new UnityRandom(seed);
                return model.GetSpinResults(scmm.GenerateFinalBoard(SlotMachineModel.SpinType.Paid)).Sum(r => r._payOut);
            };
            bool better = false, worse = false;
            for (int seed = 1; seed <= 10; seed++)
            {
                // For each seed, the better-forced sum may not fall below the plain sum, and the
                // worse-forced sum may not rise above it. Replaying the seed unforced must give
                // the plain sum again, so a force never carries over into later boards.
                double plain = payout(seed, null), best = payout(seed, true), worst = payout(seed, false);
                Assert.True(best >= plain && worst <= plain);
                Assert.Equal(plain, payout(seed, null));
                better |= best > plain;
                worse |= worst < plain;
            }
            // At least one seed must actually improve and at least one must actually worsen.
            Assert.True(better && worse);

            // The secure random source is seeded here so any draw IsValid makes repeats.
            Brain.instance._secureRnd = new UnityRandom(7);
            DynamicTuning rule = new DynamicTuning { _percentChanceToTrigger = 1f, _numRespins = 2, _minBet = 200, _maxBet = 500 };
            // Bet bounds are inclusive: 200 and 500 pass, while 100 and 1000 fall outside 200 to
            // 500.
            Assert.Equal(new[] { false, true, true, false }, new double[] { 100, 200, 500, 1000 }.Select(bet => rule.IsValid(bet)));
            rule._numRespins = 0;
            // Zero respins makes the rule invalid even at an in-range bet.
            Assert.False(rule.IsValid(200));
            rule._numRespins = 2;
            rule._percentChanceToTrigger = 0f;
            // A zero trigger chance also makes it invalid.
            Assert.False(rule.IsValid(200));
        }
    }
}
