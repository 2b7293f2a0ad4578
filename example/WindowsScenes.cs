// The host's part for the window framework: the window root and black layer of the UI manager's prefab,
// and the window prefabs the game loads (the generic and work-in-progress dialogs), built in code with the game's own
// components (art is blank).
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class WindowsScenes
    {
        public static void Register(PrefabFootprintConfig footprint)
        {
            footprint.generic = "generic-dialog";
            footprint.workInProgress = "wip-dialog";
            Player.Prefab(footprint.generic, go => GenericDialog(go, "No"));
            Player.Prefab(footprint.workInProgress, go =>
            {
                go.AddComponent<RectTransform>();
                WindowV2 window = go.AddComponent<WindowV2>();
                Text("Title", go.transform, "Coming soon!");
                Button("Close", go.transform, window, "CloseButton", "X");
            });
        }

        /// <summary>The UI manager's window root, with the black layer that darkens the screen behind a window.</summary>
        public static void UiManager(GameObject go)
        {
            GameObject windows = Ui("Windows", go.transform, typeof(Canvas));
            go.GetComponent<WindowManager>()._windowRoot = windows.transform;
            UiManager ui = go.GetComponent<UiManager>();
            ui._blackLayer = Ui("BlackLayer", windows.transform, typeof(Image), typeof(CanvasGroup)).GetComponent<Image>();
            ui._blackLayerTexture = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        }

        internal static WindowButton Button(string name, Transform parent, MonoBehaviour target, string method, string label = null)
        {
            GameObject go = Ui(name, parent, typeof(Image));
            WindowButton button = go.AddComponent<WindowButton>();
            button._target = target;
            button._method = method;
            if (label != null) Text("Text", go.transform, label);
            return button;
        }

        static void GenericDialog(GameObject go, string no)
        {
            go.AddComponent<RectTransform>();
            GenericDialog dialog = go.AddComponent<GenericDialog>();
            dialog._title1 = Text("Title", go.transform);
            dialog._bodyText = Text("Body", go.transform);
            dialog._yesButton = Button("Yes", go.transform, dialog, "YesButtonClicked").gameObject;
            dialog._yesButtonText = Text("Text", dialog._yesButton.transform, "OK");
            dialog._noButton = Button("No", go.transform, dialog, "NoButtonClicked").gameObject;
            dialog._noButtonText = Text("Text", dialog._noButton.transform, no);
            dialog._closeButton = Button("Close", go.transform, dialog, "CloseButton", "X").gameObject;
        }
    }
}
