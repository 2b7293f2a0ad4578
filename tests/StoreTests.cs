/*
 * Tests the coin store against the local game server and GoogleIAB, whose StandInSetPaid switch
 * decides whether a purchase is paid. OpenStore waits for the coin store promo, which carries the
 * pack data, opens the store from the bottom bar and returns the pack views in display order. The
 * tests read prices, VIP level and bonus texts from the store, then check what each path writes to
 * PersistedData: an unpaid buy, a paid buy with its post-purchase dialog, and a purchase held as
 * owed until the store opens.
 */
using System.Linq;
using Prime31;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class StoreTests
    {
        const string Windows = "Cameras/Root/ui-manager(Clone)/Windows/";
        const string Store = Windows + "coin-store(Clone)/";

        static string Text(string path) { return Player.Find(path).GetComponent<TextBoxProxy>().text; }

        static IAPPackage[] OpenStore()
        {
            // The store's packs come with the promos, after the first save.
            Assert.True(NewPlayer.RunUntil(() => PromoManager.GetCoinStorePromo() != null, 10f));
            // Tap's result is asserted, so a missing store button fails here rather than later.
            Assert.True(Player.Tap("bottom-bar(Clone)/StoreButton"));
            Player.Run(1f);
            return Player.Find(Store + "CoinsPage").GetComponentsInChildren<IAPPackage>();
        }

        [Fact]
        public void TheStoreListsPacksByPriceAndAnUnpaidBuyGrantsNothing() { NewPlayer.Run(typeof(StoreTests), nameof(UnpaidBuy)); }

        static void UnpaidBuy()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            PersistedData pd = DataPersister.instance._data;
            double coins = pd.numCoins;

            IAPPackage[] packs = OpenStore();
            // Packs are listed most expensive first, so packs[0] is the $19.99 pack and packs[1]
            // the $9.99 one.
            Assert.Equal(new[] { "$19.99", "$9.99", "$4.99", "$1.99" }, packs.Select(p => p.transform.Find("Price").GetComponent<TextBoxProxy>().text));
            Assert.Equal("400,000", packs[0].transform.Find("Coins").GetComponent<TextBoxProxy>().text);
            Assert.Equal("Bronze", Text(Store + "Vip/Level"));

            Player.Tap(packs[1].transform.Find("Buy").gameObject);
            // The screen blocks taps from the moment the buy starts until the store's answer comes
            // back.
            Assert.True(IAPScreenV2.instance.IsBlocked());
            Player.Run(3f);
            // The refusal comes back after the wait: the screen takes taps again, nothing was given.
            Assert.False(IAPScreenV2.instance.IsBlocked());
            Assert.Equal(coins, (double)pd.numCoins);
            Assert.Empty(pd.purchasedSkus);
            Assert.Equal(0, (int)pd.loyaltyStars);
            Assert.Equal(0d, (double)pd.vipPoints);
            Assert.False(WindowManager.instance.GetCurrentWindow() is PostPurchaseDialog);
        }

        [Fact]
        public void APaidBuyGrantsCoinsTimesTheVipBonusAndTheReceiptIsRefused() { NewPlayer.Run(typeof(StoreTests), nameof(PaidBuy)); }

        static void PaidBuy()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            PersistedData pd = DataPersister.instance._data;
            pd.vipPoints = 300d; // Silver: 10% more coins, 1.2 times the VIP points
            double coins = pd.numCoins;
            // From here GoogleIAB reports purchases as paid.
            GoogleIAB.StandInSetPaid(true);

            IAPPackage[] packs = OpenStore();
            Assert.Equal("10% Bonus", Text(Store + "Vip/Bonus"));
            Player.Tap(packs[0].transform.Find("Buy").gameObject);
            Player.Run(3f);

            // 100,000 base coins, 4 times, plus 10%; 20 gems; 200 VIP points times 1.2 (to Gold); 3 stars; 3 cards (rare: no trophy completes).
            Assert.Equal(coins + 440000d, (double)pd.numCoins);
            Assert.Equal(20d, (double)pd.numGems);
            // 300 + 200 x 1.2 = 540, compared to three decimals because the multiplier is a
            // fractional double.
            Assert.Equal(300d + 240d, (double)pd.vipPoints, 3);
            Assert.Equal(3, pd._collectedCards.Values.Sum());
            Assert.Equal(3, (int)pd.loyaltyStars);
            // coins_1999 is the sku of the $19.99 pack tapped above.
            Assert.Contains("coins_1999", pd.purchasedSkus);
            Assert.Equal(1, pd.numPurchases);
            // The server refused the receipt: it is no longer waiting for an answer.
            Assert.Empty(pd.iapReceipts);

            PostPurchaseDialog dialog = Assert.IsType<PostPurchaseDialog>(WindowManager.instance.GetCurrentWindow());
            // The dialog shows the 440,000 coins at once. The other prizes are checked after two
            // more seconds.
            Assert.Equal("<sprite=0> 440,000", Text(Windows + "post-purchase(Clone)/Coins"));
            Player.Run(2f);
            Assert.Equal("20 240 3", string.Join(" ", new[] { "Gem", "VIP", "Cards" }.Select(p => Text(Windows + "post-purchase(Clone)/Prize" + p + "/Text"))));
            Assert.True(Player.Tap(Windows + "post-purchase(Clone)/Close"));
            Player.Run(3f);
            Assert.IsType<TrophyCardGrantWindow>(WindowManager.instance.GetCurrentWindow());
            Assert.Equal((coins + 440000d).ToString("N0"), Text("Cameras/Root/top-bar(Clone)/Coins/Text"));
        }

        [Fact]
        public void APurchaseNoWindowTookIsOwedAndGivenWhenTheStoreOpens() { NewPlayer.Run(typeof(StoreTests), nameof(Owed)); }

        static void Owed()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            PersistedData pd = DataPersister.instance._data;
            double coins = pd.numCoins;
            GoogleIAB.StandInSetPaid(true);
            Assert.True(NewPlayer.RunUntil(() => PromoManager.GetCoinStorePromo() != null, 10f));
            // GetIAPPackageData(0, true) is coins_199, the cheapest pack, even though the store
            // lists it last. The null argument leaves no window to take the result, so the sku is
            // recorded as owed and no coins are given yet.
            IAPManager.instance.Purchase(PromoManager.GetCoinStorePromo().GetIAPPackageData(0, true), null);
            Assert.Contains("coins_199", pd.owedSkus);
            Assert.Equal(coins, (double)pd.numCoins);

            // Paid no more: the owed pack is given without asking the store again.
            GoogleIAB.StandInSetPaid(false);
            Assert.True(Player.Tap("bottom-bar(Clone)/StoreButton"));
            Player.Run(2f);
            Assert.Empty(pd.owedSkus);
            // 20,000 coins is that pack's grant. Opening the store pays it and moves the sku from
            // owed to purchased, even though purchases are no longer paid.
            Assert.Equal(coins + 20000d, (double)pd.numCoins);
            Assert.Contains("coins_199", pd.purchasedSkus);
        }
    }
}
