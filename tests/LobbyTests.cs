/*
 * Play-mode tests of the lobby: tile tags and mastery stars, entering and leaving machines, fling
 * scrolling, level and key locks, the next-reward banner, the social slot and the bottom bar's
 * placement. Most tests begin with Lobby, which boots, waits until the lobby can be left with
 * tuning data loaded, then scrolls the strip to its end. Enter and Back move into a theme and out
 * again, and object paths are built from the Tiles and Windows prefixes. PlainSpin is the
 * predicate handed to DebugButtonsHandler.ForceCustom to pick spins with no free spins and no big
 * win.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests
    {
        /// <summary>
        /// Both prefixes end in '/', so a child name can be appended directly.
        /// </summary>
        const string Tiles = "Canvas/tiled-lobby(Clone)/Scroll/Tiles/";
        const string Windows = "Cameras/Root/ui-manager(Clone)/Windows/";

        static GameServer.Server Lobby()
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Step(2);
            NewPlayer.ScrollLobbyToEnd();
            return server;
        }

        /// <summary>
        /// Throws if nothing is found at the path, since the result of Find is used without a
        /// check.
        /// </summary>
        static string Text(string path) { return Player.Find(path).GetComponent<TextBoxProxy>().text; }

        /// <summary>
        /// Returns false instead of failing when 5 s pass without the machine having a config, this
        /// theme's id and the in-machine state, so each caller asserts the result itself.
        /// </summary>
        static bool Enter(string theme)
        {
            Player.Tap(Tiles + theme);
            return NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null && SlotMachine.instance._themeId == theme && UiManager.instance.InSlotMachine, 5f);
        }

        static void Back()
        {
            // When the debug HUD is hidden, an extra Escape and two frames come before the Escape
            // that leaves, followed by a second of play.
            if (!DebugButtonsHandler._visibleHud) { Player.Key(KeyCode.Escape); Player.Step(2); }
            Player.Key(KeyCode.Escape);
            Player.Run(1f);
        }

        /// <summary>A spin without free spins or a big win.</summary>
        static bool PlainSpin()
        {
            SlotMachineModel model = SlotMachine.instance._model;
            SpinResultSummary spin = model._currentSpinResultSummary;
            // Both limits are strict or exact: a payout equal to bigWinAmount is not plain, and a
            // zero payout is.
            return spin._totalPayout < model.bigWinAmount && spin._freeSpins == 0;
        }

        [Fact]
        public void TheBottomBarUnderAParentAwayFromTheOriginShowsAndHidesAtItsOwnPlace() { NewPlayer.Run(typeof(LobbyTests), nameof(BottomBarUnderAMovedParent)); }

        static void BottomBarUnderAMovedParent()
        {
            using GameServer.Server server = NewPlayer.Boot();
            // The bar is put under a moved parent before it reads its resting place.
            Assert.True(NewPlayer.RunUntil(() => LobbyBottomBar.instance != null, 30f));
            // The bar is moved while IsInitialized is still false, so it reads its resting place
            // only after it sits under the offset parent.
            Assert.False(LobbyBottomBar.instance.IsInitialized);
            Transform bar = LobbyBottomBar.instance.transform;
            Vector3 rest = bar.localPosition;
            GameObject parent = new GameObject("BarParent", typeof(RectTransform));
            parent.transform.position = new Vector3(300f, 200f, 0f);
            // With worldPositionStays false, SetParent keeps localPosition, so rest stays the
            // expected value even though the parent sits at (300, 200).
            bar.SetParent(parent.transform, false);
            Assert.True(NewPlayer.RunUntil(() => GameLoadingManager._allLoadingDone && UiManager.instance.CanLeaveLobby(), 40f));
            Player.Run(1f);
            Assert.False(LobbyBottomBar.instance.IsHidden);
            Assert.Equal(rest, bar.localPosition);
            LobbyBottomBar.instance.Hide();
            Player.Run(1f);
            // The hidden place is rest plus _hideOffset cast to Vector3, all in local space.
            Assert.Equal(rest + (Vector3)LobbyBottomBar.instance._hideOffset, bar.localPosition);
        }

        [Fact]
        public void ATileOrAnimatorDisabledMidwayLetsGoAPromoCardLoadsAndARebuildKeepsOnePlaceholderPerTallCard() { NewPlayer.Run(typeof(LobbyTests), nameof(DisabledPromoAndRebuild)); }

        static void DisabledPromoAndRebuild()
        {
            using GameServer.Server server = Lobby();
            UILobby lobby = UILobby.instance;

            // A tile disabled while it waits to open its machine frees the lobby, its scrolling and the windows.
            UITileNew smb1 = Player.Find(Tiles + "SMB1").GetComponent<UITileNew>();
            Player.Tap(Tiles + "SMB1");
            Player.Step(2);
            // Two frames after the tap the lobby is locked. Disabling the tile must then, within a
            // second, unlock it, restore raycasts on the scroll's CanvasGroup and unblock the
            // windows, without entering the machine.
            Assert.True(lobby._locked);
            smb1.enabled = false;
            Player.Run(1f);
            Assert.False(UiManager.instance.InSlotMachine);
            Assert.False(lobby._locked);
            Assert.True(lobby._scrollRect.GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.False(WindowManager.instance.IsBlocked());

            // An animator disabled while its loading animation is still on its way (the prefab not there yet) plays the next one.
            GameSettings.instance._footprint.themeLoadingAnimation = "theme-loading-animation";
            ThemeSelectorObjectAnimator animator = new GameObject("Animator").AddComponent<ThemeSelectorObjectAnimator>();
            animator.PlayShortAnimation(smb1._theme);
            animator.enabled = false;
            animator.enabled = true;
            Player.Prefab("theme-loading-animation", go => go.AddComponent<ThemeSelectorAnimation>());
            animator.PlayShortAnimation(smb1._theme);
            Assert.NotNull(Player.Find("theme-loading-animation(Clone)"));

            // A promo card with a view switcher loads into the promo tile.
            Player.Prefab("lobbycard-promos", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<ThemeSelectorCard>();
                go.AddComponent<ThemeSelectorCardViewSwitcher>();
            });
            // The registered prefab carries a RectTransform, a card and a view switcher, and the
            // promo tile must end up holding its _lobbyCard.
            lobby.CreatePromoTile(1);
            Assert.NotNull(lobby._promoTile._lobbyCard);

            // Rebuilt twice with SMB1's card tall: one placeholder.
            GameSettings.instance._lobbyCardSettings = new[] { new LobbyCardSettings { _theme = "SMB1", _style = ThemeSelectorCardViewSwitcher.Style.Tall } };
            lobby.ForceChangeMemoryTier(MemoryTier.Maximum);
            Player.Run(1f);
            lobby.ForceChangeMemoryTier(MemoryTier.Maximum);
            Player.Run(1f);
            // Only direct children of the grid are counted, by name, so a placeholder left by the
            // first rebuild would make this fail.
            Assert.Single(lobby._tilesGrid.transform.Cast<Transform>(), t => t.name == "card-placeholder");
        }

        [Fact]
        public void TilesShowTheirLocksAndStarsAnOpenTileLoadsItsMachineAndBackReturnsToTheLobby() { NewPlayer.Run(typeof(LobbyTests), nameof(Job)); }

        static void Job()
        {
            using GameServer.Server server = Lobby();
            // Sonic has no level tag and shows Bronze, Fortune's tag reads level 3, and Vault
            // carries the more-keys tag.
            Assert.Null(Player.Find(Tiles + "Sonic/AnimationRoot/tag-UnlockLevel(Clone)"));
            Assert.Equal("Bronze", Text(Tiles + "Sonic/AnimationRoot/mastery-stars(Clone)/Level"));
            Assert.Equal("Unlock at Level 3", Text(Tiles + "Fortune/AnimationRoot/tag-UnlockLevel(Clone)/Text"));
            Assert.NotNull(Player.Find(Tiles + "Vault/AnimationRoot/tag-NeedsMoreKeys(Clone)"));

            Assert.True(Enter("SMB1"));
            // Inside the machine the lobby canvas is gone. After Back, SMB1's card is back, the
            // theme root is empty and the machine UI is removed.
            Assert.Null(Player.Find("Canvas/tiled-lobby(Clone)"));
            Back();
            Assert.True(UiManager.IsInLobby());
            Assert.NotNull(Player.Find(Tiles + "SMB1/AnimationRoot/lobbycard-smb1(Clone)"));
            Assert.Equal(0, SlotMachine.instance._themeRoot.childCount);
            Assert.Null(Player.Find("Cameras/Root/slot-machine(Clone)/UI"));

            // The lobby must be leavable again before the next tile tap, and entering Sonic leaves
            // exactly one child under the theme root.
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby(), 5f));
            Assert.True(Enter("Sonic"));
            Assert.Single(SlotMachine.instance._themeRoot.Cast<Transform>());
        }

        [Fact]
        public void AllTilesLoadTheirArtAndAFlingMovesTheStripUntilItSlowsToAStopAtItsEndShowingTheTilesThatComeIntoView() { NewPlayer.Run(typeof(LobbyTests), nameof(Scroll)); }

        static void Scroll()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            UILobby lobby = UILobby.instance;
            RectTransform strip = lobby._scrollRect.content;
            // This test does not scroll the lobby to its end, so start is the strip's first
            // position and Vault starts off screen.
            float start = strip.anchoredPosition.x;
            // On this high-memory device every tile's art loads once the app is loaded; off screen Vault's stays hidden.
            Assert.True(NewPlayer.RunUntil(() => Brain.FullyLoaded && lobby._tiles.TrueForAll(t => !t.IsCleared), 20f));
            Assert.Null(Player.Find(Tiles + "Vault/AnimationRoot/lobbycard-vault(Clone)"));

            Assert.True(Example.Host.Fling(Tiles + "SMB1", new Vector2(-3000f, 0f)));
            Assert.True(strip.anchoredPosition.x < start);
            // A press while the strip moves fast is no click.
            Player.Tap(Tiles + "Sonic");
            Player.Run(0.5f);
            Assert.False(UiManager.instance.InSlotMachine);
            Assert.InRange(lobby._scrollRect.velocity.x, -2000f, -1f);
            Assert.True(NewPlayer.RunUntil(() => lobby._scrollRect.velocity == Vector2.zero, 5f));
            Player.Run(1f);
            // The strip stops with its right edge on the viewport's right edge: for a viewport
            // xMax of 500 and a strip width of 3000, x is -2500, to one decimal.
            Assert.Equal(((RectTransform)lobby._scrollRect.transform).rect.xMax - strip.rect.width, strip.anchoredPosition.x, 1);
            Assert.NotNull(Player.Find(Tiles + "Vault/AnimationRoot/lobbycard-vault(Clone)"));
            Assert.Equal("SMB2", lobby._tiles[lobby._currentCenteredTheme].name);
            Player.Tap(Tiles + "Vault");
            Player.Run(1f);
            Assert.Equal("More Keys Needed", Text(Windows + "generic-dialog(Clone)/Title"));
        }

        [Fact]
        public void ALevelLockHoldsUntilTheLevelAndAKeyLockOpensForItsKeysThroughTheDialog() { NewPlayer.Run(typeof(LobbyTests), nameof(Locks)); }

        static void Locks()
        {
            using GameServer.Server server = Lobby();
            // Fortune is locked by level here, so tapping it neither enters the machine nor opens
            // a window.
            Player.Tap(Tiles + "Fortune");
            Player.Run(1f);
            Assert.False(UiManager.instance.InSlotMachine);
            Assert.False(WindowManager.instance.IsShowingWindow());

            // Level 3 reached: the level-only theme opens and is the new one; the key theme does not.
            DataPersister.instance._data.xpLevel = 3;
            // xpLevel is set directly before UnlockThemesOnLevelUp runs, which reports Fortune
            // through its out parameter and leaves the key-locked Vault closed.
            Brain.instance._keyManager.UnlockThemesOnLevelUp(out SlotMachineLobbyConfig newTheme);
            Assert.Equal("Fortune", newTheme._id);
            Assert.False(DataPersister.instance._data.IsMachineUnlocked("Vault"));
            // The tags are reset and a frame passes, so the tiles redraw from the new unlock
            // state.
            UILobby.instance.ResetTags();
            Player.Step();
            Assert.Null(Player.Find(Tiles + "Fortune/AnimationRoot/tag-UnlockLevel(Clone)"));

            // Short of keys: the dialog says so and nothing is spent.
            Brain.instance._keyManager.AddKeys(2);
            Player.Tap(Tiles + "Vault");
            Player.Run(1f);
            Assert.Equal("More Keys Needed", Text(Windows + "generic-dialog(Clone)/Title"));
            Assert.Equal("Vault needs 3 keys. You have 2: win keys in bonus games and chests!", Text(Windows + "generic-dialog(Clone)/Body"));
            Player.Tap(Windows + "generic-dialog(Clone)/Yes");
            Player.Run(1f);
            // Yes on the short-of-keys dialog leaves both the key count at 2 and Vault locked.
            Assert.Equal(2, (int)DataPersister.instance._data.numKeys);
            Assert.False(DataPersister.instance._data.IsMachineUnlocked("Vault"));

            // Enough keys (ahead of the level): Cancel keeps them, Unlock spends them and enters.
            Brain.instance._keyManager.AddKeys(2);
            UILobby.instance.ResetTags();
            Player.Step();
            // With 4 keys the tag still shows level 5, yet the tap offers the unlock for 3 keys.
            // No keeps all 4, while Yes spends 3 and leaves 1, shown in the top bar.
            Assert.Equal("Unlock at Level 5", Text(Tiles + "Vault/AnimationRoot/tag-UnlockLevel(Clone)/Text"));
            Player.Tap(Tiles + "Vault");
            Player.Run(1f);
            Assert.Equal("Unlock Vault for 3 keys? You have 4.", Text(Windows + "generic-dialog(Clone)/Body"));
            Player.Tap(Windows + "generic-dialog(Clone)/No");
            Player.Run(1f);
            Assert.Equal(4, (int)DataPersister.instance._data.numKeys);
            Player.Tap(Tiles + "Vault");
            Player.Run(1f);
            Player.Tap(Windows + "generic-dialog(Clone)/Yes");
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.InSlotMachine && SlotMachine.instance._themeId == "Vault", 5f));
            Assert.Equal(1, (int)DataPersister.instance._data.numKeys);
            Assert.Equal("1", Text("Cameras/Root/top-bar(Clone)/Keys/Text"));
            Assert.True(DataPersister.instance._data.IsMachineUnlocked("Vault"));
        }

        [Fact]
        public void BackWaitsForTheSpinsEndAndTheStarsFollowTheThemesHighestWin() { NewPlayer.Run(typeof(LobbyTests), nameof(BackAndStars)); }

        static void BackAndStars()
        {
            using GameServer.Server server = Lobby();
            Assert.True(Enter("SMB2"));
            Player.Step(2);
            // Forces only plain spins that pay more than zero, so a win is recorded for SMB2.
            DebugButtonsHandler.instance.ForceCustom(() => PlainSpin() && SlotMachine.instance._model._currentSpinResultSummary._totalPayout > 0, true);
            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/Spin");
            Player.Step(2);
            Assert.True(SlotMachine.instance.IsSpinningOrEndOfSpin);
            // Escape during the spin leaves the player in the machine until the spin has ended.
            Back();
            Assert.True(UiManager.instance.InSlotMachine);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));

            // The spin's win is the highest; stars count the thresholds reached in its level.
            Assert.Equal(SlotMachine.instance._model._currentSpinResultSummary._totalPayout, MasteryStarsModel.GetHighestWinForTheme("SMB2"));
            // 1200 is recorded for SMB, and 900 returns false while the highest stays 1200. 6000
            // returns true and reaches Silver with 0 stars in that level.
            MasteryStarsModel.CheckForMasteryStars(1200, "SMB");
            Assert.False(MasteryStarsModel.CheckForMasteryStars(900, "SMB"));
            Assert.Equal(1200, MasteryStarsModel.GetHighestWinForTheme("SMB"));
            Assert.True(MasteryStarsModel.CheckForMasteryStars(6000, "SMB"));
            Assert.Equal("Silver", MasteryStarsModel.GetLevelName(MasteryStarsModel.GetLevelForTheme("SMB")));
            Assert.Equal(0, MasteryStarsModel.GetStarsInLevelForTheme("SMB"));
            // 60000 for SMB3 must light Star1 and Star2 but not Star3 on its tile, while SMB's
            // tile at Silver with 0 stars shows no Star1.
            MasteryStarsModel.CheckForMasteryStars(60000, "SMB3");

            Back();
            Assert.True(UiManager.IsInLobby());
            Assert.Equal("Silver", Text(Tiles + "SMB/AnimationRoot/mastery-stars(Clone)/Level"));
            Assert.Equal(new[] { true, true, false }, Enumerable.Range(1, 3).Select(i => Player.Find(Tiles + "SMB3/AnimationRoot/mastery-stars(Clone)/Star" + i) != null));
            Assert.Null(Player.Find(Tiles + "SMB/AnimationRoot/mastery-stars(Clone)/Star1"));
        }

        [Fact]
        public void ALevelUpThatOpensAThemeShowsItAndPlayNowTakesTheLobbyIntoIt() { NewPlayer.Run(typeof(LobbyTests), nameof(NewGameUnlocked)); }

        static void NewGameUnlocked()
        {
            using GameServer.Server server = Lobby();
            // Fortune's unlock level is lowered to 2, so a level-up from these spins opens it.
            GameSettings.instance.GetThemeSettings("Fortune")._unlockLevel = 2;
            Assert.True(Enter("SMB1"));
            Player.Step(2);
            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/BetUp");
            DebugButtonsHandler.instance.ForceCustom(PlainSpin, false);
            for (int i = 0; i < 3; i++)
            {
                Player.Tap("Cameras/Root/slot-machine(Clone)/UI/Spin");
                Player.Step(2);
                // Each wait ends early when a window shows, and its result is not asserted, so a
                // reward window may appear partway through the three spins.
                NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin || WindowManager.instance.IsShowingWindow(), 10f);
            }
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "quest-reward(Clone)/TapToContinue") != null, 10f));
            Player.Tap(Windows + "quest-reward(Clone)/Chest/Button");
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "new-game-unlocked(Clone)/Theme/ThemeButtons/PlayNow") != null, 10f));
            // The reward chest leads to the new-game window, which must show Fortune's card;
            // Fortune must already be unlocked before Play Now is pressed.
            Assert.Equal("New Machine\nUnlocked!", Text(Windows + "new-game-unlocked(Clone)/Theme/Title"));
            Assert.NotNull(Player.Find(Windows + "new-game-unlocked(Clone)/Theme/Card/lobbycard-fortune(Clone)"));
            Assert.True(DataPersister.instance._data.IsMachineUnlocked("Fortune"));
            Player.Run(1f);
            Player.Tap(Windows + "new-game-unlocked(Clone)/Theme/ThemeButtons/PlayNow");
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.InSlotMachine && SlotMachine.instance._themeId == "Fortune", 10f));
            // Play Now enters Fortune and leaves no window open.
            Assert.False(WindowManager.instance.IsShowingWindow());
        }

        [Fact]
        public void TheNextRewardBannerNamesTheNextThemeToUnlockUntilNoneIsLeft() { NewPlayer.Run(typeof(LobbyTests), nameof(NextReward)); }

        static void NextReward()
        {
            using GameServer.Server server = Lobby();
            Assert.True(Enter("SMB1"));
            const string Banner = "Cameras/Root/slot-machine(Clone)/UI/NextReward/Root/";
            NextRewardSliderManager.instance.ShowReward();
            Player.Run(1f);
            // Below level 3 the banner names Fortune at level 3, and it is gone after 5 more
            // seconds.
            Assert.Equal("<color=#FFD700>FORTUNE</color> UNLOCKS AT LEVEL 3!", Text(Banner + "Text"));
            Assert.NotNull(Player.Find(Banner + "Theme/Icon"));
            Player.Run(5f);
            Assert.Null(Player.Find(Banner));

            // Past Fortune's level the banner names Vault's; past the last, nothing.
            DataPersister.instance._data.xpLevel = 3;
            NextRewardSliderManager.instance.CheckForNextReward();
            NextRewardSliderManager.instance.ShowReward();
            Player.Run(1f);
            Assert.Equal("<color=#FFD700>VAULT</color> UNLOCKS AT LEVEL 5!", Text(Banner + "Text"));
            Player.Run(5f);

            DataPersister.instance._data.xpLevel = 5;
            NextRewardSliderManager.instance.CheckForNextReward();
            NextRewardSliderManager.instance.ShowReward();
            Player.Run(1f);
            Assert.Null(Player.Find(Banner));
            // A level-up with a new bet past the last reward moves the index on, as QuestManager does.
            NextRewardSliderManager.instance.UpdateRewardIndex();
        }

        [Fact]
        public void TheSocialSlotHoldsTheFacebookButtonWhoseLoginFailsAndGivesNoReward() { NewPlayer.Run(typeof(LobbyTests), nameof(Social)); }

        static void Social()
        {
            using GameServer.Server server = Lobby();
            const string Slot = "bottom-bar(Clone)/SocialSlot/";
            // Neither Invite nor Review is present in the social slot.
            Assert.Null(Player.Find(Slot + "Invite"));
            Assert.Null(Player.Find(Slot + "social-buttons(Clone)/Review"));
            double coins = Brain.instance._credits.GetCredits();

            Assert.True(Player.Tap(Slot + "social-buttons(Clone)/Facebook"));
            Player.Step(2);
            // Tapping Facebook leaves the player logged out, and GiveConnectReward then changes
            // neither the credits nor the FacebookConnected objective.
            Assert.False(SocialNetworkFacebook._loggedIn);
            SocialNetworkFacebook.GiveConnectReward();
            Assert.Equal(coins, Brain.instance._credits.GetCredits());
            Assert.False(Tracking.IsObjectiveComplete(TrackingObjective.FacebookConnected));

            Player.Tap("Cameras/Root/top-bar(Clone)/Options");
            Player.Run(1f);
            Player.Tap(Windows + "options-screen(Clone)/HelpTab");
            // The options Help tab still shows a reward of 50,000 for Facebook.
            Assert.Equal("50,000", Text(Windows + "options-screen(Clone)/Tabs/Help/Facebook/Reward"));
        }

        [Fact]
        public void AThemesFirstWinPastAStarThresholdIsReportedThoughItsStarsWereNotYetShown() { NewPlayer.Run(typeof(LobbyTests), nameof(FirstStar)); }

        static void FirstStar()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Step(2);
            // SMB2's tile is off screen, so nothing has read its stars yet.
            Assert.Null(Player.Find(Tiles + "SMB2/AnimationRoot/mastery-stars(Clone)"));
            int newStars = 0;
            MasteryStarsModel._onNewStar += () => newStars++;
            // The first win of 1200 raises the event once and gives 2 stars in the level. A lower
            // 1100 then returns false, and newStars stays at 1.
            Assert.True(MasteryStarsModel.CheckForMasteryStars(1200, "SMB2"));
            Assert.Equal(1, newStars);
            Assert.Equal(2, MasteryStarsModel.GetStarsInLevelForTheme("SMB2"));
            Assert.False(MasteryStarsModel.CheckForMasteryStars(1100, "SMB2"));
            Assert.Equal(1, newStars);
        }
    }
}
