// The host's part for screen fitting: the screen size from the setting GAME_SCREEN (WIDTHxHEIGHT, default
// 1920x1080), and the fitting components that the game's bars and machine prefabs carry, built in code
// with the game's own components (art is blank).
using System;
using UnityEngine;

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
    }
}
