// The host's part for the bonus wheel (J7): the SMB3 theme's machine, whose strips carry bonus symbols and
// whose bonus game is the wheel, the wheel game's prefab (BonusWheelGame with its controller and the
// weights of example/data/wheel-weights.txt), the wheel's prefab (slices, pointer, spin and stop buttons,
// its camera) and the voice pack and jackpot counters the wheel reaches, built in code with the game's own
// components (art is blank).
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class BonusScenes
    {
        static GameObject s_wheelGame;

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

        /// <summary>The machine of the bonus theme: bonus symbols on its strips, the wheel as its bonus game.</summary>
        public static void Theme(GameObject go, string id)
        {
            if (id != "SMB3") return;
            SlotMachineThemeConfig config = go.GetComponent<SlotMachineThemeConfig>();
            config._reelStrips = DataText("bonus-reels.txt");
            config._paytable = DataText("bonus-paytable.txt");
            config._bonusGamePrefab = s_wheelGame;
            config._bonusGameType = "BonusWheelGame";
            config._canOverrideJackpot = true;
            Symbol bonus = Child(go.transform.Find("Symbols").gameObject, "Hi_Bonus").AddComponent<Symbol>();
            bonus._value = SymbolValue.Hi_Bonus;
            bonus._symbolStatic = Child(bonus.gameObject, "Art").AddComponent<SymbolStatic>();
            Child(go, "MiniGameFlow").AddComponent<MiniGameFlow>().executionOrder = 10;
        }

        /// <summary>The exclamations of the game's voice pack (on the audio player) that a gold slice calls.</summary>
        public static void VoicePack(GameObject audioPlayer)
        {
            AudioVoPack vo = audioPlayer.GetComponent<AudioPlayer>()._globalVo;
            vo._lights_VO_Wow = Sound("vo-wow");
            vo._lights_VO_Awesome = Sound("vo-awesome");
        }

        static FCSoundClip Sound(string name)
        {
            return new FCSoundClip { _audioClip = AudioClip.Create(name, 4410, 1, 44100, false) };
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
