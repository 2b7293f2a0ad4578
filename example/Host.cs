// The host's part: starts the server stand-in, registers what the game's scenes and prefabs hold
// (built in code by Scenes.cs, art blank) and shows the screen as text.
using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;

namespace Example
{
    public static class Host
    {
        /// <summary>
        /// The server stand-in over the example's data, on a free loopback port; the game's setting
        /// points at it. Where GAME_SERVER_URL is already set, the game talks to that server instead.
        /// </summary>
        public static GameServer.Server StartServer(string dataDir = null)
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL"))) return null;
            dataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
            string store = Path.Combine(Path.GetTempPath(), "game-server-store-" + Guid.NewGuid().ToString("N"));
            GameServer.Server server = new GameServer.Server(dataDir, store).Start();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
            return server;
        }

        /// <summary>Registers the scenes and prefabs and loads the first scene, as Unity does at start.</summary>
        public static void Boot()
        {
            ScreenScenes.SetScreen();
            Scenes.Register();
            Player.LoadScene(0);
        }

        /// <summary>The active objects under a path, with their texts and values.</summary>
        public static string Show(string path)
        {
            StringBuilder sb = new StringBuilder();
            if (path.Length == 0)
                foreach (GameObject root in Player.RootObjects) { if (root.activeInHierarchy) Show(root.transform, 0, sb); }
            else
            {
                GameObject go = Player.Find(path);
                if (go == null) sb.AppendLine("show: no active object at " + path);
                else Show(go.transform, 0, sb);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A swipe on the scroll view that holds the object at path, let go of at velocity (units per second):
        /// the view's content keeps moving from there and slows as the view's settings say. False without one.
        /// </summary>
        public static bool Fling(string path, Vector2 velocity)
        {
            GameObject go = Player.Find(path);
            UnityEngine.UI.ScrollRect scroll = go == null ? null : go.GetComponentInParent<UnityEngine.UI.ScrollRect>();
            if (scroll == null) return false;
            scroll.velocity = velocity;
            Player.Step(1);
            return true;
        }

        static void Show(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return;
            sb.Append(new string(' ', depth * 2)).Append(t.name);
            string shown = "";
            foreach (Component c in t.GetComponents<Component>())
                foreach (string member in new[] { "text", "value", "isOn", "alpha" })
                {
                    PropertyInfo p = c.GetType().GetProperty(member, BindingFlags.Public | BindingFlags.Instance);
                    if (p == null || c is Transform) continue;
                    object v = p.GetValue(c);
                    string item = "  [" + member + ": " + v + "]";
                    if ((v is string || v is float || v is bool) && !shown.Contains(item)) shown += item;
                }
            if (t is RectTransform rect && rect.sizeDelta.x != 0f && t.GetComponent<UnityEngine.UI.Image>() != null) shown += "  [width: " + rect.sizeDelta.x.ToString("0.#") + "]";
            if (t.localScale.x != 1f) shown += "  [scale: " + t.localScale.x.ToString("0.00") + "]";
            UnityEngine.UI.ScrollRect scroll = t.GetComponent<UnityEngine.UI.ScrollRect>();
            if (scroll != null && scroll.content != null)
            {
                shown += "  [scrolled: " + scroll.content.anchoredPosition.x.ToString("0.#") + ", " + scroll.content.anchoredPosition.y.ToString("0.#") + "]";
                if (scroll.velocity != Vector2.zero) shown += "  [moving: " + scroll.velocity.x.ToString("0.#") + ", " + scroll.velocity.y.ToString("0.#") + "]";
                UILobby lobby = t.GetComponentInParent<UILobby>();
                if (lobby != null && lobby._currentCenteredTheme < lobby._tiles.Count) shown += "  [centred: " + lobby._tiles[lobby._currentCenteredTheme].name + "]";
            }
            tk2dCamera camera = t.GetComponent<tk2dCamera>();
            if (camera != null) shown += "  [at: " + t.position.x.ToString("0.#") + ", " + t.position.y.ToString("0.#") + "  zoom: " + camera.ZoomFactor.ToString("0.00") + "]";
            MeshRenderer bulb = t.GetComponent<MeshRenderer>();
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            if (bulb != null) bulb.GetPropertyBlock(block);
            if (block.GetVector("_Color").w > 0f) shown += "  [lit]";
            sb.Append(shown);
            sb.AppendLine();
            foreach (Transform child in t) Show(child, depth + 1, sb);
        }
    }
}
