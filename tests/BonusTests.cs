/*
 * Tests the SMB3 bonus wheel and the treasure prizes. EnterSmb3 boots to the lobby, opens the
 * machine and waits for its theme config. SpinIntoTheWheel seeds the random source, spins with
 * Space until the wheel's spin button shows, then taps Spin once per play and checks each stop
 * against the slice rolled in advance. Expected wins are rebuilt as slice multiplier times
 * _lastBetAmount and compared with the credits, the win dialog and the top bar. Other facts cover
 * a comma-decimal locale, a tournament jackpot on the last play, each prize type's own balance and
 * the paytable's bonus row.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class BonusTests
    {
        /// <summary>The wheel's slices as example/data/wheel-weights.txt lays them out: prize times the bet.</summary>
        static readonly double[] Slices = { 1, 2, 3, 5, 1, 10, 2, 3, 25, 2, 5, 3 };

        static GameServer.Server EnterSmb3()
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB3");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            return server;
        }

        /// <summary>Spins with the seed until the wheel is up, then spins the wheel once per play; each spin lands on its rolled slice.</summary>
        static BonusWheel SpinIntoTheWheel(int seed)
        {
            // Seeded before the spin, so the bonus symbols, the play count and every rolled slice
            // repeat; seed 4 reaches the wheel in all callers.
            Brain.instance._rnd = new UnityRandom(seed);
            Player.Key(KeyCode.Space);
            Assert.True(NewPlayer.RunUntil(() => BonusWheel.instance != null && BonusWheel.instance._spinButtonShown, 20f));
            BonusWheel wheel = BonusWheel.instance;
            // _numSpins is the number of wheel plays, and each play needs its own tap once the
            // spin button is back.
            for (int i = 0; i < wheel._numSpins; i++)
            {
                Assert.True(NewPlayer.RunUntil(() => wheel._spinButtonShown, 5f));
                Player.Tap("bonus-wheel(Clone)/Canvas/Spin");
                Assert.True(wheel._spinning);
                Assert.True(NewPlayer.RunUntil(() => !wheel._spinning, 15f));
                // _lastPass is where the wheel stopped; it must equal the slice rolled for this
                // play.
                Assert.Equal(wheel._targetSlice[i], wheel._lastPass);
            }
            return wheel;
        }

        [Fact]
        public void UnderACommaDecimalLocaleTheWheelPaysItsPrizesAsTheFileWritesThem() { NewPlayer.Run(typeof(BonusTests), nameof(CommaLocale)); }

        static void CommaLocale()
        {
            using GameServer.Server server = EnterSmb3();
            // Prizes with halves, on a device whose locale writes a half as 0,5.
            SlotMachine.instance._themeConfig._bonusGamePrefab.GetComponent<BonusWheelGame>()._configWeights =
                new TextAsset("0.5,1.5,2.5,3.5,7.5,12.5\n30,25,20,15,8,2\n0,1,2,3,0,4,1,2,5,1,3,2");
            // The layout mapped through the prizes: slice 0 is prize 0, 0.5; slice 5 is prize 4,
            // 7.5; slice 8 is prize 5, 12.5.
            double[] slices = { 0.5, 1.5, 2.5, 3.5, 0.5, 7.5, 1.5, 2.5, 12.5, 1.5, 3.5, 2.5 };
            // de-DE writes a half as 0,5, so the expected credits hold only if the prizes are
            // still read as 0.5 and so on.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            double before = Brain.instance._credits.GetCredits();
            BonusWheel wheel = SpinIntoTheWheel(4);
            SlotMachineModel model = SlotMachine.instance._model;
            double won = wheel._targetSlice.Sum(t => slices[t] * model._lastBetAmount);
            // Balance after the paid bet, the spin's own payout and all the wheel's prizes.
            Assert.Equal(before - model._lastBetAmount + model._currentSpinResultSummary._totalPayout + won, Brain.instance._credits.GetCredits());
        }

        [Fact]
        public void BonusSymbolsStartTheWheelWhoseRolledWinsAreCreditedOnceAndTheMachineGoesOn() { NewPlayer.Run(typeof(BonusTests), nameof(Wheel)); }

        static void Wheel()
        {
            using GameServer.Server server = EnterSmb3();
            double before = Brain.instance._credits.GetCredits();
            BonusWheel wheel = SpinIntoTheWheel(4);
            SlotMachineModel model = SlotMachine.instance._model;
            // The wheel gets the plays that the spin summary counted, and seed 4 gives at least
            // two.
            Assert.Equal(model._currentSpinResultSummary._minigamePlays, wheel._numSpins);
            Assert.True(wheel._numSpins >= 2);
            double won = wheel._targetSlice.Sum(t => Slices[t] * model._lastBetAmount);
            // Balance right after the spin that started the wheel, before any wheel prize.
            double afterSpin = before - model._lastBetAmount + model._currentSpinResultSummary._totalPayout;

            // The model has the win from the wheel game's start; the top bar gets it when it is collected.
            Assert.True(NewPlayer.RunUntil(() => DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.Info) != null, 5f));
            Assert.Equal("You won " + won.ToString("N0") + " coins!", Player.Find("DownloadingAndErrorDialog(Clone)/Message").GetComponent<TextBoxProxy>().text);
            // The credits already hold the wheel's win while the dialog is open and the machine is
            // still in its bonus game.
            Assert.Equal(afterSpin + won, Brain.instance._credits.GetCredits());
            Assert.True(SlotMachine.instance._inBonusGame);
            Player.Tap("DownloadingAndErrorDialog(Clone)/Button");
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin && BonusWheel.instance == null, 10f));
            Player.Run(2f);
            Assert.False(SlotMachine.instance._inBonusGame);
            Assert.Equal(won, SlotMachine.instance._bonusGameWinnings);
            // Unchanged after collecting: the win is counted once, and the top bar shows the same
            // total with thousands grouping.
            Assert.Equal(afterSpin + won, Brain.instance._credits.GetCredits());
            Assert.Equal((afterSpin + won).ToString("N0"), Player.Find("Cameras/Root/top-bar(Clone)/Coins/Text").GetComponent<TextBoxProxy>().text);
        }

        [Fact]
        public void InAProgressiveTournamentTheJackpotReplacesTheLastWinAndWithNoPlayIsNotClaimed() { NewPlayer.Run(typeof(BonusTests), nameof(Jackpot)); }

        static void Jackpot()
        {
            using GameServer.Server server = EnterSmb3();
            // A progressive tournament on SMB3, running from a day back to a day ahead, with 5000
            // in its pool.
            Tournament cup = TournamentDataManager._data = new Tournament
            {
                key = "smb3-cup", theme = "SMB3", progressive = true, prizePool = 5000,
                startTime = DateTime.UtcNow.AddDays(-1), endTime = DateTime.UtcNow.AddDays(1),
            };
            double before = Brain.instance._credits.GetCredits();
            BonusWheel wheel = SpinIntoTheWheel(4);
            SlotMachineModel model = SlotMachine.instance._model;
            // Seed 4's last play lands on slice 0, which here pays the whole pool instead of its 1
            // times the bet, and the pool drops to 0.
            Assert.Equal(0, wheel._targetSlice.Last());
            Assert.Equal(0d, cup.prizePool);
            // Only the earlier plays pay by the slice table; the last one is replaced by the 5000.
            double others = wheel._targetSlice.Take(wheel._numSpins - 1).Sum(t => Slices[t] * model._lastBetAmount);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            Assert.Equal("You won the jackpot: 5,000 coins!", Player.Find("DownloadingAndErrorDialog(Clone)/Message").GetComponent<TextBoxProxy>().text);
            Assert.Equal(before - model._lastBetAmount + model._currentSpinResultSummary._totalPayout + others + 5000, Brain.instance._credits.GetCredits());
            // No jackpot counter key is left blocked after the claim.
            Assert.Empty(JackpotCounterManager.instance._blockUpdateKeys);

            // A bonus game started with no play (the idle party's way) leaves the pool alone.
            cup.prizePool = 700;
            // Zero plays on the last summary imitates a bonus game started without a paid play.
            SlotMachine.instance._lastSpinResultSummary._minigamePlays = 0;
            Player.Run(1f);
            SlotMachine.instance._themeConfig.InstantiateBonusGame();
            Player.Step(3);
            Assert.Equal(700d, cup.prizePool);
        }

        [Fact]
        public void EachPrizeTypeChangesItsOwnBalance() { NewPlayer.Run(typeof(BonusTests), nameof(Prizes)); }

        static void Prizes()
        {
            using GameServer.Server server = EnterSmb3();
            Brain brain = Brain.instance;
            PersistedData data = DataPersister.instance._data;
            // The order matches the types below: coins, gems, XP, keys, VIP points, then the
            // number of bet amounts, which MaxBet grows.
            Func<double[]> balances = () => new double[] { data.numCoins, data.numGems, data.xpAmount, data.numKeys, data.vipPoints, brain._slotMachineModel._betAmounts.Length };
            double[] start = balances();
            TreasurePrizeType[] types = { TreasurePrizeType.CoinVariableAmount, TreasurePrizeType.Gems, TreasurePrizeType.ExperienceVariableAmount,
                TreasurePrizeType.Key, TreasurePrizeType.VIPPoints, TreasurePrizeType.MaxBet };
            for (int i = 0; i < types.Length; i++)
            {
                double[] was = balances();
                // 2.9 shows the rounding: coins, gems and XP take it whole, keys get 2, and VIP
                // points store it as a float.
                TreasurePrize.GivePrize(brain, types[i], 2.9);
                double[] now = balances();
                for (int j = 0; j < now.Length; j++)
                    if (j != i) Assert.Equal(was[j], now[j]);
                Assert.True(now[i] > was[i], types[i] + " did not change its balance");
            }
            // The bet-amount count is left out, as only its growth is checked above.
            Assert.Equal(new double[] { start[0] + 2.9, start[1] + 2.9, start[2] + 2.9, start[3] + 2, start[4] + (float)2.9 }, balances().Take(5));

            // A prize given to the model only, keys by the instance's way, and an unknown type that gives nothing.
            TreasurePrize prize = new GameObject("Prize").AddComponent<TreasurePrize>();
            prize._type = TreasurePrizeType.Key;
            prize._quantity = 3;
            bool given = false;
            // Through the instance with SyncType.Model, the callback still runs and the keys rise
            // by 3 on top of the 2 above, giving start + 5.
            prize.GivePrize(() => given = true, SyncType.Model);
            Assert.True(given);
            Assert.Equal(start[3] + 5, (double)data.numKeys);
            double[] before = balances();
            // Cards is outside the six types handled above and changes no balance.
            TreasurePrize.GivePrize(brain, TreasurePrizeType.Cards, 4);
            Assert.Equal(before, balances());
        }

        [Fact]
        public void BonusSymbolsWinThePlaysOfThePaytablesBonusRowAndTooFewWinNone()
        {
            SlotMachineSpinResolverModel resolver = new SlotMachineSpinResolverModel();
            resolver.LoadPaylines(new TextAsset("1\t1\t1\t1\t1"));
            // Hi_Bonus's paytable row reads by count, 0 0 1 2 3, so three, four and five symbols
            // give 1, 2 and 3 plays.
            resolver.LoadPaytable(new TextAsset("Mid4\t0\t0\t5\nHi_Bonus\t0\t0\t1\t2\t3"));
            // Builds one array per reel from the space-separated rows, top row first.
            Func<string[], SymbolSpriteData[][]> board = rows => Enumerable.Range(0, 5).Select(reel => rows.Select(row =>
                new SymbolSpriteData(null, false) { _symbolValue = SlotMachineSpinResolverModel.StringToSymbolValue(row.Split(' ')[reel]) }).ToArray()).ToArray();

            PaylineResult four = resolver.GetBonusResult(board(new[] { "Hi_Bonus Mid4 Mid4 Hi_Bonus Mid4", "Mid4 Hi_Bonus Mid4 Mid4 Mid4", "Mid4 Mid4 Mid4 Mid4 Hi_Bonus" }));
            // Bonus symbols are reported by reel and row in reel order: reel 0 row 0, reel 1 row
            // 1, reel 3 row 0, reel 4 row 2.
            Assert.Equal(new[] { 0, 1, 3, 4 }, four._reelPositions);
            Assert.Equal(new[] { 0, 1, 0, 2 }, four._symbolPositions);
            // Four symbols read the fourth entry of the Hi_Bonus row, 2; the result itself pays no
            // coins.
            Assert.Equal(2, resolver.GetBonusPlays(four._count));
            Assert.Equal(0d, four._payOut);
            // Two bonus symbols give no result at all.
            Assert.Null(resolver.GetBonusResult(board(new[] { "Hi_Bonus Mid4 Mid4 Mid4 Mid4", "Mid4 Mid4 Mid4 Mid4 Hi_Bonus", "Mid4 Mid4 Mid4 Mid4 Mid4" })));
        }

        [Fact]
        public void AnInstancesCoinPrizeLeftOutOfTheBankStillAnswersAndItsGemPrizeGivesTheGems() { NewPlayer.Run(typeof(BonusTests), nameof(InstancePrizes)); }

        static void InstancePrizes()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            PersistedData data = DataPersister.instance._data;
            double coins = data.numCoins, gems = data.numGems;
            TreasurePrize prize = new GameObject("Prize").AddComponent<TreasurePrize>();
            prize._type = TreasurePrizeType.CoinVariableAmount;
            prize._quantity = 500;
            int given = 0;
            // The coin prize still calls back once, but numCoins in the save does not move.
            prize.GivePrize(() => given++);
            Assert.Equal(1, given);
            Assert.Equal(coins, (double)data.numCoins);

            prize._type = TreasurePrizeType.Gems;
            prize._quantity = 3;
            prize.GivePrize(() => given++);
            Assert.Equal(2, given);
            Assert.Equal(gems + 3, (double)data.numGems);
            Player.Run(2f);
            // After two seconds the top bar shows the new gem count, formatted N0.
            Assert.Equal((gems + 3).ToString("N0"), Player.Find("Cameras/Root/top-bar(Clone)/Gems/Text").GetComponent<TextBoxProxy>().text);
        }
    }
}
