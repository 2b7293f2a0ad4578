/*
 * Runs promo scenarios in separate game processes against the test server and checks which promo
 * windows open, what their texts show and what buying, collecting or PLAY NOW changes in the
 * persisted data. Sale builds promo records for the batch tests, Windows and Text read the shown
 * windows, and the window-close hook records which promos were shown and in what order. Some
 * scenarios share a data directory so that a second run reads back what the first one saved.
 * Others set VIP points first, which decides the segment whose promo is offered.
 */
using System;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class PromoTests
    {
        /// <summary>
        /// Builds an auto-triggered sale that ends at end, using id as its id, segment and url,
        /// with one combo selling coins_499 for 30000 coins; tests change its fields afterwards.
        /// </summary>
        static PromoInfo Sale(string id, DateTime end)
        {
            return new PromoInfo
            {
                _id = id, _segmentName = id, _url = id, _type = "sale", _trigger = "auto", _showTime = 60, _endDateUTC = end,
                _comboInfo = new[] { new PromoInfo.ComboInfo { _sku = "coins_499", _coinAmount = 30000, _actions = "" } },
            };
        }

        const string Windows = "Cameras/Root/ui-manager(Clone)/Windows/";

        /// <summary>
        /// Reads the text of the TextBoxProxy on the object at path; used to check what a promo
        /// window and the top bar display.
        /// </summary>
        static string Text(string path) { return Player.Find(path).GetComponent<TextBoxProxy>().text; }

        [Fact]
        public void ValidPromosShowTwoInARowAndMoreOnALaterReturnAnUnpaidBuyGrantsNothingTheGiftIsGivenOnceAndPlayNowBuffsAMachineOnceAlsoAfterARestart()
        {
            string dir = NewPlayer.NewDataDir();
            NewPlayer.Run(typeof(PromoTests), nameof(ShowPromos), dir);
            NewPlayer.Run(typeof(PromoTests), nameof(PlayNowAgainAfterRestart), dir);
        }

        static void ShowPromos()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => PromoManager.GetCoinStorePromo() != null, 10f));
            PersistedData pd = DataPersister.instance._data;
            double coins = pd.numCoins;
            System.Collections.Generic.List<string> shown = new System.Collections.Generic.List<string>();
            // Every closed window here is expected to be a PromoV2; the ids land in shown in
            // closing order.
            WindowManager.instance._onWindowClose += w => shown.Add(((PromoV2)w)._info._id);

            // With the fresh save the auto trigger shows nothing; after numSpins is set to 40 it
            // does.
            Assert.False(PromoManager.TriggerPromo(PromoInfo.TriggerType.Auto));
            pd.numSpins = 40;
            Assert.True(PromoManager.TriggerPromo(PromoInfo.TriggerType.Auto));
            Assert.True(NewPlayer.RunUntil(() => WindowManager.instance.GetCurrentWindow() is PromoV2, 5f));
            Player.Run(1f);
            Assert.Equal("sale-weekend", ((PromoV2)WindowManager.instance.GetCurrentWindow())._info._id);
            // One second after opening, the countdown is expected to read under an hour.
            Assert.StartsWith("Ends in 00:59:", Text(Windows + "promo-sale(Clone)/Timer"));
            Assert.Equal("60,000", Text(Windows + "promo-sale(Clone)/Combo/Coins"));
            Assert.Equal("$4.99", Text(Windows + "promo-sale(Clone)/Combo/Price"));

            // No paid purchase has been set up here, so the BUY adds no coins and records no sku;
            // it only stores a tracking entry for coins_499.
            Assert.True(Player.Tap(Windows + "promo-sale(Clone)/Combo/BUY"));
            Player.Run(3f);
            Assert.Equal(coins, (double)pd.numCoins);
            Assert.Empty(pd.purchasedSkus);
            Assert.True(PurchaseTrackingEventStorageManager.PurchaseTracking_Take("coins_499").secs > 0f); // the time the promo was shown

            Assert.True(Player.Tap(Windows + "promo-sale(Clone)/Close"));
            // Closing the sale brings the gift up straight away, the second promo of the row.
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "promo-gift(Clone)/Combo/COLLECT") != null, 5f));
            Player.Run(1f);
            Assert.True(Player.Tap(Windows + "promo-gift(Clone)/Combo/COLLECT"));
            Player.Run(0.5f);
            // The second COLLECT tap still finds the button, but the coins below rise by 5000 only
            // once.
            Assert.True(Player.Tap(Windows + "promo-gift(Clone)/Combo/COLLECT")); // given once
            Player.Run(1.5f);
            Assert.Equal(coins + 5000d, (double)pd.numCoins);
            Assert.Equal((coins + 5000d).ToString("N0"), Text("Cameras/Root/top-bar(Clone)/Coins/Text"));
            // Index 4 of the promo list is expected to be the gift just claimed; after claiming it
            // is no longer valid.
            Assert.False(PromoManager.GetAllPromos()[4].IsCurrentlyValidPromo()); // the claimed gift is not offered again
            Assert.True(Player.Tap(Windows + "promo-gift(Clone)/Close"));
            Player.Run(3f);

            // Two in a row: the third valid promo waits for another trigger; the expired one never shows.
            Assert.Equal(new[] { "sale-weekend", "gift-welcome" }, shown);
            Assert.False(WindowManager.instance.IsShowingWindow());

            // Into a machine and back to the lobby: the active sale again, then the third, whose play now keeps a
            // coin buff for Sonic and enters it, where a win of 400 pays 600.
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB1");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Run(1f);
            UiManager.instance.ShowLobby();
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "promo-sale(Clone)/Close") != null, 5f));
            Player.Run(1f);
            Assert.True(Player.Tap(Windows + "promo-sale(Clone)/Close"));
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "promo-sale2(Clone)/Combo/PlayNow") != null && UiManager.instance.CanLeaveLobby(), 5f));
            Player.Run(1f);
            Assert.True(Player.Tap(Windows + "promo-sale2(Clone)/Combo/PlayNow"));
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeId == "Sonic" && UiManager.instance.InSlotMachine, 5f));
            // The lobby return adds the sale and the late sale, after the first two.
            Assert.Equal(new[] { "sale-weekend", "gift-welcome", "sale-weekend", "sale-late" }, shown);
            Player.Run(1f);
            // Same seed as in the pause test: the spin pays 400, and the Sonic buff from PLAY NOW
            // raises the credited amount to 600.
            Brain.instance._rnd = new UnityRandom(51);
            coins = pd.numCoins;
            Player.Key(UnityEngine.KeyCode.Space);
            Player.Step(2);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            Assert.Equal(400d, SlotMachine.instance._model._currentSpinResultSummary._totalPayout);
            Assert.Equal(coins - 100 + 600, (double)pd.numCoins);
            Player.Run(1f);
            Assert.Equal(((double)pd.numCoins).ToString("N0"), Text("Cameras/Root/top-bar(Clone)/Coins/Text"));
        }

        /// <summary>
        /// Runs in the same data directory after ShowPromos, so the buff kept there must come back
        /// from the save.
        /// </summary>
        static void PlayNowAgainAfterRestart()
        {
            // The late sale's buff is read back from the save; its PLAY NOW again keeps it once, with its end time renewed.
            using GameServer.Server server = NewPlayer.BootToLobby();
            PersistedData pd = DataPersister.instance._data;
            // Exactly one passive action is stored; its end time is kept to compare after the
            // second PLAY NOW.
            DateTime end = Assert.Single(pd.passivePromoActions)._endTime;
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "promo-sale(Clone)/Close") != null, 5f));
            Player.Run(1f);
            Assert.True(Player.Tap(Windows + "promo-sale(Clone)/Close"));
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "promo-sale2(Clone)/Combo/PlayNow") != null, 5f));
            Player.Run(1f);
            Assert.True(Player.Tap(Windows + "promo-sale2(Clone)/Combo/PlayNow"));
            // Still one action, not a second copy, and its end time is later than the saved one.
            Assert.True(Assert.Single(pd.passivePromoActions)._endTime > end);
        }

        [Fact]
        public void OutOfCoinsOffersThePromoOfThePlayersVipSegmentInsteadOfTheMessage() { NewPlayer.Run(typeof(PromoTests), nameof(OutOfCoins)); }

        static void OutOfCoins()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => PromoManager.GetCoinStorePromo() != null && UiManager.instance.CanLeaveLobby(), 10f));
            DataPersister.instance._data.vipPoints = 150d; // Silver, the out-of-coins sale's segment
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB1"); // no tournament runs there
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            // Adds the difference to bring the credits to exactly 50, whatever they were before.
            Brain.instance._credits.AddCredits(50 - Brain.instance._credits.GetCredits());
            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/Spin");

            // The spin with 50 credits opens the segment's out-of-coins promo; no Info dialog is
            // shown and no credits are taken.
            Assert.True(NewPlayer.RunUntil(() => WindowManager.instance.GetCurrentWindow() is PromoV2, 5f));
            Assert.Equal("sale-ooc", ((PromoV2)WindowManager.instance.GetCurrentWindow())._info._id);
            Assert.Null(DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.Info));
            Assert.Equal(50d, Brain.instance._credits.GetCredits());
        }

        [Fact]
        public void APaidPromoGivesItsVipPointsKeepsItsTimedActionsAndCloses() { NewPlayer.Run(typeof(PromoTests), nameof(PaidActions)); }

        static void PaidActions()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => PromoManager.GetCoinStorePromo() != null, 10f));
            PersistedData pd = DataPersister.instance._data;
            pd.numSpins = 40;
            // Before buying, the next Vault unlock costs 3 keys.
            Assert.Equal(3, Brain.instance._keyManager.NextMachineUnlockKeyCost("Vault"));
            Assert.True(PromoManager.TriggerPromo(PromoInfo.TriggerType.Auto));
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "promo-sale(Clone)/Combo/BUY") != null, 5f));
            Player.Run(1f);
            Prime31.GoogleIAB.StandInSetPaid(true);
            Assert.True(Player.Tap(Windows + "promo-sale(Clone)/Combo/BUY")); // NewUnlockCost-1-60-Vault|OpenAppPage
            Player.Run(3f);

            Assert.True(pd.vipPoints > 0);
            Assert.Null(Player.Find(Windows + "promo-sale(Clone)"));
            Assert.Equal(PromoAction.ActionType.NewUnlockCost, (PromoAction.ActionType)Assert.Single(pd.passivePromoActions)._type);
            // The kept NewUnlockCost action lowers the Vault unlock cost from 3 to 1.
            Assert.Equal(1, Brain.instance._keyManager.NextMachineUnlockKeyCost("Vault"));
        }

        [Fact]
        public void ABigWinPromoLeavesNoWindowBlockOnceTheBannerIsDone() { NewPlayer.Run(typeof(PromoTests), nameof(BigWinPromo)); }

        static void BigWinPromo()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => PromoManager.GetCoinStorePromo() != null && UiManager.instance.CanLeaveLobby(), 10f));
            DataPersister.instance._data.vipPoints = 600d; // Gold, the big win sale's segment
            NewPlayer.ScrollLobbyToEnd();
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB2");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Run(1f);
            Brain.instance._rnd = new UnityRandom(5); // a mega win
            Assert.True(Player.Tap("Cameras/Root/slot-machine(Clone)/UI/Spin"));
            Player.Step(2);

            // The promo's window block goes with the banner (the promo itself is not shown at the spin's end), so a
            // window opens after the spin.
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 30f));
            Assert.True(SlotMachine.instance._model._gotBigWin);
            Assert.False(WindowManager.instance.IsBlocked());
            // Reads PromoManager's private static _state by reflection; after the spin it is
            // expected to be SlotMachine.
            Assert.Equal("SlotMachine", typeof(PromoManager).GetField("_state", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null).ToString());
            Assert.True(Player.Tap("Cameras/Root/top-bar(Clone)/Options"));
            // Opening Options succeeds, which shows that no window block is left behind.
            Assert.True(NewPlayer.RunUntil(() => WindowManager.instance.GetCurrentWindow() is OptionsScreen, 2f));
        }

        [Fact]
        public void AnEmptyBatchDoesNotStopTheNextOneAndAnExpiredPromoIsNeverValid() { NewPlayer.Run(typeof(PromoTests), nameof(Batches)); }

        static void Batches()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => PromoManager.GetCoinStorePromo() != null, 10f));

            // An empty batch clears the promo list and must not stop the batches that follow.
            Brain.instance.RunSetPromoWaitForBilling(new PromoResponse { promos = new PromoInfo[0] });
            Player.Run(0.5f);
            Assert.Empty(PromoManager.GetAllPromos());

            PromoInfo sale = Sale("sale", DateTime.UtcNow.AddDays(1));
            PromoInfo expired = Sale("expired", DateTime.UtcNow.AddDays(-1));
            Brain.instance.RunSetPromoWaitForBilling(new PromoResponse { promos = new[] { sale, expired } });
            Player.Run(0.5f);
            // Both promos are kept in order, but the one that ended a day ago is neither valid nor
            // ready to activate.
            Assert.Equal(new[] { sale, expired }, PromoManager.GetAllPromos());
            Assert.True(sale.IsCurrentlyValidPromo());
            Assert.True(sale.ReadyToActivate());
            Assert.False(expired.IsCurrentlyValidPromo());
            Assert.False(expired.ReadyToActivate());

            // A consecutive-days promo is taken, unless its daily prizes are already being collected.
            PromoInfo days = Sale("days", DateTime.UtcNow.AddDays(1));
            PromoInfo collecting = Sale("collecting", DateTime.UtcNow.AddDays(1));
            days._type = collecting._type = "consecutive_days";
            // Marks collecting as a promo whose daily prizes are already being collected, so only
            // days is taken from the next batch.
            DataPersister.instance._data.consecPromoInfo = new[] { new ConsecPromoInfo("collecting", collecting._comboInfo) };
            Brain.instance.RunSetPromoWaitForBilling(new PromoResponse { promos = new[] { days, collecting } });
            Player.Run(0.5f);
            Assert.Equal(new[] { days }, PromoManager.GetAllPromos());

            // A combo whose strike-through is a sku, on art with no strike-through text: the rest of its texts are set.
            PromoInfo strike = Sale("strike", DateTime.UtcNow.AddDays(1));
            // Uses the promo-sale art, which has no strike-through text, while the strike-through
            // names another sku.
            strike._url = "promo-sale";
            strike._comboInfo[0]._strikeThrough = "coins_999";
            strike._comboInfo[0]._bonusPercent = 50;
            Brain.instance.RunSetPromoWaitForBilling(new PromoResponse { promos = new[] { strike } });
            Player.Run(0.5f);
            PromoManager.DownloadAndShowPromo(strike);
            Assert.True(NewPlayer.RunUntil(() => WindowManager.instance.GetCurrentWindow() is PromoV2, 5f));
            Player.Run(1f);
            // The bonus percent is still set, so a strike-through the art cannot show does not
            // stop the remaining texts being filled.
            Assert.Equal("50", Text(Windows + "promo-sale(Clone)/Combo/BonusPercent"));
        }
    }
}
