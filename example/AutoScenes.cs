// The host's part for auto spin and free spins (J4): the machine's auto spin button with its effect,
// the free spin winnings, the debug HUD that can force a free spins board, each theme's auto spin flow
// and free spins intro (the Lights start screen; Sonic's own, on UE the FairyGrove one, each with its
// button), and the voice-overs the intro plays; and for the test tools (J26): the options screen's
// admin debug buttons, the gameplay tracker and the final board overlay. Art is blank.
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class AutoScenes
    {
        static StaticFeatureStartScreen s_intro;

        /// <summary>The machine's UI: the auto spin button and effect, the free spin winnings, the debug HUD.</summary>
        public static void Machine(UiManagerSlotMachine uism)
        {
            Transform ui = uism.transform;
            uism._autoSpinButton = Button("AutoSpin", ui, "AUTO");

            GameObject fx = new GameObject("AutospinFX");
            fx.transform.SetParent(ui, false);
            fx.AddComponent<ParticleSystem>();
            AutospinFX autospinFX = fx.AddComponent<AutospinFX>();
            autospinFX.ObjectToFade = new GameObject("Glow");
            autospinFX.ObjectToFade.transform.SetParent(fx.transform, false);
            autospinFX.ObjectToFade.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Autospin/Glow"));
            uism._autospinFX = autospinFX;

            CreditBalance freeSpinWin = Ui("FreeSpinWin", ui).AddComponent<CreditBalance>();
            freeSpinWin._balanceType = CreditBalance.BalanceType.FreeSpin;
            freeSpinWin._textBox = Text("Text", freeSpinWin.transform, "0");
            freeSpinWin._coinTarget = freeSpinWin.transform;

            DebugButtonsHandler debug = Ui("DebugHud", ui).AddComponent<DebugButtonsHandler>();
            debug._hud = Ui("Buttons", debug.transform);
            debug._freeSpinsButton = Button("FreeSpins", debug._hud.transform, "Free Spins");
            debug._bigWinButton = Button("BigWin", debug._hud.transform, "Big Win");
        }

        /// <summary>
        /// A theme: its name, the free spins its scatters award (four or more: three only pay), its intro and
        /// the auto spin step, last in the flow.
        /// </summary>
        public static void Theme(GameObject go, SlotMachineThemeConfig config)
        {
            config._name = config._id;
            config._scatterWinCount = 4;
            config._freeSpinsAwarded = new[] { 7, 12, 50 };
            s_intro = s_intro ?? Player.Prefab("free-spins-intro", LightsIntro).GetComponent<StaticFeatureStartScreen>();
            config._freeSpinsStartScreenPrefab = config._id == "Sonic" ? Player.Prefab("free-spins-intro-sonic", SonicIntro).GetComponent<StaticFeatureStartScreen>()
                : config._id == "UE" ? Player.Prefab("free-spins-intro-fairygrove", FairyGroveIntro).GetComponent<StaticFeatureStartScreen>() : s_intro;
            GameObject flow = new GameObject("AutoSpinFlow");
            flow.transform.SetParent(go.transform, false);
            flow.AddComponent<AutoSpinFlow>().executionOrder = 100;
        }

        /// <summary>The voice-overs of the AudioPlayer prefab.</summary>
        public static void Audio(AudioPlayer player)
        {
            AudioVoPack vo = player._globalVo = new GameObject("GlobalVo").AddComponent<AudioVoPack>();
            vo.transform.SetParent(player.transform, false);
            vo._lights_VO_bonus = Clip("vo-bonus", 1.5f);
            vo._startVO = Clip("vo-start", 1f);
            vo._youWon7FreeGames = Clip("vo-you-won-7-free-games", 2f);
            vo._youWon12FreeGames = Clip("vo-you-won-12-free-games", 2f);
            vo._youWon50FreeGames = Clip("vo-you-won-50-free-games", 2f);
        }

        public static void BonusMusic(GlobalAudio globalAudio)
        {
            globalAudio._bonusMusicClip._audioClip = AudioClip.Create("bonus-music", 44100 * 30, 2, 44100, false);
        }

        internal static void LightsIntro(GameObject go)
        {
            go.AddComponent<RectTransform>();
            StaticFeatureStartScreenLights screen = go.AddComponent<StaticFeatureStartScreenLights>();
            screen._blackHaze = Ui("BlackHaze", go.transform, typeof(Image)).GetComponent<Image>();
            screen._bonusText = Tmp("Bonus", go.transform, "BONUS!");
            screen._startEffectParticlesParent = Ui("Particles", go.transform);
            screen._startEffectParticles = new[] { screen._startEffectParticlesParent.AddComponent<ParticleSystem>() };
            screen._bodyTexts = Ui("Body", go.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            screen._themeNameText = Tmp("Theme", screen._bodyTexts.transform, "");
            screen._freeSpinsTotalText = Tmp("FreeSpins", screen._bodyTexts.transform, "");
            Tmp("Label", screen._bodyTexts.transform, "FREE GAMES");
            screen._startText = Tmp("Start", go.transform, "START!");
            screen._useFreeGamesVoiceOvers = true;
            screen._descriptionDelayTime = 2f;
            screen._customSounds = new StaticFeatureStartScreenLights.FreeSpinSounds[0];
            foreach (Transform t in new[] { screen._blackHaze.transform, screen._bonusText.transform, screen._startEffectParticlesParent.transform, screen._bodyTexts.transform, screen._startText.transform })
                t.gameObject.SetActive(false);
        }

        /// <summary>Sonic's intro: the award and FREE SPINS slide together over the info panel; its Tap button advances it.</summary>
        static void SonicIntro(GameObject go)
        {
            go.AddComponent<RectTransform>();
            StaticFreeSpinStartScreenSonic screen = go.AddComponent<StaticFreeSpinStartScreenSonic>();
            Set(screen, "_background", Ui("Background", go.transform, typeof(Image)).transform);
            Transform texts = Ui("Texts", go.transform).transform;
            Set(screen, "_textsParent", texts);
            Set(screen, "_freeSpinsWonText", Text("Won", texts));
            Set(screen, "_freeSpinsText", Text("Label", texts, "FREE SPINS").transform);
            CanvasGroup info = Ui("Info", go.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            Text("Text", info.transform, "Free spins play at the bet that won them");
            Set(screen, "_infoPanel", info);
            GameObject fx = Ui("Fx", go.transform, typeof(ParticleSystem));
            fx.SetActive(false);
            Set(screen, "_fx", fx.transform);
            foreach (var (field, value) in new (string, object)[] { ("_offScreenRight", 1200f), ("_offScreenLeft", -1200f), ("_yOffsetForArc", 200f), ("_maxTextScale", new Vector3(1.3f, 1.3f, 1f)),
                ("_smallTextScale", new Vector3(0.3f, 0.3f, 1f)), ("_rumbleStrength", new Vector3(10f, 10f, 0f)), ("_rumbleVibrato", 10), ("_slowMoDuration", 1f), ("_textsMeetTime", 0.5f), ("_arcTime", 0.6f), ("_rumbleTime", 0.3f) })
                Set(screen, field, value);
            WindowsScenes.Button("Tap", go.transform, screen, "Advance", "TAP TO START");
        }

        /// <summary>
        /// The FairyGrove intro (on UE): a scatter's award effect, then the background with the award's banner and its
        /// Start button, which hides it.
        /// </summary>
        static void FairyGroveIntro(GameObject go)
        {
            StaticFreeSpinStartScreenFairyGrove screen = go.AddComponent<StaticFreeSpinStartScreenFairyGrove>();
            screen._background = Ui("Background", go.transform, typeof(Image)).transform;
            WindowsScenes.Button("Start", screen._background, screen, "Hide", "START");
            Transform award = Player.Prefab("fairygrove-scatter-award", a =>
            {
                ParticleSystem.MainModule main = a.AddComponent<ParticleSystem>().main;
                main.duration = 1f;
                a.AddComponent<CFX_AutoDestructShuriken>();
            }).transform;
            foreach (int spins in new[] { 7, 12, 50 })
                screen._banners.Add(new StaticFreeSpinStartScreenFairyGrove.Entry { _freeSpins = spins, _root = Text("Banner" + spins, screen._background, spins + " FREE SPINS").transform, _animationPrefab = award });
            screen._startVFX = Ui("StartVfx", go.transform, typeof(ParticleSystem)).transform;
            screen._background.gameObject.SetActive(false);
            screen._startVFX.gameObject.SetActive(false);
        }

        /// <summary>
        /// The options screen's admin debug buttons (shown for admins as DataPersister decides): their first page
        /// opens the gameplay tracker and the final board overlay over the machine.
        /// </summary>
        public static void DebugButtons(OptionsScreen options)
        {
            options._debugButtons = Ui("DebugButtons", options.transform);
            options._debugButtonsPrefab = Player.Prefab("options-debug-buttons", go =>
            {
                go.AddComponent<RectTransform>();
                OptionsScreenDebugButtons debug = go.AddComponent<OptionsScreenDebugButtons>();
                debug._firstPage = Ui("FirstPage", go.transform).transform;
                WindowsScenes.DebugPages(debug);
                debug._buttonPrefab = Player.Prefab("debug-button", b => { b.AddComponent<RectTransform>(); b.AddComponent<Image>(); b.AddComponent<Button>(); Text("Text", b.transform); }).GetComponent<Button>();
                debug._trackerPrefab = Player.Prefab("debug-gameplay-tracker", Tracker).GetComponent<DebugGameplayTracker>();
                debug._finalBoardPrefab = Player.Prefab("final-board-debug", FinalBoard).GetComponent<FinalBoardDebug>();
            });
        }

        /// <summary>The tracker: its output, a button per bankroll mode (Off, On, Bankrupt, QuestComplete), Reset and Close.</summary>
        static void Tracker(GameObject go)
        {
            go.AddComponent<RectTransform>();
            DebugGameplayTracker tracker = go.AddComponent<DebugGameplayTracker>();
            tracker._outputText = Text("Output", go.transform);
            string[] modes = { "Off", "On", "Bankrupt", "QuestComplete" };
            tracker._buttonImages = new Image[modes.Length];
            for (int i = 0; i < modes.Length; i++)
            {
                WindowButton mode = WindowsScenes.Button(modes[i], go.transform, tracker, "ButtonPressed", modes[i].ToUpperInvariant());
                mode._intArgument = i;
                tracker._buttonImages[i] = mode.GetComponent<Image>();
            }
            WindowsScenes.Button("Reset", go.transform, tracker, "Reset", "RESET");
            WindowsScenes.Button("Close", go.transform, tracker, "Close", "X");
        }

        /// <summary>The final board overlay: a column per reel of the symbols' names, and its buttons.</summary>
        static void FinalBoard(GameObject go)
        {
            go.AddComponent<RectTransform>();
            FinalBoardDebug board = go.AddComponent<FinalBoardDebug>();
            board._canvasGroup = go.AddComponent<CanvasGroup>();
            board._contentRoot = Ui("Reels", go.transform).transform;
            board._reelPrefab = Player.Prefab("final-board-reel", r => r.AddComponent<RectTransform>());
            board._symbolPrefab = Player.Prefab("final-board-symbol", t => { t.AddComponent<RectTransform>(); t.AddComponent<TextMeshProUGUI>(); t.AddComponent<TextBoxProxy>(); }).GetComponent<TextBoxProxy>();
            WindowsScenes.Button("Expand", go.transform, board, "ToggleExpandCollapse", "+/-");
            WindowsScenes.Button("Transparent", go.transform, board, "ToggleTransparent", "ALPHA");
            WindowsScenes.Button("Hide", go.transform, board, "Hide", "X");
        }

        static TextMeshProUGUI Tmp(string name, Transform parent, string text)
        {
            TextMeshProUGUI tmp = Ui(name, parent).AddComponent<TextMeshProUGUI>();
            tmp.text = text;
            return tmp;
        }

        static FCSoundClip Clip(string name, float seconds)
        {
            return new FCSoundClip { _audioClip = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false) };
        }

        static Button Button(string name, Transform parent, string label)
        {
            Button button = Ui(name, parent, typeof(Image)).AddComponent<Button>();
            Text("Text", button.transform, label);
            return button;
        }
    }
}
