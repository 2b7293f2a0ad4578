/*
 * Checks that player data survives a restart, that a tampered save is passed over, that cloud
 * uploads are throttled, and that connecting an account adopts its cloud save. Each Fact runs one
 * or more static scenarios through NewPlayer.Run. When consecutive runs get the same data
 * directory, a later boot reads what an earlier one wrote. When a run gets a server URL, the
 * player talks to a local GameServer.Server, and the test reads or damages that server's store
 * directory between runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class SaveTests
    {
        [Fact]
        public void ARestartRestoresBalanceLevelAndProgress()
        {
            string dir = NewPlayer.NewDataDir();
            NewPlayer.Run(typeof(SaveTests), nameof(PlayAndQuit), dir);
            NewPlayer.Run(typeof(SaveTests), nameof(RestoredAfterRestart), dir);
        }

        static void PlayAndQuit()
        {
            using (NewPlayer.BootToLobby())
            {
                // Changes each kind of persisted value once, the coin balance, level, a
                // per-machine quest progress entry and a timed activity counter, then saves before
                // quitting.
                Brain.instance._credits.AddCredits(1234);
                DataPersister.instance._data.xpLevel = 7;
                DataPersister.instance._data.questProgress["Sonic"] = 5;
                DataPersister.instance._data.timedActivityCounts["daily"] = 3;
                DataPersister.instance.SaveData();
                Player.Quit();
            }
        }

        static void RestoredAfterRestart()
        {
            using (NewPlayer.BootToLobby())
            {
                PersistedData data = DataPersister.instance._data;
                // Coins are checked as a gain over startCoins, the balance a new player begins
                // with.
                Assert.Equal(GameSettings.instance.startCoins + 1234, (double)data.numCoins);
                Assert.Equal(7, (int)data.xpLevel);
                Assert.Equal(5.0, (double)data.questProgress["Sonic"]);
                Assert.Equal(3, data.timedActivityCounts["daily"]);
            }
        }

        [Fact]
        public void ATamperedNewestSaveIsRefusedAndTheBestValidOneLoads()
        {
            string dir = NewPlayer.NewDataDir();
            NewPlayer.Run(typeof(SaveTests), nameof(SaveThreeTimes), dir);
            string log = File.ReadAllText(Path.Combine(dir, "Save_Log.exe"));
            // The newest numbered save is found by its last write time. The replacement puts a 9
            // in front of its coin value, so the file no longer holds what the game wrote.
            string newest = Directory.GetFiles(dir, "Save_?.exe").OrderBy(File.GetLastWriteTimeUtc).Last();
            File.WriteAllText(newest, File.ReadAllText(newest).Replace("\"numCoins\":", "\"numCoins\":9"));
            NewPlayer.Run(typeof(SaveTests), nameof(LoadsTheSecondNewest), dir);
        }

        static void SaveThreeTimes()
        {
            using (NewPlayer.BootToLobby())
            {
                // Saves three times, each after adding 100 coins, so several saves are on disk
                // when one is damaged.
                for (int i = 0; i < 3; i++)
                {
                    Brain.instance._credits.AddCredits(100);
                    DataPersister.instance.SaveData();
                }
                Player.Quit();
            }
        }

        static void LoadsTheSecondNewest()
        {
            using (NewPlayer.BootToLobby())
            {
                // The expected balance is startCoins plus all 300 added coins.
                Assert.Equal(GameSettings.instance.startCoins + 300, (double)DataPersister.instance._data.numCoins);
            }
        }
    
        [Fact]
        public void AnUploadWaitsThirtySecondsAfterTheLastUnlessForced()
        {
            string store = NewPlayer.NewDataDir();
            // The store path goes into an environment variable so that UploadedSaves can find it
            // from inside the scenario.
            Environment.SetEnvironmentVariable("TEST_SERVER_STORE", store);
            using (GameServer.Server server = new GameServer.Server(Path.Combine(AppContext.BaseDirectory, "data"), store).Start())
                NewPlayer.Run(typeof(SaveTests), nameof(ThrottledUploads), null, server.Url);
        }

        static void ThrottledUploads()
        {
            NewPlayer.BootToLobby();
            {
                DataPersister persister = DataPersister.instance;
                // A forced save uploads at once and starts the 30-second window, so the time left
                // must be between 29 and 30 seconds.
                persister.SaveData(true);
                float wait = persister.SecondsUntilNextServerSave();
                Assert.InRange(wait, 29f, 30f);
                // The rid of the uploaded data is kept, and after a second the stored upload must
                // contain it.
                int rid = persister._data.rid;
                Player.Run(1f);
                string uploaded = File.ReadAllText(Directory.GetFiles(UploadedSaves()).Single());
                // An unforced save one second later falls inside the window, so the stored upload
                // stays exactly the same.
                persister.SaveData();
                Assert.Contains("\"rid\":" + rid, uploaded);
                Assert.Equal(uploaded, File.ReadAllText(Directory.GetFiles(UploadedSaves()).Single()));
                // Once the window has passed, an unforced save uploads again, and within 2 seconds
                // the stored file no longer carries the old rid.
                Player.Run(wait);
                persister.SaveData();
                Assert.True(NewPlayer.RunUntil(() => !File.ReadAllText(Directory.GetFiles(UploadedSaves()).Single()).Contains("\"rid\":" + rid), 2f));
            }
        }

        /// <summary>
        /// Every caller expects exactly one file in this directory, through Single.
        /// </summary>
        static string UploadedSaves() { return Path.Combine(Environment.GetEnvironmentVariable("TEST_SERVER_STORE"), "saves"); }

        [Fact]
        public void ConnectingAnAccountThatHasACloudSaveReplacesTheLocalDataAndKeepsItWhenThatSaveFailsToLoad()
        {
            string store = NewPlayer.NewDataDir();
            using (GameServer.Server server = new GameServer.Server(Path.Combine(AppContext.BaseDirectory, "data"), store).Start())
            {
                NewPlayer.Run(typeof(SaveTests), nameof(FirstDeviceConnects), null, server.Url);
                NewPlayer.Run(typeof(SaveTests), nameof(SecondDeviceConnects), null, server.Url);
                // The account's cloud save is cut short: a third device that connects keeps its own progress.
                string guid = File.ReadAllText(Directory.GetFiles(Path.Combine(store, "social"), "fb-1", SearchOption.AllDirectories).Single());
                string cloud = Path.Combine(store, "saves", guid);
                // Cutting the cloud save to its first 100 characters makes it fail to load for the
                // third device.
                File.WriteAllText(cloud, File.ReadAllText(cloud).Substring(0, 100));
                NewPlayer.Run(typeof(SaveTests), nameof(ThirdDeviceConnects), null, server.Url);
            }
        }

        static void FirstDeviceConnects()
        {
            NewPlayer.BootToLobby();
            // Setting the account id, waiting, and then forcing a save uploads this device's data,
            // with its 5,000 extra coins, as the account's cloud save. The last wait gives the
            // upload time to arrive.
            Brain.instance._credits.AddCredits(5000);
            DataPersister.instance._FacebookUserId = "fb-1";
            Player.Run(1f);
            DataPersister.instance.SaveData(true);
            Player.Run(1f);
        }

        static void SecondDeviceConnects()
        {
            NewPlayer.BootToLobby();
            string ownGuid = DataPersister.instance._data.guid;
            DataPersister.instance._FacebookUserId = "fb-1";
            Player.Run(2f);
            // Connecting adopts the account's save: the guid changes, and the balance is the first
            // device's.
            Assert.NotEqual(ownGuid, DataPersister.instance._data.guid);
            Assert.Equal(GameSettings.instance.startCoins + 5000, (double)DataPersister.instance._data.numCoins);
        }

        static void ThirdDeviceConnects()
        {
            NewPlayer.BootToLobby();
            string ownGuid = DataPersister.instance._data.guid;
            // The local gain of 777 is saved before connecting. After the failed cloud load the
            // guid still changes, but the balance stays the device's own.
            Brain.instance._credits.AddCredits(777);
            DataPersister.instance.SaveData();
            DataPersister.instance._FacebookUserId = "fb-1";
            Player.Run(2f);
            Assert.NotEqual(ownGuid, DataPersister.instance._data.guid);
            Assert.Equal(GameSettings.instance.startCoins + 777, (double)DataPersister.instance._data.numCoins);
        }
}
}
