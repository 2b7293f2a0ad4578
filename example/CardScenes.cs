// The host's part for the trophy cards: the prefabs of the card and trophy views, the grant, trophy and
// tutorial windows (game components, art blank) under the footprint's paths, the trophies button of the
// lobby's bottom bar and the cards' step in a theme's end-of-spin flow.
using System.Collections;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class CardScenes
    {
        /// <summary>
        /// Sets the footprint paths before building anything, because the trophy and extra-sprites
        /// prefabs are registered under the values read back from those fields. Reading the fields
        /// back keeps each path the game loads equal to the path its builder is registered under.
        /// The card, trophy, burst and background pieces are made first because the window builders
        /// capture them.
        /// </summary>
        public static void Register(PrefabFootprintConfig footprint)
        {
            footprint.collectableCardWindow = "trophy-cards/trophy-window";
            footprint.trophyCardGrantWindow = "trophy-cards/grant-window";
            footprint.trophyCardTutorial = "trophy-cards/tutorial-window";
            footprint.trophyCardTrophyPrefab = "trophy-cards/trophy";
            footprint.trophyCardExtraSprites = "trophy-cards/extra-sprites";

            // Card is passed as the builder, and the CollectableCardPrefab taken from the returned
            // object is handed to both the grant window and the trophy window, so both refer to
            // the same card prefab.
            CollectableCardPrefab card = Player.Prefab("trophy-cards/card", Card).GetComponent<CollectableCardPrefab>();
            TrophyPrefab trophy = Player.Prefab(footprint.trophyCardTrophyPrefab, go => Trophy(go)).GetComponent<TrophyPrefab>();
            // Only the burst keeps its ParticleSystem. The background-vfx object is passed on as a
            // bare Transform, shared by the grant and trophy windows.
            ParticleSystem burst = Player.Prefab("trophy-cards/burst", go => go.AddComponent<ParticleSystem>()).GetComponent<ParticleSystem>();
            Transform background = Player.Prefab("trophy-cards/background-vfx", go => go.AddComponent<ParticleSystem>()).transform;
            // The extra-sprites prefab's return value is not kept. Its builder only gives the
            // sprites component four blank sprites named for their slots.
            Player.Prefab(footprint.trophyCardExtraSprites, go =>
            {
                TrophyCardsExtraSprites s = go.AddComponent<TrophyCardsExtraSprites>();
                s._cardPackSprite = Blank("card-pack");
                s._lowerBackgroundLayer = Blank("lower-background");
                s._completeSpriteBackground = Blank("complete-background");
                s._trophyCardLogo = Blank("trophy-card-logo");
            });
            // Each window builder runs against its own prefab object and closes over the shared
            // card, trophy, burst and background pieces.
            Player.Prefab(footprint.trophyCardGrantWindow, go => GrantWindow(go, card, burst, background));
            Player.Prefab(footprint.collectableCardWindow, go => TrophyWindow(go, trophy, card, background));
            Player.Prefab(footprint.trophyCardTutorial, TutorialWindow);
        }

        /// <summary>The bottom bar's trophies button.</summary>
        public static void TrophiesButton(LobbyBottomBar bar)
        {
            // nameof ties the button's target method to LobbyBottomBar.ShowCollectableCardWindow,
            // so renaming that method breaks the build instead of leaving the button pointing at
            // nothing.
            WindowsScenes.Button("Trophies", bar.transform, bar, nameof(LobbyBottomBar.ShowCollectableCardWindow), "TROPHIES");
        }

        /// <summary>The step that shows the cards a spin granted, in a theme's flow.</summary>
        public static void Flow(GameObject theme)
        {
            // Adds the TrophyCardsFlow step under the theme object; MachineScenes.Theme calls this
            // once for each theme prefab.
            Ui("TrophyCardsFlow", theme.transform).AddComponent<TrophyCardsFlow>();
        }

        static void Card(GameObject go)
        {
            go.AddComponent<RectTransform>();
            CollectableCardPrefab c = go.AddComponent<CollectableCardPrefab>();
            c._canvasGroup = go.AddComponent<CanvasGroup>();
            // _bgImages holds a single background Image.
            c._bgImages = new[] { Ui("Background", go.transform, typeof(Image)).GetComponent<Image>() };
            c._cardImage = Ui("Art", go.transform, typeof(RawImage)).GetComponent<RawImage>();
            // The art RawImage is sized 200 by 100 and starts inactive. The loading spinner and
            // the not-owned overlay below are also made hidden.
            c._cardImage.rectTransform.sizeDelta = new Vector2(200f, 100f);
            c._cardImage.gameObject.SetActive(false);
            c._cardLoadingSpinner = Hidden(Ui("Loading", go.transform));
            c._inactiveCardImage = Hidden(Ui("NotOwned", go.transform, typeof(Image)));
            c._nameBg = Ui("NameBackground", go.transform, typeof(Image)).GetComponent<Image>();
            // The name text sits under the name background, so it moves with it.
            c._nameText = Text("Name", c._nameBg.transform);
            GameObject stars = Ui("Stars", go.transform);
            c._stars = new Image[3];
            // Exactly three star Images, all named "Star", under one "Stars" holder; the star
            // sprites below are also three entries long.
            for (int i = 0; i < 3; i++) c._stars[i] = Ui("Star", stars.transform, typeof(Image)).GetComponent<Image>();
            c._countRoot = Ui("Count", go.transform);
            c._countText = Text("Text", c._countRoot.transform);
            // Background and star sprites are parallel arrays of three, both ordered common, rare,
            // epic.
            c._backgroundSprites = new[] { Blank("card-common"), Blank("card-rare"), Blank("card-epic") };
            c._starSprites = new[] { Blank("star-common"), Blank("star-rare"), Blank("star-epic") };
            c._nameBgSprite = Blank("name-owned");
            c._nameBackgroundInactiveSprites = new[] { Blank("name-missing-rare"), Blank("name-missing-common") };
            c._inactiveStarSprite = Blank("star-missing");
        }

        static void Trophy(GameObject go)
        {
            go.AddComponent<RectTransform>();
            TrophyPrefab t = go.AddComponent<TrophyPrefab>();
            // The button's click is routed to TrophyPrefab.TrophyClicked on the trophy itself, and
            // the button's object becomes the root that _button is read from.
            t._buttonRoot = WindowsScenes.Button("Open", go.transform, t, nameof(TrophyPrefab.TrophyClicked)).gameObject;
            t._button = t._buttonRoot.AddComponent<Button>();
            t._trophyImage = Ui("Art", go.transform, typeof(RawImage)).GetComponent<RawImage>();
            t._trophyImage.gameObject.SetActive(false);
            t._loadingSpinner = Ui("Loading", go.transform);
            t._nameRoot = Ui("NameRoot", go.transform);
            t._nameText = Text("Name", t._nameRoot.transform);
            // _countRoot is a CanvasGroup that holds both the Complete and the Incomplete groups,
            // each with its own Count text. That lets the scale and animation time set below act
            // on both counts at once.
            t._countRoot = Ui("Cards", go.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            GameObject complete = Ui("Complete", t._countRoot.transform);
            t._completedCountText = Text("Count", complete.transform);
            GameObject incomplete = Ui("Incomplete", t._countRoot.transform);
            t._incompletedCountText = Text("Count", incomplete.transform);
            // The completed set is the Complete count group plus a "COMPLETED" label under the
            // trophy root; the incompleted set is only the Incomplete count group.
            t._completedObjects = new[] { complete, Text("Completed", go.transform, "COMPLETED").gameObject };
            t._incompletedObjects = new[] { incomplete };
            t._countPosition = Ui("CountPosition", go.transform).transform;
            t._vfxRoot = Ui("Vfx", go.transform).transform;
            // The glow is registered as a prefab of its own while the trophy is being built, and
            // only its transform is kept.
            t._vfx = Player.Prefab("trophy-cards/trophy-glow", glow => glow.AddComponent<ParticleSystem>()).transform;
            t._countRootScale = 2f;
            t._countRootAnimTime = 0.3f;
        }

        /// <summary>
        /// Builds three panels on one window: the card row shown first, then the trophy panel and
        /// the season panel, which both start hidden. Each panel has its own CONTINUE button wired
        /// to ContinueButton.
        /// </summary>
        static void GrantWindow(GameObject go, CollectableCardPrefab card, ParticleSystem burst, Transform background)
        {
            go.AddComponent<RectTransform>();
            TrophyCardGrantWindow w = go.AddComponent<TrophyCardGrantWindow>();
            w._cardPrefab = card;
            w._explodeVfx = burst;
            w._bgVfx = background;
            w._bgVfxRoot = Ui("Background", go.transform).transform;
            w._congratsRoot = Ui("Congrats", go.transform).transform;
            w._congratsText = Text("Title", w._congratsRoot, "CONGRATULATIONS!").gameObject;
            // Only the CONGRATULATIONS title starts visible; the SEASON COMPLETE title sits beside
            // it, hidden.
            w._completeText = Hidden(Text("SeasonTitle", w._congratsRoot, "SEASON COMPLETE!").gameObject);
            w._congratsTextAnim = 0.3f;
            w._congratsTextHold = 0.5f;

            w._cardPanel = Ui("Cards", go.transform);
            // The card row is a 1000 by 300 RectTransform. The card width, spacing and timings for
            // placing and animating cards are set right after it.
            w._cardsRoot = (RectTransform)Ui("Row", w._cardPanel.transform).transform;
            w._cardsRoot.sizeDelta = new Vector2(1000f, 300f);
            w._cardWidth = 200f;
            w._cardSpacingX = 250f;
            w._cardShowTime = 0.3f;
            w._cardHoldTime = 0.2f;
            w._cardShiftTime = 0.2f;
            w._cardGetText = Text("Message", w._cardPanel.transform);
            // The card pack is a hidden button that calls CardPackClicked. Hidden returns the same
            // object, so the Image is read from the button object itself.
            w._cardPack = Hidden(WindowsScenes.Button("CardPack", w._cardPanel.transform, w, nameof(TrophyCardGrantWindow.CardPackClicked)).gameObject).GetComponent<Image>();
            w._tapText = Hidden(Text("TapToOpen", w._cardPanel.transform, "TAP TO OPEN").gameObject);
            w._buttonsCanvasGroup = Ui("Buttons", w._cardPanel.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            WindowsScenes.Button("Continue", w._buttonsCanvasGroup.transform, w, nameof(TrophyCardGrantWindow.ContinueButton), "CONTINUE");
            // The SEE TROPHIES button's object is kept as _cardShowCaseButton; the trophy panel
            // keeps its own copy in _trophyShowCaseButton.
            w._cardShowCaseButton = WindowsScenes.Button("Trophies", w._buttonsCanvasGroup.transform, w, nameof(TrophyCardGrantWindow.ShowCardWindow), "SEE TROPHIES").gameObject;

            // The trophy panel is deactivated before TrophyRevealClip is added. Unity does not
            // call OnEnable on an inactive object, so the reveal timeline first runs when the
            // window shows the panel.
            w._trophyPanel = Hidden(Ui("Trophy", go.transform, typeof(Animator)));
            w._trophyAnimator = w._trophyPanel.GetComponent<Animator>();
            // TrophyAnimationEvents and TrophyRevealClip must share the panel's GameObject,
            // because the clip's SendMessage calls only reach components on that object.
            w._trophyPanel.AddComponent<TrophyAnimationEvents>()._window = w;
            w._trophyPanel.AddComponent<TrophyRevealClip>()._animator = w._trophyAnimator;
            w._completeBackground = Ui("Background", w._trophyPanel.transform, typeof(Image)).GetComponent<Image>();
            w._trophyRoot = Ui("Trophy", w._trophyPanel.transform).transform;
            w._trophyName = Text("Name", w._trophyPanel.transform);
            w._prizeAmount = Amount("Prize", w._trophyPanel.transform);
            w._creditsAnimTime = 0.5f;
            // FollowPosition sits on a "Cards" object under the trophy panel.
            w._follower = Ui("Cards", w._trophyPanel.transform).AddComponent<FollowPosition>();
            WindowsScenes.Button("Continue", w._trophyPanel.transform, w, nameof(TrophyCardGrantWindow.ContinueButton), "CONTINUE");
            w._trophyShowCaseButton = WindowsScenes.Button("Trophies", w._trophyPanel.transform, w, nameof(TrophyCardGrantWindow.ShowCardWindow), "SEE TROPHIES").gameObject;

            w._seasonPanel = Hidden(Ui("Season", go.transform));
            w._lowerBackground = Ui("Background", w._seasonPanel.transform, typeof(Image)).GetComponent<Image>();
            w._logoImage = Ui("Logo", w._seasonPanel.transform, typeof(Image)).GetComponent<Image>();
            w._checkmarkImage = Ui("Checkmark", w._seasonPanel.transform, typeof(Image)).GetComponent<Image>();
            w._trophiesRoot = Ui("Trophies", w._seasonPanel.transform).transform;
            w._prizeRoot = Ui("Prize", w._seasonPanel.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            w._megaPrizeAmount = Amount("Amount", w._prizeRoot.transform);
            w._confettiVfx = Hidden(Ui("Confetti", w._seasonPanel.transform, typeof(ParticleSystem)));
            w._buttons = Ui("Buttons", w._seasonPanel.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            WindowsScenes.Button("Continue", w._buttons.transform, w, nameof(TrophyCardGrantWindow.ContinueButton), "CONTINUE");
            // Chained assignments give the logo, checkmark and prize show times one value of 0.2
            // seconds; the two lines after it do the same for hold and shift times.
            w._logoShowTime = w._checkMarkShowTime = w._prizeShowTime = 0.2f;
            w._logoHoldTime = w._checkMarkHoldTime = w._trophyHoldTime = 0.2f;
            w._firstTrophyShowTime = w._trophyShiftTime = w._lastTrophyHideTime = 0.2f;
            // The spacing between trophies on the season panel is negative: -300.
            w._trophySpacing = -300f;
            w._countUpTime = 0.5f;

            // Each sound is a blank half-second clip named after its slot; see Sound.
            w._cardRevealSound = Sound("card-reveal");
            w._trophyGetSound = Sound("trophy-get");
            w._countUpSound = Sound("count-up");
        }

        /// <summary>
        /// Builds two pages: the all-trophies page, shown first, and a single-trophy page that
        /// starts hidden. Their BACK and ? buttons switch between the pages and the tutorial.
        /// </summary>
        static void TrophyWindow(GameObject go, TrophyPrefab trophy, CollectableCardPrefab card, Transform background)
        {
            go.AddComponent<RectTransform>();
            CollectableCardTrophyWindow w = go.AddComponent<CollectableCardTrophyWindow>();
            w._trophyPrefab = trophy;
            w._cardPrefab = card;
            w._bgVfx = background;
            w._bgVfxRoot = Ui("Background", go.transform).transform;

            w._allTrophiesRoot = Ui("AllTrophies", go.transform);
            w._trophiesRoot = Ui("Trophies", w._allTrophiesRoot.transform).transform;
            w._seasonPrizeText = Text("SeasonPrize", w._allTrophiesRoot.transform);
            w._timerRoot = Ui("SeasonEnds", w._allTrophiesRoot.transform);
            w._seasonTimerText = Text("Text", w._timerRoot.transform);
            WindowsScenes.Button("HowToPlay", w._allTrophiesRoot.transform, w, nameof(CollectableCardTrophyWindow.ShowTutorialWindow), "?");
            // CloseButton is named through the WindowV2 type in nameof.
            WindowsScenes.Button("Close", w._allTrophiesRoot.transform, w, nameof(WindowV2.CloseButton), "X");

            w._trophiesPanel = Hidden(Ui("TrophyPage", go.transform));
            w._displayedTrophyRoot = Ui("Trophy", w._trophiesPanel.transform).transform;
            w._trophyNameText = Text("Name", w._trophiesPanel.transform);
            w._trophyIncompleteRoot = Ui("Reward", w._trophiesPanel.transform);
            w._trophyRewardText = Text("Text", w._trophyIncompleteRoot.transform);
            // The completed root is the "TROPHY COMPLETE" text object itself, beside the Reward
            // root used for an incomplete trophy.
            w._trophyCompleteRoot = Text("Completed", w._trophiesPanel.transform, "TROPHY COMPLETE").gameObject;
            w._cardsNeededRoot = Ui("Cards", w._trophiesPanel.transform).transform;
            WindowsScenes.Button("Back", w._trophiesPanel.transform, w, nameof(CollectableCardTrophyWindow.ShowAllTrophiesPage), "BACK");
        }

        static void TutorialWindow(GameObject go)
        {
            go.AddComponent<RectTransform>();
            TrophyCardTutorialWindow w = go.AddComponent<TrophyCardTutorialWindow>();
            // The page count comes from this array: one panel and one dot are made per string, so
            // adding a string adds a page and a dot.
            string[] pages = { "Lose a spin or level up to win cards.", "Collect every card of a trophy to win its coins.", "Complete the season's trophies for the grand prize." };
            w._panels = new GameObject[pages.Length];
            w._pageDots = new GameObject[pages.Length];
            GameObject dots = Ui("Dots", go.transform);
            for (int i = 0; i < pages.Length; i++)
            {
                w._panels[i] = Ui("Page" + (i + 1), go.transform);
                Text("Text", w._panels[i].transform, pages[i]);
                w._pageDots[i] = Ui("Dot" + (i + 1), dots.transform, typeof(Image));
            }
            // Two sample cards are built with the same Card builder as the real card prefab. They
            // are parented under the second page (index 1), so reordering the strings moves the
            // cards with whatever page lands at that index.
            w._cards = new CollectableCardPrefab[2];
            for (int i = 0; i < w._cards.Length; i++)
            {
                GameObject c = new GameObject("Card", typeof(RectTransform));
                c.transform.SetParent(w._panels[1].transform, false);
                Card(c);
                w._cards[i] = c.GetComponent<CollectableCardPrefab>();
            }
            // One number per sample card, matching the two entries of _cards.
            w._cardNums = new[] { 0, 2 };
            // The arrows call ShowLastPage and ShowNextPage. Their objects are kept so the window
            // can reach them.
            w._leftArrow = WindowsScenes.Button("Previous", go.transform, w, nameof(TrophyCardTutorialWindow.ShowLastPage), "<").gameObject;
            w._rightArrow = WindowsScenes.Button("Next", go.transform, w, nameof(TrophyCardTutorialWindow.ShowNextPage), ">").gameObject;
            WindowsScenes.Button("Close", go.transform, w, nameof(WindowV2.CloseButton), "X");
        }

        #region Helpers
        /// <summary>
        /// Deactivates the object and returns it, so a call can wrap the creation inside an
        /// assignment.
        /// </summary>
        static GameObject Hidden(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// A CreditBalance with BalanceType.None, starting at "0", whose coin target is its own
        /// transform.
        /// </summary>
        static CreditBalance Amount(string name, Transform parent)
        {
            CreditBalance amount = Ui(name, parent).AddComponent<CreditBalance>();
            amount._balanceType = CreditBalance.BalanceType.None;
            amount._textBox = Text("Text", amount.transform, "0");
            amount._coinTarget = amount.transform;
            return amount;
        }

        static FCSoundClip Sound(string name)
        {
            // 22050 samples at 44100 Hz on one channel gives a half-second clip that is not
            // streamed.
            return new FCSoundClip { _audioClip = AudioClip.Create(name, 22050, 1, 44100, false) };
        }

        static Sprite Blank(string name)
        {
            // Each call makes a new 64 by 64 texture with a centred pivot. Only the name tells the
            // blank sprites apart.
            Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
        #endregion
    }

    /// <summary>
    /// The trophy reveal clip of the grant window's animator: it plays when the panel shows and again on the
    /// "Reset" trigger, calling its animation events (on TrophyAnimationEvents) at their times.
    /// </summary>
    public class TrophyRevealClip : MonoBehaviour
    {
        /// <summary>
        /// Set by the grant window to the trophy panel's own Animator.
        /// </summary>
        public Animator _animator;

        /// <summary>
        /// Runs every time the trophy panel is activated, so each showing replays the timeline from
        /// the start.
        /// </summary>
        void OnEnable()
        {
            StartCoroutine(Play());
        }

        /// <summary>
        /// Checks the Animator's "Reset" parameter every frame. ResetTrigger clears it so the
        /// restart happens once per trigger, and StopAllCoroutines drops a run still in progress
        /// before the new one starts.
        /// </summary>
        void Update()
        {
            if (_animator.GetBool("Reset"))
            {
                _animator.ResetTrigger("Reset");
                StopAllCoroutines();
                StartCoroutine(Play());
            }
        }

        /// <summary>
        /// Messages go out 0.4, 0.7 and 1.5 seconds after the start. SendMessage's default option
        /// requires a receiver on this GameObject, otherwise Unity logs an error.
        /// </summary>
        IEnumerator Play()
        {
            yield return new WaitForSeconds(0.4f);
            SendMessage("ShowTrophyAnimations");
            yield return new WaitForSeconds(0.3f);
            SendMessage("ShowCountUp");
            yield return new WaitForSeconds(0.8f);
            SendMessage("AnimationFinished");
        }
    }
}
