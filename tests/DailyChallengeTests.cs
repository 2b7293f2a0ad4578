using System;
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
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && DailyChallengeManager._questDict != null, 10f));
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
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
        }

        static string Text(string path) { return Player.Find(path).GetComponent<TextBoxProxy>().text; }

        static Quest Challenge(Quest.Type type) { return DailyChallengeManager._questDict[type]; }

        [Fact]
        public void SpinsCompleteAChallengeItsPopupPaysOnceAndTheWindowListsIt() { NewPlayer.Run(typeof(DailyChallengeTests), nameof(CompleteChallenge)); }

        static void CompleteChallenge()
        {
            using GameServer.Server server = EnterSMB1();
            SpinAndWait();
            SpinAndWait();
            Assert.Null(Player.Find(Popup + "Challenge"));
            SpinAndWait();
            Assert.False(SlotMachine.instance._model._gotBigWin);
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Popup + "Collect") != null, 2f));
            Assert.Equal("Spin 3 Times", Text(Popup + "Challenge/Description"));
            Assert.Equal("3/3", Text(Popup + "Challenge/Progress"));

            double coins = Brain.instance._credits.GetCredits();
            Player.Tap(Popup + "Collect");
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Popup + "Challenge") == null, 5f));
            Assert.Equal(coins + 10000, Brain.instance._credits.GetCredits());
            Assert.Equal(1d, Challenge(Quest.Type.CompleteOthers)._progress);
            Assert.Contains("SpinX", DataPersister.instance._data._dailyChallengeCollected);

            // A completed and collected challenge pays no more.
            coins = Brain.instance._credits.GetCredits();
            SpinAndWait();
            Player.Run(1f);
            Assert.Null(Player.Find(Popup + "Challenge"));
            Assert.Equal(coins - 100 + SlotMachine.instance._model._currentSpinResultSummary._totalPayout, Brain.instance._credits.GetCredits());

            Player.Tap("bottom-bar(Clone)/Challenges");
            Player.Run(1f);
            Assert.Equal("DONE", Text(Window + "SpinX/Complete/Text"));
            Assert.Equal("0/1", Text(Window + "BigWinX/Progress"));
            Assert.Equal("1/2", Text(Window + "CompleteOthers/Progress"));
            TimeSpan left = DailyChallengeManager.GetResetTimeLeft();
            Assert.Equal(string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(left.TotalHours), left.Minutes, left.Seconds), Text(Window + "ResetsIn"));
        }

        [Fact]
        public void ChallengesKeepTheirOwnProgressAndATuningArrivalDoesNotCountTwice() { NewPlayer.Run(typeof(DailyChallengeTests), nameof(OwnProgress)); }

        static void OwnProgress()
        {
            using GameServer.Server server = EnterSMB1();
            DailyChallengeManager.Init();
            SpinAndWait();
            Assert.Equal(1d, Challenge(Quest.Type.SpinX)._progress);
            Assert.Equal(1d, DataPersister.instance._data._dailyChallengeProgress["SpinX"]);
            // The level's quest (spin 3 times at 200 or more) did not count the 100 bet.
            Assert.Equal(0d, QuestManager.instance.GetCurrentQuest()._progress);
            Assert.Equal(0d, (double)DataPersister.instance._data.currentQuestPercent);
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
            DailyChallengeManager.OnChallengesReset += () => reset = true;

            // Still today: nothing changes.
            TimeSpan left = DailyChallengeManager.GetResetTimeLeft();
            Assert.False(reset);
            Assert.Equal(1d, Challenge(Quest.Type.SpinX)._progress);

            data._dailyChallengeDate = data._dailyChallengeDate.AddDays(-1);
            Player.Step();
            left = DailyChallengeManager.GetResetTimeLeft();
            Assert.True(reset);
            Assert.Equal(0d, Challenge(Quest.Type.SpinX)._progress);
            Assert.Empty(data._dailyChallengeCollected);
            Assert.InRange(left.TotalHours, 0, 24);
            Assert.Equal(ServerTimeManager.instance.GetServerTimeLocal().Date, data._dailyChallengeDate.Date);
        }
    }
}
