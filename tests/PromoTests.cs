using System;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class PromoTests
    {
        static PromoInfo Sale(string id, DateTime end)
        {
            return new PromoInfo
            {
                _id = id, _segmentName = id, _url = id, _type = "sale", _trigger = "auto", _showTime = 60, _endDateUTC = end,
                _comboInfo = new[] { new PromoInfo.ComboInfo { _sku = "coins_499", _coinAmount = 30000, _actions = "" } },
            };
        }

        [Fact]
        public void AnEmptyBatchDoesNotStopTheNextOneAndAnExpiredPromoIsNeverValid() { NewPlayer.Run(typeof(PromoTests), nameof(Batches)); }

        static void Batches()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => PromoManager.GetCoinStorePromo() != null, 10f));

            Brain.instance.RunSetPromoWaitForBilling(new PromoResponse { promos = new PromoInfo[0] });
            Player.Run(0.5f);
            Assert.Empty(PromoManager.GetAllPromos());

            PromoInfo sale = Sale("sale", DateTime.UtcNow.AddDays(1));
            PromoInfo expired = Sale("expired", DateTime.UtcNow.AddDays(-1));
            Brain.instance.RunSetPromoWaitForBilling(new PromoResponse { promos = new[] { sale, expired } });
            Player.Run(0.5f);
            Assert.Equal(new[] { sale, expired }, PromoManager.GetAllPromos());
            Assert.True(sale.IsCurrentlyValidPromo());
            Assert.True(sale.ReadyToActivate());
            Assert.False(expired.IsCurrentlyValidPromo());
            Assert.False(expired.ReadyToActivate());
        }
    }
}
