/*
 * Plays slot machines by taps and keys and checks spins, free spins and coins. EnterSonic and the
 * fairy-grove test boot to the lobby, tap a machine tile and wait for its theme config. EnterSonic
 * then seeds the brain's random source so the spins repeat from run to run. Spin starts, payouts
 * and the free-spin total are caught through the machine's events. Balances are checked as the
 * start, minus the one paid bet, plus the paid spin's win and the free spins' win, while the award
 * table and the last-free-spin retrigger are checked on the model with hand-built boards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class AutoTests
    {
        const string Machine = "Cameras/Root/slot-machine(Clone)/UI/";

        static GameServer.Server EnterSonic(int seed)
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            // Both a permitted lobby exit and loaded tuning are needed before a tile tap; the
            // assertion fails if they do not come within ten seconds.
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/Sonic");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            // Replaced after the machine is up, so every later spin draws from UnityRandom with
            // this seed.
            Brain.instance._rnd = new UnityRandom(seed);
            return server;
        }

        /// <summary>
        /// Reads the Text child of a machine button, such as STOP or AUTO on AutoSpin.
        /// </summary>
        static string Label(string button) { return Player.Find(Machine + button + "/Text").GetComponent<TextBoxProxy>().text; }

        [Fact]
        public void AFairyGroveIntroForAnAwardWithoutItsOwnBannerStillShowsAndStartsTheFreeSpins() { NewPlayer.Run(typeof(AutoTests), nameof(FairyGroveUnlistedAward)); }

        static void FairyGroveUnlistedAward()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/UE");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            // Four scatters award 8 free spins, for which the intro has no banner.
            SlotMachine machine = SlotMachine.instance;
            // The table lines up with four, five and six scatters, as the Award test's 7, 12 and
            // 50 show, so the forced four scatters now give 8.
            machine._themeConfig._freeSpinsAwarded = new[] { 8, 12, 50 };
            const string Intro = "Cameras/Root/slot-machine(Clone)/Reels/free-spins-intro-fairygrove(Clone)/Background";
            // Escape followed by two steps is what every test here does before tapping a DebugHud
            // button.
            Player.Key(KeyCode.Escape);
            Player.Step(2);
            Player.Tap(Machine + "DebugHud/Buttons/FreeSpins");
            // The intro plays through without an exception (the log shows them).
            System.IO.TextWriter console = System.Console.Out;
            System.IO.StringWriter log = new System.IO.StringWriter();
            System.Console.SetOut(log);
            try
            {
                Player.Tap(Machine + "Spin");
                Assert.Equal(8, machine._model._currentSpinResultSummary._freeSpins);
                Assert.True(NewPlayer.RunUntil(() => Player.Find(Intro + "/Start") != null, 10f));
            }
            finally { System.Console.SetOut(console); }
            Assert.DoesNotContain("Exception: ", log.ToString());
            // A Banner7 child must not appear in place of the missing banner for eight.
            Assert.Null(Player.Find(Intro + "/Banner7"));
            Assert.True(Player.Tap(Intro + "/Start"));
            Assert.True(NewPlayer.RunUntil(() => machine._model._spinType == SlotMachineModel.SpinType.FreeSpin, 10f));
        }

        [Fact]
        public void AutoSpinRunsUntilStoppedAndScattersPlayFreeSpinsWithoutTheBet() { NewPlayer.Run(typeof(AutoTests), nameof(AutoSpinAndFreeSpins)); }

        static void AutoSpinAndFreeSpins()
        {
            using GameServer.Server server = EnterSonic(5);
            SlotMachine machine = SlotMachine.instance;
            List<string> spins = new List<string>();
            // Each start logs the spin type and the Spin label, e.g. FreeSpin 6 FREE SPINS.
            machine.OnSpinStart += () => spins.Add(machine._model._spinType + " " + Label("Spin"));

            Player.Tap(Machine + "AutoSpin");
            Assert.Equal("STOP", Label("AutoSpin"));
            Assert.True(NewPlayer.RunUntil(() => spins.Count == 3, 20f));
            Player.Tap(Machine + "AutoSpin");
            Assert.Equal("AUTO", Label("AutoSpin"));
            Assert.True(NewPlayer.RunUntil(() => !machine.IsSpinningOrEndOfSpin, 10f));
            // Five more seconds with no new start show that the second tap really stopped auto
            // spin.
            Player.Run(5f);
            Assert.Equal(3, spins.Count);
            Assert.Equal(3, DataPersister.instance._data.numSpins);
            // The 3 spins completed the daily challenge: its coins are in before the free spins' balance is taken.
            Player.Tap("Cameras/Root/top-bar(Clone)/daily-challenge-popup(Clone)/Root/Collect");
            Assert.True(NewPlayer.RunUntil(() => Player.Find("Cameras/Root/top-bar(Clone)/daily-challenge-popup(Clone)") == null, 5f));

            // The debug HUD forces scatters on the next spin: free spins with Sonic's intro, until the player's tap.
            Player.Key(KeyCode.Escape);
            Player.Step(2);
            Player.Tap(Machine + "DebugHud/Buttons/FreeSpins");
            // Taken after the challenge coins are in, so only the paid spin and the free spins
            // move it from here.
            double before = Brain.instance._credits.GetCredits();
            double freeSpinsWon = -1;
            machine.OnEndFreeSpins += payout => freeSpinsWon = payout;
            List<double> payouts = new List<double>();
            // Fires for the paid spin too, so payouts.Skip(1) holds the free spins alone.
            machine.OnEndOfSpinSequenceDone += () => payouts.Add(machine._model._currentSpinResultSummary._totalPayout);
            Player.Tap(Machine + "Spin");
            Assert.Equal(7, machine._model._currentSpinResultSummary._freeSpins);
            double won = machine._model._currentSpinResultSummary._totalPayout;
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Machine + "free-spins-intro-sonic(Clone)/Texts/Won") != null, 10f));
            Assert.Equal("7", Player.Find(Machine + "free-spins-intro-sonic(Clone)/Texts/Won").GetComponent<TextBoxProxy>().text);
            Player.Run(10f);
            // Still four starts after ten seconds: the intro waits for the tap before any free
            // spin.
            Assert.Equal(4, spins.Count);
            Player.Tap(Machine + "free-spins-intro-sonic(Clone)/Tap");

            // Free spins play at the bet that won them: MAX BET and BET+ between them change nothing.
            Assert.True(NewPlayer.RunUntil(() => spins.Count == 6 && !machine.IsSpinningOrEndOfSpin, 30f));
            Player.Tap(Machine + "MaxBet");
            Player.Tap(Machine + "BetUp");
            Assert.Equal("100", Player.Find(Machine + "Bet").GetComponent<TextBoxProxy>().text);
            Assert.True(NewPlayer.RunUntil(() => freeSpinsWon >= 0, 90f));
            Assert.Equal(100d, machine._model._lastBetAmount);
            // Seven free spins; the label counts what remains after the spin just started, so the
            // last one shows SPIN.
            Assert.Equal(new[] { "FreeSpin 6 FREE SPINS", "FreeSpin 5 FREE SPINS", "FreeSpin 4 FREE SPINS", "FreeSpin 3 FREE SPINS", "FreeSpin 2 FREE SPINS", "FreeSpin 1 FREE SPINS", "FreeSpin SPIN" }, spins.Skip(4));
            // Free spins do not add to numSpins: still the three auto spins plus the paid one.
            Assert.Equal(4, DataPersister.instance._data.numSpins);
            Assert.Equal(payouts.Skip(1).Sum(), freeSpinsWon);
            // Only the paid spin's bet of 100 is taken; e.g. from 1000 with a spin win of 20 and
            // 150 from free spins the balance is 1000 - 100 + 20 + 150 = 1070.
            Assert.Equal(before - 100 + won + freeSpinsWon, Brain.instance._credits.GetCredits());
            Assert.False(machine._model._isFreeSpinningOrWonFreeSpins);
            Assert.Equal("SPIN", Label("Spin"));
        }

        [Fact]
        public void AutoSpinStopsOnTheOutOfCoinsPathWhenTheBetCannotBePaid() { NewPlayer.Run(typeof(AutoTests), nameof(OutOfCoins)); }

        static void OutOfCoins()
        {
            using GameServer.Server server = EnterSonic(5);
            SlotMachine machine = SlotMachine.instance;
            // Adding the difference, negative or not, sets the balance to exactly 250: at a bet of
            // 100 with no wins that pays two spins, 250 to 150 to 50, and 50 cannot pay a third.
            Brain.instance._credits.AddCredits(250 - Brain.instance._credits.GetCredits());
            Player.Tap(Machine + "AutoSpin");
            Assert.True(NewPlayer.RunUntil(() => !machine._isAutoSpinning, 60f));
            Assert.True(NewPlayer.RunUntil(() => !machine.IsSpinningOrEndOfSpin, 5f));
            Player.Run(2f);
            Assert.True(Brain.instance._credits.GetCredits() < 100d);
            Assert.Equal("AUTO", Label("AutoSpin"));
            // The Info dialog is the out-of-coins path that the stopped auto spin ends on.
            Assert.NotNull(DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.Info));
            int spins = DataPersister.instance._data.numSpins;
            Player.Run(5f);
            // No spin is counted once the dialog is up.
            Assert.Equal(spins, DataPersister.instance._data.numSpins);
        }

        [Fact]
        public void QuittingDuringFreeSpinsKeepsWhatTheyWonSoFarInTheSave() { NewPlayer.Run(typeof(AutoTests), nameof(QuitDuringFreeSpins)); }

        static void QuitDuringFreeSpins()
        {
            using GameServer.Server server = EnterSonic(5);
            SlotMachine machine = SlotMachine.instance;
            double before = Brain.instance._credits.GetCredits();
            Player.Key(KeyCode.Escape);
            Player.Step(2);
            Player.Tap(Machine + "DebugHud/Buttons/FreeSpins");
            Player.Tap(Machine + "Spin");
            double won = machine._model._currentSpinResultSummary._totalPayout;
            Player.Run(10f);
            Player.Tap(Machine + "free-spins-intro-sonic(Clone)/Tap");
            // Waits until at least one free spin has paid and the machine is idle, so the quit
            // lands between free spins.
            Assert.True(NewPlayer.RunUntil(() => machine._model._freeSpinPayout > 0 && !machine.IsSpinningOrEndOfSpin, 60f));
            double freeSpinsWon = machine._model._freeSpinPayout;
            Assert.True(machine._model._isFreeSpinningOrWonFreeSpins);
            Player.Quit();
            // The save's coins already include the free-spin winnings so far, though the free
            // spins were still running.
            Assert.Equal(before - 100 + won + freeSpinsWon, (double)DataPersister.instance._data.numCoins);
        }

        /// <summary>A board of two rows: the first as given, the second Mid4 but for a scatter on its first reel when given.</summary>
        static SymbolSpriteData[][] Board(string row, string second)
        {
            // One array per reel, with the top cell from row and the bottom from Mid4 or second;
            // e.g. Board("A B", "Hi_Scatter") gives [[A, Hi_Scatter], [B, Mid4]].
            return row.Split(' ').Select((s, reel) => new[] { Cell(s), Cell(reel == 0 && second != null ? second : "Mid4") }).ToArray();
        }

        /// <summary>
        /// Only _symbolValue is set on the cell; the constructor gets null and false.
        /// </summary>
        static SymbolSpriteData Cell(string symbol) { return new SymbolSpriteData(null, false) { _symbolValue = SlotMachineSpinResolverModel.StringToSymbolValue(symbol) }; }

        [Fact]
        public void ScattersAwardFreeSpinsByCountAndWinningMoreOnTheLastFreeSpinRetriggers() { NewPlayer.Run(typeof(AutoTests), nameof(Award)); }

        static void Award()
        {
            using GameServer.Server server = EnterSonic(5);
            SlotMachineModel model = SlotMachine.instance._model;
            // The summary of a paid spin with no payline wins over the given board, reduced to its
            // free-spin count.
            int Awarded(string row, string second = null) => model.GenerateSpinResultsSummary(SlotMachineModel.SpinType.Paid, new List<PaylineResult>(), Board(row, second))._freeSpins;
            // Three scatters give nothing, four give 7, five give 12, and a sixth on reel 0's
            // second row gives 50.
            Assert.Equal(0, Awarded("Hi_Scatter Mid4 Hi_Scatter Mid5 Hi_Scatter"));
            Assert.Equal(7, Awarded("Hi_Scatter Hi_Scatter Hi_Scatter Mid5 Hi_Scatter"));
            Assert.Equal(12, Awarded("Hi_Scatter Hi_Scatter Hi_Scatter Hi_Scatter Hi_Scatter"));
            Assert.Equal(50, Awarded("Hi_Scatter Hi_Scatter Hi_Scatter Hi_Scatter Hi_Scatter", "Hi_Scatter"));

            // The last of the free spins lands scatters: it costs nothing and the free spins go on.
            model._isFreeSpinningOrWonFreeSpins = true;
            model._numFreeSpins = 1;
            model._freeSpinPayout = 300;
            double before = Brain.instance._credits.GetCredits();
            Player.Key(KeyCode.Escape);
            Player.Step(2);
            Player.Tap(Machine + "DebugHud/Buttons/FreeSpins");
            Player.Tap(Machine + "Spin");
            Assert.Equal(SlotMachineModel.SpinType.FreeSpin, model._spinType);
            Assert.True(model._retriggerOnFinalFreeSpin);
            // After the retrigger, the count left equals the new award.
            Assert.Equal(model._currentSpinResultSummary._freeSpins, model._numFreeSpins);
            Assert.True(NewPlayer.RunUntil(() => model._numFreeSpins < 7 || !model._isFreeSpinningOrWonFreeSpins, 30f));
            Assert.True(model._isFreeSpinningOrWonFreeSpins);
            Assert.True(model._freeSpinPayout >= 300);
            // The retriggered spin took no bet and the free-spin winnings are not yet credited, so
            // the balance is unchanged.
            Assert.Equal(before, Brain.instance._credits.GetCredits());
        }
    }
}
