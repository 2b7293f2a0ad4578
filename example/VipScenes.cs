// The host's part for VIP: the level styles of the footprint, the VIP promo's daily reward dialog (game
// components, art blank) and the VIP view and promo check the game's always-loaded prefab holds.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class VipScenes
    {
        public static void Register(PrefabFootprintConfig footprint)
        {
            footprint.vipPromoReward = "vip/promo-reward";
            Color[] colors = { new Color(0.8f, 0.5f, 0.2f), new Color(0.75f, 0.75f, 0.75f), new Color(1f, 0.84f, 0f), new Color(0.9f, 0.9f, 1f) };
            footprint._vipLevelSettings = new PrefabFootprintConfig.VipLevelSettings[colors.Length];
            for (int i = 0; i < colors.Length; i++)
                footprint._vipLevelSettings[i] = new PrefabFootprintConfig.VipLevelSettings { _badge = Blank("vip-badge-" + i), _color = colors[i], _textColor = colors[i] };
            Transform burst = Player.Prefab("vip/prize-burst", go => go.AddComponent<ParticleSystem>()).transform;
            Player.Prefab(footprint.vipPromoReward, go => RewardDialog(go, burst));
        }

        /// <summary>The VIP view and the promo reward check on the game's always-loaded objects.</summary>
        public static void ImportantStuff(GameObject go)
        {
            go.AddComponent<VipManagerView>();
            go.AddComponent<VipPromoBonus>();
        }

        static void RewardDialog(GameObject go, Transform burst)
        {
            go.AddComponent<RectTransform>();
            VipPromoRewardDialog d = go.AddComponent<VipPromoRewardDialog>();
            Text("Title", go.transform, "VIP DAILY BONUS");
            d._daysLeft = Text("DaysLeft", go.transform);
            d._rewards.Add(Reward("Coins", go.transform, TreasurePrizeType.CoinVariableAmount, burst));
            d._rewards.Add(Reward("VipPoints", go.transform, TreasurePrizeType.VIPPoints, burst));
            d._claimReward = Ui("Claim", go.transform, typeof(Image)).AddComponent<Button>();
            Text("Text", d._claimReward.transform, "CLAIM");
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

        static Sprite Blank(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
