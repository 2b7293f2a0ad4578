/*
 * Covers the admin debug tools on the options screen: the gameplay tracker's bankroll and
 * free-spin counting, the final board overlay, the admin UI switch with its quest picker, and the
 * absence of debug buttons for players. OpenOptionsInSonic enters a theme, seeds Brain's random
 * source with 3 and sets DataPersister.IsAdmin, and only then opens the options screen, so the
 * screen is built with that flag. OpenTracker opens the tracker from the debug page and returns
 * its component. The tracker's output is read as lines of text, and many assertions depend on
 * their order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class TestToolsTests
    {
        const string Machine = "Cameras/Root/slot-machine(Clone)/UI/";
        const string DebugPage = "Cameras/Root/ui-manager(Clone)/Windows/options-screen(Clone)/DebugButtons/options-debug-buttons(Clone)/FirstPage/";

        /// <summary>Into Sonic (or theme) on an admin's device (as DataPersister would decide for a tester's), the options screen open.</summary>
        static GameServer.Server OpenOptionsInSonic(bool admin, string theme = "Sonic")
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/" + theme);
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            // Seeding here, after the machine loads and before any spin, keeps the boards of the
            // tests' spins the same from run to run.
            Brain.instance._rnd = new UnityRandom(3);
            // The flag is set before the options screen opens, so it decides whether the screen
            // builds its debug buttons, which NotAdmin checks.
            DataPersister.IsAdmin = admin;
            Player.Tap("Cameras/Root/top-bar(Clone)/Options");
            Player.Run(1f);
            return server;
        }

        static DebugGameplayTracker OpenTracker()
        {
            Assert.True(Player.Tap(DebugPage + "Gameplay Tracker"));
            Player.Run(1f);
            return Player.Find(Machine + "debug-gameplay-tracker(Clone)").GetComponent<DebugGameplayTracker>();
        }

        /// <summary>
        /// Splitting on newlines gives one entry per stat. The tests index the entries by position,
        /// so line order is part of the expected output.
        /// </summary>
        static string[] Output(DebugGameplayTracker tracker) { return tracker._outputText.text.Split('\n'); }

        [Fact]
        public void ABankrollRunReportsItsSpinsAndBalanceRangeAndTheFinalBoardListsTheBoard() { NewPlayer.Run(typeof(TestToolsTests), nameof(BankrollRunAndFinalBoard)); }

        static void BankrollRunAndFinalBoard()
        {
            using GameServer.Server server = OpenOptionsInSonic(true);
            DebugGameplayTracker tracker = OpenTracker();
            // The balance is set to 350 and the tracker reset, so the run's highest balance is
            // 350.
            tracker.ResetCoinBalance(350);
            Player.Tap(Machine + "debug-gameplay-tracker(Clone)/Reset");
            bool complete = false;
            // OnRunComplete is subscribed before the run starts, so even a quick finish is seen.
            tracker.OnRunComplete += () => complete = true;

            // Every spin loses: the run goes until 50 coins cannot pay the bet of 100.
            DebugButtonsHandler.instance.ForceCustom(() => SlotMachine.instance._model._currentSpinResultSummary._totalPayout == 0, false);
            Player.Tap(Machine + "debug-gameplay-tracker(Clone)/Bankrupt");
            Assert.True(SlotMachine.instance._isAutoSpinning);
            // Tracking is off while the bankroll run autospins and back on once it completes, as
            // checked below.
            Assert.False(TrackingEngine.isEnabled);
            Assert.True(NewPlayer.RunUntil(() => complete, 30f));
            // 350 - 3 x 100 = 50: three paid spins and 300 coins bet, nothing won so payback is
            // 0.0%, with the balance ranging from 350 down to 50.
            Assert.Equal(new[] { "Paid Spins: 3", "Free or Special Spins: 0", "Coins Bet: 300", "Coins Won: 0", "Payback: 0.0%", "Coins From Bonus: 0", "Coins From Quests: 0", "Highest Bank Balance: 350", "Lowest Bank Balance: 50" }, Output(tracker));
            Assert.False(SlotMachine.instance._isAutoSpinning);
            Assert.True(TrackingEngine.isEnabled);
            // StatsRun(true) returns false once the run has finished.
            Assert.False(DebugGameplayTracker.StatsRun(true));
            Assert.Equal(50d, Brain.instance._credits.GetCredits());

            // The final board overlay lists the board just shown, and the next one after a spin.
            DebugButtonsHandler.instance.ForceCustom(() => true, true);
            Player.Run(2f);
            Player.Tap("Cameras/Root/top-bar(Clone)/Options");
            Player.Run(1f);
            Assert.True(Player.Tap(DebugPage + "Final Board"));
            Player.Run(1f);
            // Board() and Overlay() both give one string per reel, symbols top to bottom, so the
            // arrays match only if the overlay follows the model's last board.
            Assert.Equal(Board(), Overlay());
            // 1000 more coins lift the balance from 50 to 1050, so the next bet can be paid.
            Brain.instance._credits.AddCredits(1000);
            Player.Tap(Machine + "Spin");
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            Player.Step(2);
            Assert.Equal(Board(), Overlay());
        }

        static string[] Board()
        {
            return SlotMachine.instance._model._symbolCollectionManagerModel._finalBoard.Select(reel => string.Join(" ", reel.Select(s => s._symbolValue))).ToArray();
        }

        static string[] Overlay()
        {
            Transform reels = Player.Find(Machine + "final-board-debug(Clone)/Reels").transform;
            // Each reel child holds one text per symbol, and the second line of each text is taken
            // as the symbol name, so every text needs at least two lines.
            return Enumerable.Range(0, reels.childCount).Select(i => string.Join(" ", reels.GetChild(i).GetComponentsInChildren<TextBoxProxy>().Select(t => t.text.Split('\n')[1]))).ToArray();
        }

        [Fact]
        public void InBankrollModeFreeSpinsPlayOnAndCountApartFromPaidSpins() { NewPlayer.Run(typeof(TestToolsTests), nameof(BankrollFreeSpins)); }

        static void BankrollFreeSpins()
        {
            using GameServer.Server server = OpenOptionsInSonic(true);
            DebugGameplayTracker tracker = OpenTracker();
            Player.Tap(Machine + "debug-gameplay-tracker(Clone)/On");
            // Turning the tracker on does not start autospins by itself.
            Assert.False(SlotMachine.instance._isAutoSpinning);
            List<double> payouts = new List<double>();
            // This is subscribed before the spin, so the paid spin's payout is the first entry and
            // each free spin adds one after it.
            SlotMachine.instance.OnEndOfSpinSequenceDone += () => payouts.Add(SlotMachine.instance._model._currentSpinResultSummary._totalPayout);
            double freeSpinsWon = -1;
            SlotMachine.instance.OnEndFreeSpins += won => freeSpinsWon = won;

            DebugButtonsHandler.instance.ForceScatters();
            Player.Tap(Machine + "Spin");
            // It is read right after the tap, so the number of free spins must already be set when
            // the spin starts.
            int awarded = SlotMachine.instance._model._numFreeSpins;
            Assert.True(NewPlayer.RunUntil(() => freeSpinsWon >= 0, 60f));
            Assert.True(SlotMachine.instance._gameplaySimulator);
            // There is one payout per finished sequence: the paid spin plus each awarded free
            // spin.
            Assert.Equal(1 + awarded, payouts.Count);
            // The first payout belongs to the paid spin, so the free spins' total is the rest.
            Assert.Equal(payouts.Skip(1).Sum(), freeSpinsWon);
            string[] output = Output(tracker);
            Assert.Equal("Paid Spins: 1", output[0]);
            Assert.Equal("Free or Special Spins: " + awarded, output[1]);
            Assert.Equal(string.Format("Coins Won: {0:N0}", payouts.Sum()), output[3]);
        }

        [Fact]
        public void TheAdminUiSwitchShowsTheQuestBarsDebugTextAndThePickerStartsAThemesQuestAlsoFromTheEmptyQuestWithTheTrackerOpen() { NewPlayer.Run(typeof(TestToolsTests), nameof(AdminUiAndQuestPicker)); }

        static void AdminUiAndQuestPicker()
        {
            using GameServer.Server server = OpenOptionsInSonic(true, "SMB1");
            Assert.True(Player.Tap(DebugPage + "Admin UI"));
            Player.Run(1f);
            Assert.True(OptionsScreenDebugButtons._showAdminUI);
            // The debug text shows the SMB1 quest's progress against its target of 3.
            Assert.Equal("(0/3)", Player.Find(Machine + "QuestBar/Root/Debug").GetComponent<TextBoxProxy>().text);

            // The picker: Sonic, its level 2 quest (spin 20 times), restarted.
            Assert.True(Player.Tap(Machine + "QuestDebugSelect/Toggle"));
            // Child 0 of the theme list is taken as Sonic and child 1 of the quest list as its
            // level 2 quest, so reordering either list changes what gets picked.
            Player.Tap(Player.Find(Machine + "QuestDebugSelect/Picker/Themes").transform.GetChild(0).gameObject);
            Player.Tap(Player.Find(Machine + "QuestDebugSelect/Picker/Quests").transform.GetChild(1).gameObject);
            Player.Tap(Machine + "QuestDebugSelect/Picker/Restart");
            Quest quest = QuestManager.instance.GetCurrentQuest();
            Assert.Equal(("Sonic", 2, Quest.Type.SpinX), (quest._themeId, quest._level, quest._type));
            Assert.Equal("(0/20)", Player.Find(Machine + "QuestBar/Root/Debug").GetComponent<TextBoxProxy>().text);

            // In Sonic, a tournament theme whose quest is the empty one, with the tracker open: the picker's Start (not
            // Restart) takes over no progress, and the tracker passes over the empty quest's end.
            if (!DebugButtonsHandler._visibleHud) { Player.Key(KeyCode.Escape); Player.Step(2); }
            Player.Key(KeyCode.Escape);
            Player.Step(2);
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby(), 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/Sonic");
            // The wait also requires the quest type None, so the theme's empty quest is in place
            // before the picker is used.
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeId == "Sonic" && QuestManager.instance.GetCurrentQuest()._type == Quest.Type.None, 10f));
            Player.Tap("Cameras/Root/top-bar(Clone)/Options");
            Player.Run(1f);
            OpenTracker();
            // No theme is tapped this time, and the check below expects Sonic, the machine's own
            // theme.
            Player.Tap(Player.Find(Machine + "QuestDebugSelect/Picker/Quests").transform.GetChild(1).gameObject);
            Player.Tap(Machine + "QuestDebugSelect/Picker/Start");
            quest = QuestManager.instance.GetCurrentQuest();
            // Level 2 at 0% progress shows that Start carried no progress over from the empty
            // quest.
            Assert.Equal(("Sonic", 2, 0d), (quest._themeId, quest._level, quest.GetProgressPercent()));
        }

        [Fact]
        public void ThePlayersOptionsScreenHasNoDebugButtons() { NewPlayer.Run(typeof(TestToolsTests), nameof(NotAdmin)); }

        static void NotAdmin()
        {
            using GameServer.Server server = OpenOptionsInSonic(false);
            Assert.NotNull(Player.Find("Cameras/Root/ui-manager(Clone)/Windows/options-screen(Clone)/Version"));
            // Version being found shows the screen is open. DebugButtons is absent because IsAdmin
            // was false when the screen opened.
            Assert.Null(Player.Find("Cameras/Root/ui-manager(Clone)/Windows/options-screen(Clone)/DebugButtons"));
        }
    }
}
