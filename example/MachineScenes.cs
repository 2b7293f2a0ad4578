// The host's part for the slot machine: the objects that the machine's prefabs hold (the machine with
// its buttons and win area, a theme's machine with its reels, symbols, spin sequence and flow, the reel
// spin manager), built in code with the game's own components (art is blank) and registered under the
// paths the game loads. A theme's strips and paytable and the game's paylines come from example/data.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    /// <summary>
    /// Builds the slot machine, the shared reel pieces and one theme prefab per theme. Each theme's
    /// parts from the other scene classes are added on top.
    /// </summary>
    public static class MachineScenes
    {
        /// <summary>The symbols of the example's themes.</summary>
        static readonly SymbolValue[] Symbols = { SymbolValue.Hi_Wild, SymbolValue.Hi_Scatter, SymbolValue.Mid7, SymbolValue.Mid6, SymbolValue.Mid5, SymbolValue.Mid4 };

        public static void Register()
        {
            // Spin moves at 20 symbols per second and BounceStop at 1. Both configs go to the reel
            // spin manager.
            ReelSpinMovementConfiguration spin = Movement(ReelSpinMovement.Spin, 20f);
            ReelSpinMovementConfiguration bounce = Movement(ReelSpinMovement.BounceStop, 1f);
            Player.Prefab("reel-spin-manager", go =>
            {
                ReelSpinManager rsm = go.AddComponent<ReelSpinManager>();
                rsm._movementConfigs = new[] { spin, bounce };
                // A single sound entry for CommonLandingSound, with a 0.1 second clip (4410
                // samples at 44100 Hz).
                rsm._sounds = new[] { new ReelSpinManager.ReelSound { _sfx = ReelSpinSFX.CommonLandingSound } };
                rsm._sounds[0]._clips.Add(new FCSoundClip { _audioClip = AudioClip.Create("reel-stop", 4410, 1, 44100, false) });
            });

            ReelSymbol symbol = Player.Prefab("reel-symbol", go =>
            {
                ReelSymbol2D s = go.AddComponent<ReelSymbol2D>();
                // The root and comet are created without a parent and stored through Set. They are
                // then read back with Get and parented under the symbol, and the comet starts
                // inactive.
                Set(s, "_symbolRoot", new GameObject("Root").transform);
                Set(s, "_comet", new GameObject("Comet"));
                Child(go, (Transform)Get(s, "_symbolRoot"));
                Child(go, ((GameObject)Get(s, "_comet")).transform).gameObject.SetActive(false);
            }).GetComponent<ReelSymbol>();

            ReelController reel = Player.Prefab("reel", Reel).GetComponent<ReelController>();

            // Normal spins stop reel i at 1.0 + 0.25·i seconds, so 1.0, 1.25 and on to 2.0 for the
            // fifth reel. Quick stop uses 0.4 + 0.05·i, so the last reel stops at 0.6.
            ReelSpinSequence normal = Sequence("normal", reel: 5, spinTime: 1.0f, stagger: 0.25f, bounceTime: 0.3f);
            ReelSpinSequence quick = Sequence("quick-stop", reel: 5, spinTime: 0.4f, stagger: 0.05f, bounceTime: 0.2f);
            foreach (string theme in Scenes.Themes)
                Player.Prefab(SlotMachine.THEME_RESOURCE_PREFIX + theme.ToLowerInvariant(), go => Theme(go, theme, reel, symbol, normal, quick));
        }

        /// <summary>A reel: its symbols, mask and scrolling background.</summary>
        internal static void Reel(GameObject go)
        {
            ReelController2D r = go.AddComponent<ReelController2D>();
            // The symbol root, edit collider, mask and background are stored through Set by field
            // name.
            Set(r, "_symbolRoot", Child(go, new GameObject("Symbols").transform));
            Set(r, "_reelEditCollider", go.AddComponent<BoxCollider>());
            Set(r, "_reelMask", Child(go, new GameObject("Mask").transform).gameObject.AddComponent<ReelMask>());
            ScrollingSprite bg = Child(go, new GameObject("Background").transform).gameObject.AddComponent<ScrollingSprite>();
            bg._scrollDirection = ScrollingSprite.ScrollDirection.Vertical;
            SpriteRenderer part = Child(bg.gameObject, new GameObject("Part").transform).gameObject.AddComponent<SpriteRenderer>();
            // The background scrolls vertically with one 100 by 100 blank part, and its
            // full-screen parts list is empty.
            part.sprite = Blank("reel-bg-default", 100, 100);
            bg._parts = new[] { part };
            bg._partsFS = new SpriteRenderer[0];
            Set(r, "_bg", bg);
        }

        /// <summary>The machine: the theme and reels holders and the machine's UI (hidden in the lobby).</summary>
        public static void SlotMachinePrefab(GameObject go)
        {
            SlotMachine machine = go.AddComponent<SlotMachine>();
            machine._themeRoot = Child(go, new GameObject("Theme").transform);
            // The theme holder and the machine's UI start inactive.
            machine._themeRoot.gameObject.SetActive(false);
            machine._reelsHolder = Child(go, new GameObject("Reels").transform);
            Camera reelsCamera = Child(go, new GameObject("ReelsCamera").transform).gameObject.AddComponent<Camera>();
            // The Reels3dCamera's _main is the same camera it sits on.
            reelsCamera.gameObject.AddComponent<Reels3dCamera>()._main = reelsCamera;
            FxScenes.Machine(reelsCamera);

            GameObject ui = Ui("UI", go.transform);
            ui.SetActive(false);
            // UiManagerSlotMachine is added before the helper calls below. LobbyScenes.Machine,
            // called last, reads it from ui.
            UiManagerSlotMachine uism = ui.AddComponent<UiManagerSlotMachine>();
            machine._uiManagerSlotMachine = uism;
            // The local Button helper sets no click target, unlike WindowsScenes.Button.
            uism._spinButton = Button("Spin", ui.transform, "SPIN");
            FxUiScenes.Machine(uism._spinButton);
            uism._betDownButton = Button("BetDown", ui.transform, "-");
            uism._betText = Text("Bet", ui.transform);
            uism._betUpButton = Button("BetUp", ui.transform, "+");
            uism._maxBetButton = Button("MaxBet", ui.transform, "MAX BET");
            AutoScenes.Machine(uism);
            WinScenes.Machine(uism);

            CreditBalance win = Ui("Win", ui.transform).AddComponent<CreditBalance>();
            // This balance shows the last win, counting from "0", and its coins aim at itself.
            win._balanceType = CreditBalance.BalanceType.LastWin;
            win._textBox = Text("Text", win.transform, "0");
            win._coinTarget = win.transform;

            PaylineController paylines = Ui("Paylines", ui.transform).AddComponent<PaylineController>();
            paylines._resultsRoot = paylines.transform;
            paylines._resultTextPrefab = Text("WinTemplate", paylines.transform);
            // The payline result text is a hidden template under the paylines object.
            paylines._resultTextPrefab.gameObject.SetActive(false);

            SlotMachineTutorial tutorial = ui.AddComponent<SlotMachineTutorial>();
            GameObject hint = Ui("SpinTutorial", ui.transform, typeof(Image));
            Text("Text", hint.transform, "Tap SPIN to play!");
            hint.SetActive(false);
            // The spin hint's Image goes to the tutorial through Set; the hint starts hidden.
            Set(tutorial, "_spinTutorial", hint.GetComponent<Image>());
            ScreenScenes.MachineUi(ui);
            ScreenScenes.OffScreen(go);
            QuestScenes.Machine(go);
            LobbyScenes.Machine(ui);
        }

        static void Theme(GameObject go, string id, ReelController reel, ReelSymbol symbol, ReelSpinSequence normal, ReelSpinSequence quick)
        {
            SlotMachineThemeConfig config = go.AddComponent<SlotMachineThemeConfig>();
            config._id = id;
            // Shinobi takes its spins from a server file; every other theme uses local tuning.
            config._SpinsType = id == "Shinobi" ? ServerSpinsManager.ServerSpinsType.ServerFile : ServerSpinsManager.ServerSpinsType.LocalTuning;
            // Every theme reads the same reels.txt and paytable.txt names.
            config._reelStrips = DataText("reels.txt");
            config._paytable = DataText("paytable.txt");
            config._config._reelBg = Blank("reel-bg", 100, 400);

            ReelsConfig reels = config._reelsConfig = go.AddComponent<ReelsConfig>();
            // Five reels, matching the five single-reel entries of each sequence made in Register.
            reels._NumReels = 5;
            reels._Reels = new ReelsConfig.Reel[5];
            for (int i = 0; i < 5; i++) reels._Reels[i] = new ReelsConfig.Reel();
            reels._ReelPrefab = reel;
            reels._SymbolPrefab = symbol;

            ReelSpinList list = config._reelSpinList = go.AddComponent<ReelSpinList>();
            list._normalSpinNoSuspense = normal;
            list._quickStop = quick;
            list._bigWinAmount = 10f;
            // Shinobi's server spins may name a spin doctor sequence (example/data/spins): reels landing a second apart.
            if (id == "Shinobi") list._spinDoctorList = new[] { new SpinDoctorSpinSequence { _minWinRatio = 2f, _sequence = Sequence("tease", reel: 5, spinTime: 1.0f, stagger: 1.0f, bounceTime: 0.3f) } };

            // The flow components go on the theme: the machine flow on the root, paylines and
            // tournament points as children, then the auto, cards and windows steps.
            go.AddComponent<SlotMachineFlow>();
            Child(go, new GameObject("PaylinesFlow").transform).gameObject.AddComponent<PaylinesFlow>();
            Child(go, new GameObject("TournamentPointsFlow").transform).gameObject.AddComponent<TournamentPointsFlow>();
            AutoScenes.Theme(go, config);
            CardScenes.Flow(go);
            WindowsScenes.Theme(go);

            Transform symbols = Child(go, new GameObject("Symbols").transform);
            foreach (SymbolValue value in Symbols)
            {
                // One Symbol per value, each named after it, with a SymbolStatic on an "Art"
                // child.
                Symbol s = Child(symbols.gameObject, new GameObject(value.ToString()).transform).gameObject.AddComponent<Symbol>();
                s._value = value;
                s._symbolStatic = Child(s.gameObject, new GameObject("Art").transform).gameObject.AddComponent<SymbolStatic>();
            }
            MechanicsScenes.Theme(go, id);
            BonusScenes.Theme(go, id);
            QuestScenes.Theme(go, id);
            WinScenes.Theme(go, id);
            FxUiScenes.Theme(go, id);
            ScreenScenes.Theme(go, id);
            FxScenes.Theme(go, id);
        }

        /// <summary>
        /// A sequence where every reel spins at full speed and lands with a bounce; reel i stops stagger·i
        /// seconds after the first, cut to its stop as it starts spinning.
        /// </summary>
        static ReelSpinSequence Sequence(string name, int reel, float spinTime, float stagger, float bounceTime)
        {
            // Player.Asset is given the new sequence under "sequences/" plus its name; _statsName
            // repeats that name.
            ReelSpinSequence sequence = Player.Asset("sequences/" + name, ScriptableObject.CreateInstance<ReelSpinSequence>());
            sequence._statsName = name;
            sequence._reels = new SingleReelSequence[reel];
            // All reels share these two blocks; each reel's timed entries carry its own duration.
            ReelSpinBlock spin = new ReelSpinBlock { _movement = ReelSpinMovement.Spin, _cut = true };
            ReelSpinBlock bounce = new ReelSpinBlock { _movement = ReelSpinMovement.BounceStop, _time = bounceTime, _sfx = new[] { ReelSpinSFX.CommonLandingSound } };
            for (int i = 0; i < reel; i++)
            {
                SingleReelSequence single = sequence._reels[i] = ScriptableObject.CreateInstance<SingleReelSequence>();
                // For reel i the cut spin lasts spinTime + stagger·i. With the normal values, reel
                // 2 spins 1.0 + 0.25·2 = 1.5 seconds before bouncing.
                single._blocks.Add(new SingleReelSequence.TimedReelSpinBlock { _block = spin, _time = spinTime + stagger * i });
                // The bounce entry sets no time of its own; its length is the bounceTime stored on
                // the shared block.
                single._blocks.Add(new SingleReelSequence.TimedReelSpinBlock { _block = bounce });
            }
            return sequence;
        }

        static ReelSpinMovementConfiguration Movement(ReelSpinMovement movement, float symbolsPerSecond)
        {
            ReelSpinMovementConfiguration config = ScriptableObject.CreateInstance<ReelSpinMovementConfiguration>();
            config._movement = movement;
            config._symbolsPerSecond = symbolsPerSecond;
            return config;
        }

        #region Helpers
        static Button Button(string name, Transform parent, string label)
        {
            // An Image under a Button, with a Text child for the label.
            Button button = Ui(name, parent, typeof(Image)).AddComponent<Button>();
            Text("Text", button.transform, label);
            return button;
        }

        static Transform Child(GameObject parent, Transform child)
        {
            // worldPositionStays false keeps the child's local position, rotation and scale as
            // they were.
            child.SetParent(parent.transform, false);
            return child;
        }

        static Sprite Blank(string name, int width, int height)
        {
            // A new blank texture of the given size with a centred pivot, named so the sprite can
            // be told apart.
            Sprite sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        #endregion
    }
}
