// The host's part for screen fitting: the screen size from the setting GAME_SCREEN (WIDTHxHEIGHT, default
// 1920x1080), and the fitting components that the game's bars and machine prefabs carry, built in code
// with the game's own components (art is blank); the machine's 2D cameras and off-screen cameras, and
// SMB1's 3D cameras and animated symbols with their win frame.
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;

namespace Example
{
    using static Scenes;

    public static class ScreenScenes
    {
        /// <summary>Sets the screen as the device would, before the first scene loads.</summary>
        public static void SetScreen()
        {
            string[] size = (Environment.GetEnvironmentVariable("GAME_SCREEN") ?? "1920x1080").Split('x');
            Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
        }

        /// <summary>The top bar shrinks toward 4:3.</summary>
        public static void TopBar(GameObject topBar)
        {
            AspectRatioScaler scaler = topBar.AddComponent<AspectRatioScaler>();
            scaler._maxScale = 0.85f;
        }

        /// <summary>The bottom bar narrows toward 4:3.</summary>
        public static void BottomBar(GameObject bottomBar)
        {
            ((RectTransform)bottomBar.transform).sizeDelta = new Vector2(1920f, 160f);
            bottomBar.AddComponent<AspectRatioSizeDeltaFitter>()._lerpTarget = new Vector2(1440f, 160f);
        }

        /// <summary>
        /// The machine's UI: the win area moves in on 4:3, the frames for each screen shape, the bet
        /// text centred between its buttons.
        /// </summary>
        public static void MachineUi(GameObject ui)
        {
            Transform win = ui.transform.Find("Win");
            win.localPosition = new Vector3(600f, -400f, 0f);
            win.gameObject.AddComponent<AspectRatioPositioner>()._lerpTarget = new Vector3(450f, -420f, 0f);

            GameObject wide = Ui("WideFrame", ui.transform);
            GameObject tablet = Ui("TabletFrame", ui.transform);
            CustomAspectRatioObjects objects = ui.AddComponent<CustomAspectRatioObjects>();
            objects._objects = new[]
            {
                new CustomAspectRatioObjects.ObjectEntry { _aspect = CustomAspectRatioObjects.TargetAspect.WidescreenOnly, _gameObject = wide },
                new CustomAspectRatioObjects.ObjectEntry { _aspect = CustomAspectRatioObjects.TargetAspect.NormalOnly, _gameObject = tablet },
            };

            Transform spin = ui.transform.Find("Spin");
            CustomAspectRatioPosition position = ui.AddComponent<CustomAspectRatioPosition>();
            position._objects = new[]
            {
                new CustomAspectRatioPosition.ObjectEntry { _aspect = CustomAspectRatioPosition.TargetAspect.Widescreen, _gameObject = spin.gameObject, _useRectTransform = true, _position = new Vector3(800f, -450f, 0f) },
                new CustomAspectRatioPosition.ObjectEntry { _aspect = CustomAspectRatioPosition.TargetAspect.Tablet, _gameObject = spin.gameObject, _useRectTransform = true, _position = new Vector3(420f, -330f, 0f) },
            };
            CustomAspectRatioScale scale = ui.AddComponent<CustomAspectRatioScale>();
            scale._objects = new[]
            {
                new CustomAspectRatioScale.ObjectEntry { _aspect = CustomAspectRatioScale.TargetAspect.Tablet, _gameObject = spin.gameObject, _scale = new Vector3(0.8f, 0.8f, 1f) },
            };

            ui.transform.Find("BetDown").localPosition = new Vector3(-300f, -450f, 0f);
            ui.transform.Find("BetUp").localPosition = new Vector3(100f, -450f, 0f);
            PositionBetween between = ui.transform.Find("Bet").gameObject.AddComponent<PositionBetween>();
            between._leftObjectName = "BetDown";
            between._rightObjectName = "BetUp";
            between._effectAxis = new Vector3(1f, 0f, 0f);
        }
            /// <summary>
        /// The reels' 2D cameras sit at the 1024x768 design screen's centre, where the off-screen
        /// cameras' offset expects them.
        /// </summary>
        public static void Cameras(CameraLocator locator)
        {
            locator._reels.transform.localPosition = new Vector3(512f, 384f, 0f);
            locator._reelsUnderlay = Tk2d("ReelsUnderlayCamera", locator.transform);
            locator._reelsOverlay = Tk2d("ReelsOverlayCamera", locator.transform);
            locator._symbolsTk2d = Tk2d("SymbolsTk2dCamera", locator.transform);
        }

        /// <summary>The machine's off-screen cameras: where they and the symbols' copies go, and the camera to copy.</summary>
        public static void OffScreen(GameObject machine)
        {
            GameObject go = Child(machine, "OffscreenCameras");
            OffScreenCameras cameras = go.AddComponent<OffScreenCameras>();
            cameras._camerasRoot = Child(go, "Cameras").transform;
            cameras._animationsRoot = Child(go, "Animations").transform;
            cameras._cameraPrefab = Player.Prefab("offscreen-camera", c => { c.AddComponent<Camera>().depth = 3f; c.AddComponent<tk2dCamera>(); }).GetComponent<tk2dCamera>();
        }

        /// <summary>
        /// SMB1's machine: 3D scene cameras fitted to the screen (one aiming at the reels), animated symbols (a still frame and a
        /// looping Spine animation) and a frame around winning symbols in the theme's payline color.
        /// </summary>
        public static void Theme(GameObject go, string id)
        {
            if (id != "SMB1") return;
            Camera3DController rig = Child(go, "Camera3D").AddComponent<Camera3DController>();
            rig._cameraRoot = rig.transform;
            rig._camOffsetT = Child(rig.gameObject, "Offset").transform;
            rig._camOffsetY = -40f;
            GameObject adjust = Child(rig._camOffsetT.gameObject, "AspectRatioAdjustment");
            rig._3DAspectRatioAdjustment = new[] { adjust.transform };
            rig._3DSceneBelow = Child(adjust, "Below").AddComponent<Camera>();
            rig._3DSceneMid = Child(adjust, "Mid").AddComponent<Camera>();
            rig._3DSceneAbove = Child(adjust, "Above").AddComponent<Camera>();
            rig._3DSceneAboveEverything = Child(adjust, "AboveEverything").AddComponent<Camera>();
            // The camera above the reels aims down at their middle; the rig's transitions run through its animator.
            Transform focus = Child(go, "Focus").transform;
            focus.localPosition = new Vector3(0f, -300f, 1000f);
            rig._3DSceneAbove.gameObject.AddComponent<CameraLookatEditor>()._objectToLookAt = focus;
            rig.gameObject.AddComponent<Animator>();
            rig.gameObject.AddComponent<CameraAnimator>();

            SlotMachineThemeConfig config = go.GetComponent<SlotMachineThemeConfig>();
            config._useCustomPaylinesColor = true;
            config._customPaylinesColor = new Color(1f, 0.8f, 0f);
            config._reelsHolderAnimates = true;
            config._fxSymbolFramePrefab = Player.Prefab("symbol-frame", f =>
            {
                f.AddComponent<SpriteRenderer>();
                f.AddComponent<ColorableObject>();
                f.AddComponent<FrameAnimation>();
            }).GetComponent<FrameAnimation>();
            foreach (Symbol symbol in config.GetSymbols())
            {
                SymbolAnimation animation = Child(symbol.gameObject, "Animation").AddComponent<SymbolAnimation>();
                animation._staticAnimationSR = Child(animation.gameObject, "Still").AddComponent<SpriteRenderer>();
                SkeletonAnimation spine = Child(animation.gameObject, "Spine").AddComponent<SkeletonAnimation>();
                spine.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
                spine.AnimationName = "win";
                spine.loop = true;
                symbol._symbolAnimation = animation;
            }
        }

        static tk2dCamera Tk2d(string name, Transform parent)
        {
            GameObject go = new GameObject(name, typeof(Camera));
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(512f, 384f, 0f);
            return go.AddComponent<tk2dCamera>();
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
}
}
