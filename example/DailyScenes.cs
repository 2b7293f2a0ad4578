// The host's part for the daily challenges (J11): the challenges button of the lobby's bottom bar, the
// challenges window (a row per challenge type) and the completion popup that flies its coins to the balance,
// built in code with the game's own components (art is blank).
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    /// <summary>
    /// Registers the daily challenge window and popup, and adds the lobby button that opens the
    /// challenges.
    /// </summary>
    public static class DailyScenes
    {
        /// <summary>
        /// The popup gets an entry for each of these five types, while the window shows only the
        /// three in Rows.
        /// </summary>
        static readonly Quest.Type[] Types = { Quest.Type.SpinX, Quest.Type.BigWinX, Quest.Type.FreeSpinXTriggers, Quest.Type.PinataX, Quest.Type.CompleteOthers };
        /// <summary>The window's rows: the challenges of example/data's tuning.</summary>
        static readonly Quest.Type[] Rows = { Quest.Type.SpinX, Quest.Type.BigWinX, Quest.Type.CompleteOthers };

        public static void Register(PrefabFootprintConfig footprint)
        {
            // The paths are set on the footprint before the Prefab calls read them back.
            footprint.dailyChallengeWindow = "daily-challenges";
            footprint.dailyChallengePopup = "daily-challenge-popup";
            Player.Prefab(footprint.dailyChallengeWindow, Window);
            Player.Prefab(footprint.dailyChallengePopup, Popup);
        }

        public static void BottomBar(LobbyBottomBar bar)
        {
            // The target method is given as a string, not through nameof, so the compiler will not
            // catch a rename of ShowDailyChallenges.
            WindowsScenes.Button("Challenges", bar.transform, bar, "ShowDailyChallenges", "CHALLENGES");
        }

        static void Window(GameObject go)
        {
            go.AddComponent<RectTransform>();
            DailyChallengeWindow window = go.AddComponent<DailyChallengeWindow>();
            window._timerText = Text("ResetsIn", go.transform);
            window._views = new DailyChallengeView[Rows.Length];
            // One view per row, each named after its quest type. The type is set after View
            // returns, because View builds only the layout.
            for (int i = 0; i < Rows.Length; i++)
            {
                window._views[i] = View(Ui(Rows[i].ToString(), go.transform));
                window._views[i]._questType = Rows[i];
            }
            WindowsScenes.Button("Close", go.transform, window, "CloseButton", "X");
        }

        static void Popup(GameObject go)
        {
            go.AddComponent<RectTransform>();
            DailyChallengePopupWindow popup = go.AddComponent<DailyChallengePopupWindow>();
            // The root is the part that moves. It hides 200 units up, animates over 0.3 seconds
            // and closes on its own after 5 seconds.
            popup._root = (RectTransform)Ui("Root", go.transform).transform;
            popup._hideOffset = new Vector2(0f, 200f);
            popup._animTime = 0.3f;
            popup._autoCloseSeconds = 5f;
            popup._questTypes = new DailyChallengePopupWindow.QuestTypes[Types.Length];
            for (int i = 0; i < Types.Length; i++)
                popup._questTypes[i] = new DailyChallengePopupWindow.QuestTypes { _questType = Types[i] };
            popup._view = View(Ui("Challenge", popup._root));
            popup._timerText = Text("ResetsIn", popup._root);
            // Coins fly out from the popup's root.
            popup._coinEmit = popup._root;
            popup._coins = Ui("Coins", popup._root).AddComponent<Projectiles>();
            GameObject coin = Ui("Coin", popup._coins.transform, typeof(Image));
            // The coin template starts inactive and serves as the projectile for Projectiles.
            coin.SetActive(false);
            popup._coins._projectile = coin;
            // COLLECT calls Hide, and ALL CHALLENGES calls ShowDailyChallengeWindow; both are
            // named by string.
            WindowsScenes.Button("Collect", popup._root, popup, "Hide", "COLLECT");
            WindowsScenes.Button("All", popup._root, popup, "ShowDailyChallengeWindow", "ALL CHALLENGES");
        }

        static DailyChallengeView View(GameObject go)
        {
            DailyChallengeView view = go.AddComponent<DailyChallengeView>();
            view._icon = Ui("Icon", go.transform, typeof(Image)).GetComponent<Image>();
            view._descriptionText = Text("Description", go.transform);
            view._progressBarFill = (RectTransform)Ui("Fill", go.transform, typeof(Image)).transform;
            // The fill starts at 200 by 20, and _minBarWidth keeps a floor of 20.
            view._progressBarFill.sizeDelta = new Vector2(200f, 20f);
            view._minBarWidth = 20f;
            view._progressBarText = Text("Progress", go.transform);
            view._rewardCoins = Ui("Reward", go.transform);
            view._rewardText = Text("Text", view._rewardCoins.transform);
            view._rewardComplete = Ui("Complete", go.transform);
            Text("Text", view._rewardComplete.transform, "DONE");
            return view;
        }
    }
}
