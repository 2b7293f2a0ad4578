/*
 * Boots the game, enters the SMB machine and checks its effects frame by frame: the marquee bulbs'
 * chase, the logo's pulse, the spin button's glow, and which child art each symbol skin turns on.
 * Each [Fact] passes one static method to NewPlayer.Run, and the helpers EnterSmb, Lit and Shows
 * are shared by the machine and reskin tests. The other tests build bare GameObjects to check how
 * progress bars clamp and ease and how CustomUIAnimation punches a scale. Player.Step moves play
 * on by frames and Player.Run by a span of seconds, so every assertion follows simulated time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FxUiTests
    {
        /// <summary>
        /// Waits up to 10 s for the lobby to be leavable with tuning data loaded, taps the SMB
        /// tile, waits up to 5 s for the skin overrides singleton, then steps two more frames; the
        /// caller disposes the returned server through using.
        /// </summary>
        static GameServer.Server EnterSmb()
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB");
            Assert.True(NewPlayer.RunUntil(() => SymbolAnimationSkinOverrides.instance != null, 5f));
            Player.Step(2);
            return server;
        }

        /// <summary>
        /// Returns, in ascending order, the indices of bulbs whose property block has a _Color
        /// alpha above zero. One block is reused and refilled by each GetPropertyBlock call; with
        /// bulbs 2 and 6 lit the result is {2, 6}.
        /// </summary>
        static int[] Lit(MeshRenderer[] bulbs)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            return Enumerable.Range(0, bulbs.Length).Where(i => { bulbs[i].GetPropertyBlock(block); return block.GetVector("_Color").w > 0f; }).ToArray();
        }

        /// <summary>
        /// A path that matches no child makes Find return null, so this throws instead of returning
        /// false.
        /// </summary>
        static bool Shows(SymbolAnimation art, string part) { return art.transform.Find(part).gameObject.activeInHierarchy; }

        [Fact]
        public void SmbMachineChasesItsBulbsPulsesItsLogoGlowsOnSpinAndDressesItsSymbolsInTheirSkins() { NewPlayer.Run(typeof(FxUiTests), nameof(Machine)); }

        static void Machine()
        {
            using GameServer.Server server = EnterSmb();
            Transform theme = SymbolAnimationSkinOverrides.instance.transform;

            // The banana's still art is the part in the colour of its skin.
            Assert.Equal("banana-green", theme.Find("Symbols/Hi_Special1/Art").GetComponent<SymbolStatic>()._normalSprite.name);

            // Two bulbs of eight lit, four apart; the pair steps one bulb on at a time, all the way round.
            MeshRenderer[] bulbs = theme.Find("Marquee").GetComponentsInChildren<MeshRenderer>();
            // head starts at the lower lit index; steps counts the frames in which the pair moved
            // on.
            int head = Lit(bulbs)[0], steps = 0;
            Transform logo = theme.Find("Logo");
            // The starting values lie outside the 0.9..1.1 pulse range, so the first frame sets
            // both the minimum and the maximum.
            float low = 2f, high = 0f;
            for (float t = 0f; t < 3f; t += Player.FrameTime)
            {
                Player.Step();
                int[] lit = Lit(bulbs);
                // The lit set must be exactly lit[0] and the bulb four further round, sorted: {2,
                // 6} passes and {2, 5} fails. Because lit[0] is the lower index, it is always
                // 0..3.
                Assert.Equal(new[] { lit[0], (lit[0] + 4) % 8 }.OrderBy(i => i).ToArray(), lit);
                // The head moves only when the bulb after it is lit and the head itself has gone
                // dark. With head 7 and lit {0, 4}, (7+1)%8 = 0 is lit and 7 is not, so now is 0.
                int now = lit.Contains((head + 1) % 8) && !lit.Contains(head) ? (head + 1) % 8 : head;
                // The tracked head must still be lit, and a head that moved must have its partner
                // four bulbs on lit too. A pair that jumped two bulbs in one frame fails here.
                Assert.True(lit.Contains(now) && (now == head || lit.Contains((now + 4) % 8)));
                if (now != head) steps++;
                head = now;
                // The logo pulses between 0.9 and 1.1 with the sine of twice the time.
                Assert.Equal(Mathf.Lerp(0.9f, 1.1f, (Mathf.Sin(Time.time * 2f) + 1f) * 0.5f), logo.localScale.x, 3);
                low = System.Math.Min(low, logo.localScale.x);
                high = System.Math.Max(high, logo.localScale.x);
            }
            // Three seconds must move the head 8 to 12 times, at least one full lap of the eight
            // bulbs.
            Assert.InRange(steps, 8, 12);
            // Within those three seconds the pulse must come within 0.02 of both ends of its
            // 0.9..1.1 range.
            Assert.True(low < 0.92f && high > 1.08f);

            // A spin plays the button's glow (its particles from the start) for a second. (The bonus meter, which starts
            // at a random value, starts empty here, so that the spins below don't start its bonus game.)
            SlotMachine.instance._model.GetCustomMechanics<SuperMonkeyBonusTrigger>().ResetCurrentPoints();
            // A fixed seed gives Brain's generator the same sequence on every run, so the spin and
            // the reel checks below repeat.
            Brain.instance._rnd = new UnityRandom(3);
            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/Spin");
            Player.Step();
            // Just after the tap the Shine child must exist and its particles must already be
            // playing. After 1.2 s it must be gone and Idle present.
            Assert.NotNull(Player.Find("Cameras/Root/slot-machine(Clone)/UI/Spin/Glow/Shine"));
            Assert.True(Player.Find("Cameras/Root/slot-machine(Clone)/UI/Spin/Glow/Shine").GetComponent<ParticleSystem>().isPlaying);
            Player.Run(1.2f);
            Assert.Null(Player.Find("Cameras/Root/slot-machine(Clone)/UI/Spin/Glow/Shine"));
            Assert.NotNull(Player.Find("Cameras/Root/slot-machine(Clone)/UI/Spin/Glow/Idle"));
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 20f));

            // On the reels, Mid7 wears AiAi's still art; Mid6 MeeMee's star (a hero skin: its name ends in r).
            ReelSymbol2D[] symbols = Object.FindObjectsOfType<ReelSymbol2D>().Where(s => s._symbolAnimation != null).ToArray();
            Assert.Contains(symbols, s => s._SymbolValue == SymbolValue.Mid7);
            Assert.Contains(symbols, s => s._SymbolValue == SymbolValue.Mid6);
            foreach (ReelSymbol2D s in symbols)
            {
                bool aiai = s._SymbolValue == SymbolValue.Mid7;
                Assert.Equal(aiai, Shows(s._symbolAnimation, "AiAi/Still"));
                Assert.Equal(!aiai, Shows(s._symbolAnimation, "MeeMee/StarStill"));
                // Neither MeeMee's plain still nor the other character's whole subtree may be
                // active, so each symbol shows exactly one part of its skin.
                Assert.False(Shows(s._symbolAnimation, "MeeMee/Still") || Shows(s._symbolAnimation, aiai ? "MeeMee" : "AiAi"));
            }

            // A win's Mid7/Mid6 plays on a copy off-stage, which wears the animated parts of its skin.
            SymbolAnimation[] copies = new SymbolAnimation[0];
            // Tries seeds 1 to 19, one spin each, and stops at the first that leaves an active,
            // skinned SymbolAnimation under the off-screen Animations root. The 0.5 s after each
            // spin's end gives those copies time to appear.
            for (int seed = 1; seed < 20 && copies.Length == 0; seed++)
            {
                Brain.instance._rnd = new UnityRandom(seed);
                Player.Key(KeyCode.Space);
                Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 20f));
                Player.Run(0.5f);
                copies = Player.Find("Cameras/Root/slot-machine(Clone)/OffscreenCameras/Animations").GetComponentsInChildren<SymbolAnimation>().Where(a => a.gameObject.activeInHierarchy && a.GetComponent<SMBCustomSymbolAnimationSkin>() != null).ToArray();
            }
            Assert.NotEmpty(copies);
            foreach (SymbolAnimation copy in copies)
            {
                // A copy showing AiAi must show Animated and hide Still. Any other copy is taken
                // to be MeeMee and must show StarAnimated and hide StarStill.
                bool aiai = Shows(copy, "AiAi");
                Assert.True(Shows(copy, aiai ? "AiAi/Animated" : "MeeMee/StarAnimated") && !Shows(copy, aiai ? "AiAi/Still" : "MeeMee/StarStill"));
            }
        }

        [Fact]
        public void ASkinIsReappliedWhenMarkedDirtyAndASymbolWithoutOneKeepsItsArt() { NewPlayer.Run(typeof(FxUiTests), nameof(Reskin)); }

        /// <summary>
        /// Loads Mid6 into the first reel symbol found, then changes the overrides under it. The
        /// asserts show the skin is reapplied only on SetDirty, and a symbol with no matching skin
        /// keeps what it already shows.
        /// </summary>
        static void Reskin()
        {
            using GameServer.Server server = EnterSmb();
            SymbolAnimationSkinOverrides skins = SymbolAnimationSkinOverrides.instance;
            Symbol mid6 = skins.transform.Find("Symbols/Mid6").GetComponent<Symbol>();
            ReelSymbol2D symbol = Object.FindObjectsOfType<ReelSymbol2D>().First();
            // Clearing the data before SetSpriteData gives Mid6 a fresh load, which the overrides
            // dress as MeeMee's star, as the sprite and object names below confirm.
            symbol.ClearData();
            symbol.SetSpriteData(new SymbolSpriteData(mid6, false));
            SymbolAnimation art = symbol._symbolAnimation;
            Assert.Equal("StarStill", art._staticAnimationSR.name);
            Assert.Equal("StarAnimated", art._animatedGameObject.name);

            // The overrides now dress Mid6 as AiAi: nothing changes until the skin is marked dirty, then it shows AiAi's normal art.
            skins._skins[1]._name = "AiAi";
            // One frame after the rename the old star art is still active, so the rename alone is
            // not picked up.
            Player.Step();
            Assert.True(Shows(art, "MeeMee/StarStill"));
            // After SetDirty, one frame switches both references the art uses: the static sprite
            // becomes Still and the animated object becomes AiAi/Animated.
            art.GetComponent<SMBCustomSymbolAnimationSkin>().SetDirty();
            Player.Step();
            Assert.True(Shows(art, "AiAi/Still") && !Shows(art, "MeeMee"));
            Assert.Equal("Still", art._staticAnimationSR.name);
            Assert.Same(art.transform.Find("AiAi/Animated").gameObject, art._animatedGameObject);

            // With no skin for Mid6 the art keeps what it shows.
            skins._skins = skins._skins.Take(1).ToArray();
            symbol.ClearData();
            symbol.SetSpriteData(new SymbolSpriteData(mid6, false));
            Assert.True(Shows(symbol._symbolAnimation, "AiAi/Still") && !Shows(symbol._symbolAnimation, "MeeMee"));
        }

        [Fact]
        public void BarsReachTheirValuesClampedToTheirBounds() { NewPlayer.Run(typeof(FxUiTests), nameof(Bars)); }

        static void Bars()
        {
            // A scaled bar: its full size is its x scale, read on first use.
            ProgressBar scaled = new GameObject("Bar").AddComponent<ProgressBar>();
            scaled._barT = scaled.transform;
            scaled._barT.localScale = new Vector3(200f, 1f, 1f);
            // The bar's full size of 200 is read from its first scale, so 0.25 gives 50. A value
            // of 3 is clamped to 1 and gives the full 200.
            scaled.SetValue(0.25f);
            Assert.Equal(50f, scaled._barT.localScale.x, 3);
            scaled.SetValue(3f);
            Assert.Equal(200f, scaled._barT.localScale.x, 3);

            // A simple bar: bounds 20..220; an eased drop to zero hides the fill only at its end.
            ProgressBarSimple simple = new GameObject("Simple").AddComponent<ProgressBarSimple>();
            simple._fill = (RectTransform)new GameObject("Fill", typeof(RectTransform)).transform;
            simple._fillBounds = new FloatRange(20f, 220f);
            // With bounds 20..220, 0.25 gives 20 + 0.25 × 200 = 70.
            simple.SetProgress(0.25f);
            Assert.Equal(70f, simple._fill.sizeDelta.x, 3);
            // The 0.5 s ease to zero keeps the fill active at 0.25 s. By 0.75 s it is hidden and
            // its width rests on the lower bound, 20.
            simple.SetProgress(0f, 0.5f);
            Player.Run(0.25f);
            Assert.True(simple._fill.gameObject.activeSelf);
            Player.Run(0.5f);
            Assert.False(simple._fill.gameObject.activeSelf);
            Assert.Equal(20f, simple._fill.sizeDelta.x, 3);

            // The fx bar: a fraction of its 800 wide; increases add in those units, clamped full; the glow flashes and goes out.
            GameObject fx = new GameObject("FxBar");
            // While the object is inactive, Unity delays the component's startup callbacks until
            // SetActive(true), so they run with every reference wired. By then the outline
            // intensity has gone from 2 to 0.
            fx.SetActive(false);
            FxProgressBar bar = fx.AddComponent<FxProgressBar>();
            bar._BarRightSide = new GameObject("Right").transform;
            bar._BarFillStars = new GameObject("Stars").transform;
            bar._RefBarImage = (RectTransform)new GameObject("Ref", typeof(RectTransform)).transform;
            bar._RefValue = new GameObject("Value").transform;
            bar._SpriteOutlineMaskGameObject = new GameObject("Outline", typeof(RectTransform), typeof(Image));
            Material glow = new Material(Shader.Find("UI/Outline"));
            glow.SetFloat("_OutlineIntensity", 2f);
            bar._SpriteOutlineMaskGameObject.GetComponent<Image>().material = glow;
            bar._maxValue = 800f;
            fx.SetActive(true);
            Assert.Equal(0f, glow.GetFloat("_OutlineIntensity"));
            // 0.25 of _maxValue 800 is 200, which after 0.6 s is both the reference image's width
            // and the right side's x.
            bar.SetValue(0.25f);
            Player.Run(0.6f);
            Assert.Equal(200f, bar._RefBarImage.sizeDelta.x, 2);
            Assert.Equal(200f, bar._BarRightSide.localPosition.x, 2);
            Assert.True(bar._SpriteOutlineMaskGameObject.activeSelf && glow.GetFloat("_OutlineIntensity") > 0f);
            Player.Run(1.5f);
            Assert.Equal(0f, glow.GetFloat("_OutlineIntensity"), 3);
            // IncreaseBar adds in value units: 200 + 200 = 400. Then 400 + 5000 is clamped to 800.
            bar.IncreaseBar(200f);
            Player.Run(0.6f);
            Assert.Equal(400f, bar._RefBarImage.sizeDelta.x, 2);
            bar.IncreaseBar(5000f);
            Player.Run(0.6f);
            Assert.Equal(800f, bar._BarRightSide.localPosition.x, 2);
        }

        [Fact]
        public void AScaleAnimationPunchesItsTransformInLoopsWithinItsDurationAndStopsItsVfx() { NewPlayer.Run(typeof(FxUiTests), nameof(Punch)); }

        static void Punch()
        {
            GameObject go = new GameObject("Button");
            CustomUIAnimation punch = go.AddComponent<CustomUIAnimation>();
            punch._useScaleTween = punch._autoStop = true;
            punch._additionalScale = 0.5f;
            punch._scaleLoops = 4;
            punch._vfx = new GameObject("Vfx");
            // The vfx starts inactive, so the check after Play shows that Play turned it on.
            punch._vfx.SetActive(false);
            punch.Play();
            Assert.True(punch._vfx.activeSelf);
            // The punches stay within the second; then the scale is back and the vfx off.
            float widest = 0f;
            // Records the largest distance of the x scale from 1 over about 0.95 s, frame by
            // frame; the vfx must still be on at the end.
            for (float t = 0f; t < 0.95f; t += Player.FrameTime)
            {
                Player.Step();
                widest = System.Math.Max(widest, System.Math.Abs(go.transform.localScale.x - 1f));
            }
            Assert.True(widest > 0.2f && punch._vfx.activeSelf);
            Player.Run(0.15f);
            Assert.Equal(1f, go.transform.localScale.x, 3);
            Assert.False(punch._vfx.activeSelf);
        }

        [Fact]
        public void APunchPlayedAgainMidPunchEndsBackAtTheRestScale() { NewPlayer.Run(typeof(FxUiTests), nameof(PunchAgain)); }

        /// <summary>
        /// Plays a second punch once the scale is more than 0.2 from rest, within 0.5 s. The test
        /// passes only if, 1.2 s later, the scale settles at 1 and not at the mid-punch scale the
        /// second Play started from.
        /// </summary>
        static void PunchAgain()
        {
            GameObject go = new GameObject("Button");
            CustomUIAnimation punch = go.AddComponent<CustomUIAnimation>();
            punch._useScaleTween = true;
            punch._additionalScale = 0.5f;
            punch._scaleLoops = 4;
            punch.Play();
            Assert.True(NewPlayer.RunUntil(() => System.Math.Abs(go.transform.localScale.x - 1f) > 0.2f, 0.5f));
            punch.Play();
            Player.Run(1.2f);
            Assert.Equal(1f, go.transform.localScale.x, 3);
        }
    }
}
