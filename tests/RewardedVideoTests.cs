using System;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class RewardedVideoTests
    {
        const string Windows = "Cameras/Root/ui-manager(Clone)/Windows/";
        const string WatchToEarn = Windows + "coin-store(Clone)/WatchToEarn";

        [Fact]
        public void AWatchedVideoCreditsTheTuningsCoinsCountsTheDayAndStartsTheCooldown() { NewPlayer.Run(typeof(RewardedVideoTests), nameof(Watch)); }

        static void Watch()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            PersistedData pd = DataPersister.instance._data;
            double coins = pd.numCoins;
            Assert.True(NewPlayer.RunUntil(() => PromoManager.GetCoinStorePromo() != null, 10f));
            Assert.True(Player.Tap("bottom-bar(Clone)/StoreButton"));
            Player.Run(1f);
            Assert.Equal("500", Player.Find(WatchToEarn + "/Text").GetComponent<TextBoxProxy>().text);

            // No video yet: the ad fails to show and nothing is given.
            Assert.True(Player.Tap(WatchToEarn));
            Player.Run(1f);
            Assert.Equal(coins, (double)pd.numCoins);
            Assert.Equal(0, pd._w2eDayCnt);

            IronSource.StandInMakeVideoAvailable(true);
            Assert.True(Player.Tap(WatchToEarn));
            Player.Run(1f);
            Assert.Equal(coins + 500d, (double)pd.numCoins);
            Assert.Equal(1, pd._w2eDayCnt);
            // The cooldown has started: the button is gone from the store.
            Assert.Null(Player.Find(WatchToEarn));

            // The reward dialog waits for the store to close, then shows the coins.
            Assert.True(Player.Tap(Windows + "coin-store(Clone)/Close"));
            Player.Run(1f);
            Assert.Equal("Thanks For Watching!", Player.Find(Windows + "reward-dialog(Clone)/Title").GetComponent<TextBoxProxy>().text);
            Assert.Equal("<sprite=0> 500", Player.Find(Windows + "reward-dialog(Clone)/Coins").GetComponent<TextBoxProxy>().text);
        }

        [Fact]
        public void VideosAreRefusedUnderAgeInTheCooldownAndOverTheDailyCapUntilANewDay() { NewPlayer.Run(typeof(RewardedVideoTests), nameof(Refusals)); }

        static void Refusals()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            PersistedData pd = DataPersister.instance._data;
            DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow();
            Assert.True(IronSourceIncentVideo.IsVideoAllowed());

            pd.age = 15;
            Assert.False(IronSourceIncentVideo.IsVideoAllowed());
            pd.age = 30;

            // 30 minutes' cooldown from the last video.
            pd._w2eLast = now.AddMinutes(-10);
            pd._w2eDayCnt = 1;
            Assert.False(IronSourceIncentVideo.IsVideoAllowed());

            // Five a day: the fifth watched today closes it, a new day opens it again.
            pd._w2eLast = now.AddMinutes(-31);
            pd._w2eDayCnt = 5;
            if (pd._w2eLast.Date == now.Date) // not in the first half hour of a day
            {
                Assert.False(IronSourceIncentVideo.IsVideoAllowed());
            }
            pd._w2eLast = now.AddDays(-1);
            Assert.True(IronSourceIncentVideo.IsVideoAllowed());
            Assert.Equal(0, pd._w2eDayCnt);
        }
    }
}
