/*
 * Checks the visual-effect components, both inside a booted player and on objects built from
 * scratch. In the game it checks the lobby and reels camera blurs, the merged theme meshes and the
 * payline sparkle's lifetime, plus a paytable icon with no skin. The standalone tests cover
 * particle lifetimes, rotators and pulses, child mesh combining, bloom and blur sizes, and moves
 * and repeats. Most timing checks rely on Player.Step and Player.Run advancing time. The numbers
 * below assume the shown results: 15 steps turning a 90°/s rotator by 45° put a step at 1/30 s, on
 * a 1920×1080 picture.
 */
using System.Linq;
using SD_BLOOM;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class ParticleAndCameraFxTests
    {
        const string Theme = "Cameras/Root/slot-machine(Clone)/Theme/theme-sonic(Clone)/";

        [Fact]
        public void APaytableIconWithNoSkinForItsSymbolNorTheFallbackKeepsItsArt() { NewPlayer.Run(typeof(ParticleAndCameraFxTests), nameof(PaytableIconWithoutSkin)); }

        static void PaytableIconWithoutSkin()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB");
            Assert.True(NewPlayer.RunUntil(() => SymbolAnimationSkinOverrides.instance != null, 5f));
            Player.Step(2);
            // The theme's overrides dress no symbol; the paytable makes an icon of Mid7's art and tells its skin
            // (through the event the paytable raises).
            SymbolAnimationSkinOverrides.instance._skins = new SymbolAnimationSkinOverrides.SkinSettings[0];
            SymbolAnimation icon = Object.Instantiate(SymbolAnimationSkinOverrides.instance.transform.Find("Symbols/Mid7").GetComponent<Symbol>()._symbolAnimation);
            // Reads the private event's delegate by reflection and invokes it, the same way the
            // paytable raises it.
            var create = (System.Action<SymbolAnimation, SymbolValue>)typeof(SymbolAnimation).GetField("OnPaytableCreate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(icon);
            create(icon, SymbolValue.Mid7);
            // Both skin children stay inactive, so the icon shows only its base art.
            Assert.False(icon.transform.Find("AiAi").gameObject.activeSelf || icon.transform.Find("MeeMee").gameObject.activeSelf);
        }

        [Fact]
        public void EffectsRunOnTheGamesCamerasAndSonicsMachineAndPaylineSparklesGoWhenTheirParticlesEnd() { NewPlayer.Run(typeof(ParticleAndCameraFxTests), nameof(Job)); }

        static void Job()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            // The lobby's UI camera blurs the lobby, at half size, into the material of the windows' black layer.
            Texture blurred = UiManager.instance._blackLayer.material.GetTexture("_SuperBlurTexture");
            // Worked: 960×540 is half of 1920×1080 on each side.
            Assert.Equal(new[] { 960, 540 }, new[] { blurred.width, blurred.height });

            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/Sonic");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            // Fast bloom works on a quarter of the reels camera's picture.
            SD_Bloom bloom = Player.Find("Cameras/Root/slot-machine(Clone)/ReelsCamera").GetComponent<SD_Bloom>();
            // Worked: 480×270 is a quarter of 1920×1080 on each side.
            Assert.Equal(new[] { 480, 270 }, new[] { bloom.debugRT2.width, bloom.debugRT2.height });
            // The bloom pass feeds its own small texture into the shared material.
            Assert.Same(bloom.debugRT2, SD_Bloom.Mat.GetTexture("_BloomTex"));

            // The decoration's frames share one mesh, the panel has its own; the sign's letters are merged.
            MeshFilter[] combined = Player.Find(Theme + "Decoration").GetComponentsInChildren<MeshFilter>().Where(f => f.name == "Combined mesh").ToArray();
            // Worked: two gold frames of 4 vertices each merge into 8, and the single wood panel
            // gives 4.
            Assert.Equal(new[] { "Gold 8", "Wood 4" }, combined.Select(f => f.GetComponent<MeshRenderer>().sharedMaterial.name + " " + f.sharedMesh.vertices.Length));
            Assert.Equal(16, Player.Find(Theme + "Sign").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
            // GetComponentsInChildren lists the sign's own filter first, so skipping one leaves
            // the children, which must be none after the letters merge.
            Assert.Empty(Player.Find(Theme + "Sign").GetComponentsInChildren<MeshFilter>().Skip(1));

            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/BetUp");
            // The seed follows the bet change, so this spin's board brings up a payline sparkle.
            Brain.instance._rnd = new UnityRandom(51);
            Player.Key(KeyCode.Space);
            GameObject sparkle = null;
            // The assignment inside the lambda keeps the sparkle found on the last poll.
            Assert.True(NewPlayer.RunUntil(() => (sparkle = Player.RootObjects.FirstOrDefault(g => g.name == "payline-sparkle(Clone)")) != null, 6f));
            Player.Run(1f);
            // After one second the ring has turned to 180° around z.
            Assert.Equal(180f, sparkle.transform.Find("Ring").localEulerAngles.z, 0);
            // The sparkle's particles last 1 s, the ring's 2 s; each goes when its own end, then the holder.
            Player.Run(0.7f);
            Assert.Null(sparkle.transform.Find("Sparkle"));
            Assert.NotNull(sparkle.transform.Find("Ring"));
            Player.Run(1f);
            // Compared with == instead of Assert.Null, because a destroyed Unity object equals
            // null only through the overloaded operator.
            Assert.True(sparkle == null);
        }

        [Fact]
        public void AnEffectLivesWhileAnyOfItsParticleSystemsDoThenIsDestroyedOrDeactivated() { NewPlayer.Run(typeof(ParticleAndCameraFxTests), nameof(Lifetimes)); }

        static CFX_AutoDestructShuriken Effect(GameObject go, float duration)
        {
            ParticleSystem.MainModule main = go.AddComponent<ParticleSystem>().main;
            main.duration = duration;
            CFX_AutoDestructShuriken fx = go.AddComponent<CFX_AutoDestructShuriken>();
            fx.AutoStart = true;
            return fx;
        }

        static void Lifetimes()
        {
            // A short system with a long child lives as long as the child.
            GameObject holder = new GameObject("Holder");
            holder.AddComponent<CFX_AutodestructWhenNoChildren>();
            GameObject burst = new GameObject("Burst");
            burst.transform.SetParent(holder.transform, false);
            GameObject trail = new GameObject("Trail");
            trail.transform.SetParent(burst.transform, false);
            ParticleSystem.MainModule trailMain = trail.AddComponent<ParticleSystem>().main;
            trailMain.duration = 2f;
            // The burst lasts 0.3 s, but its trail child lasts 2 s.
            Effect(burst, 0.3f);

            // A reusable effect deactivates its parent, and plays again when reactivated.
            GameObject pool = new GameObject("Pool");
            GameObject coins = new GameObject("Coins");
            coins.transform.SetParent(pool.transform, false);
            CFX_AutoDestructShuriken reused = Effect(coins, 0.3f);
            // This effect deactivates its parent instead of destroying anything.
            reused.OnlyDeactivate = true;
            reused.HasParent = true;

            // The thread fix holds emission off for the first frame, then plays.
            GameObject fixedFx = new GameObject("Fixed");
            ParticleSystem fixedSystem = fixedFx.AddComponent<ParticleSystem>();
            fixedFx.AddComponent<CFX_ShurikenThreadFix>();
            // Emission is already off right after the component is added, before any frame has
            // run.
            Assert.False(fixedSystem.enableEmission);
            Player.Step(2);
            Assert.True(fixedSystem.enableEmission);
            Assert.True(fixedSystem.isPlaying);

            Player.Run(1.2f);
            // Worked: about 1.2 s in, the 0.3 s burst still lives because its 2 s trail does.
            Assert.True(burst != null && holder != null);
            Assert.False(pool.activeSelf);
            Assert.True(coins != null);
            pool.SetActive(true);
            Player.Run(0.2f);
            Assert.True(coins.GetComponent<ParticleSystem>().isPlaying);
            Player.Run(0.8f);
            // Reactivated, the coins play again and then switch the pool off once more about a
            // second later.
            Assert.False(pool.activeSelf);

            Player.Run(1f);
            // Worked: more than 3 s in, the trail has ended, so the burst goes, and the holder,
            // now childless, goes too.
            Assert.True(burst == null);
            Assert.True(holder == null);
        }

        [Fact]
        public void RotatorsTurnByTheirSpeedsAndPulsesGrowReturnAndStop() { NewPlayer.Run(typeof(ParticleAndCameraFxTests), nameof(Motion)); }

        static void Motion()
        {
            // Degrees per second.
            CFX_AutoRotate rotator = new GameObject("Rotator").AddComponent<CFX_AutoRotate>();
            // Worked: 90°/s for 15 steps of 1/30 s gives the 45° asserted below.
            rotator.rotation = new Vector3(0f, 0f, 90f);

            // Degrees per physics step (50 a second); one pulse to twice the size, then hidden.
            GameObject lamp = new GameObject("Lamp");
            lamp.SetActive(false);
            SD_FX_gameObjects pulse = lamp.AddComponent<SD_FX_gameObjects>();
            // Worked: at 1° per physics step and 50 steps a second, half a second gives about 25°,
            // checked as 23.5 to 25.5.
            pulse._rotation = new Vector3(0f, 0f, 1f);
            pulse._scaleMax = new Vector3(2f, 2f, 2f);
            pulse._scaleTime = 0.5f;
            pulse._scaleComeBackTime = 0.5f;
            // One grow-and-return cycle of 0.5 s each way, then the object is hidden.
            pulse._destroyAfterNtimes = 1;
            pulse._StopBehave = SD_FX_gameObjects.StopBehave.Hide;
            // Configured while inactive so that activation starts the effect with these values.
            lamp.SetActive(true);

            // Scales in from nothing over half a second, again every two seconds.
            GameObject logo = new GameObject("Logo");
            logo.SetActive(false);
            SD_GameObjectFX scaleIn = logo.AddComponent<SD_GameObjectFX>();
            scaleIn._playOnAwake = true;
            scaleIn._scaleEnabled = true;
            scaleIn._overrideStartScaleValue = true;
            scaleIn._startScale = Vector3.zero;
            scaleIn._loopType = DG.Tweening.LoopType.Restart;
            // Each scale-in takes half a second and restarts every 2 s.
            scaleIn._playEvery = 2f;
            logo.SetActive(true);

            float biggest = 0f;
            for (int frame = 0; frame < 15; frame++)
            {
                Player.Step();
                biggest = System.Math.Max(biggest, lamp.transform.localScale.x);
            }
            Assert.Equal(45f, rotator.transform.localEulerAngles.z, 0);
            Assert.InRange(lamp.transform.localEulerAngles.z, 23.5f, 25.5f);
            // Half a second in, the scale-in is nearly done, and 0.2 s later it is exactly 1.
            Assert.InRange(logo.transform.localScale.x, 0.9f, 1f);
            Player.Run(0.2f);
            Assert.Equal(1f, logo.transform.localScale.x);

            for (int frame = 0; frame < 45; frame++)
            {
                Player.Step();
                biggest = System.Math.Max(biggest, lamp.transform.localScale.x);
            }
            // Sampling once per step catches the pulse's peak near twice the size.
            Assert.InRange(biggest, 1.9f, 2f);
            Assert.False(lamp.activeSelf);
            // Two seconds on, it scales in again.
            Assert.InRange(logo.transform.localScale.x, 0.1f, 0.5f);
        }

        [Fact]
        public void ChildMeshesAreCombinedOnePerMaterialAndMultiMaterialRenderersAreLeft() { NewPlayer.Run(typeof(ParticleAndCameraFxTests), nameof(Meshes)); }

        static Mesh Quad()
        {
            // A unit quad centred on its origin: four vertices and two triangles.
            return new Mesh { vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) }, triangles = new[] { 0, 2, 1, 0, 3, 2 } };
        }

        static GameObject Part(Transform parent, Vector3 position, params Material[] materials)
        {
            GameObject go = new GameObject("Part");
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            go.AddComponent<MeshFilter>().sharedMesh = Quad();
            // Passing two materials makes a multi-material part, which the combiners leave alone.
            go.AddComponent<MeshRenderer>().sharedMaterials = materials;
            return go;
        }

        static void Meshes()
        {
            Material gold = new Material(Shader.Find("Standard")) { name = "Gold" };
            Material wood = new Material(Shader.Find("Standard")) { name = "Wood" };
            Material glass = new Material(Shader.Find("Standard")) { name = "Glass" };

            // Combined in the parent's own space: the parent stands at x 10.
            GameObject deco = new GameObject("Deco");
            // The parent sits at x 10, so combined vertices that read relative to the parent show
            // it is in parent space.
            deco.transform.position = new Vector3(10f, 0f, 0f);
            Part(deco.transform, new Vector3(-1f, 0f, 0f), gold);
            Part(deco.transform, new Vector3(1f, 0f, 0f), gold);
            Part(deco.transform, new Vector3(0f, 2f, 0f), wood);
            GameObject badge = Part(deco.transform, Vector3.zero, gold, glass);
            deco.AddComponent<CombineChildren>();

            // Merged in world space into the object's own mesh, the sources hidden.
            GameObject marquee = new GameObject("Marquee");
            marquee.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            marquee.AddComponent<MeshRenderer>().sharedMaterial = gold;
            GameObject[] bulbs = { Part(marquee.transform, new Vector3(1f, 0f, 0f), gold), Part(marquee.transform, new Vector3(3f, 1f, 0f), gold) };
            // The marquee's own empty mesh gets filled with the bulbs' quads.
            marquee.AddComponent<BasicMeshCombine>();
            Player.Step(2);

            MeshFilter[] combined = deco.GetComponentsInChildren<MeshFilter>().Where(f => f.name == "Combined mesh").ToArray();
            // One combined mesh per material, in the order the materials were first met.
            Assert.Equal(new[] { "Gold", "Wood", "Glass" }, combined.Select(f => f.GetComponent<MeshRenderer>().sharedMaterial.name));
            Vector3[] goldVertices = combined[0].sharedMesh.vertices;
            // Worked: gold quads at x −1 and 1, each ±0.5, give −1.5, −0.5, 0.5 and 1.5 with no
            // +10 offset.
            Assert.Equal(new[] { -1.5f, -0.5f, 0.5f, 1.5f }, goldVertices.Select(v => v.x).Distinct().OrderBy(x => x));
            // The second quad's indices are shifted by its first vertex, 4.
            Assert.Equal(new[] { 0, 2, 1, 0, 3, 2, 4, 6, 5, 4, 7, 6 }, combined[0].sharedMesh.triangles);
            // Glass appears only on the skipped badge, so its combined mesh is empty.
            Assert.Empty(combined[2].sharedMesh.vertices);
            // Worked: the wood quad at y 2 spans 1.5 to 2.5.
            Assert.Equal(new[] { 1.5f, 2.5f }, combined[1].sharedMesh.vertices.Select(v => v.y).Distinct().OrderBy(y => y));
            // Only the multi-material badge keeps drawing on its own.
            Assert.Equal(new[] { badge }, deco.GetComponentsInChildren<MeshRenderer>().Where(r => r.name == "Part").Select(r => r.gameObject));

            Mesh merged = marquee.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(8, merged.vertices.Length);
            // Worked: bulbs at x 1 and 3 give 0.5, 1.5, 2.5 and 3.5 in world space.
            Assert.Equal(new[] { 0.5f, 1.5f, 2.5f, 3.5f }, merged.vertices.Select(v => v.x).Distinct().OrderBy(x => x));
            Assert.True(marquee.activeSelf);
            Assert.All(bulbs, b => Assert.False(b.activeSelf));
        }

        [Fact]
        public void BloomAndBlurRunTheirPassesAtTheirQualityAndModeOnTheCamerasPicture() { NewPlayer.Run(typeof(ParticleAndCameraFxTests), nameof(Cameras)); }

        static T Blur<T>(string name, SuperBlur.RenderMode mode, int downsample) where T : SuperBlur.SuperBlurBase
        {
            // The camera is created with the object, before the blur component is added.
            T blur = new GameObject(name, typeof(Camera)).AddComponent<T>();
            blur.renderMode = mode;
            blur.downsample = downsample;
            blur.iterations = 3;
            blur.blurMaterial = new Material(Shader.Find("Hidden/SuperBlur"));
            blur.UIMaterial = new Material(Shader.Find("UI/Blurred"));
            return blur;
        }

        static Texture Fed(SuperBlur.SuperBlurBase blur) { return blur.UIMaterial.GetTexture("_SuperBlurTexture"); }

        static void Cameras()
        {
            SD_Bloom bloom = new GameObject("Bloom", typeof(Camera)).AddComponent<SD_Bloom>();
            bloom.Quality = SD_BloomQuality.Fastest;
            SuperBlur.SuperBlur ui = Blur<SuperBlur.SuperBlur>("UI", SuperBlur.RenderMode.UI, 2);
            SuperBlur.SuperBlur standard = Blur<SuperBlur.SuperBlur>("Standard", SuperBlur.RenderMode.Standard, 1);
            SuperBlur.SuperBlur unset = Blur<SuperBlur.SuperBlur>("Unset", SuperBlur.RenderMode.UI, 1);
            unset.blurMaterial = null;
            SuperBlur.SuperBlurFast fast = Blur<SuperBlur.SuperBlurFast>("Fast", SuperBlur.RenderMode.OnlyUI, 1);
            Player.Step(2);

            // Worked: Fastest quality gives 240×135, an eighth of 1920×1080.
            Assert.Equal(new[] { 240, 135 }, new[] { bloom.debugRT2.width, bloom.debugRT2.height });
            Assert.Same(bloom.debugRT2, SD_Bloom.Mat.GetTexture("_BloomTex"));
            bloom.Quality = SD_BloomQuality.Reference;
            Player.Step();
            // After one step at Reference quality, bloom works at full size.
            Assert.Equal(new[] { 1920, 1080 }, new[] { bloom.debugRT2.width, bloom.debugRT2.height });

            // Worked: a downsample of 2 gives 480×270, a quarter of each side.
            Assert.Equal(new[] { 480, 270 }, new[] { Fed(ui).width, Fed(ui).height });
            Assert.Equal(3f, ui.blurMaterial.GetFloat("_Radius"));
            // Standard mode feeds no texture to the UI material, yet it still sets the radius.
            Assert.Null(Fed(standard));
            Assert.Equal(3f, standard.blurMaterial.GetFloat("_Radius"));
            // Without a blur material, nothing is fed.
            Assert.Null(Fed(unset));
            // Worked: a downsample of 1 gives 960×540, half of each side.
            Assert.Equal(new[] { 960, 540 }, new[] { Fed(fast).width, Fed(fast).height });
            // The camera renders into the small texture only while it draws.
            Assert.Null(fast.GetComponent<Camera>().targetTexture);
        }

        [Fact]
        public void AMoveGoesToItsTargetARepeatSurvivesBeingHiddenAndADestroyedPulseTargetIsLeftAlone() { NewPlayer.Run(typeof(ParticleAndCameraFxTests), nameof(MovesRepeatsAndDestroy)); }

        static void MovesRepeatsAndDestroy()
        {
            // With no end override the move goes to the rest position, here offset 5 up at random.
            GameObject arrow = new GameObject("Arrow");
            arrow.SetActive(false);
            arrow.transform.localPosition = new Vector3(10f, 0f, 0f);
            SD_GameObjectFX move = arrow.AddComponent<SD_GameObjectFX>();
            move._moveEnabled = move._randomMoveEnabled = move._playOnAwake = true;
            // Equal min and max make the random offset exactly 5 up, so the move must end at (10,
            // 5).
            move._randomMoveMin = move._randomMoveMax = new Vector3(0f, 5f, 0f);
            move._loopType = DG.Tweening.LoopType.Restart;
            arrow.SetActive(true);

            // Scales in every three seconds; hidden and shown again between two.
            GameObject logo = new GameObject("Logo");
            logo.SetActive(false);
            SD_GameObjectFX scaleIn = logo.AddComponent<SD_GameObjectFX>();
            scaleIn._scaleEnabled = scaleIn._overrideStartScaleValue = true;
            scaleIn._startScale = Vector3.zero;
            scaleIn._loopType = DG.Tweening.LoopType.Restart;
            // Restarts every 3 s, so the repeat can only come from reactivation within the next
            // two seconds.
            scaleIn._playEvery = 3f;
            logo.SetActive(true);

            // One pulse of a bulb turned and pulsed from its holder, then the bulb is destroyed.
            GameObject holder = new GameObject("Holder");
            holder.SetActive(false);
            GameObject bulb = new GameObject("Bulb");
            SD_FX_gameObjects pulse = holder.AddComponent<SD_FX_gameObjects>();
            // The pulse drives the bulb from the holder, which is a separate object.
            pulse._TargetGameObject = bulb;
            pulse._rotation = new Vector3(0f, 0f, 1f);
            pulse._scaleMax = new Vector3(2f, 2f, 2f);
            pulse._scaleTime = pulse._scaleComeBackTime = 0.3f;
            pulse._destroyAfterNtimes = 1;
            pulse._StopBehave = SD_FX_gameObjects.StopBehave.Destroy;
            holder.SetActive(true);
            Transform bulbT = bulb.transform;

            Player.Run(1f);
            Assert.Equal(10f, arrow.transform.localPosition.x, 3);
            Assert.Equal(5f, arrow.transform.localPosition.y, 3);
            // Hide switches the logo off within the next second.
            scaleIn.Hide();
            Player.Run(1f);
            Assert.False(logo.activeSelf);
            // Worked: 0.3 s up and 0.3 s back, done within the first second, so the bulb is
            // destroyed.
            Assert.True(bulb == null);
            // The transform values are captured right after destruction to compare later.
            Vector3 scale = bulbT.localScale, turn = bulbT.localEulerAngles;

            logo.SetActive(true);
            Player.Step(2);
            // Shown again, the logo scales in from zero right away instead of waiting for its 3 s
            // repeat.
            Assert.InRange(logo.transform.localScale.x, 0f, 0.5f);
            Player.Run(1f);
            Assert.Equal(scale, bulbT.localScale);
            // A second later, the destroyed bulb's transform is unchanged, so the pulse no longer
            // touches it.
            Assert.Equal(turn, bulbT.localEulerAngles);
        }
    }
}
