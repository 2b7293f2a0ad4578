/*
 * Checks the daily challenges by spinning the SMB1 machine at its 100 bet with a seeded generator
 * that avoids big wins. Three spins complete the spins challenge, its popup pays 10,000 once, and
 * the collect advances the complete-others challenge. The window then lists progress and the time
 * to reset. Further tests check that progress is kept per challenge and persisted without double
 * counting, that tuning with no challenge section still lets spins run, and that moving the
 * persisted challenge date back a day resets progress and the collected list. The tests share the
 * machine, popup and window paths.
 */
using System;
using System.IO;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class DailyChallengeTests
    {
        const string Machine = "Cameras/Root/slot-machine(Clone)/UI/";
        const string Popup = "Cameras/Root/top-bar(Clone)/daily-challenge-popup(Clone)/Root/";
        const string Window = "Cameras/Root/ui-manager(Clone)/Windows/daily-challenges(Clone)/";

        static GameServer.Server EnterSMB1()
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            // Waits until the challenge dictionary is filled, so Challenge can look up types once
            // this returns.
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && DailyChallengeManager._questDict.Count > 0, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB1");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            // Boards without a big win: only the spins challenge completes.
            Brain.instance._rnd = new UnityRandom(7);
            return server;
        }

        static void SpinAndWait()
        {
            Player.Tap(Machine + "Spin");
            Player.Step(2);
            // Each spin is fully settled before the next tap, so coin and progress checks see
            // finished results.
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
        }

        static string Text(string path) { return Player.Find(path).GetComponent<TextBoxProxy>().text; }

        /// <summary>
        /// Looks the type up directly in the dictionary, so a type that is not loaded throws
        /// instead of returning null.
        /// </summary>
        static Quest Challenge(Quest.Type type) { return DailyChallengeManager._questDict[type]; }

        [Fact]
        public void SpinsCompleteAChallengeItsPopupPaysOnceAndTheWindowListsIt() { NewPlayer.Run(typeof(DailyChallengeTests), nameof(CompleteChallenge)); }

        static void CompleteChallenge()
        {
            using GameServer.Server server = EnterSMB1();
            SpinAndWait();
            SpinAndWait();
            // Two spins leave the challenge at 2/3, and no popup appears yet.
            Assert.Null(Player.Find(Popup + "Challenge"));
            SpinAndWait();
            Assert.False(SlotMachine.instance._model._gotBigWin);
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Popup + "Collect") != null, 2f));
            Assert.Equal("Spin 3 Times", Text(Popup + "Challenge/Description"));
            Assert.Equal("3/3", Text(Popup + "Challenge/Progress"));

            double coins = Brain.instance._credits.GetCredits();
            Player.Tap(Popup + "Collect");
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Popup + "Challenge") == null, 5f));
            // Worked: collecting pays exactly the 10,000 reward.
            Assert.Equal(coins + 10000, Brain.instance._credits.GetCredits());
            // Collecting one challenge counts 1 toward CompleteOthers, which the window later
            // shows as 1/2.
            Assert.Equal(1d, Challenge(Quest.Type.CompleteOthers)._progress);
            Assert.Contains("SpinX", DataPersister.instance._data._dailyChallengeCollected);

            // A completed and collected challenge pays no more.
            coins = Brain.instance._credits.GetCredits();
            SpinAndWait();
            Player.Run(1f);
            Assert.Null(Player.Find(Popup + "Challenge"));
            // Worked: only the 100 bet and the spin's own payout change the balance; the collected
            // challenge adds nothing.
            Assert.Equal(coins - 100 + SlotMachine.instance._model._currentSpinResultSummary._totalPayout, Brain.instance._credits.GetCredits());

            Player.Tap("bottom-bar(Clone)/Challenges");
            Player.Run(1f);
            Assert.Equal("DONE", Text(Window + "SpinX/Complete/Text"));
            Assert.Equal("0/1", Text(Window + "BigWinX/Progress"));
            Assert.Equal("1/2", Text(Window + "CompleteOthers/Progress"));
            TimeSpan left = DailyChallengeManager.GetResetTimeLeft();
            // The hours are the floor of the total hours rather than the hour field, so a time
            // left of 1 day and 2 hours would read 26.
            Assert.Equal(string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(left.TotalHours), left.Minutes, left.Seconds), Text(Window + "ResetsIn"));

            // A view set again keeps its full bar: half of 200 from the 20 minimum.
            DailyChallengeView others = Player.Find(Window + "CompleteOthers").GetComponent<DailyChallengeView>();
            others.Init(Challenge(Quest.Type.CompleteOthers));
            // Worked: 110 is 20 + (200 − 20) × 1/2, the bar at half progress above its 20 minimum,
            // and it must survive Init running a second time.
            Assert.Equal(110f, others._progressBarFill.sizeDelta.x);
        }

        [Fact]
        public void ChallengesKeepTheirOwnProgressAndATuningArrivalDoesNotCountTwice() { NewPlayer.Run(typeof(DailyChallengeTests), nameof(OwnProgress)); }

        static void OwnProgress()
        {
            using GameServer.Server server = EnterSMB1();
            // Init runs again on top of the boot's own setup; one spin must still count as exactly
            // 1, both live and in the persisted progress.
            DailyChallengeManager.Init();
            SpinAndWait();
            Assert.Equal(1d, Challenge(Quest.Type.SpinX)._progress);
            Assert.Equal(1d, DataPersister.instance._data._dailyChallengeProgress["SpinX"]);
            // The level's quest (spin 3 times at 200 or more) did not count the 100 bet.
            Assert.Equal(0d, QuestManager.instance.GetCurrentQuest()._progress);
            Assert.Equal(0d, (double)DataPersister.instance._data.currentQuestPercent);
        }

        [Fact]
        public void WithoutChallengesInTheTuningSpinsRunAndANewDayRefreshesTheWindowsChallenges() { NewPlayer.Run(typeof(DailyChallengeTests), nameof(NoChallenges)); }

        static void NoChallenges()
        {
            // The server's tuning has no challenge section.
            string source = Path.Combine(AppContext.BaseDirectory, "data");
            // A fresh temporary folder per run, so editing the copied tuning never touches the
            // shared test data.
            string data = Path.Combine(Path.GetTempPath(), "game-test-data-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(data, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            JObject tuning = JObject.Parse(File.ReadAllText(Path.Combine(data, "tuning.json")));
            // Drops the whole challenge section before the server is started from the copy.
            tuning.Remove("_dc");
            File.WriteAllText(Path.Combine(data, "tuning.json"), tuning.ToString());
            using GameServer.Server server = Host.StartServer(data);
            Host.Boot();
            Assert.True(NewPlayer.RunUntil(() => GameLoadingManager._allLoadingDone, 30f));
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB1");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            Brain.instance._rnd = new UnityRandom(7);
            double coins = Brain.instance._credits.GetCredits();
            SpinAndWait();
            Assert.Equal(coins - 100 + SlotMachine.instance._model._currentSpinResultSummary._totalPayout, Brain.instance._credits.GetCredits());
            // The spin settles with only the bet and payout applied, and no challenge is loaded.
            Assert.Empty(DailyChallengeManager._questDict);

            // Later tuning brings the spins challenge alone; a new day while the window shows refreshes it.
            DailyChallengeManager.GotTuningData(new TuningData { _dc = "Daily\t1\tSpinX\t\t\t3\t3\t3\t0\t0\t0\t10000\t10000\t10000\t0\t0" });
            SpinAndWait();
            Player.Tap("bottom-bar(Clone)/Challenges");
            Player.Run(1f);
            // The spin after the late tuning counts toward the new challenge.
            Assert.Equal("1/3", Text(Window + "SpinX/Progress"));
            PersistedData pd = DataPersister.instance._data;
            // Moving the persisted date back one day while the window is open; within 1.5 s the
            // window must show 0/3 and the date must be today's server date.
            pd._dailyChallengeDate = pd._dailyChallengeDate.AddDays(-1);
            Player.Run(1.5f);
            Assert.Equal("0/3", Text(Window + "SpinX/Progress"));
            Assert.Equal(ServerTimeManager.instance.GetServerTimeLocal().Date, pd._dailyChallengeDate.Date);
        }

        [Fact]
        public void ANewServerDayResetsTheChallenges() { NewPlayer.Run(typeof(DailyChallengeTests), nameof(NewDay)); }

        static void NewDay()
        {
            using GameServer.Server server = EnterSMB1();
            SpinAndWait();
            PersistedData data = DataPersister.instance._data;
            data._dailyChallengeCollected.Add("BigWinX");
            bool reset = false;
            // Records whether the reset event fires.
            DailyChallengeManager.OnChallengesReset += () => reset = true;

            // Still today: nothing changes.
            TimeSpan left = DailyChallengeManager.GetResetTimeLeft();
            Assert.False(reset);
            Assert.Equal(1d, Challenge(Quest.Type.SpinX)._progress);

            // After the date is moved back and one step runs, the next query finds a reset: the
            // event has fired, progress is 0, the collected list is empty, and the time left is
            // within one day.
            data._dailyChallengeDate = data._dailyChallengeDate.AddDays(-1);
            Player.Step();
            left = DailyChallengeManager.GetResetTimeLeft();
            Assert.True(reset);
            Assert.Equal(0d, Challenge(Quest.Type.SpinX)._progress);
            // Cleared even of the BigWinX entry that was added by hand.
            Assert.Empty(data._dailyChallengeCollected);
            Assert.InRange(left.TotalHours, 0, 24);
            Assert.Equal(ServerTimeManager.instance.GetServerTimeLocal().Date, data._dailyChallengeDate.Date);
        }
    }
}
