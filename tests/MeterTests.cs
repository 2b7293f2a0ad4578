/*
 * Checks the SMB themes' bonus meters. Points from party players and banana symbols fill SMB's
 * meter, whose bonus game pays the credits gathered from credit-symbol wins, and SMBFruit's bar
 * grows a bonus from bananas. It also checks that SMB3's free-spin intro hides the reel dividers,
 * that a full meter without credits simply empties, that party timers can be held, and that a
 * party waking late still gets hooked up. Scenarios run in the booted game through NewPlayer.Run
 * and seed Brain's random source before each spin. PerReel and CreditSymbols are the values each
 * credit check is rebuilt from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class MeterTests
    {
        /// <summary>The SMB theme's credits per reel (times the bet) and its credit symbols, as example/BonusScenes.cs sets them.</summary>
        static readonly double[] PerReel = { 0.25, 0.25, 0.5, 0.5, 1 };
        static readonly SymbolValue[] CreditSymbols = { SymbolValue.Mid4, SymbolValue.Mid5, SymbolValue.Mid6 };

        /// <summary>
        /// Enters SMB from the lobby and waits for the meter's view instead of the theme config.
        /// </summary>
        static GameServer.Server EnterSmb()
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB");
            Assert.True(NewPlayer.RunUntil(() => SuperMonkeyBonusTriggerView.instance != null, 5f));
            Player.Step(2);
            return server;
        }

        /// <summary>
        /// Number of bar parts shown; the tests require it to equal the meter's current points
        /// after every change.
        /// </summary>
        static int Lit() { return SuperMonkeyBonusTriggerView.instance._bonusProgressBar._parts.Count(p => p.activeSelf); }

        [Fact]
        public void PartyAndSpinsFillTheMeterWhoseBonusGamePaysTheCreditsAndStartsItAgain() { NewPlayer.Run(typeof(MeterTests), nameof(Meter)); }

        static void Meter()
        {
            using GameServer.Server server = EnterSmb();
            SlotMachineModel model = SlotMachine.instance._model;
            CustomBonusPoints cbp = model.GetCustomMechanics<CustomBonusPoints>();
            int start = SuperMonkeyBonusTrigger._currentPoints;
            // The meter may start with stored points, and the bar must already show them.
            Assert.Equal(start, Lit());

            // Idle, a party player gives points; they fly into the bar.
            Assert.True(NewPlayer.RunUntil(() => SuperMonkeyBonusTrigger._currentPoints > start, 60f));
            // Pushing party timers forward by 1000 holds them back, as Party checks, so later
            // meter changes come from spins alone. The 3 s let the points fly into the bar.
            FakeSocialSlotsParty._instance._model.AddTimeToPlayerTimers(1000f);
            Player.Run(3f);
            Assert.Equal(SuperMonkeyBonusTrigger._currentPoints, Lit());

            // won stays -1 until a bonus game has paid, which ends the loop.
            double won = -1, creditsAtTrigger = 0;
            for (int seed = 1; seed < 30 && won < 0; seed++)
            {
                double credits = cbp._credits;
                // Room left before the meter's 20 points; banana points are capped by it, so 17
                // points and 5 bananas add only 3.
                int room = 20 - SuperMonkeyBonusTrigger._currentPoints;
                Brain.instance._rnd = new UnityRandom(seed);
                Player.Key(KeyCode.Space);
                Player.Step(2);
                SpinResultSummary summary = model._currentSpinResultSummary;
                SymbolSpriteData[][] board = model._symbolCollectionManagerModel._finalBoard;

                // Credit symbols in wins count once a cell, by their reel, times the bet; bananas anywhere, up to the meter's room.
                var cells = new HashSet<(int, int)>();
                // A set holds the cells, so a cell lying in two winning lines is credited only
                // once.
                foreach (PaylineResult r in model._currentPaylineResults.Where(r => CreditSymbols.Contains(r._symbol)))
                    for (int i = 0; i < r._count; i++) cells.Add((r._reelPositions[i], r._symbolPositions[i]));
                // Credit cells on reels 0, 2 and 4 at a bet of 100 give (0.25 + 0.5 + 1) × 100 =
                // 175.
                double gained = cells.Sum(c => PerReel[c.Item1]) * model._lastBetAmount;
                int bananas = Math.Min(room, board.Sum(reel => reel.Count(s => s._symbolValue == SymbolValue.Hi_Special1)));
                double data;
                // A key missing from the summary counts as 0, so spins without credits or points
                // are checked the same way.
                Assert.Equal(gained, summary.TryGetMechanicData(CustomBonusPoints.CREDITS_KEY, out data) ? data : 0d);
                int points;
                Assert.Equal(bananas, summary.TryGetMechanicData(CustomBonusPoints.POINTS_KEY, out points) ? points : 0);
                Assert.Equal(credits + gained, cbp._credits);

                // The fruit falls into the credits text one by one: it counts from the credits before the spin, a reel's share at a time.
                TextBoxProxy text = SuperMonkeyBonusTriggerView.instance._creditsText;
                var seen = new List<string>();
                // Records each distinct text the credits box shows, waiting up to 10 s for it to
                // reach the new total in N0 format.
                NewPlayer.RunUntil(() => { if (seen.Count == 0 || seen[^1] != text.text) seen.Add(text.text); return seen[^1] == (credits + gained).ToString("N0"); }, 10f);
                double[] steps = seen.Select(double.Parse).ToArray();
                Assert.Equal(credits, steps[0]);
                // Apart from the starting value there is one step per credited cell, and each step
                // equals one reel's share × bet.
                Assert.Equal(cells.Count, steps.Length - 1);
                for (int i = 1; i < steps.Length; i++) Assert.Contains(steps[i] - steps[i - 1], PerReel.Select(p => p * model._lastBetAmount));

                // On a bonus-game win the summary carries no minigame paylines and an info dialog
                // appears. By then the credits are zeroed both in memory and in the saved
                // key-value data; the dialog is then dismissed and the winnings read.
                if (summary.WonBonusGame())
                {
                    creditsAtTrigger = credits + gained;
                    Assert.Empty(summary._minigamePaylines);
                    Assert.True(NewPlayer.RunUntil(() => DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.Info) != null, 20f));
                    Assert.Equal(0d, cbp._credits);
                    Assert.Equal("0", DataPersister.instance._data.genericKeyValueCollection._values[CustomBonusPoints.CREDITS_KEY]);
                    Player.Tap("DownloadingAndErrorDialog(Clone)/Button");
                    won = SlotMachine.instance._bonusGameWinnings;
                }
                Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 20f));
                Player.Run(1f);
                // Once the spin ends, the bar must match the points again, including after a bonus
                // game has restarted the meter.
                Assert.Equal(SuperMonkeyBonusTrigger._currentPoints, Lit());
            }
            Assert.True(creditsAtTrigger > 0);
            // The bonus game pays the credits held at trigger time multiplied by 0, 1, 2 or 5.
            Assert.Contains(won / creditsAtTrigger, new double[] { 0, 1, 2, 5 });
            // After the bonus the meter has started again below 20.
            Assert.True(SuperMonkeyBonusTrigger._currentPoints < 20);
        }

        [Fact]
        public void BananasFillTheBonusBarAndGatherTheBonusWhichAFullBarPlaysForThenStartsAgain() { NewPlayer.Run(typeof(MeterTests), nameof(FromSymbols)); }

        static void FromSymbols()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            // The SMBFruit tile is reached only after the lobby is scrolled to its end.
            NewPlayer.ScrollLobbyToEnd();
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMBFruit");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._model.GetCustomMechanics<CustomBonusFromSymbols>() != null, 5f));
            Player.Step(2);
            SlotMachineModel model = SlotMachine.instance._model;
            CustomBonusFromSymbols mechanics = model.GetCustomMechanics<CustomBonusFromSymbols>();
            CreditBalance panel = UnityEngine.Object.FindObjectOfType<BonusPanel>()._amount;
            FillBar bar = UnityEngine.Object.FindObjectOfType<FillBar>();
            RectTransform fill = bar._progress._fill;
            GenericKeyValueCollection saved = DataPersister.instance._data.genericKeyValueCollection;

            double won = -1, pot = 0;
            bool afterBonus = false;
            int payouts = 0;
            // payouts counts OnPayout events; the for loop's step resets it before every spin.
            SlotMachine.instance.OnPayout += () => payouts++;
            // Ends on the first spin with bananas that follows a bonus game without filling the
            // bar again, or after 39 seeds.
            for (int seed = 1; seed < 40 && !afterBonus; seed++, payouts = 0)
            {
                double amount = mechanics._bonusAmount;
                float progress = mechanics._progressPercent;
                Brain.instance._rnd = new UnityRandom(seed);
                Player.Key(KeyCode.Space);
                Player.Step(2);
                SymbolSpriteData[][] board = model._symbolCollectionManagerModel._finalBoard;
                // Each banana on the board adds 0.5 x bet to the bonus and an eighth of the bar; a full bar wins the bonus game.
                int bananas = board.Sum(reel => reel.Count(s => s._symbolValue == SymbolValue.Hi_Special1));
                Assert.Equal(bananas, mechanics._symbolsPositions.Count);
                Assert.Equal(amount + bananas * 0.5 * model._lastBetAmount, mechanics._bonusAmount);
                // Progress 0.875 with 2 bananas gives 1.125, a full bar that keeps 0.125. A total
                // of exactly 1.0 also counts as full and keeps 0.
                bool full = progress + bananas / 8f >= 1f;
                Assert.Equal(full, model._currentSpinResultSummary.WonBonusGame());
                // Progress is compared to 4 decimal places.
                Assert.Equal(full ? progress + bananas / 8f - 1f : progress + bananas / 8f, mechanics._progressPercent, 4);
                if (full)
                {
                    // The bar shows full and the panel counts up to the bonus before the game plays for it; it pays the bonus times the goal, the bonus starts again.
                    pot = mechanics._bonusAmount;
                    Assert.True(NewPlayer.RunUntil(() => panel._textBox.text == pot.ToString("N0"), 20f));
                    // A full bar has a fill width of 600 and its fill effect active.
                    Assert.Equal(600f, fill.sizeDelta.x);
                    Assert.True(bar._fillFx.activeSelf);
                    Assert.True(NewPlayer.RunUntil(() => DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.Info) != null, 20f));
                    // The bonus is zeroed, in memory and in the saved key, before the dialog is
                    // dismissed and the winnings read.
                    Assert.Equal(0d, mechanics._bonusAmount);
                    Assert.Equal("0", saved._values[CustomBonusFromSymbols.AMOUNT_KEY]);
                    Player.Tap("DownloadingAndErrorDialog(Clone)/Button");
                    won = SlotMachine.instance._bonusGameWinnings;
                }
                Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 20f));
                Player.Run(3f);
                // A line win or the bonus game it won: its payout told once.
                Assert.Equal(full || model._currentSpinResultSummary._totalPayout > 0 ? 1 : 0, payouts);
                // The bar and panel show the mechanic's state, after the bonus game too (what is left over, nothing).
                if (bananas > 0)
                {
                    // The fill width is progress × 600, so 0.25 shows 150. The panel shows the
                    // current bonus and the fill effect is off again.
                    Assert.Equal(mechanics._progressPercent * 600f, fill.sizeDelta.x, 2);
                    Assert.Equal(mechanics._bonusAmount.ToString("N0"), panel._textBox.text);
                    Assert.False(bar._fillFx.activeSelf);
                    // won >= 0 only after a bonus game, and !full excludes the spin that played
                    // it.
                    afterBonus = won >= 0 && !full;
                }
                // The symbols that flew to the bar are back on their reels.
                Assert.All(Enumerable.Range(0, board.Length), r => Assert.All(ReelManagerView.instance.GetSymbols(r), s => Assert.True(s._SymbolRoot.gameObject.activeSelf)));
            }
            Assert.True(pot > 0);
            // The bonus game pays the pot multiplied by 0, 1, 2 or 5.
            Assert.Contains(won / pot, new double[] { 0, 1, 2, 5 });
        }

        [Fact]
        public void Smb3sFreeSpinsPlayItsOwnIntroWhichHidesTheReelsDividersWhileItShows() { NewPlayer.Run(typeof(MeterTests), nameof(Smb3Intro)); }

        static void Smb3Intro()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB3");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            // The reel dividers are the CustomTag objects under the reels holder; SMB3 has exactly
            // five.
            GameObject[] dividers = SlotMachine.instance._reelsHolder.GetComponentsInChildren<CustomTag>().Select(t => t.gameObject).ToArray();
            Assert.Equal(5, dividers.Length);

            // The debug HUD forces scatters: free spins with SMB3's intro, the dividers hidden while it shows.
            const string Ui = "Cameras/Root/slot-machine(Clone)/UI/";
            // Escape and two frames come before the debug HUD's FreeSpins button is tapped and the
            // machine spun.
            Player.Key(KeyCode.Escape);
            Player.Step(2);
            Player.Tap(Ui + "DebugHud/Buttons/FreeSpins");
            Player.Tap(Ui + "Spin");
            // Waits up to 10 s for the SMB3 intro, which must carry SMB3FreeSpinsIntro; then waits
            // up to 20 s for it to go and for the dividers to show again.
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Ui + "free-spins-intro-smb3(Clone)") != null, 10f));
            Assert.NotNull(Player.Find(Ui + "free-spins-intro-smb3(Clone)").GetComponent<SMB3FreeSpinsIntro>());
            Assert.All(dividers, d => Assert.False(d.activeSelf));
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Ui + "free-spins-intro-smb3(Clone)") == null, 20f));
            Assert.All(dividers, d => Assert.True(d.activeSelf));
        }

        [Fact]
        public void AFullMeterWithoutCreditsEmptiesInsteadOfStartingTheBonus() { NewPlayer.Run(typeof(MeterTests), nameof(NoCredits)); }

        static void NoCredits()
        {
            using GameServer.Server server = EnterSmb();
            int before = SuperMonkeyBonusTrigger._currentPoints;
            // No credits are held, so a full meter has nothing to pay.
            Assert.Equal(0d, SlotMachine.instance._model.GetCustomMechanics<CustomBonusPoints>()._credits);
            int last = before;
            bool emptied = false;
            // Only the party gives points here; when they reach the goal the meter starts again from nothing.
            for (float t = 0; t < 600f && !emptied; t += Player.FrameTime)
            {
                Player.Step();
                int now = SuperMonkeyBonusTrigger._currentPoints;
                emptied = now < last;
                last = now;
            }
            Assert.True(emptied);
            // The meter must fall all the way to 0, not merely decrease.
            Assert.Equal(0, SuperMonkeyBonusTrigger._currentPoints);
            Player.Run(8f);
            // 8 s later no mini-game exists under the theme and the machine is not in a bonus
            // game.
            Assert.Null(SlotMachine.instance._themeConfig.GetComponentInChildren<MiniGameBase>());
            Assert.False(SlotMachine.instance._inBonusGame);
        }

        [Fact]
        public void OnlyActivePartyPlayersGiveRewardsWhenTheirTimeComesAndHeldTimersWait() { NewPlayer.Run(typeof(MeterTests), nameof(Party)); }

        static void Party()
        {
            using GameServer.Server server = EnterSmb();
            FakeSocialSlotsPartyModel model = FakeSocialSlotsParty._instance._model;
            List<int> givers = new List<int>();
            // Records the index of each player that gives a reward.
            model.OnPlayerGiveReward += givers.Add;
            FakeSocialSlotsPartyModel.Player[] players = model._players.ToArray();
            // Index 0 is the local player "You", and the names of active players must all differ.
            Assert.Equal("You", players[0]._player.name);
            string[] active = players.Where(p => p._active).Select(p => p._player.name).ToArray();
            Assert.Equal(active.Length, active.Distinct().Count());

            // Held back, no timer runs out; after the hold they do, and only active players other than "You" give.
            model.AddTimeToPlayerTimers(1000f);
            // Runs for longer than REWARD_MAX, yet with 1000 s added to the timers CheckForRewards
            // must still find no giver.
            Player.Run(FakeSocialSlotsPartyModel.REWARD_MAX + 1f);
            model.CheckForRewards();
            Assert.Empty(givers);
            // Taking the 1000 s back lets the time already run out the timers.
            model.AddTimeToPlayerTimers(-1000f);
            model.CheckForRewards();
            Assert.NotEmpty(givers);
            // A giver is never index 0, is always active and gives at most once per check.
            Assert.All(givers, i => Assert.True(i > 0 && model._players[i]._active));
            Assert.Equal(givers.Count, givers.Distinct().Count());
        }

        [Fact]
        public void APartyThatWakesAfterTheMechanicsIsWaitedForAndThenGivesPoints() { NewPlayer.Run(typeof(MeterTests), nameof(LateParty)); }

        static void LateParty()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            // The machine's meter and party come up after its mechanics.
            Resources.Load<GameObject>(SlotMachine.THEME_RESOURCE_PREFIX + "smb").transform.Find("MeterUI").gameObject.SetActive(false);
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB");
            // Waits for the mechanics while the meter is still inactive.
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._model.GetCustomMechanics<CustomBonusPoints>() != null, 5f));

            // Idle frames before the party wakes throw nothing.
            StringWriter log = new StringWriter();
            // Console output is captured for 2 s and restored in finally, even if Run throws; the
            // log must not contain "Exception".
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try { Player.Run(2f); }
            finally { Console.SetOut(console); }
            Assert.DoesNotContain("Exception", log.ToString());

            // Once it wakes, the mechanics hook it up and it gives points while idle.
            int start = SuperMonkeyBonusTrigger._currentPoints;
            // Reactivating MeterUI on the instantiated theme wakes the party, and the points must
            // then rise within 60 s.
            SlotMachine.instance._themeConfig.transform.Find("MeterUI").gameObject.SetActive(true);
            Assert.True(NewPlayer.RunUntil(() => SuperMonkeyBonusTrigger._currentPoints > start, 60f));
        }
    }
}
