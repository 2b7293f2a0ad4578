/*
 * Drives the quest feature through the running game: each Fact hands a static scenario to
 * NewPlayer.Run by name, and the scenarios tap UI paths, step frames and read live singletons to
 * check progress, rewards and the quest table. EnterSMB1 brings a new player from the lobby into
 * the SMB1 machine with a fixed random seed. SpinAndWait taps Spin and waits for the spin or a
 * window, so progress figures repeat from run to run. Each scenario holds the server it gets in a
 * using declaration, so the server is disposed when the scenario returns.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class QuestTests
    {
        const string Machine = "Cameras/Root/slot-machine(Clone)/UI/";
        const string Windows = "Cameras/Root/ui-manager(Clone)/Windows/";

        /// <summary>
        /// Waits up to 10 seconds until the lobby can be left and tuning data is loaded, since the
        /// tile tap and the quest rules need both. It then waits up to 5 seconds for the theme
        /// config. The two frames let the machine finish entering before the seed is replaced, so
        /// every run spins with seed 1.
        /// </summary>
        static GameServer.Server EnterSMB1()
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB1");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            Brain.instance._rnd = new UnityRandom(1);
            return server;
        }

        /// <summary>
        /// Stops at whichever comes first, the spin ending or a window appearing, so a reward
        /// window that holds the machine in its end-of-spin state does not stall the wait. The two
        /// frames after the tap matter because the condition is already true while idle, and
        /// polling at once could return before the spin starts.
        /// </summary>
        static void SpinAndWait()
        {
            Player.Tap(Machine + "Spin");
            Player.Step(2);
            NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin || WindowManager.instance.IsShowingWindow(), 10f);
        }

        /// <summary>
        /// Reads the shown text of a label through its TextBoxProxy component.
        /// </summary>
        static string Text(string path) { return Player.Find(path).GetComponent<TextBoxProxy>().text; }

        [Fact]
        public void SpinsCompleteTheQuestTheRewardIsCreditedTheLevelRisesAndTheNextQuestStarts() { NewPlayer.Run(typeof(QuestTests), nameof(CompleteQuest)); }

        static void CompleteQuest()
        {
            using GameServer.Server server = EnterSMB1();
            // One BetUp tap lifts the entry bet to the quest minimum, so each of the three spins
            // counts.
            Player.Tap(Machine + "BetUp");
            Assert.Equal("Spin 3 times (0.00%)", Text(Machine + "QuestBar/Root/Description"));
            SpinAndWait();
            SpinAndWait();
            // Two of three spins give 2/3 = 0.6666…, shown as 66.66%, so the percentage is cut to
            // two decimals rather than rounded to 66.67.
            Assert.Equal("Spin 3 times (66.66%)", Text(Machine + "QuestBar/Root/Description"));
            // The balances are read before the last spin so the reward can be checked as a
            // difference.
            double coins = Brain.instance._credits.GetCredits(), gems = Brain.instance._gems.GetCredits();

            SpinAndWait();
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "quest-reward(Clone)/TapToContinue") != null, 10f));
            double payout = SlotMachine.instance._model._currentSpinResultSummary._totalPayout;
            Assert.Equal(2, (int)DataPersister.instance._data.xpLevel);
            // The last spin takes the 200 bet and adds its own payout, and the quest adds 5,000
            // coins. For example, 10,000 coins with a payout of 0 must end at 14,800.
            Assert.Equal(coins - 200 + payout + 5000, Brain.instance._credits.GetCredits());
            Assert.Equal(gems + 5, Brain.instance._gems.GetCredits());
            Assert.Equal("5,000", Text(Windows + "quest-reward(Clone)/CoinPrize/Text"));
            // The reward window shows while the machine still counts as spinning or at end of
            // spin. That state has cleared only once every window has closed, as the last checks
            // show.
            Assert.True(SlotMachine.instance.IsSpinningOrEndOfSpin);

            // The chest leads to the overview of level 2, whose quest needs bets of 500. The
            // Single part appears after the overview itself, which is why it has its own wait.
            Player.Tap(Windows + "quest-reward(Clone)/Chest/Button");
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "quest-overview(Clone)") != null, 5f));
            Assert.Equal("2", Text(Windows + "quest-overview(Clone)/Levels/currLevel/Text"));
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "quest-overview(Clone)/Single") != null, 2f));
            Assert.Equal("Requires bets of 500 or higher", Text(Windows + "quest-overview(Clone)/Single/MinBet"));
            // IncreaseBet in the overview sets the bet to the quest minimum and closes every
            // window.
            Player.Tap(Windows + "quest-overview(Clone)/BetButtons/IncreaseBet");
            Assert.True(NewPlayer.RunUntil(() => !WindowManager.instance.IsShowingWindow(), 5f));

            // The next quest is the level 2 WinX quest, the bar shows level 2, and the Spin button
            // can be used again.
            Quest quest = QuestManager.instance.GetCurrentQuest();
            Assert.Equal(Quest.Type.WinX, quest._type);
            Assert.Equal(2, quest._level);
            Assert.Equal(500d, SlotMachine.instance._model._currentBetAmount);
            Assert.Equal("2", Text(Machine + "QuestBar/Root/Level"));
            Assert.False(SlotMachine.instance.IsSpinningOrEndOfSpin);
            Assert.True(Player.Find(Machine + "Spin").GetComponent<UnityEngine.UI.Button>().interactable);
        }

        [Fact]
        public void BetsUnderTheQuestMinimumDoNotCountAndHigherBetsAddTheBonus() { NewPlayer.Run(typeof(QuestTests), nameof(BetRules)); }

        static void BetRules()
        {
            using GameServer.Server server = EnterSMB1();
            Quest quest = QuestManager.instance.GetCurrentQuest();
            // At the entry bet the bar shows its too-low overlay, and a spin at that bet leaves
            // progress at 0.
            Assert.True(Player.Find(Machine + "QuestBar/Root/BetTooLow") != null);
            Assert.Equal("Bet 200 or higher to continue", Text(Machine + "QuestBar/Root/BetTooLow/Text"));
            SpinAndWait();
            Assert.Equal(0d, quest._progress);

            // Two bets over the minimum: 10% more progress a step.
            Player.Tap(Machine + "BetUp");
            // The first of the three taps reaches the 200 minimum, and the next two go past it.
            Player.Tap(Machine + "BetUp");
            Player.Tap(Machine + "BetUp");
            Assert.Null(Player.Find(Machine + "QuestBar/Root/BetTooLow"));
            Assert.Equal("+20% Quest Progress!", Text(Machine + "QuestBar/Root/Bonus/Text"));
            SpinAndWait();
            // One spin now counts 1.2 instead of 1, and 1.2 of 3 spins shows as 40.00%.
            Assert.Equal(1.2, quest._progress, 6);
            Assert.Equal("Spin 3 times (40.00%)", Text(Machine + "QuestBar/Root/Description"));
        }

        [Fact]
        public void TheQuestTableSkipsBadLinesAndALevelWithoutAQuestGivesTheEmptyQuest() { NewPlayer.Run(typeof(QuestTests), nameof(Table)); }

        static void Table()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => TuningDataManager._data != null, 10f));
            TuningData data = TuningDataManager._data;
            // Replaces the quest table with a comment line, a line starting with an asterisk, one
            // good level 1 SpinX line for SMB1, a level 2 line with an unknown type, a line whose
            // level is not a number, and a level 3 FreeMaxBet line.
            data.ql = "# comment\n*3,5\nSMB1\t1\tSpinX\t\t\t5\t3\t10\t100\t200\t500\t1\t2\t3\t0\t1\n"
                + "SMB1\t2\tNoSuchType\t\t\t5\t3\t10\t100\t200\t500\t1\t2\t3\t0\t1\n"
                + "SMB1\tx\tSpinX\n"
                + "SMB1\t3\tFreeMaxBet\t\t\t30\t30\t30\t100\t200\t500\t1\t2\t3\t0\t1";
            QuestManager qm = QuestManager.instance;
            // GotTuningData parses the table again. The checks show that a quest's index is its
            // level minus one: index 0 holds the level 1 SpinX quest with quantity 3.
            qm.GotTuningData(data);

            // The level count still reaches 3 though level 2 was dropped. A skipped level and an
            // unknown machine name both give Quest.Type.None.
            Assert.Equal(3, qm.GetMaxLevel());
            Assert.Equal(Quest.Type.SpinX, qm.GetQuest("SMB1", 0)._type);
            Assert.Equal(Quest.Type.None, qm.GetQuest("SMB1", 1)._type);
            Assert.Equal(Quest.Type.None, qm.GetQuest("Sonic", 0)._type);
            Assert.Equal(3d, qm.GetQuest("SMB1", 0)._quantity);
            Assert.True(qm.IsTreasureNode(2));
            Assert.True(qm.IsBossNode(2));
            Assert.False(qm.IsBossNode(3));
            Assert.Equal(3, qm.GetFirstBossNode());
            // The chest table is read from the same tuning data: chest 1 gives 5 gems, and chest 2
            // does not exist.
            Assert.Equal(5, qm.GetChestInfo(1)._gemReward);
            Assert.Null(qm.GetChestInfo(2));
        }

        [Fact]
        public void TheDifficultyWindowClosedUnchangedKeepsTheQuestAndADestroyedBarFollowsNoMoreBets() { NewPlayer.Run(typeof(QuestTests), nameof(DifficultyAndBar)); }

        static void DifficultyAndBar()
        {
            using GameServer.Server server = EnterSMB1();
            Player.Tap(Machine + "BetUp");
            SpinAndWait();
            SpinAndWait();
            Quest quest = QuestManager.instance.GetCurrentQuest();
            // One tap to the minimum and two spins leave progress at 2 and star index 1, which is
            // the entry the window is expected to mark.
            Assert.Equal(1, quest._starIndex);

            // Tuning with three chests, the second open from level 1; the window opens on the quest's difficulty and
            // closes with no choice made.
            TuningDataManager._data.ci = "Silver Chest\t60\t5\t1\t5,000\t1\t10\nGold Chest\t240\t15\t1\t25,000\t5\t25\n"
                + "Platinum Chest\t480\t30\t5\t100,000\t10\t50";
            QuestManager.instance.GotTuningData(TuningDataManager._data);
            // Every UI field the window reads is filled with a bare GameObject carrying a
            // TextBoxProxy, so the window can run without its prefab.
            Func<GameObject> ui = () => new GameObject("Part", typeof(TextBoxProxy));
            QuestDifficultyWindow window = new GameObject("quest-difficulty").AddComponent<QuestDifficultyWindow>();
            window._questInfo = Enumerable.Range(0, 3).Select(i => new QuestDifficultyWindow.QuestInfo
            {
                _diffictultyText = ui().GetComponent<TextBoxProxy>(), _betText = ui().GetComponent<TextBoxProxy>(),
                _selectable = ui(), _selected = ui(), _locked = ui(),
            }).ToArray();
            window._confirmPopup = ui();
            window._rewardPopup = ui();
            window._unlock2 = ui().GetComponent<TextBoxProxy>();
            window._unlock3 = ui().GetComponent<TextBoxProxy>();
            // Two frames let the window start and mark entry 1, the quest's star index, as
            // selected.
            Player.Step(2);
            Assert.True(window._questInfo[1]._selected.activeSelf);
            // TryHide succeeds with no choice made, and the same quest object keeps its progress
            // and star index.
            Assert.True(window.TryHide());
            Player.Step(2);
            Assert.Same(quest, QuestManager.instance.GetCurrentQuest());
            Assert.Equal(2d, quest._progress);
            Assert.Equal(1, quest._starIndex);

            // The bar destroyed while the quest runs: a bet change no longer reaches it.
            QuestBar bar = Player.Find(Machine + "QuestBar").GetComponent<QuestBar>();
            // The overlay is held before the bar is destroyed so that it can still be checked
            // afterwards.
            GameObject tooLow = bar._disabledOverlay;
            Assert.False(tooLow.activeSelf);
            UnityEngine.Object.Destroy(bar.gameObject);
            Player.Step(2);
            // BetDown takes the bet to 100, below the 200 minimum, yet the overlay stays hidden
            // because no bet change reaches the destroyed bar.
            Player.Tap(Machine + "BetDown");
            Player.Step(2);
            Assert.Equal(100d, SlotMachine.instance._model._currentBetAmount);
            Assert.False(tooLow.activeSelf);
        }
    }
}
