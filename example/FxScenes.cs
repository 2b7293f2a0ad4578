// The host's part for the visual effects (J24): what the game's prefabs and scenes carry them on. The
// loading camera blurs the loading screen (SuperBlurFast); the lobby's UI camera blurs what is behind
// the windows into the black layer's material (SuperBlur); the machine's reels camera blooms (SD_Bloom).
// Sonic's machine carries a payline sparkle (particles that destroy themselves when they end, a ring that
// turns), a decoration whose child meshes are combined per material (CombineChildren), a sign whose
// letters are merged into one mesh (BasicMeshCombine), a lamp that turns and pulses (SD_FX_gameObjects)
// and a badge that scales in every few seconds (SD_GameObjectFX). Art is blank.
using DG.Tweening;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    public static class FxScenes
    {
        /// <summary>The loading screen's camera shows the loading art blurred.</summary>
        public static void LoadingCamera(GameObject camera, Image background)
        {
            background.material = new Material(Shader.Find("UI/SuperBlurBackground")) { name = "LoadingBlur" };
            Blur(camera.AddComponent<SuperBlur.SuperBlurFast>(), SuperBlur.RenderMode.Standard, background.material);
        }

        /// <summary>The lobby's UI camera: windows show the lobby blurred behind them, on the black layer.</summary>
        public static void Cameras(CameraLocator locator)
        {
            Image blackLayer = ((GameObject)Resources.Load("ui-manager")).GetComponent<UiManager>()._blackLayer;
            blackLayer.material = new Material(Shader.Find("UI/SuperBlurBackground")) { name = "WindowBlur" };
            Blur(locator._ui.gameObject.AddComponent<SuperBlur.SuperBlur>(), SuperBlur.RenderMode.UI, blackLayer.material);
        }

        static void Blur(SuperBlur.SuperBlurBase blur, SuperBlur.RenderMode mode, Material ui)
        {
            blur.renderMode = mode;
            blur.iterations = 2;
            blur.blurMaterial = new Material(Shader.Find("Hidden/SuperBlur")) { name = "SuperBlur" };
            blur.UIMaterial = ui;
        }

        /// <summary>The machine's reels camera glows.</summary>
        public static void Machine(Camera reelsCamera)
        {
            SD_Bloom bloom = reelsCamera.gameObject.AddComponent<SD_Bloom>();
            bloom.Quality = SD_BLOOM.SD_BloomQuality.Fast;
            bloom.LensDirtEnabled = false;
        }

        public static void Theme(GameObject go, string id)
        {
            if (id != "Sonic") return;
            go.GetComponent<SlotMachineThemeConfig>()._fxPaylinePrefab = Player.Prefab("fx/payline-sparkle", PaylineSparkle);

            Material gold = new Material(Shader.Find("Standard")) { name = "Gold" };
            Material wood = new Material(Shader.Find("Standard")) { name = "Wood" };
            GameObject decoration = Child(go, "Decoration");
            decoration.AddComponent<CombineChildren>();
            Quad(Child(decoration, "FrameLeft"), new Vector3(-6f, 0f, 0f), gold);
            Quad(Child(decoration, "FrameRight"), new Vector3(6f, 0f, 0f), gold);
            Quad(Child(decoration, "Panel"), new Vector3(0f, -4f, 0f), wood);

            GameObject sign = Child(go, "Sign");
            sign.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Sign" };
            sign.AddComponent<MeshRenderer>().sharedMaterial = gold;
            sign.AddComponent<BasicMeshCombine>();
            for (int i = 0; i < 4; i++) Quad(Child(sign, "Letter" + i), new Vector3(-3f + 2f * i, 5f, 0f), gold);

            SD_FX_gameObjects lamp = Child(go, "Lamp").AddComponent<SD_FX_gameObjects>();
            lamp._rotation = new Vector3(0f, 0f, 3f);
            lamp._scaleMax = new Vector3(1.2f, 1.2f, 1f);
            lamp._scaleTime = 0.5f;
            lamp._holdTime = 0.2f;
            lamp._scaleComeBackTime = 0.5f;
            lamp._EndDelay = 1f;

            SD_GameObjectFX badge = Child(go, "Badge").AddComponent<SD_GameObjectFX>();
            badge._playOnAwake = true;
            badge._scaleEnabled = true;
            badge._overrideStartScaleValue = true;
            badge._startScale = Vector3.zero;
            badge._easeType = Ease.OutBack;
            badge._loopType = LoopType.Restart;
            badge._playEvery = 5f;
        }

        /// <summary>A sparkle that its thread fix starts a frame late and a ring that starts itself and turns;
        /// each destroys itself when its particles end, and the holder goes when both have.</summary>
        static void PaylineSparkle(GameObject go)
        {
            go.AddComponent<CFX_AutodestructWhenNoChildren>();
            GameObject sparkle = Child(go, "Sparkle");
            Particles(sparkle, 1f);
            sparkle.AddComponent<CFX_ShurikenThreadFix>();
            GameObject ring = Child(go, "Ring");
            Particles(ring, 2f).AutoStart = true;
            ring.AddComponent<CFX_AutoRotate>().rotation = new Vector3(0f, 0f, 180f);
        }

        static CFX_AutoDestructShuriken Particles(GameObject go, float duration)
        {
            ParticleSystem.MainModule main = go.AddComponent<ParticleSystem>().main;
            main.duration = duration;
            return go.AddComponent<CFX_AutoDestructShuriken>();
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A unit quad (two triangles) at a position, drawn with a material.</summary>
        static void Quad(GameObject go, Vector3 position, Material material)
        {
            go.transform.localPosition = position;
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh
            {
                name = "Quad",
                vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f) },
                triangles = new[] { 0, 2, 1, 0, 3, 2 },
            };
            go.AddComponent<MeshRenderer>().sharedMaterial = material;
        }
    }
}
