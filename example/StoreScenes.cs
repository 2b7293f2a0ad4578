// The host's part for the store: the products the billing stand-in's store sells (as its console holds
// them), the store button and timed bonus of the lobby, and the window prefabs the game loads (the coin
// store with its pack rows, the post-purchase and reward dialogs), built in code with the game's own
// components (art is blank).
using System;
using System.Collections.Generic;
using System.Reflection;
using Prime31;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    /// <summary>A button's persistent click call with its argument, as the scene file holds it.</summary>
    public class ClickCall : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// The component whose public instance methods are searched by name on click; if it is
        /// null, OnPointerClick throws a NullReferenceException at GetType.
        /// </summary>
        public MonoBehaviour _target;
        /// <summary>
        /// Only methods with this name and exactly one parameter are candidates; overloads with
        /// zero or two parameters are skipped.
        /// </summary>
        public string _method;
        /// <summary>
        /// Stays -1 unless set. Any negative value turns off the int overload, so only a Transform
        /// overload can be called. Store sets 0 and 1 on the coin and gem tabs.
        /// </summary>
        public int _intArgument = -1;

        /// <summary>
        /// Walks the target's public methods and calls the first one that fits. A Transform
        /// parameter gets this object's transform; an int parameter gets _intArgument when it is 0
        /// or more. It returns after one call, and if nothing fits the click does nothing. For
        /// example, the gem tab has _intArgument 1, so it calls ShowTab(1) on its IAPScreenTabs.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            foreach (MethodInfo m in _target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                ParameterInfo[] p = m.GetParameters();
                if (m.Name != _method || p.Length != 1) continue;
                if (p[0].ParameterType == typeof(Transform)) { m.Invoke(_target, new object[] { transform }); return; }
                // While _intArgument is negative an int overload is passed over, so the loop keeps
                // looking for a Transform one.
                if (p[0].ParameterType == typeof(int) && _intArgument >= 0) { m.Invoke(_target, new object[] { _intArgument }); return; }
            }
        }
    }

    /// <summary>
    /// Register fills the footprint paths and builds the store prefabs, and BottomBar fills the
    /// lobby bottom bar object. The private methods build the parts of those prefabs.
    /// </summary>
    public static class StoreScenes
    {
        /// <summary>The store's products: sku and price text.</summary>
        public static readonly string[,] Products =
        {
            { "coins_199", "$1.99" }, { "coins_499", "$4.99" }, { "coins_999", "$9.99" }, { "coins_1999", "$19.99" },
            { "gems_499", "$4.99" }, { "vip_promo_999", "$9.99" },
        };

        /// <summary>
        /// Order matters here. The footprint paths are written before Player.Prefab uses them as
        /// names, and the pack prefab is built first because the coin store takes its IAPPackage.
        /// </summary>
        public static void Register(PrefabFootprintConfig footprint)
        {
            // Each row of Products is one sku with its price text. GetLength(0) is the row count,
            // 6 here, so six products are added in array order.
            for (int i = 0; i < Products.GetLength(0); i++) GoogleIAB.StandInAddProduct(Products[i, 0], Products[i, 1]);

            footprint.coinStore = "coin-store";
            footprint.coinStorePostPurchase = "post-purchase";
            footprint.rewardDialog = "reward-dialog";
            // One pack row prefab, built once. Its IAPPackage becomes both the coin and the gem
            // package prefab of the store.
            IAPPackage pack = Player.Prefab("store-pack", Pack).GetComponent<IAPPackage>();
            Player.Prefab(footprint.coinStore, go => Store(go, pack));
            // The post-purchase dialog and the reward dialog share one builder and differ only in
            // the title: "Thank you!" here, an empty title for the reward dialog.
            Player.Prefab(footprint.coinStorePostPurchase, go => PostPurchase(go, "Thank you!"));
            Player.Prefab(footprint.rewardDialog, go => PostPurchase(go, string.Empty));

            // The promos' art, downloaded as bundles (data/files/promos/<url> names the bundle).
            foreach (string sale in new[] { "promo-sale", "promo-sale2" })
                AssetBundle.StandInRegister(sale, Player.Prefab("promos/" + sale, go => Promo(go, "DoPurchase", "BUY", sale == "promo-sale2")));
            // The gift promo calls GiveComboGift with a COLLECT label. Unlike promo-sale2, it gets
            // no play now button.
            AssetBundle.StandInRegister("promo-gift", Player.Prefab("promos/promo-gift", go => Promo(go, "GiveComboGift", "COLLECT")));
            // The VIP promo is the plain purchase promo plus _vipFlow. The flag is set after Promo
            // returns, because only then does go carry the PromoV2 that GetComponent finds.
            AssetBundle.StandInRegister("promo-vip", Player.Prefab("promos/promo-vip", go => { Promo(go, "DoPurchase", "BUY"); go.GetComponent<PromoV2>()._vipFlow = true; }));
        }

        /// <summary>
        /// A promo window: its combo's texts, the countdown, a button on the combo and a close button; with play, a
        /// play now button that triggers the combo's actions and closes the window.
        /// </summary>
        static void Promo(GameObject go, string method, string label, bool play = false)
        {
            // The root gets a RectTransform before any component or child is added; every window
            // builder in these files starts this way.
            go.AddComponent<RectTransform>();
            PromoV2 promo = go.AddComponent<PromoV2>();
            // The X button calls PromoV2.CloseButton and sits on the window root, outside the
            // combo.
            WindowsScenes.Button("Close", go.transform, promo, "CloseButton", "X");
            promo._eventDuration = Text("EventDuration", go.transform);
            // The timer's text holds the token TIME, and _replaceText names that same token, so
            // the two strings must stay equal if either changes.
            PromoTimerText timer = Text("Timer", go.transform, "Ends in TIME").gameObject.AddComponent<PromoTimerText>();
            timer._replaceText = "TIME";
            timer.TypeOfTime = PromoTimerText.TimeType.All;
            // The combo child carries DynamicPromoText, which is the target of the buy, collect
            // and play now buttons; the coin, price and bonus texts sit under it.
            GameObject combo = Ui("Combo", go.transform);
            DynamicPromoText texts = combo.AddComponent<DynamicPromoText>();
            texts._coinAmount = Font("Coins", combo.transform);
            texts._price = Font("Price", combo.transform);
            texts._bonusPercent = Font("BonusPercent", combo.transform);
            // The main button calls the method Register chose on DynamicPromoText and shows label:
            // DoPurchase with BUY for the sales and VIP, GiveComboGift with COLLECT for the gift.
            WindowsScenes.Button(label, combo.transform, texts, method, label);
            // Only promo-sale2 passes play as true; every other promo stops here.
            if (!play) return;
            // The play now object carries two WindowButton components: the one from
            // WindowsScenes.Button, aimed at DynamicPromoText.TriggerActions, and this added one,
            // aimed at the window's CloseButton.
            WindowButton close = WindowsScenes.Button("PlayNow", combo.transform, texts, "TriggerActions", "PLAY NOW").gameObject.AddComponent<WindowButton>();
            close._target = promo;
            close._method = "CloseButton";
        }

        /// <summary>
        /// Makes a text through Text and adds a CustomFont on the same object whose _text points
        /// back at it. The caller gets the font wrapper, not the text.
        /// </summary>
        static CustomFont Font(string name, Transform parent)
        {
            TextBoxProxy text = Text(name, parent);
            CustomFont font = text.gameObject.AddComponent<CustomFont>();
            font._text = text;
            return font;
        }

        /// <summary>The lobby bottom bar's add-coins button.</summary>
        public static void BottomBar(GameObject go)
        {
            // The store button needs both Image and Button; its click goes through ClickCall
            // rather than WindowButton.
            GameObject button = Ui("StoreButton", go.transform, typeof(Image), typeof(Button));
            Text("Text", button.transform, "+ Coins");
            ClickCall call = button.AddComponent<ClickCall>();
            // go must already carry LobbyBottomBar, or _target is null and a click throws inside
            // ClickCall. With _intArgument left at -1, AddCreditsButton is called only if it takes
            // a Transform, and it then receives the button's transform.
            call._target = go.GetComponent<LobbyBottomBar>();
            call._method = "AddCreditsButton";
        }

        /// <summary>
        /// Builds the row shown for each package. The field names passed to Set are strings, so
        /// they must match IAPPackage's fields exactly.
        /// </summary>
        static void Pack(GameObject go)
        {
            go.AddComponent<RectTransform>();
            IAPPackage pack = go.AddComponent<IAPPackage>();
            Set(pack, "_baseCreditAmountText", Text("BaseCoins", go.transform));
            Set(pack, "_percentBonusText", Text("Bonus", go.transform));
            Set(pack, "_totalCreditsText", Text("Coins", go.transform));
            Set(pack, "_gemAmountText", Text("Gems", go.transform));
            Set(pack, "_vipPointsText", Text("VipPoints", go.transform));
            Set(pack, "_dollarPriceText", Text("Price", go.transform));
            // The pack image starts inactive and is handed over as a one-element array.
            GameObject image = Ui("Image", go.transform, typeof(Image));
            image.SetActive(false);
            Set(pack, "_packImage", new[] { image });
            List<IAPPackage.LoyaltyStar> stars = new List<IAPPackage.LoyaltyStar>();
            // One group per star count: Stars1 holds Star0, Stars2 holds Star0 and Star1, and
            // Stars3 holds Star0 to Star2. That makes six star images in all, and _count records
            // how many each group holds.
            for (int count = 1; count <= 3; count++)
            {
                GameObject root = Ui("Stars" + count, go.transform);
                Transform[] each = new Transform[count];
                for (int i = 0; i < count; i++) each[i] = Ui("Star" + i, root.transform, typeof(Image)).transform;
                stars.Add(new IAPPackage.LoyaltyStar { _count = count, _root = root, _stars = each });
            }
            Set(pack, "_loyaltyStars", stars);
            // Both tags come from Tag, so they start hidden, each with a label equal to its name.
            pack._hotTag = Tag("Hot", go.transform);
            pack._bestBuyTag = Tag("BestValue", go.transform);
            // The cast to RectTransform relies on Ui giving its objects a RectTransform; otherwise
            // it throws InvalidCastException. The same holds for every such cast below.
            pack._spinnerPosition = (RectTransform)Ui("SpinnerPosition", go.transform).transform;
            // The buy button is handed over as its Transform and calls
            // IAPPackage.BuyButtonClicked.
            Set(pack, "_buyButton", WindowsScenes.Button("Buy", go.transform, pack, "BuyButtonClicked", "BUY").transform);
        }

        /// <summary>
        /// Builds a labelled image under parent, hides it and returns its RectTransform. The label
        /// repeats the name, so the Hot tag shows "Hot".
        /// </summary>
        static RectTransform Tag(string name, Transform parent)
        {
            GameObject tag = Ui(name, parent, typeof(Image));
            Text("Text", tag.transform, name);
            tag.SetActive(false);
            return (RectTransform)tag.transform;
        }

        /// <summary>
        /// Builds the coin store: VIP block, promo panel, watch-to-earn button, two tabbed pages,
        /// loyalty panel, store text and spinner. pack is the prefab from Register and serves both
        /// pages.
        /// </summary>
        static void Store(GameObject go, IAPPackage pack)
        {
            go.AddComponent<RectTransform>();
            IAPScreenV2 store = go.AddComponent<IAPScreenV2>();
            WindowsScenes.Button("Close", go.transform, store, "CloseButton", "X");

            store._vipRoot = Ui("Vip", go.transform).transform;
            store._vipLevelText = Text("Level", store._vipRoot);
            store._vipBonusText = Text("Bonus", store._vipRoot);
            store._vipPointsText = Text("Points", store._vipRoot);
            store._vipProgressBar = (RectTransform)Ui("Bar", store._vipRoot, typeof(Image)).transform;
            // The bar gets a fixed 300 by 20 size; the other objects keep whatever size Ui gives
            // them.
            store._vipProgressBar.sizeDelta = new Vector2(300f, 20f);
            // The VIP promo panel is a child of the store root, not of the Vip block.
            VipScenes.PromoPanel(go.transform);

            // No label is passed, so Button adds no text child; the next line adds the only text
            // and keeps its reference.
            store._watchToEarnRoot = WindowsScenes.Button("WatchToEarn", go.transform, store, "WatchToEarnClicked").gameObject;
            store._watchToEarnButtonText = Text("Text", store._watchToEarnRoot.transform);

            IAPScreenTabs tabs = go.AddComponent<IAPScreenTabs>();
            tabs._animTime = 0.2f;
            // Page indexes follow names: 0 is Coins and 1 is Gems. Each tab's ClickCall passes the
            // same index to ShowTab.
            tabs._pages = new IAPScreenTabs.Page[2];
            string[] names = { "Coins", "Gems" };
            for (int i = 0; i < 2; i++)
            {
                GameObject tab = Ui(names[i] + "Tab", go.transform, typeof(Image));
                Text("Text", tab.transform, names[i]);
                ClickCall call = tab.AddComponent<ClickCall>();
                call._target = tabs;
                call._method = "ShowTab";
                call._intArgument = i;
                GameObject page = Ui(names[i] + "Page", go.transform);
                // The cast turns 0 and 1 into IAPScreenPage.PageType, so the enum's first two
                // values must follow the order of names.
                page.AddComponent<IAPScreenPage>()._pageType = (IAPScreenPage.PageType)i;
                tabs._pages[i] = new IAPScreenTabs.Page { _root = page, _buttonImage = tab.GetComponent<Image>() };
            }
            // The tab pages double as the package roots, so coin rows go into page 0 and gem rows
            // into page 1.
            store._coinPackagesRoot = (RectTransform)tabs._pages[0]._root.transform;
            store._gemPackagesRoot = (RectTransform)tabs._pages[1]._root.transform;
            store._packagePrefabCoins = pack;
            store._packagePrefabGems = pack;

            // Loyalty panel: a reward text, a COLLECT button and ten stars, each handed to the
            // panel through Set by field name.
            LoyaltyPanel loyalty = Ui("Loyalty", go.transform).AddComponent<LoyaltyPanel>();
            Set(loyalty, "_loyalRewardAmountText", Text("Reward", loyalty.transform));
            GameObject collect = Ui("Collect", loyalty.transform, typeof(Image), typeof(Button));
            Text("Text", collect.transform, "COLLECT");
            Set(loyalty, "_collectButton", collect.GetComponent<Button>());
            List<LoyaltyPanel.Star> stars = new List<LoyaltyPanel.Star>();
            // Ten stars, Star0 to Star9. Each is an empty image with a Fill image as its child.
            for (int i = 0; i < 10; i++)
            {
                GameObject star = Ui("Star" + i, loyalty.transform, typeof(Image));
                stars.Add(new LoyaltyPanel.Star { _empty = star.GetComponent<Image>(), _fill = Ui("Fill", star.transform, typeof(Image)).GetComponent<Image>() });
            }
            Set(loyalty, "_stars", stars);
            Set(store, "_loyaltyPanel", loyalty);

            store._appStoreText = Ui("AppStore", go.transform).AddComponent<TextMeshProUGUI>();
            // The spinner is built with Image and Spinner and starts hidden.
            store._spinner = Ui("Spinner", go.transform, typeof(Image), typeof(Spinner));
            store._spinner.SetActive(false);
        }

        /// <summary>
        /// Builds both the post-purchase and the reward dialog; title is the only difference
        /// between them.
        /// </summary>
        static void PostPurchase(GameObject go, string title)
        {
            go.AddComponent<RectTransform>();
            PostPurchaseDialog dialog = go.AddComponent<PostPurchaseDialog>();
            // Both the VIP status and the coin fountain are switched off in this dialog.
            dialog._showVipStatus = false;
            dialog._showCoinFountain = false;
            dialog._title = Text("Title", go.transform, title);
            dialog._coinAmount = Text("Coins", go.transform);
            dialog._gemAmount = Text("Gems", go.transform);
            // The close button reads COLLECT and calls PostPurchaseDialog.CloseButton.
            dialog._closeButton = WindowsScenes.Button("Close", go.transform, dialog, "CloseButton", "COLLECT").gameObject;

            PostPurchaseAnimator animator = go.AddComponent<PostPurchaseAnimator>();
            GenericAnimation animation = go.AddComponent<GenericAnimation>();
            animation._animator = go.AddComponent<Animator>();
            // One animation event, ShowPrize, at 0.3 on the GenericAnimation that the
            // PostPurchaseAnimator holds.
            animation._events = new[] { new GenericAnimation.AnimEvent { _time = 0.3f, _name = "ShowPrize" } };
            Set(animator, "_animator", animation);
            Transform prizes = Ui("Prizes", go.transform).transform;
            Set(animator, "_prizeRoot", prizes);
            Set(animator, "_prizeStart", Ui("PrizeStart", go.transform).transform);
            // Each prize view's field name is built from its name: Pinata gives the object
            // PrizePinata and the field _prizePinata, so a new name needs a matching field.
            foreach (string prize in new[] { "Coin", "VIP", "Gem", "Pinata", "Stars", "Cards" })
            {
                GameObject view = Ui("Prize" + prize, go.transform, typeof(Image));
                // ImageAndTextBox is added here, and the GetComponent below returns this same
                // component.
                view.AddComponent<ImageAndTextBox>()._text = Text("Text", view.transform);
                view.SetActive(false);
                Set(animator, "_prize" + prize, view.GetComponent<ImageAndTextBox>());
            }
            // The tap prompt is a text that starts hidden.
            GameObject tap = Text("TapToContinue", go.transform, "Tap to continue").gameObject;
            tap.SetActive(false);
            Set(animator, "_tapToContinue", tap);
        }
    }
}
