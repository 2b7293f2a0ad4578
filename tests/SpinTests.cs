/*
 * Exercises a spin on the Sonic machine end to end, and the spin resolver on its own. The machine
 * tests seed Brain's random source with 51 so the board and payout are the same on every run, then
 * check credits, reel views, payline texts and the save. Others cover a spin refused for lack of
 * coins and a reel-edit press. The resolver tests build a three-line, five-reel setup from
 * tab-separated text and hand-written boards, and the last test checks the background's skin swap
 * without entering a machine.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class SpinTests
    {
        const string Machine = "Cameras/Root/slot-machine(Clone)/UI/";

        static GameServer.Server EnterSonic()
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/Sonic");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            return server;
        }

        [Fact]
        public void ASpinTakesTheBetLandsOnTheBoardAndCreditsItsPaylines() { NewPlayer.Run(typeof(SpinTests), nameof(Spin)); }

        static void Spin()
        {
            using GameServer.Server server = EnterSonic();
            Player.Tap(Machine + "BetUp");
            // The seed is set right before the spin so its board is fixed. QuitMidSpin uses the
            // same seed at the default bet.
            Brain.instance._rnd = new UnityRandom(51);
            double before = Brain.instance._credits.GetCredits();
            Player.Key(KeyCode.Space);
            Player.Step(2);
            // MAX BET waits for the spin to end, as BET+ and BET- do.
            Player.Tap(Machine + "MaxBet");
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));

            SlotMachineModel model = SlotMachine.instance._model;
            Assert.Equal(200d, model._currentBetAmount);
            SymbolValue[][] board = model._symbolCollectionManagerModel._finalBoard.Select(r => r.Select(s => s._symbolValue).ToArray()).ToArray();
            // _finalBoard is indexed [reel][row]. The join walks rows 0 to 2 and, within each row,
            // the five reels, so the string reads the board with the top row first.
            Assert.Equal("Mid4 Mid4 Hi_Wild Mid6 Mid5 / Hi_Scatter Mid6 Mid4 Mid5 Hi_Scatter / Mid5 Mid5 Mid5 Hi_Scatter Mid4",
                string.Join(" / ", Enumerable.Range(0, 3).Select(row => string.Join(" ", board.Select(reel => reel[row])))));
            for (int reel = 0; reel < 5; reel++)
                Assert.Equal(board[reel], ReelManagerView.instance.GetSymbols(reel).Select(s => s._SymbolValue));

            // The four payouts add up to 100 + 200 + 100 + 400 = 800, the total checked next.
            string[] wins = { "Line 2: 3 x Mid4 pays 100", "Line 3: 3 x Mid5 pays 200", "Line 6: 3 x Mid4 pays 100", "Scatter: 3 x Hi_Scatter pays 400" };
            Assert.Equal(wins, Player.Find(Machine + "Paylines").GetComponentsInChildren<TextBoxProxy>().Select(t => t.text));
            Assert.Equal(200d, model._lastBetAmount);
            Assert.Equal(800d, model._currentSpinResultSummary._totalPayout);
            // The 200 bet leaves and the 800 payout arrives, a net gain of 600.
            Assert.Equal(before - 200 + 800, Brain.instance._credits.GetCredits());
            Player.Run(1f);
            // After a second the top bar shows the new balance with thousands separators, as N0
            // formats it.
            Assert.Equal((before + 600).ToString("N0"), Player.Find("Cameras/Root/top-bar(Clone)/Coins/Text").GetComponent<TextBoxProxy>().text);
        }

        [Fact]
        public void WithTooFewCoinsTheSpinDoesNotStartAndSaysSo() { NewPlayer.Run(typeof(SpinTests), nameof(OutOfCoins)); }

        static void OutOfCoins()
        {
            using GameServer.Server server = EnterSonic();
            // Adding 50 minus the current balance, a negative amount for any balance above 50,
            // leaves exactly 50 coins, less than the bet of 100 that QuitMidSpin shows being
            // taken.
            Brain.instance._credits.AddCredits(50 - Brain.instance._credits.GetCredits());
            Player.Tap(Machine + "Spin");
            Player.Step(2);
            Assert.False(SlotMachine.instance.IsSpinningOrEndOfSpin);
            Assert.Equal(50d, Brain.instance._credits.GetCredits());
            // numSpins stays at 0, which shows the refused spin was not counted in the save.
            Assert.Equal(0, DataPersister.instance._data.numSpins);
            Assert.NotNull(DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.Info));
        }

        [Fact]
        public void QuittingWhileTheReelsSpinKeepsTheSpinsPayoutInTheSave() { NewPlayer.Run(typeof(SpinTests), nameof(QuitMidSpin)); }

        static void QuitMidSpin()
        {
            using GameServer.Server server = EnterSonic();
            Brain.instance._rnd = new UnityRandom(51);
            double before = Brain.instance._credits.GetCredits();
            Player.Tap(Machine + "Spin");
            Assert.True(SlotMachine.instance._isSpinning);
            // Quit comes while _isSpinning is still true, before the reels stop.
            Player.Quit();
            // With seed 51 at a bet of 100 the spin pays 400, half of the 800 it pays at 200, and
            // the saved coins already hold the bet taken and the payout given.
            Assert.Equal(before - 100 + 400, (double)DataPersister.instance._data.numCoins);
        }

        [Fact]
        public void AReelEditPressRefusedWhileTheReelsSpinGivesBackNoSpinLockOnRelease() { NewPlayer.Run(typeof(SpinTests), nameof(RefusedEditDrag)); }

        static void RefusedEditDrag()
        {
            using GameServer.Server server = EnterSonic();
            SlotMachine machine = SlotMachine.instance;
            ReelController reel = ReelManagerView.instance._reels[0];
            reel.SetReelEdit(true);
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.True(machine._isSpinning);
            // SendMessage calls the reel's mouse handlers directly. This press comes while the
            // reels spin, so it is refused.
            reel.SendMessage("OnMouseDown");
            Player.Step(2);
            reel.SendMessage("OnMouseUp");
            Assert.True(NewPlayer.RunUntil(() => !machine.IsSpinningOrEndOfSpin, 10f));
            // The refused press took no lock, so its release must leave _spinLockout alone. A
            // count of 0 shows that neither a held lock nor a negative count remains.
            Assert.Equal(0, machine._spinLockout);
            // A press held while the reels stand locks spins until its release.
            reel.SendMessage("OnMouseDown");
            Player.Step(2);
            Player.Key(KeyCode.Space);
            Player.Step(2);
            // The Space press is ignored while the held press keeps the lock.
            Assert.False(machine.IsSpinningOrEndOfSpin);
            reel.SendMessage("OnMouseUp");
            Player.Run(1f);
            Assert.Equal(0, machine._spinLockout);
        }

        static SlotMachineSpinResolverModel Resolver()
        {
            SlotMachineSpinResolverModel resolver = new SlotMachineSpinResolverModel();
            resolver.LoadPaylines(new TextAsset("1\t1\t1\t1\t1\n0\t0\t0\t0\t0\n2\t2\t2\t2\t2"));
            // Each paytable line is a symbol name followed by its pays for 1, 2, 3 and, for Mid4,
            // 4 of a kind. The results traced below multiply line pays by a tenth of the bet of 30
            // and scatter pays by the whole bet.
            resolver.LoadPaytable(new TextAsset("Hi_Wild\t0\t0\t50\nMid7\t0\t0\t25\nMid4\t0\t0\t5\t20\nHi_Scatter\t0\t0\t2"));
            return resolver;
        }

        static SymbolSpriteData[][] Board(params string[] rows)
        {
            string[][] cells = rows.Select(r => r.Split(' ')).ToArray();
            // Rows arrive top first, space separated, and become five reel arrays indexed
            // [reel][row], the layout the resolver reads. Every row must have at least five names.
            return Enumerable.Range(0, 5).Select(reel => cells.Select(row => new SymbolSpriteData(null, false) { _symbolValue = SlotMachineSpinResolverModel.StringToSymbolValue(row[reel]) }).ToArray()).ToArray();
        }

        [Fact]
        public void WildsStandInOnLinesAWildRunPaysWhenBetterAndScattersPayAnywhere()
        {
            SlotMachineSpinResolverModel resolver = Resolver();
            var results = resolver.GetBestResults(resolver.GetRawSpinResults(Board(
                "Hi_Wild Hi_Wild Hi_Wild Mid4 Mid7",
                "Hi_Wild Mid7 Mid7 Mid4 Mid7",
                "Hi_Scatter Mid4 Hi_Scatter Mid7 Hi_Scatter"), 30));
            Assert.Equal(new[] { "Line 1: 3 x Mid7 pays 250", "Line 2: 3 x Hi_Wild pays 500", "Scatter: 3 x Hi_Scatter pays 60" }, results.Select(PaylineController.Describe));
            // The scatters lie on reels 0, 2 and 4 of the bottom row, which matches these
            // positions.
            Assert.Equal(new[] { 0, 2, 4 }, results[2]._reelPositions);
        }

        [Fact]
        public void ABoardWithoutThreeInARowOrThreeScattersPaysNothing()
        {
            SlotMachineSpinResolverModel resolver = Resolver();
            // In the middle row the wild joins only Mid7 Mid7 before a scatter breaks the run, no
            // row has three of one symbol, and the two scatters are one short of the three the
            // paytable pays.
            Assert.Empty(resolver.GetBestResults(resolver.GetRawSpinResults(Board(
                "Mid4 Mid7 Mid4 Mid7 Mid4",
                "Mid7 Hi_Wild Hi_Scatter Mid7 Mid4",
                "Hi_Scatter Mid4 Mid7 Mid4 Mid7"), 30)));
        }

        [Fact]
        public void AReelBackgroundSkinWithoutAFreeSpinsSpriteHidesTheFreeSpinsParts() { NewPlayer.Run(typeof(SpinTests), nameof(BackgroundSkins)); }

        static Sprite Blank(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        static void BackgroundSkins()
        {
            GameObject go = new GameObject("Background");
            // The object stays inactive. ApplySkin is called directly, with its parts set by hand.
            go.SetActive(false);
            ScrollingSprite bg = go.AddComponent<ScrollingSprite>();
            bg._parts = new[] { new GameObject("Part").AddComponent<SpriteRenderer>() };
            bg._partsFS = new[] { new GameObject("PartFS").AddComponent<SpriteRenderer>() };
            bg.ApplySkin(Blank("sonic-bg"), Blank("sonic-bg-fs"));
            // With a free-spins sprite given, the free-spins parts are shown.
            Assert.True(bg._partsFS[0].gameObject.activeSelf);
            bg.ApplySkin(Blank("smb-bg"), null);
            Assert.Equal("smb-bg", bg._parts[0].sprite.name);
            // A null free-spins sprite hides those parts, while the normal parts still take the
            // new sprite.
            Assert.False(bg._partsFS[0].gameObject.activeSelf);
        }
    }
}
