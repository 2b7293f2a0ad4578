// The host's part for tournaments: the lobby bottom bar's tournament bar, the lobby badge and the
// tournament lobby window with its leaderboard row, built in code with the game's own components (art
// is blank) and registered under the footprint's paths.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class TournamentScenes
    {
        /// <summary>
        /// Writes the two footprint paths first, then builds the badge, the leaderboard row and the
        /// window under them.
        /// </summary>
        public static void Register(PrefabFootprintConfig footprint)
        {
            footprint.tournamentLobbyBadge = "tournament-lobby-badge";
            footprint.tournamentLobbyWindow = "tournament-lobby-window";

            Player.Prefab(footprint.tournamentLobbyBadge, go =>
            {
                go.AddComponent<RectTransform>();
                TournamentLobbyBadge badge = go.AddComponent<TournamentLobbyBadge>();
                // The badge's anchor position is fixed at (0, -120).
                badge._anchorPos = new Vector2(0f, -120f);
                badge._rootCg = Ui("Root", go.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
                // The prize pool is a CreditBalance under the root group, and its text box starts
                // at "0".
                badge._prizePool = Ui("PrizePool", badge._rootCg.transform).AddComponent<CreditBalance>();
                badge._prizePool._textBox = Text("Text", badge._prizePool.transform, "0");
                badge._slider = (RectTransform)Ui("Slider", badge._rootCg.transform, typeof(CanvasGroup)).transform;
                badge._slider.sizeDelta = new Vector2(300f, 60f);
                // The slider's CanvasGroup is read back from the object Ui created with it, so it
                // is the slider's own group, separate from the root's.
                badge._sliderCg = badge._slider.GetComponent<CanvasGroup>();
                // With no label, the Open button is a bare image that calls
                // TournamentLobbyBadge.OnClick.
                WindowsScenes.Button("Open", badge._rootCg.transform, badge, "OnClick");
            });

            // The row prefab is built before the window so its component can be handed to the
            // window as _rowPrefab below.
            TournamentLeaderboardRow row = Player.Prefab("tournament-leaderboard-row", go =>
            {
                go.AddComponent<RectTransform>();
                TournamentLeaderboardRow r = go.AddComponent<TournamentLeaderboardRow>();
                r._rank = Text("Rank", go.transform);
                r._leaderboardPoints = Text("Points", go.transform);
                r._name = Text("Name", go.transform);
                r._medal = Ui("Medal", go.transform, typeof(Image)).GetComponent<Image>();
                // Three medal sprite slots, all left null.
                r._medalSprites = new Sprite[3];
                r._playerPicture = Ui("Picture", go.transform, typeof(Image)).GetComponent<Image>();
                r._fbPicture = Ui("FacebookPicture", go.transform, typeof(RawImage)).GetComponent<RawImage>();
                // The second picture starts hidden, so only the plain picture shows.
                r._fbPicture.gameObject.SetActive(false);
            }).GetComponent<TournamentLeaderboardRow>();

            Player.Prefab(footprint.tournamentLobbyWindow, go =>
            {
                go.AddComponent<RectTransform>();
                TournamentLobbyWindow window = go.AddComponent<TournamentLobbyWindow>();
                window._title = Text("Title", go.transform);
                window._prizePool = Text("PrizePool", go.transform);
                window._timeLeft = Text("TimeLeft", go.transform);
                window._rowsRoot = Ui("Leaderboard", go.transform).transform;
                window._rowPrefab = row;
                WindowsScenes.Button("Close", go.transform, window, "CloseButton", "X");
            });
        }

        /// <summary>The lobby bottom bar's tournament bar: its pages, lock and tooltip.</summary>
        public static void BottomBar(GameObject bottomBar)
        {
            // Adds a Tournaments child under the given bar object and fills the
            // TournamentBottomBar on it.
            TournamentBottomBar bar = Ui("Tournaments", bottomBar.transform).AddComponent<TournamentBottomBar>();
            bar._rootCg = Ui("Root", bar.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            Transform root = bar._rootCg.transform;
            // The root's transform is also the lights canvas. Its width of 600 is repeated in
            // _lightOriginalWidth, so the two values must change together.
            bar._lightsCanvas = (RectTransform)root;
            bar._lightsCanvas.sizeDelta = new Vector2(600f, 100f);
            bar._lightOriginalWidth = 600f;
            bar._lockedCg = Ui("Locked", root, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            bar._lockedText = Text("Text", bar._lockedCg.transform);
            bar._lockedRoot = Ui("LockedRoot", root);
            bar._messageCg = Ui("Message", root, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            bar._messageText = Text("Text", bar._messageCg.transform);
            bar._joinRoot = Ui("JoinRoot", root);
            // The locked and message groups start hidden, while LockedRoot and JoinRoot stay
            // active.
            bar._lockedCg.gameObject.SetActive(false);
            bar._messageCg.gameObject.SetActive(false);
            WindowsScenes.Button("Open", root, bar, "OnClick");
        }
    }
}
