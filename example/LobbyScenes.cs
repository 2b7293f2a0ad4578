// The host's part for the lobby (J18): the tiles' tags and mastery stars (the lobby's tags provider), the
// status a tile shows over itself while it unlocks or downloads, the key counter on the top bar and the new
// game unlocked screen, built in code with the game's own components (art is blank).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    /// <summary>
    /// Supplies the lobby's unlock settings, tile tags and stars, key counter, social slot,
    /// next-reward banner and new-game-unlocked screen.
    /// </summary>
    public static class LobbyScenes
    {
        /// <summary>The locked themes: the level they open at and the keys that unlock them; the others open at level 1 by level alone.</summary>
        static readonly Dictionary<string, int> UnlockLevels = new Dictionary<string, int> { ["Fortune"] = 3, ["Vault"] = 5 };
        /// <summary>
        /// Only Vault costs keys; a theme missing from this table costs none.
        /// </summary>
        static readonly Dictionary<string, int> KeyCosts = new Dictionary<string, int> { ["Vault"] = 3 };

        public static void Register(PrefabFootprintConfig footprint)
        {
            // Each footprint path is set just before the Prefab call that reads it.
            footprint.newGameUnlockedScreen = "new-game-unlocked";
            Player.Prefab(footprint.newGameUnlockedScreen, Unlocked);
            footprint.downloadingAnimation = "downloading-animation";
            Player.Prefab(footprint.downloadingAnimation, go =>
            {
                go.AddComponent<RectTransform>();
                // The downloading animation is a single status text under a
                // DownloadAnimationControllerBase.
                go.AddComponent<DownloadAnimationControllerBase>()._text = Text("Status", go.transform);
            });
        }

        /// <summary>The theme's lock; Vault's machine also comes as a download (example/data/files/themes).</summary>
        public static ThemeSpecificSettings Settings(SlotMachineLobbyConfig theme)
        {
            // Only Vault is flagged as a downloaded slot.
            theme._DlSlot = theme._id == "Vault";
            // A missing id leaves level and keys at 0, and Math.Max raises the level to 1. So
            // Vault gives level 5, keys 3 and requiresKeys true; Fortune gives level 3 and no
            // keys; any other theme gives level 1 and no keys. _requiresLevel is always true.
            UnlockLevels.TryGetValue(theme._id, out int level);
            KeyCosts.TryGetValue(theme._id, out int keys);
            return new ThemeSpecificSettings { _theme = theme, _requiresLevel = true, _unlockLevel = Math.Max(level, 1), _requiresKeys = keys > 0, _keyCost = keys };
        }

        /// <summary>The tags a tile can carry (the tile writes the level into the level tag) and the mastery stars.</summary>
        public static void TagsProvider(GameObject go)
        {
            go.AddComponent<RectTransform>();
            ThemeTagsArtProvider provider = go.AddComponent<ThemeTagsArtProvider>();
            // One prefab per tag type. The UnlockLevel tag starts with empty text.
            provider._art = new[]
            {
                Tag(ThemeSelectorTags.TagType.ComingSoon, "COMING SOON"),
                Tag(ThemeSelectorTags.TagType.UnlockLevel, string.Empty),
                Tag(ThemeSelectorTags.TagType.NeedsMoreKeys, "NEEDS KEYS"),
                Tag(ThemeSelectorTags.TagType.UnlockNow, "UNLOCK NOW"),
            };
            // Inside the builder, go is the new mastery-stars prefab object, not the tags
            // provider.
            provider._masterStarsPrefab = Player.Prefab("mastery-stars", go =>
            {
                go.AddComponent<RectTransform>();
                MasteryStarsView view = go.AddComponent<MasteryStarsView>();
                view._levelText = Text("Level", go.transform);
                view._stars = new GameObject[3];
                for (int i = 0; i < 3; i++)
                {
                    view._stars[i] = Ui("Star" + (i + 1), go.transform, typeof(Image));
                    // All three stars start hidden.
                    view._stars[i].SetActive(false);
                }
            }).GetComponent<MasteryStarsView>();
        }

        static ThemeSelectorTags.ThemeSelectorTagArt Tag(ThemeSelectorTags.TagType type, string text)
        {
            // Each tag type gets its own prefab, registered under "tag-" plus the enum name,
            // holding an Image and a Text. Only its transform goes into the art entry.
            GameObject tag = Player.Prefab("tag-" + type, go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<Image>();
                Text("Text", go.transform, text);
            });
            return new ThemeSelectorTags.ThemeSelectorTagArt { _tagType = type, _tagPrefab = tag.transform };
        }

        /// <summary>The key counter, where won keys fly to.</summary>
        public static void TopBar(GameObject bar)
        {
            GameObject keys = Ui("Keys", bar.transform, typeof(Image));
            KeyManagerUI ui = keys.AddComponent<KeyManagerUI>();
            // The Keys object is both the counter and the locator.
            ui._keyLocator = keys;
            ui._keysText = Text("Text", keys.transform, "0");
        }

        /// <summary>The bottom bar's social slot: a coming-soon button by default, the review/Facebook buttons plugged over it.</summary>
        public static void BottomBar(LobbyBottomBar bar)
        {
            GameObject slot = Ui("SocialSlot", bar.transform);
            UIPlugin invite = WindowsScenes.Button("Invite", slot.transform, bar, "ShowWIPDialogPressed", "INVITE").gameObject.AddComponent<UIPlugin>();
            // The slot and its plugins are linked only by name. Both the default Invite button and
            // the social-buttons prefab copy slot.name ("SocialSlot").
            invite._slotName = slot.name;
            slot.AddComponent<UIPluginSlot>()._default = invite;

            UIPlugin social = Player.Prefab("social-buttons", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<UIPlugin>()._slotName = slot.name;
                LobbyBottomBarButtonRotator rotator = go.AddComponent<LobbyBottomBarButtonRotator>();
                // The review button is made with no target because ReviewButtonLobby does not
                // exist until the button object does. The next line points the WindowButton's
                // _target at it.
                rotator._reviewButton = WindowsScenes.Button("Review", go.transform, null, "OnClick", "RATE US").gameObject.AddComponent<ReviewButtonLobby>();
                rotator._reviewButton.GetComponent<WindowButton>()._target = rotator._reviewButton;
                rotator._facebookButton = WindowsScenes.Button("Facebook", go.transform, rotator, "ClickedFacebookButton", "CONNECT").gameObject;
            }).GetComponent<UIPlugin>();
            CustomUIPlugins plugins = Ui("Plugins", bar.transform).AddComponent<CustomUIPlugins>();
            // _plugins is filled through Set with the field's name, so it lists only the
            // social-buttons plugin.
            Set(plugins, "_plugins", new[] { new CustomUIPlugins.PluginEntry { _plugin = social } });
        }

        /// <summary>The options' Facebook button tells the coins connecting gives.</summary>
        public static void OptionsFacebook(Transform button)
        {
            Text("Reward", button).gameObject.AddComponent<FacebookRewardText>();
        }

        /// <summary>The machine's next reward banner: what the next levels open.</summary>
        public static void Machine(GameObject ui)
        {
            GameObject go = Ui("NextReward", ui.transform);
            // Reads the UiManagerSlotMachine already on ui. SlotMachinePrefab adds it before it
            // calls this method, and this line assigns the new slider to it.
            NextRewardSlider slider = ui.GetComponent<UiManagerSlotMachine>()._nextRewardSlider = go.AddComponent<NextRewardSlider>();
            slider._root = Ui("Root", go.transform).transform;
            slider._freeMaxBetImage = Ui("FreeMaxBet", slider._root, typeof(Image));
            slider._pinataImage = Ui("Pinata", slider._root, typeof(Image)).GetComponent<Image>();
            slider._themeRoot = Ui("Theme", slider._root);
            slider._themeImage = Ui("Icon", slider._themeRoot.transform, typeof(RawImage)).GetComponent<RawImage>();
            slider._themeLoadingSpinner = Ui("Spinner", slider._themeRoot.transform, typeof(Image));
            slider._bottomText = Text("Shadow", slider._root);
            slider._topText = Text("Text", slider._root);
            // The free max bet, pinata and theme parts all start hidden.
            foreach (GameObject part in new[] { slider._freeMaxBetImage, slider._pinataImage.gameObject, slider._themeRoot, slider._themeImage.gameObject })
                part.SetActive(false);
            // The banner sits 1200 units off screen, slides in and out in 0.4 seconds each, and
            // holds for 3 seconds.
            slider._offScreenPos = 1200f;
            slider._animInTime = 0.4f;
            slider._animOutTime = 0.4f;
            slider._holdTime = 3f;
            // The shadow text uses black and the top text uses gold. The templates below carry
            // %COLOR%, %LEVEL% and %REWARD% markers inside rich-text color tags.
            slider._bottomColor = "#000000";
            slider._topColor = "#FFD700";
            slider._freeMaxBetUnlock = "<color=%COLOR%>FREE MAX BET</color> AT LEVEL %LEVEL%!";
            slider._pinataUnlock = "<color=%COLOR%>%REWARD%</color> AT LEVEL %LEVEL%!";
            slider._themeUnlock = "<color=%COLOR%>%REWARD%</color> UNLOCKS AT LEVEL %LEVEL%!";
        }

        /// <summary>
        /// Builds one root per kind of unlock (theme, pinata, quest, tournaments, free max bet),
        /// and all of them start hidden along with the continue button and the chests.
        /// </summary>
        static void Unlocked(GameObject go)
        {
            go.AddComponent<RectTransform>();
            NewGameUnlockedScreen screen = go.AddComponent<NewGameUnlockedScreen>();
            screen._groundImageRoot = Ui("Ground", go.transform, typeof(Image));
            screen._rootTheme = Ui("Theme", go.transform);
            screen._text = Text("Title", screen._rootTheme.transform);
            screen._image = Ui("UnlockTitle", screen._rootTheme.transform, typeof(Image)).GetComponent<Image>();
            screen._lobbyCardRoot = Ui("Card", screen._rootTheme.transform).transform;
            screen._themeButtonRoot = Ui("ThemeButtons", screen._rootTheme.transform);
            WindowsScenes.Button("PlayNow", screen._themeButtonRoot.transform, screen, "PlayNowOnClick", "PLAY NOW");
            WindowsScenes.Button("Later", screen._themeButtonRoot.transform, screen, "CancelOnClick", "LATER");

            screen._rootPinata = Ui("Pinata", go.transform);
            screen._pinataImage = Ui("Art", screen._rootPinata.transform, typeof(Image)).GetComponent<Image>();
            // The pinata sprite list is empty.
            screen._pinataSprites = new Sprite[0];
            screen._pinataButtonRoot = Ui("PinataButtons", screen._rootPinata.transform);
            // The pinata's PLAY NOW passes an int argument of 1, while the theme's PLAY NOW keeps
            // the default.
            WindowsScenes.Button("PlayNow", screen._pinataButtonRoot.transform, screen, "PlayNowOnClick", "PLAY NOW")._intArgument = 1;

            screen._rootQuest = Ui("Quest", go.transform);
            screen._questTitle = Text("Title", screen._rootQuest.transform);
            screen._unlockText = Text("Text", screen._rootQuest.transform);
            screen._unlockChests = new GameObject[3];
            for (int i = 0; i < 3; i++) screen._unlockChests[i] = Ui("Chest" + i, screen._rootQuest.transform, typeof(Image));

            screen._rootTournaments = Ui("Tournaments", go.transform);
            screen._tournamentsButtonRoot = Ui("TournamentsButtons", screen._rootTournaments.transform);
            WindowsScenes.Button("Ok", screen._tournamentsButtonRoot.transform, screen, "CancelOnClick", "OK");

            screen._freeMaxBetRoot = Ui("FreeMaxBet", go.transform);
            WindowsScenes.Button("Play", screen._freeMaxBetRoot.transform, screen, "CloseAndStartFreeMaxBetQuest", "PLAY AT MAX BET");
            // CHANGE MACHINE calls the same PlayNowOnClick as PLAY NOW, and its object is kept so
            // the screen can reach it.
            screen._changeMachineButton = WindowsScenes.Button("ChangeMachine", screen._freeMaxBetRoot.transform, screen, "PlayNowOnClick", "CHANGE MACHINE").gameObject;
            screen._continueText = WindowsScenes.Button("Continue", go.transform, screen, "CancelOnClick", "TAP TO CONTINUE").gameObject;

            foreach (GameObject part in new[] { screen._rootTheme, screen._rootPinata, screen._rootQuest, screen._rootTournaments, screen._freeMaxBetRoot, screen._continueText })
                part.SetActive(false);
            foreach (GameObject chest in screen._unlockChests) chest.SetActive(false);
        }
    }
}
