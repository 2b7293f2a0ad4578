/*
 * Exercises the window manager and the windows built on it: options toggles that persist across a
 * restart, the review question after a big win, paged admin debug buttons, the paytable in plain
 * and tournament themes, the shared generic dialog, the back key, and window blocks with
 * priorities. Each Fact hands one or more static scenarios to NewPlayer.Run. When two scenarios
 * run on one data directory, the second starts fresh from what the first left on disk. Windows are
 * found by hierarchy under one root path, and Title tells dialogs apart by their Title label.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class WindowsTests
    {
        /// <summary>
        /// Root under which the window clones and the shared BlackLayer are looked up.
        /// </summary>
        const string Windows = "Cameras/Root/ui-manager(Clone)/Windows/";

        /// <summary>
        /// Prefix of the Settings tab inside the options screen.
        /// </summary>
        const string Settings = Windows + "options-screen(Clone)/Tabs/Settings/";

        [Fact]
        public void TheOptionsTurnMusicAndSoundOffAndTheSettingSurvivesARestart()
        {
            // Both runs share one data directory, so the second boots with what the first left
            // there.
            string dir = NewPlayer.NewDataDir();
            NewPlayer.Run(typeof(WindowsTests), nameof(TurnOffAndQuit), dir);
            NewPlayer.Run(typeof(WindowsTests), nameof(StillOffAfterRestart), dir);
        }

        static void TurnOffAndQuit()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            // On a fresh directory, the Music group starts enabled.
            Assert.True(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music));
            Player.Run(0.5f);
            Player.Tap("Cameras/Root/top-bar(Clone)/Options");
            Player.Run(0.5f);
            // Tap's result is asserted, so both buttons must be found and tapped.
            Assert.True(Player.Tap(Settings + "Music"));
            Assert.True(Player.Tap(Settings + "Sounds"));
            // The Sounds button turns off the Important group, and the music source is muted as
            // well.
            Assert.False(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music));
            Assert.False(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Important));
            Assert.True(MusicController.instance._source.mute);
            Assert.Equal("OFF", Player.Find(Settings + "Music/Off").GetComponent<TextBoxProxy>().text);
            // The top bar darkens with the window's black layer (its fade's alpha goes above 1, opaque as clamped).
            Image fade = Player.Find("Cameras/Root/top-bar(Clone)/Fade").GetComponent<Image>();
            Assert.True(fade.enabled && fade.color.a > 1f);

            // Quit asks first.
            Player.Tap(Windows + "options-screen(Clone)/Quit");
            Player.Run(0.5f);
            // The current window's Title reads Quit: a confirmation comes before leaving.
            Assert.Equal("Quit", Title(WindowManager.instance.GetCurrentWindow()));
            Player.Tap(Windows + "generic-dialog(Clone)/Yes");
            // A single frame after Yes is enough for the player to have quit.
            Player.Step(1);
            Assert.True(Player.HasQuit);
        }

        static void StillOffAfterRestart()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            // After the restart both groups are still off and the music source is still muted.
            Assert.False(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music));
            Assert.False(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Important));
            Assert.True(MusicController.instance._source.mute);
            Player.Tap("Cameras/Root/top-bar(Clone)/Options");
            Player.Run(0.5f);
            // Sounds keeps its Off face; only Music is turned back on below.
            Assert.NotNull(Player.Find(Settings + "Sounds/Off"));
            Player.Tap(Settings + "Music");
            Assert.True(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music));
            // Turning music back on unmutes the source at once.
            Assert.False(MusicController.instance._source.mute);
        }

        [Fact]
        public void AfterABigWinTheReviewQuestionShowsOnceAndHoldsTheSpinsEnd() { NewPlayer.Run(typeof(WindowsTests), nameof(ReviewAfterBigWin)); }

        static void ReviewAfterBigWin()
        {
            using GameServer.Server server = AgeGateTests.ServerWithFlag(ReviewQuestionnaireScreen.REVIEW_KEY, out string store);
            Example.Host.Boot();
            Assert.True(NewPlayer.RunUntil(() => GameLoadingManager._allLoadingDone, 30f));
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB1");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);

            // ForceBigWin is called before the spin key, and the spin's model then reports a big
            // win.
            DebugButtonsHandler.instance.ForceBigWin();
            Player.Key(KeyCode.Space);
            // The review window opens while the spin is still in progress.
            Assert.True(NewPlayer.RunUntil(() => WindowManager.instance.GetCurrentWindow() is ReviewQuestionnaireScreen, 10f));
            Assert.True(SlotMachine.instance._model._gotBigWin);
            Player.Run(1f);
            // A second later the spin is still held in its spinning or end-of-spin state behind
            // the question.
            Assert.True(SlotMachine.instance.IsSpinningOrEndOfSpin);
            Player.Tap(Windows + "review-questionnaire(Clone)/No");
            // Answering No lets the spin finish and records that the question was seen.
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 5f));
            Assert.True(DataPersister.instance._log.seenReviewQuestionnaire);

            // A second big win asks nothing: the spin ends and no window shows, since the question
            // has been seen.
            DebugButtonsHandler.instance.ForceBigWin();
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            Assert.True(SlotMachine.instance._model._gotBigWin);
            Assert.False(WindowManager.instance.IsShowingWindow());
        }

        [Fact]
        public void TheAdminButtonsPageToTheMachinesOwnPageWithTheirBullets() { NewPlayer.Run(typeof(WindowsTests), nameof(AdminPages)); }

        static void AdminPages()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/UE");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            // Admin is switched on after entering the machine and before the options open, so the
            // options screen is built with its debug buttons.
            DataPersister.IsAdmin = true;
            Player.Tap("Cameras/Root/top-bar(Clone)/Options");
            Player.Run(1f);

            const string Debug = Windows + "options-screen(Clone)/DebugButtons/options-debug-buttons(Clone)/";
            // Only active toggles count as bullets, and their isOn states show the current page.
            Toggle[] bullets = Player.Find(Debug + "Pager").GetComponentsInChildren<Toggle>().Where(t => t.gameObject.activeSelf).ToArray();
            // There are two pages; the first is on, and only FirstPage exists.
            Assert.Equal(new[] { true, false }, bullets.Select(b => b.isOn));
            Assert.NotNull(Player.Find(Debug + "FirstPage/Gameplay Tracker"));
            Assert.Null(Player.Find(Debug + "SecondPage"));

            Player.Tap(Debug + "NextPage");
            // bullets is the array taken before NextPage, so these same Toggles now reading false
            // and true shows paging flips the existing bullets.
            Assert.Equal(new[] { false, true }, bullets.Select(b => b.isOn));
            Assert.Null(Player.Find(Debug + "FirstPage"));
            // The second page's button can be tapped and opens no window.
            Assert.True(Player.Tap(Debug + "SecondPage/Reset Stacked Symbol"));
            Player.Run(0.5f);
            Assert.False(WindowManager.instance.IsShowingWindow());
        }

        [Fact]
        public void TheOptionsPaytableShowsTheMachinesPaysOrInATournamentItsRules()
        {
            // Two separate runs, one per theme, each booting its own server.
            NewPlayer.Run(typeof(WindowsTests), nameof(PaytableSMB1));
            NewPlayer.Run(typeof(WindowsTests), nameof(PaytableSonic));
        }

        /// <summary>
        /// Enters a theme from the lobby and opens the paytable from the Settings tab, then returns
        /// whatever window is current half a second later.
        /// </summary>
        static WindowV2 OpenPaytable(string theme)
        {
            NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f);
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/" + theme);
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            Player.Tap("Cameras/Root/top-bar(Clone)/Options");
            Player.Run(0.5f);
            Assert.True(Player.Tap(Settings + "Paytable"));
            Player.Run(0.5f);
            return WindowManager.instance.GetCurrentWindow();
        }

        static void PaytableSMB1()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            WindowV2 paytable = OpenPaytable("SMB1");
            Assert.Equal("paytable", paytable.GetName());
            // The pays text begins with the first symbol's pays, with numbers grouped by commas.
            Assert.StartsWith("Hi_Wild: 3 x 50  4 x 200  5 x 1,000", Player.Find(Windows + "paytable(Clone)/Pays/Text").GetComponent<TextBoxProxy>().text);
            // A plain theme shows no TournamentRules section.
            Assert.Null(Player.Find(Windows + "paytable(Clone)/TournamentRules"));
        }

        static void PaytableSonic()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            OpenPaytable("Sonic");
            // In the tournament theme the same window shows TournamentRules in place of Pays.
            Assert.NotNull(Player.Find(Windows + "paytable(Clone)/TournamentRules"));
            Assert.Null(Player.Find(Windows + "paytable(Clone)/Pays"));
        }

        static string Title(WindowV2 window) { return window.transform.Find("Title").GetComponent<TextBoxProxy>().text; }

        [Fact]
        public void TwoDialogsAskedAtOnceShowOneAfterTheOtherAndAnswerTheirCallbacks() { NewPlayer.Run(typeof(WindowsTests), nameof(TwoDialogs)); }

        static void TwoDialogs()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            // Moving Yes on the loaded prefab gives every dialog clone a known x of -150, to
            // compare against after the layout changes.
            Resources.Load<GameObject>("generic-dialog").transform.Find("Yes").localPosition = new Vector3(-150f, 0f, 0f);
            int answers = 0, emptied = 0;
            // Counts each time the manager reports a window closed with its queue empty.
            WindowManager.instance._onWindowCloseAndQueueEmpty += () => emptied++;
            // Two dialogs are asked for back to back: the first with Yes and No and a false last
            // argument, the second with only OK and a true one.
            UiManager.instance.ShowGenericDialog("First", "one", () => answers++, "Yes", "No", false);
            UiManager.instance.ShowGenericDialog("Second", "two", () => answers += 10, "OK", "", true);
            Player.Run(0.5f);

            WindowV2 first = WindowManager.instance.GetCurrentWindow();
            Assert.Equal("First", Title(first));
            Assert.Null(Player.Find(Windows + "generic-dialog(Clone)/Close"));
            // The black layer's alpha matches the first window's _blackAlpha to two decimal
            // places.
            Assert.Equal(first._blackAlpha, Player.Find(Windows + "BlackLayer").GetComponent<CanvasGroup>().alpha, 2);
            // An answer is required: a tap on the black layer does not close it.
            Player.Tap(Windows + "BlackLayer");
            Player.Run(0.5f);
            Assert.Same(first, WindowManager.instance.GetCurrentWindow());

            Player.Tap(Windows + "generic-dialog(Clone)/Yes");
            Player.Run(0.5f);
            // Yes runs the first callback once, and the second dialog takes over the same clone
            // path.
            Assert.Equal(1, answers);
            WindowV2 second = WindowManager.instance.GetCurrentWindow();
            Assert.Equal("Second", Title(second));
            // With an empty second button text, No is absent.
            Assert.Null(Player.Find(Windows + "generic-dialog(Clone)/No"));
            // The first close left the second dialog waiting in the queue, so the empty-queue
            // counter stays at 0.
            Assert.Equal(0, emptied);
            // The shared dialog set again with two buttons shows both, the yes button back in its place.
            GenericDialog.instance.SetData("Second", "two", null, "OK", "Cancel", false);
            Assert.NotNull(Player.Find(Windows + "generic-dialog(Clone)/No"));
            // Yes is back at the prefab's -150 after the one-button layout.
            Assert.Equal(-150f, Player.Find(Windows + "generic-dialog(Clone)/Yes").transform.localPosition.x);

            // Dismissed from the black layer: no answer.
            Player.Tap(Windows + "BlackLayer");
            Player.Run(0.5f);
            // The second callback never runs, the queue empties once, and the black layer itself
            // is removed.
            Assert.Equal(1, answers);
            Assert.Equal(1, emptied);
            Assert.False(WindowManager.instance.IsShowingWindow());
            Assert.Null(Player.Find(Windows + "BlackLayer"));
        }

        [Fact]
        public void TheBackKeyClosesTheTopWindowAndInTheLobbyAsksToQuit() { NewPlayer.Run(typeof(WindowsTests), nameof(BackKey)); }

        static void BackKey()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            DebugButtonsHandler._visibleHud = true;
            UiManager.instance.ShowWIPDialog();
            Player.Run(0.5f);
            Player.Key(KeyCode.Escape);
            Player.Run(0.5f);
            // The first Escape closes the open WIP dialog.
            Assert.False(WindowManager.instance.IsShowingWindow());

            // With no window open, Escape in the lobby asks to quit.
            Player.Key(KeyCode.Escape);
            Player.Run(0.5f);
            Assert.Equal("Quit", Title(WindowManager.instance.GetCurrentWindow()));
            // Back again dismisses the question: no quit.
            Player.Key(KeyCode.Escape);
            Player.Run(0.5f);
            Assert.False(WindowManager.instance.IsShowingWindow());
            Assert.False(Player.HasQuit);
        }

        [Fact]
        public void BlockedWindowsWaitAndShowByPriorityAndButtonsWaitForTheWindowToOpen() { NewPlayer.Run(typeof(WindowsTests), nameof(BlocksAndPriority)); }

        static void BlocksAndPriority()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            WindowManager wm = WindowManager.instance;
            List<string> shown = new List<string>();
            // Two blocks are held, and while any block remains, requested windows wait instead of
            // showing.
            wm.AddWindowBlock("test");
            wm.AddWindowBlock("test 2");
            wm.TryShowWindow("wip-dialog", w => shown.Add("low"));
            // The same window is asked for again with Queue behaviour and priority 5; the first
            // request uses the defaults.
            wm.TryShowWindow("wip-dialog", w => shown.Add("high"), BusyBehaviour.Queue, 5);
            wm.TryShowWindow("generic-dialog", w => shown.Add("dropped"), BusyBehaviour.Queue, 9);
            // The priority 9 request is removed from the queue by name before it can show, so its
            // callback never runs.
            wm.RemoveFromQueue("generic-dialog");
            wm.RemoveWindowBlock("test");
            Player.Run(0.5f);
            // With one block left, nothing has shown even after half a second.
            Assert.Empty(shown);
            Assert.False(wm.IsShowingWindow());

            wm.RemoveWindowBlock("test 2");
            // Removing the last block at once shows the highest-priority request, 5, ahead of the
            // default.
            Assert.Equal(new[] { "high" }, shown);
            // The window is still opening, so the manager is in its loading state.
            Assert.True(wm.IsLoadingState());
            // Still opening: the close button waits.
            Player.Tap(Windows + "wip-dialog(Clone)/Close");
            Player.Run(0.5f);
            // The half second finishes the opening, and the close tap made while loading was not
            // acted on.
            Assert.False(wm.IsLoadingState());
            Assert.Equal(new[] { "high" }, shown);

            Player.Tap(Windows + "wip-dialog(Clone)/Close");
            Player.Run(0.5f);
            // Closing the window lets the queued low-priority request show next.
            Assert.Equal(new[] { "high", "low" }, shown);
        }
    }
}
