/*
 * Checks the VIP model's levels and the VIP promo bought in the store. The level scenario gives
 * points straight to the model with AddPointsNoMult and, after each step, reads the level name,
 * the multipliers and the thresholds. The promo scenario taps through the store to billing and
 * claims the daily reward from its dialog. It then moves the last claim back a day and checks that
 * the next reward is offered.
 */
using System;
using System.Linq;
using Prime31;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class VipTests
    {
        [Fact]
        public void PointsRaiseTheLevelAtTheTablesThresholdsAndTheMultipliersFollow() { NewPlayer.Run(typeof(VipTests), nameof(Levels)); }

        static void Levels()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => TuningDataManager._data != null, 10f));
            VipManagerModel vip = Brain.instance._vipManagerModel;
            // Level 0 reads as Bronze, with no coin package bonus and point and XP multipliers of
            // 1.
            Assert.Equal(("Bronze", 0f, 1f, 1f), (vip.GetCurrentVipLevelName(), vip.GetCurrentCoinPackageMultiplier(), vip.GetCurrentVipPointMultiplier(), vip.GetCurrentXpMultiplier()));

            // 99 points leave the level at 0, one short of the first threshold of 100.
            VipManagerModel.AddPointsResult result = vip.AddPointsNoMult(99f, TrackingEventSub2.level_up, DateTime.MinValue);
            Assert.Equal((0, 0), (result._oldLevel, result._newLevel));
            result = vip.AddPointsNoMult(1f, TrackingEventSub2.purchase, DateTime.UtcNow, true);
            // The 100th point moves the level from 0 to 1.
            Assert.Equal((0, 1), (result._oldLevel, result._newLevel));
            Assert.Equal(("Silver", 0.1f, 1.2f, 1.1f), (vip.GetCurrentVipLevelName(), vip.GetCurrentCoinPackageMultiplier(), vip.GetCurrentVipPointMultiplier(), vip.GetCurrentXpMultiplier()));
            // Points toward the level restart at 0 when it is reached, and 400 more lead to the
            // next level.
            Assert.Equal((0, 400), (vip.GetCurrentPointsForLevel(), vip.GetPointsForNextLevel()));

            // 100 + 400 + 1,500 reach the last level, which is the highest however many points follow.
            vip.AddPointsNoMult(1899f, TrackingEventSub2.purchase, DateTime.UtcNow);
            // The total is now 1 + 99 + 1,899 = 1,999: past 500 but one short of 2,000, so the
            // level is 2.
            Assert.Equal(2, vip.GetCurrentLevel());
            vip.AddPointsNoMult(5001f, TrackingEventSub2.purchase, DateTime.UtcNow);
            // 5,001 more brings the total to 7,000, far past the last threshold; the level stops
            // at the maximum of 3, with a point multiplier of 2.
            Assert.Equal((3, 3, 2f), (vip.GetCurrentLevel(), vip.GetMaxLevel(), vip.GetCurrentVipPointMultiplier()));
            // The stored total is the plain sum 7,000, even though the multipliers changed along
            // the way.
            Assert.Equal(7000d, (double)DataPersister.instance._data.vipPoints);
            // Level index 2 is named Gold, wrapped in a rich-text color tag.
            Assert.Equal("<color=#FFD600>Gold</color>", VipManagerView.instance.GetColoredNameForVipLevel(2));
        }
    
        /// <summary>
        /// Paths to the window root, the reward dialog and the promo's buy button, shared by the
        /// promo scenario.
        /// </summary>
        const string Windows = "Cameras/Root/ui-manager(Clone)/Windows/", Dialog = Windows + "promo-reward(Clone)", Buy = Windows + "promo-vip(Clone)/Combo/BUY";

        [Fact]
        public void TheBoughtVipPromoGivesItsDailyRewardOnceAServerDay() { NewPlayer.Run(typeof(VipTests), nameof(Promo)); }

        static void Promo()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && PromoManager.GetVipDataPromo() != null, 10f));
            VipManagerModel vip = Brain.instance._vipManagerModel;
            Player.Run(3f);
            // Before the purchase, the promo is inactive and no reward dialog opens by itself.
            Assert.False(vip._promoActive);
            Assert.Null(Player.Find(Dialog));

            // The store's VIP promo panel shows the VIP promo; its buy goes to billing: unpaid, nothing; paid, the promo runs.
            Assert.True(Player.Tap("bottom-bar(Clone)/StoreButton"));
            Player.Run(1f);
            Assert.True(Player.Tap(Windows + "coin-store(Clone)/VipPromo/Offer/Buy"));
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Buy) != null, 5f));
            Player.Tap(Buy);
            Player.Run(3f);
            Assert.False(vip._promoActive);
            // From here billing reports the purchase as paid, so the same tap activates the promo.
            GoogleIAB.StandInSetPaid(true);
            Player.Tap(Buy);
            Assert.True(NewPlayer.RunUntil(() => vip._promoActive, 3f));
            // A newly bought promo starts with 7 days left.
            Assert.Equal((true, 7), (vip._promoActive, vip._promoDaysLeft));
            // Credits are read before the claim so the reward can be checked as a difference.
            double coins = Brain.instance._credits.GetCredits();
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Dialog) != null, 3f));
            Player.Run(1.5f);
            // The dialog's texts in hierarchy order: the title, the 7, the coin reward, the VIP
            // points and the button label.
            Assert.Equal("VIP DAILY BONUS | 7 | 25,000 | 50 | CLAIM", string.Join(" | ", Player.Find(Dialog).GetComponentsInChildren<TextBoxProxy>().Select(t => t.text)));
            Player.Tap(Dialog + "/Claim");
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Dialog) == null, 5f));
            Assert.Equal(coins + 25000, Brain.instance._credits.GetCredits());
            // In this fresh run, the claim's 50 VIP points make up the whole vipPoints total.
            Assert.Equal(50d, (double)DataPersister.instance._data.vipPoints);

            Player.Run(5f);
            Assert.Null(Player.Find(Dialog));
            // Once the reward is claimed, no second claim is offered the same day, even after 5 s
            // more.
            Assert.False(vip.PromoCanClaimReward());

            // A claim made yesterday (server time) leaves today's to take.
            DataPersister.instance._data.vipPromoLastClaim -= TimeSpan.FromDays(1);
            // The dialog reopens by itself, with no tap, within 3 s of the change.
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Dialog) != null, 3f));
        }
    }
}
