// The host's part for the bonus games (J7, J8). J7: the SMB3 theme's machine, whose strips carry bonus symbols and
// whose bonus game is the wheel, the wheel game's prefab (BonusWheelGame with its controller and the
// weights of example/data/wheel-weights.txt), the wheel's prefab (slices, pointer, spin and stop buttons,
// its camera) and the voice pack and jackpot counters the wheel reaches, built in code with the game's own
// components (art is blank). J8: the SMB theme's bonus meter: its mechanics (bonus points and credits from
// symbols, the trigger), the meter's view, the fake social party with its seats and banners, the bonus-ready
// window and the monkey ball bonus game, its strips in example/data/smb-reels.txt; the fruit that falls from
// its winning credit symbols. SMBFruit: bananas fill a bar and gather a bonus shown in the bonus panel, a full
// bar plays the monkey ball game for it.
using System;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class BonusScenes
    {
        static GameObject s_wheelGame;
        static GameObject s_monkeyGame;
        static GameObject s_flyingFruit;
        static GameObject s_landFx;
        static FakeSocialSlotsPartyView s_partyView;

        public static void Register()
        {
            BonusWheelSlice slice = Player.Prefab("bonus-wheel-slice", go =>
            {
                BonusWheelSlice s = go.AddComponent<BonusWheelSlice>();
                s._sprite = go.AddComponent<SpriteRenderer>();
                s._valueText = Text("Value", go.transform);
                s._goldFrame = Child(go, "Gold");
                s._vfx = Child(go, "CountUpFx").AddComponent<ParticleSystem>();
                s._vfx.gameObject.SetActive(false);
                s._landVfx = Child(go, "LandFx").AddComponent<ParticleSystem>();
                s._jackpotVfx = Child(go, "JackpotFx").AddComponent<ParticleSystem>();
            }).GetComponent<BonusWheelSlice>();

            GameObject wheel = Player.Prefab("bonus-wheel", go => Wheel(go, slice));
            s_wheelGame = Player.Prefab("bonus-wheel-game", go =>
            {
                BonusWheelGame game = go.AddComponent<BonusWheelGame>();
                game._bonusWheelPrefab = wheel;
                game._configWeights = DataText("wheel-weights.txt");
                go.AddComponent<BonusWheelGameController>()._winText = Text("Win", Ui("Canvas", go.transform, typeof(Canvas)).transform);
            });

            s_monkeyGame = Player.Prefab("smb-bonus-game", go =>
            {
                SuperMonkeyBonus3d game = go.AddComponent<SuperMonkeyBonus3d>();
                game._ball = Child(go, "Ball").transform;
                int[] multipliers = { 0, 1, 2, 5 }, weights = { 2, 4, 3, 1 };
                game._goals = new SuperMonkeyBonus3d.Goal[multipliers.Length];
                for (int i = 0; i < multipliers.Length; i++)
                {
                    Transform target = Child(go, "Goal x" + multipliers[i]).transform;
                    target.localPosition = new Vector3(-300f + 200f * i, -500f, 0f);
                    game._goals[i] = new SuperMonkeyBonus3d.Goal { _target = target, _multiplier = multipliers[i], _weight = weights[i] };
                }
                game._winText = Text("Win", Ui("Canvas", go.transform, typeof(Canvas)).transform, "0");
            });

            // A banana that falls from its reel (a Spine animation whose event sends it to the bar).
            s_flyingFruit = Player.Prefab("smb-flying-fruit", go =>
            {
                GameObject art = Child(go, "Fruit");
                SkeletonAnimation spine = art.AddComponent<SkeletonAnimation>();
                spine.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
                spine.skeletonDataAsset.StandInDefaultAnimationLength = 0.3f;
                spine.AnimationName = "fall";
                go.AddComponent<CustomBonusFromSymbolsAnimator>()._anim = spine;
            });
            s_landFx = Player.Prefab("smb-fruit-land-fx", go =>
            {
                // Its particles end after half a second and the effect goes with them.
                ParticleSystem.MainModule main = go.AddComponent<ParticleSystem>().main;
                main.duration = 0.5f;
                go.AddComponent<CFX_AutoDestructShuriken>();
            });

            s_partyView = Player.Prefab("smb-party-view", go =>
            {
                go.AddComponent<RectTransform>();
                FakeSocialSlotsPartyView view = go.AddComponent<FakeSocialSlotsPartyView>();
                view._slots = new RectTransform[FakeSocialSlotsParty.PLAYERS_COUNT];
                view._names = new TextBoxProxy[FakeSocialSlotsParty.PLAYERS_COUNT];
                for (int i = 0; i < view._slots.Length; i++)
                {
                    view._slots[i] = (RectTransform)Ui("Seat" + i, go.transform, typeof(Image)).transform;
                    view._slots[i].localPosition = new Vector3(150f * i, 0f, 0f);
                    view._names[i] = Text("Name", view._slots[i]);
                }
            }).GetComponent<FakeSocialSlotsPartyView>();

            Player.Prefab(SuperMonkeyBonusTriggerView.BONUS_READY_TOOLTIP, go =>
            {
                go.AddComponent<RectTransform>();
                WindowV2 window = go.AddComponent<WindowV2>();
                Text("Text", go.transform, "BONUS READY!");
                WindowsScenes.Button("Close", go.transform, window, "CloseButton", "X");
            });
        }

        static void Wheel(GameObject go, BonusWheelSlice slice)
        {
            BonusWheel wheel = go.AddComponent<BonusWheel>();
            wheel._slicePrefab = slice;
            wheel._goldSliceColor = new Color(1f, 0.84f, 0f);
            wheel._sliceColors = new[] { new Color(1f, 0f, 0f), new Color(0f, 0f, 1f), new Color(0f, 1f, 0f) };
            wheel._goldSlices = new[] { 5, 8 };
            wheel._cameraTransform = Child(go, "WheelCamera").transform;
            wheel._cameraTransform.gameObject.AddComponent<Camera>();
            wheel._spinRoot = Child(go, "Wheel").AddComponent<Rigidbody2D>();
            go.AddComponent<BonusWheelPointer>()._wheel = wheel;

            GameObject canvas = Ui("Canvas", go.transform, typeof(Canvas));
            Button spin = Ui("Spin", canvas.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            Text("Text", spin.transform, "SPIN");
            Button stop = Ui("Stop", canvas.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            Text("Text", stop.transform, "STOP");
            stop.gameObject.SetActive(false);
            wheel._spinButton = (RectTransform)spin.transform;
            wheel._stopButton = (RectTransform)stop.transform;
            wheel._spinButton.localPosition = new Vector3(0f, -300f, 0f);
            WheelButtons buttons = go.AddComponent<WheelButtons>();
            buttons._wheel = wheel;
            buttons._spin = spin;
            buttons._stop = stop;

            wheel._showTime = 0.5f;
            wheel._spinButtonY = -200f;
            wheel._offscreenY = -20f;
            wheel._spinSpeed = 360f;
            wheel._spinHoldTime = 1f;
            wheel._lastVisibleSliceCounterClockwise = 3;
            wheel._lastVisibleSliceClockwise = 9;
            wheel._stopOffsetMin = 2;
            wheel._stopOffsetMax = 4;
            wheel._spinUp = AnimationCurve.Linear(0f, 0f, 0.5f, 1f);
            wheel._spinDown = new[] { AnimationCurve.Linear(0f, 1f, 1f, 0f) };
            wheel._willAnimatePrizeAmounts = true;
            wheel._showSpinButtonImmediately = false;
            wheel._preSpinVFX = Child(go, "PreSpinFx");
            wheel._duringSpinVFX = Child(go, "SpinFx");
            wheel._postSpinVFX = Child(go, "PostSpinFx");
            foreach (FieldInfo f in typeof(BonusWheel).GetFields())
                if (f.FieldType == typeof(FCSoundClip)) f.SetValue(wheel, Sound(f.Name));
        }

        /// <summary>
        /// The machines of the bonus themes: SMB3 with the wheel, its reels' dividers and its own free spins intro (which
        /// hides them), SMB with the bonus meter.
        /// </summary>
        public static void Theme(GameObject go, string id)
        {
            if (id == "SMB") MeterTheme(go);
            if (id == "SMBFruit") FruitTheme(go);
            if (id != "SMB3") return;
            SlotMachineThemeConfig config = go.GetComponent<SlotMachineThemeConfig>();
            config._reelStrips = DataText("bonus-reels.txt");
            config._paytable = DataText("bonus-paytable.txt");
            config._bonusGamePrefab = s_wheelGame;
            config._bonusGameType = "BonusWheelGame";
            config._canOverrideJackpot = true;
            config._reelsConfig._ReelPrefab = Player.Prefab("reel-smb3", r => { MachineScenes.Reel(r); Child(r, "Divider").AddComponent<CustomTag>()._tag = "divider"; }).GetComponent<ReelController>();
            config._freeSpinsStartScreenPrefab = Player.Prefab("free-spins-intro-smb3", i => { AutoScenes.LightsIntro(i); i.AddComponent<SMB3FreeSpinsIntro>(); }).GetComponent<StaticFeatureStartScreen>();
            Symbol bonus = Child(go.transform.Find("Symbols").gameObject, "Hi_Bonus").AddComponent<Symbol>();
            bonus._value = SymbolValue.Hi_Bonus;
            bonus._symbolStatic = Child(bonus.gameObject, "Art").AddComponent<SymbolStatic>();
            Child(go, "MiniGameFlow").AddComponent<MiniGameFlow>().executionOrder = 10;
        }

        /// <summary>
        /// The bonus meter theme: bananas (Hi_Special1) on reels 4 and 5 give points, Mid4, Mid5 and Mid6 in a win give credits; the meter's
        /// view and the party on the machine; the monkey ball game when the meter is full.
        /// </summary>
        static void MeterTheme(GameObject go)
        {
            MonkeyBall(go);

            GameObject mechanics = Child(go, "Mechanics");
            CustomBonusPoints cbp = mechanics.AddComponent<CustomBonusPoints>();
            cbp._bonusPointsSymbols.Add(SymbolValue.Hi_Special1);
            cbp._bonusCreditSymbols.AddRange(new[] { SymbolValue.Mid4, SymbolValue.Mid5, SymbolValue.Mid6 });
            cbp._pointsPerSymbol.AddRange(new[] { 0.25f, 0.25f, 0.5f, 0.5f, 1f });
            cbp._weightPerSocialBananaAmount = new[] { Pair(1, 5), Pair(2, 3), Pair(3, 2) };
            SuperMonkeyBonusTrigger trigger = mechanics.AddComponent<SuperMonkeyBonusTrigger>();
            trigger._cbp = cbp;
            trigger._pointsForTrigger = 20;
            Child(go, "MeterFlow").AddComponent<SuperMonkeyBonusTriggerViewFlow>().executionOrder = 5;
            Child(go, "FruitFallFlow").AddComponent<SuperMonkeyBallFruitFallFlow>().executionOrder = 4;
            Child(go, "MiniGameFlow").AddComponent<MiniGameFlow>().executionOrder = 10;

            GameObject ui = Ui("MeterUI", go.transform, typeof(Canvas));
            SuperMonkeyBonusTriggerView view = ui.AddComponent<SuperMonkeyBonusTriggerView>();
            ProgressBarWithGameObjects bar = view._bonusProgressBar = Ui("Meter", ui.transform).AddComponent<ProgressBarWithGameObjects>();
            bar._parts = new GameObject[trigger._pointsForTrigger];
            for (int i = 0; i < bar._parts.Length; i++) bar._parts[i] = Ui("Part" + (i + 1), bar.transform, typeof(Image));
            bar._tickSounds = new[] { Sound("meter-tick") };
            view._pointsSpew = Ui("Bananas", ui.transform).AddComponent<Projectiles>();
            view._boardText = Text("Board", ui.transform, "BONUS\nPROGRESS");
            view._creditsText = Text("Credits", ui.transform);
            ui.AddComponent<SuperMonkeyBallFruitFall>()._fruitSpew = Ui("Fruit", ui.transform).AddComponent<Projectiles>();

            FakeSocialSlotsParty party = Ui("Party", ui.transform).AddComponent<FakeSocialSlotsParty>();
            Set(party, "_viewPrefab", s_partyView);
            Set(party, "_viewRoot", (RectTransform)party.transform);
            Set(party, "_slotRootBanner", (RectTransform)Ui("WinHighlight", party.transform, typeof(Image)).transform);
            Set(party, "_profilePicBannerSlideRight", Banner("BannerRight", party.transform));
            Set(party, "_profilePicBannerSlideLeft", Banner("BannerLeft", party.transform));
            Set(party, "_spewBonus", Ui("PartyBananas", party.transform).AddComponent<Projectiles>());
            Set(party, "_spewBonusSound", Sound("banana"));
            Set(party, "_messageBonusProgress", "%PLAYER% sent you bananas!");
            Set(party, "_messageBonusComplete", "%PLAYER% filled your\nbonus meter!");
            Set(party, "_messageFruitProgress", "%PLAYER% found fruit!");
        }

        /// <summary>A monkey ball theme's strips, its bonus game and its banana (Hi_Special1).</summary>
        static void MonkeyBall(GameObject go)
        {
            SlotMachineThemeConfig config = go.GetComponent<SlotMachineThemeConfig>();
            config._reelStrips = DataText("smb-reels.txt");
            config._bonusGamePrefab = s_monkeyGame;
            config._bonusGameType = "SuperMonkeyBonus3d";
            Symbol banana = Child(go.transform.Find("Symbols").gameObject, "Hi_Special1").AddComponent<Symbol>();
            banana._value = SymbolValue.Hi_Special1;
            banana._symbolStatic = Child(banana.gameObject, "Art").AddComponent<SymbolStatic>();
        }

        /// <summary>
        /// The bonus-from-symbols theme: bananas (Hi_Special1, reels 4 and 5) fill a bar of 8 and gather 0.5 x bet each in
        /// the bonus panel; a full bar plays the monkey ball game for it.
        /// </summary>
        static void FruitTheme(GameObject go)
        {
            MonkeyBall(go);

            CustomBonusFromSymbols mechanics = Child(go, "Mechanics").AddComponent<CustomBonusFromSymbols>();
            mechanics._symbols.Add(SymbolValue.Hi_Special1);
            mechanics._symbolsToFill = 8;
            Child(go, "BonusFlow").AddComponent<CustomBonusFromSymbolsViewFlow>().executionOrder = 5;
            Child(go, "MiniGameFlow").AddComponent<MiniGameFlow>().executionOrder = 10;

            GameObject ui = Ui("BonusUI", go.transform, typeof(Canvas));
            FillBar bar = Ui("Bar", ui.transform).AddComponent<FillBar>();
            bar._progress = bar.gameObject.AddComponent<ProgressBarControl>();
            bar._progress._fill = (RectTransform)Ui("Fill", bar.transform, typeof(Image)).transform;
            bar._progress._fullWidth = 600f;
            bar._progress._easeTime = 0.3f;
            bar._targetPos = Ui("Target", bar.transform).transform;
            bar._fillFx = Ui("FullFx", bar.transform);
            bar._fillFx.SetActive(false);
            BonusPanel panel = Ui("BonusPanel", ui.transform).AddComponent<BonusPanel>();
            panel._amount = panel.gameObject.AddComponent<CreditBalance>();
            panel._amount._textBox = Text("Amount", panel.transform, "0");
            CustomBonusFromSymbolsView view = ui.AddComponent<CustomBonusFromSymbolsView>();
            Set(view, "_symbolPrefab", s_flyingFruit.transform);
            Set(view, "_landVfx", s_landFx.transform);
            Set(view, "_tweenSound", Sound("fruit-fly"));
            Set(view, "_countUpTime", 1.2f);
            Set(view, "_countUpTweenScale", 0.2f);
            Set(view, "_countUpTweenLoops", 4);
        }

        static IntWeightPair Pair(int value, int weight) { return new IntWeightPair { _integerValue = value, _weight = weight }; }

        static SMBBanner Banner(string name, Transform parent)
        {
            SMBBanner banner = Ui(name, parent, typeof(Image)).AddComponent<SMBBanner>();
            banner._text = Text("Text", banner.transform);
            return banner;
        }

        /// <summary>The exclamations of the game's voice pack (on the audio player) that a gold slice calls.</summary>
        public static void VoicePack(GameObject audioPlayer)
        {
            AudioVoPack vo = audioPlayer.GetComponent<AudioPlayer>()._globalVo;
            vo._lights_VO_Wow = Sound("vo-wow", 0.8f);
            vo._lights_VO_Awesome = Sound("vo-awesome", 0.8f);
        }

        static FCSoundClip Sound(string name, float seconds = 0.1f)
        {
            return new FCSoundClip { _audioClip = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false) };
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }

    /// <summary>
    /// The wheel's buttons' On Click calls, as the prefab's inspector lists them (Unity serializes them
    /// with the prefab): the spin button spins the wheel, the stop button stops it early.
    /// </summary>
    public sealed class WheelButtons : MonoBehaviour
    {
        public BonusWheel _wheel;
        public Button _spin;
        public Button _stop;

        void Awake()
        {
            _spin.onClick.AddListener(() => _wheel.Spin(_spin));
            _stop.onClick.AddListener(_wheel.ForceStopOnClick);
        }
    }
}
