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
                Brain.instance._credits.AddCredits(1234);
                DataPersister.instance._data.xpLevel = 7;
                DataPersister.instance._data.questProgress["Sonic"] = 5;
                DataPersister.instance.SaveData();
                Player.Quit();
            }
        }

        static void RestoredAfterRestart()
        {
            using (NewPlayer.BootToLobby())
            {
                PersistedData data = DataPersister.instance._data;
                Assert.Equal(GameSettings.instance.startCoins + 1234, (double)data.numCoins);
                Assert.Equal(7, (int)data.xpLevel);
                Assert.Equal(5.0, (double)data.questProgress["Sonic"]);
            }
        }

        [Fact]
        public void ATamperedNewestSaveIsRefusedAndTheBestValidOneLoads()
        {
            string dir = NewPlayer.NewDataDir();
            NewPlayer.Run(typeof(SaveTests), nameof(SaveThreeTimes), dir);
            string log = File.ReadAllText(Path.Combine(dir, "Save_Log.exe"));
            string newest = Directory.GetFiles(dir, "Save_?.exe").OrderBy(File.GetLastWriteTimeUtc).Last();
            File.WriteAllText(newest, File.ReadAllText(newest).Replace("\"numCoins\":", "\"numCoins\":9"));
            NewPlayer.Run(typeof(SaveTests), nameof(LoadsTheSecondNewest), dir);
        }

        static void SaveThreeTimes()
        {
            using (NewPlayer.BootToLobby())
            {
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
                Assert.Equal(GameSettings.instance.startCoins + 200, (double)DataPersister.instance._data.numCoins);
            }
        }
    }
}
