/*
 * Drives whole game sessions through the player helpers, each scenario running via NewPlayer.Run
 * in its own process, and checks what pausing and crashing leave behind. The pause scenario fixes
 * the random seed and spins, pauses mid-spin, and reads the save file to check that the payout is
 * already in the saved coins; it also checks the local notifications scheduled on pause. It then
 * fakes a long background stay before resuming, and repeats the pause inside a paying free spin.
 * The crash scenario runs two processes on one data directory, so the second boot sees what the
 * first left behind.
 */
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
            // Seed 51 makes the first spin's outcome fixed; the asserts below expect a stake of
            // 100 and a payout of 400 from it.
            Brain.instance._rnd = new UnityRandom(51);
            double before = Brain.instance._credits.GetCredits();
            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/Spin");
            Player.Step(3);
            Assert.True(SlotMachine.instance._isSpinning);

            Player.Pause();
            // The spin is still running, yet the saved coins already hold the stake and the 400
            // payout.
            Assert.Equal(before - 100 + 400, Saved());
            string[] notes = Pushwoosh.StandInLocalNotifications.Select(n => n.Key).ToArray();
            // Seven reminders are scheduled on pause: index 0 is the chest, index 1 is not checked
            // here, and the rest must be one of the two reminder texts.
            Assert.Equal(7, notes.Length);
            Assert.Equal("Sam, your bonus chest is ready to open!", notes[0]);
            // Due in the 30 minutes' minimum, or at 8am when that falls between midnight and 8am.
            int chest = Pushwoosh.StandInLocalNotifications[0].Value;
            if (System.DateTime.Now.AddSeconds(1800).Hour >= 8) Assert.Equal(1800, chest);
            else Assert.Equal(8d, System.Math.Round(System.DateTime.Now.AddSeconds(chest).TimeOfDay.TotalHours));
            Assert.All(notes.Skip(2), n => Assert.Contains(n, new[] { "Sam, your free coins are waiting!", "Sam, the reels are ready to spin!" }));

            // Moving the recorded background time back 31 minutes makes the resume see a pause
            // longer than 30 minutes, which must reset the session time to zero.
            BrainForPausing.instance._backgroundedTime = BrainForPausing.instance._backgroundedTime.AddMinutes(-31);
            Assert.True(BrainForPausing.instance._sessionTime > 0d);
            Player.Resume();
            Assert.Equal(0d, BrainForPausing.instance._sessionTime);
            // The resume comes in the pause's frame (no frames run in the background): the reminders stay scheduled.
            Assert.Equal(notes, Pushwoosh.StandInLocalNotifications.Select(n => n.Key).ToArray());
            Player.Run(2f);
            Assert.True(MusicController.instance._source.isPlaying);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            // After the interrupted spin ends, credits and the top bar's balance match the saved
            // value, so the payout was not counted twice.
            Assert.Equal(before - 100 + 400, Brain.instance._credits.GetCredits());
            Assert.Equal(before - 100 + 400, (double)CreditBalance.instanceTotalCredits._actualCredits);

            // A pause in a paying free spin after others paid: the save holds them; they end with all they won, on the top bar too.
            SlotMachineModel model = SlotMachine.instance._model;
            double won = -1;
            SlotMachine.instance.OnEndFreeSpins += payout => won = payout;
            Player.Key(KeyCode.Escape);
            Player.Step(2);
            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/DebugHud/Buttons/FreeSpins");
            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/Spin");
            // The triggering spin's payout is added to the current credits, because the final
            // totals below count it as already won.
            before = Brain.instance._credits.GetCredits() + model._currentSpinResultSummary._totalPayout;
            Player.Run(10f);
            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/free-spins-intro-sonic(Clone)/Tap");
            // Waits for a free spin that is still running after earlier free spins paid and whose
            // own result also pays, so the save must hold both amounts.
            Assert.True(NewPlayer.RunUntil(() => ReelSpinManager.instance._isSpinning && model._spinType == SlotMachineModel.SpinType.FreeSpin && model._freeSpinPayout > 0 && model._currentSpinResultSummary._totalPayout > 0, 60f));
            // Earlier free spins' total plus the running spin's payout: the amount the save must
            // already include.
            double sofar = model._freeSpinPayout + model._currentSpinResultSummary._totalPayout;
            Player.Pause();
            Assert.Equal(before + sofar, Saved());
            Player.Resume();
            Assert.True(NewPlayer.RunUntil(() => won >= 0, 60f));
            // won is the total passed to OnEndFreeSpins, so credits end with everything the free
            // spins paid.
            Assert.Equal(before + won, Brain.instance._credits.GetCredits());
            Assert.Equal(before + won, (double)CreditBalance.instanceTotalCredits._actualCredits);
        }

        /// <summary>The coins in the save file last written (its json after the 12-character checksum).</summary>
        static double Saved() { return JsonFx.Json.JsonReader.Deserialize<PersistedData>(System.IO.File.ReadAllText(Application.persistentDataPath + "/Save_" + DataPersister.instance._log.fileId + ".exe").Substring(12)).numCoins; }

        [Fact]
        public void ARunThatDidNotEndCleanlyIsReportedWithItsLastLogLines()
        {
            string dir = NewPlayer.NewDataDir();
            // Both processes share dir; the first writes its save and a log line and stops without
            // a clean end, and the second boots from that state.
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
            // The second boot counts the first run as one crash and reports the last line the
            // first run logged.
            Assert.Equal(1, DataPersister.instance._log.crashes);
            Assert.EndsWith("the last words of the first run", FC.Debug.GetLastLog());
        }
    }
}
