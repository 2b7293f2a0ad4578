using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class PauseTests
    {
        [Fact]
        public void APauseMidSpinSavesThePayoutAndSchedulesNotificationsAndALongOneEndsTheSession() { NewPlayer.Run(typeof(PauseTests), nameof(PauseAndResume)); }

        static void PauseAndResume()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/Sonic");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            DataPersister.instance._log.firstName = "Sam";
            Brain.instance._rnd = new UnityRandom(51);
            double before = Brain.instance._credits.GetCredits();
            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/Spin");
            Player.Step(3);
            Assert.True(SlotMachine.instance._isSpinning);

            Player.Pause();
            Assert.Equal(before - 100 + 400, (double)DataPersister.instance._data.numCoins);
            string[] notes = Pushwoosh.StandInLocalNotifications.Select(n => n.Key).ToArray();
            Assert.Equal(7, notes.Length);
            Assert.Equal("Sam, your bonus chest is ready to open!", notes[0]);
            Assert.Equal(1800, Pushwoosh.StandInLocalNotifications[0].Value);
            Assert.All(notes.Skip(2), n => Assert.Contains(n, new[] { "Sam, your free coins are waiting!", "Sam, the reels are ready to spin!" }));

            BrainForPausing.instance._backgroundedTime = BrainForPausing.instance._backgroundedTime.AddMinutes(-31);
            Assert.True(BrainForPausing.instance._sessionTime > 0d);
            Player.Resume();
            Assert.Equal(0d, BrainForPausing.instance._sessionTime);
            Player.Run(2f);
            Assert.True(MusicController.instance._source.isPlaying);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            Assert.Equal(before - 100 + 400, Brain.instance._credits.GetCredits());
        }

        [Fact]
        public void ARunThatDidNotEndCleanlyIsReportedWithItsLastLogLines()
        {
            string dir = NewPlayer.NewDataDir();
            NewPlayer.Run(typeof(PauseTests), nameof(LogAndCrash), dir);
            NewPlayer.Run(typeof(PauseTests), nameof(ReportsTheCrash), dir);
        }

        static void LogAndCrash()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            DataPersister.instance.SaveData();
            FC.Debug.Log("the last words of the first run");
        }

        static void ReportsTheCrash()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.Equal(1, DataPersister.instance._log.crashes);
            Assert.EndsWith("the last words of the first run", FC.Debug.GetLastLog());
        }
    }
}
