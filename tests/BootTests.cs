/*
 * Boots a fresh player twice. Against the test server, loading must finish, the loading canvas
 * must go, tuning must arrive, the lobby must show one tile per theme and the coins must equal the
 * starting amount. With the server URL pointed at an address the test expects to be unreachable,
 * loading must stall behind the no-connection dialog.
 */
using System.Linq;
using Example;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootReachesTheLobbyWithATilePerTheme() { NewPlayer.Run(typeof(BootTests), nameof(LobbyAfterBoot)); }

        static void LobbyAfterBoot()
        {
            using (NewPlayer.Boot())
            {
                Assert.True(NewPlayer.RunUntil(() => GameLoadingManager._allLoadingDone, 30f));
                Assert.True(Brain._fullyLoaded);
                Assert.True(NewPlayer.RunUntil(() => Player.Find("LoadingCanvas") == null, 5f));
                Assert.NotNull(TuningDataManager._data);
                string[] tiles = UILobby.instance._tilesGrid.GetComponentsInChildren<UITileNew>().Select(t => t.name).ToArray();
                // Compared as arrays, so the tile names must follow the exact order of
                // Scenes.Themes.
                Assert.Equal(Scenes.Themes, tiles);
                Assert.Equal(GameSettings.instance.startCoins, (double)DataPersister.instance._data.numCoins);
            }
        }

        [Fact]
        public void WithoutTheServerTheLoadingScreenWaitsWithTheNoConnectionDialog() { NewPlayer.Run(typeof(BootTests), nameof(NoServer)); }

        static void NoServer()
        {
            // Set before NewPlayer.Boot, so the boot already sees this URL; seventy seconds of
            // play must then pass with loading still unfinished.
            System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
            NewPlayer.Boot();
            Player.Run(70f);
            Assert.False(GameLoadingManager._allLoadingDone);
            Assert.NotNull(Player.Find("LoadingCanvas/LoadingMessage"));
            Assert.NotNull(DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.NoInternet));
        }
    }
}
