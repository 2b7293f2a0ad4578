/*
 * Checks that tracking events reach both the local server's log and the AppsFlyer hook. The first
 * Fact starts its own GameServer on a fresh data directory and passes its URL to the scenario it
 * plays. After the run ends it reads the server's track.log for the startup and level-up events.
 * The other scenario stores a purchase tracking event again and checks that enough game time drops
 * it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class TrackingTests
    {
        [Fact]
        public void BootAndALevelReachedSendTheirEventsToTheServerAndAppsFlyer()
        {
            // A fresh store directory keeps the track.log of earlier runs out of the assertions.
            string store = NewPlayer.NewDataDir();
            using GameServer.Server server = new GameServer.Server(Path.Combine(AppContext.BaseDirectory, "data"), store).Start();
            NewPlayer.Run(typeof(TrackingTests), nameof(ReachLevelTwo), serverUrl: server.Url);
            // The last events are posted at quit; their answers may still be on the way.
            string log = Path.Combine(store, "track.log");
            // Polls up to 100 times at 100 ms, about 10 s, until the log exists and holds a
            // level_up event; if that never happens the loop just ends and the reads below fail.
            for (int wait = 0; wait < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains("\"level_up\"")); wait++)
                System.Threading.Thread.Sleep(100);
            string[] events = File.ReadAllLines(log);
            // Events are lines of JSON matched by substring, so only these exact key and value
            // fragments matter, not the order of the keys.
            Assert.Contains(events, e => e.Contains("\"sub1\":\"startup_time\"") && e.Contains("\"AdjustDeviceId\":null") && e.Contains("\"AndroidId\":null"));
            Assert.Contains(events, e => e.Contains("\"type\":\"level_up\"") && e.Contains("\"level\":1") && e.Contains("\"coin_source\":5000") && e.Contains("\"gem_source\":5"));
        }

        static void ReachLevelTwo()
        {
            NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB1");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            Brain.instance._rnd = new UnityRandom(1);
            // The bet is raised once before the three spins.
            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/BetUp");
            for (int spin = 0; spin < 3; spin++)
            {
                Player.Tap("Cameras/Root/slot-machine(Clone)/UI/Spin");
                Player.Step(2);
                // The wait also ends while any window is showing, and its result is not asserted,
                // so a spin held behind a window does not stop the loop.
                NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin || WindowManager.instance.IsShowingWindow(), 10f);
            }
            Assert.True(NewPlayer.RunUntil(() => AppsFlyer.StandInTrackedEvents.Count > 0, 10f));
            // Single requires that exactly one AppsFlyer event was tracked during the run.
            var levelAchieved = AppsFlyer.StandInTrackedEvents.Single();
            Assert.Equal("af_level_achieved", levelAchieved.Key);
            Assert.Equal("1", levelAchieved.Value["level"]);
            Assert.Equal("5,000", levelAchieved.Value["coins"]);
            Assert.Equal("true", levelAchieved.Value["success"]);
            Player.Quit();
        }

        [Fact]
        public void AnUnconfirmedPurchasesEventIsDroppedFiveAndAHalfMinutesIntoTheRun() { NewPlayer.Run(typeof(TrackingTests), nameof(UnconfirmedPurchase)); }

        static void UnconfirmedPurchase()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => PromoManager.GetCoinStorePromo() != null, 10f));
            Assert.True(Player.Tap("bottom-bar(Clone)/StoreButton"));
            Player.Run(1f);
            IAPPackage pack = Player.Find("Cameras/Root/ui-manager(Clone)/Windows/coin-store(Clone)/CoinsPage").GetComponentsInChildren<IAPPackage>()[0];
            Player.Tap(pack.transform.Find("Buy").gameObject);
            Player.Run(3f);
            // Take returns the event kept for the SKU, and Store puts it back under the same SKU,
            // so the entry is still there when the timeout check starts.
            TrackingEvent kept = PurchaseTrackingEventStorageManager.PurchaseTracking_Take(pack._data.sku);
            Assert.NotNull(kept);
            PurchaseTrackingEventStorageManager.PurchaseTracking_Store(pack._data.sku, kept);
            // Six minutes of game time takes the run past the five and a half minutes at which the
            // event is dropped, so Take then finds nothing.
            Player.Run(6f * 60f);
            Assert.Null(PurchaseTrackingEventStorageManager.PurchaseTracking_Take(pack._data.sku));
        }
    }
}
