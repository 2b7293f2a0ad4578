// The host's part for VIP: the level styles of the footprint, the VIP promo's daily reward dialog and the
// store's VIP promo panel (game components, art blank), the top bar's VIP badge and view, and the promo
// check the game's always-loaded prefab holds.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class VipScenes
    {
        /// <summary>
        /// Builds the VIP level styles, a shared burst prefab, and the reward dialog prefab under
        /// the footprint path.
        /// </summary>
        public static void Register(PrefabFootprintConfig footprint)
        {
            footprint.vipPromoReward = "vip/promo-reward";
            // Four colors give four level settings, index 0 to 3. Each level uses its color for
            // both _color and _textColor and gets a blank badge named vip-badge-0 to vip-badge-3.
            Color[] colors = { new Color(0.8f, 0.5f, 0.2f), new Color(0.75f, 0.75f, 0.75f), new Color(1f, 0.84f, 0f), new Color(0.9f, 0.9f, 1f) };
            footprint._vipLevelSettings = new PrefabFootprintConfig.VipLevelSettings[colors.Length];
            for (int i = 0; i < colors.Length; i++)
                footprint._vipLevelSettings[i] = new PrefabFootprintConfig.VipLevelSettings { _badge = Blank("vip-badge-" + i), _color = colors[i], _textColor = colors[i] };
            // One burst prefab with a ParticleSystem; its transform becomes the _diePrefab of both
            // rewards in the dialog.
            Transform burst = Player.Prefab("vip/prize-burst", go => go.AddComponent<ParticleSystem>()).transform;
            Player.Prefab(footprint.vipPromoReward, go => RewardDialog(go, burst));
        }

        /// <summary>The promo reward check on the game's always-loaded objects.</summary>
        public static void ImportantStuff(GameObject go)
        {
            // Only the component is added; no field of it is set here.
            go.AddComponent<VipPromoBonus>();
        }

        /// <summary>The top bar's VIP badge with the player's points, and the VIP view that animates it.</summary>
        public static void TopBar(GameObject go)
        {
            // The view is added on the bar object itself. Its badge is an image child with a
            // points text that starts at "0".
            VipManagerView view = go.AddComponent<VipManagerView>();
            view._vipBadge = Ui("Vip", go.transform, typeof(Image)).transform;
            view._vipPointsText = Text("Points", view._vipBadge, "0");
        }

        /// <summary>The store's VIP promo panel: the offer to buy, or the bought promo's days left.</summary>
        public static void PromoPanel(Transform store)
        {
            // Builds two panels under one VipPromo object, Offer and Active, each with its own
            // title, days text and rewards; the price and buy button are only on Offer.
            GameObject go = Ui("VipPromo", store);
            VipPromoPanel panel = go.AddComponent<VipPromoPanel>();
            VipPromoPanel.AvailablePanel available = new VipPromoPanel.AvailablePanel { _root = Ui("Offer", go.transform) };
            Text("Title", available._root.transform, "VIP DAILY BONUS: DAYS");
            available._daysLeft = Text("Days", available._root.transform);
            available._price = Text("Price", available._root.transform);
            // The buy button is an image with a Button and a BUY text; no click call is wired to
            // it here.
            available._purchaseButton = Ui("Buy", available._root.transform, typeof(Image)).AddComponent<Button>();
            Text("Text", available._purchaseButton.transform, "BUY");
            VipPromoPanel.PurchasedPanel purchased = new VipPromoPanel.PurchasedPanel { _root = Ui("Active", go.transform) };
            Text("Title", purchased._root.transform, "VIP DAILY BONUS: DAYS LEFT");
            purchased._daysLeft = Text("Days", purchased._root.transform);
            // Each panel gets one coin reward and one VIP points reward, in that order.
            foreach (TreasurePrizeType type in new[] { TreasurePrizeType.CoinVariableAmount, TreasurePrizeType.VIPPoints })
            {
                // _rewards is added to, not assigned, so the panel classes must create these lists
                // themselves.
                available._rewards.Add(PanelReward(available._root.transform, type));
                purchased._rewards.Add(PanelReward(purchased._root.transform, type));
            }
            // Both panel fields are non-public, so they are set by reflection. A wrong name makes
            // GetField return null, and SetValue then throws NullReferenceException.
            typeof(VipPromoPanel).GetField("_availablePanel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(panel, available);
            typeof(VipPromoPanel).GetField("_purchasedPanel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(panel, purchased);
        }

        static VipPromoPanel.Reward PanelReward(Transform parent, TreasurePrizeType type)
        {
            // The root's name follows the type: VipPoints for VIP points, Coins for any other
            // type.
            GameObject root = Ui(type == TreasurePrizeType.VIPPoints ? "VipPoints" : "Coins", parent);
            return new VipPromoPanel.Reward { _type = type, _root = root, _amount = Text("Amount", root.transform), _icon = Ui("Icon", root.transform, typeof(Image)).GetComponent<Image>() };
        }

        /// <summary>
        /// Lays out the dialog: a fixed title, days left, two rewards, a CLAIM button and two
        /// sounds.
        /// </summary>
        static void RewardDialog(GameObject go, Transform burst)
        {
            go.AddComponent<RectTransform>();
            VipPromoRewardDialog d = go.AddComponent<VipPromoRewardDialog>();
            Text("Title", go.transform, "VIP DAILY BONUS");
            d._daysLeft = Text("DaysLeft", go.transform);
            // Rewards are appended in coin then VIP points order, and both share the same burst.
            d._rewards.Add(Reward("Coins", go.transform, TreasurePrizeType.CoinVariableAmount, burst));
            d._rewards.Add(Reward("VipPoints", go.transform, TreasurePrizeType.VIPPoints, burst));
            d._claimReward = Ui("Claim", go.transform, typeof(Image)).AddComponent<Button>();
            Text("Text", d._claimReward.transform, "CLAIM");
            // Each sound is a new clip of 22050 samples in one channel at 44100 Hz, so half a
            // second long, with no sample data written; false means it is not streamed.
            d._soundIntro = new FCSoundClip { _audioClip = AudioClip.Create("vip-intro", 22050, 1, 44100, false) };
            d._soundGiftPrizePop = new FCSoundClip { _audioClip = AudioClip.Create("vip-prize-pop", 22050, 1, 44100, false) };
        }

        static VipPromoRewardDialog.Reward Reward(string name, Transform parent, TreasurePrizeType type, Transform burst)
        {
            GameObject root = Ui(name, parent);
            return new VipPromoRewardDialog.Reward
            {
                _type = type,
                _root = root,
                _icon = Ui("Icon", root.transform, typeof(Image)).GetComponent<Image>(),
                _amount = Text("Amount", root.transform),
                _projectiles = Ui("Projectiles", root.transform).AddComponent<Projectiles>(),
                _diePrefab = burst,
            };
        }

        /// <summary>
        /// Makes a 64 by 64 sprite over a fresh texture, covering the whole texture with its pivot
        /// at the center, and names it so each level's badge can be told apart.
        /// </summary>
        static Sprite Blank(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
