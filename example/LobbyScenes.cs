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

    public static class LobbyScenes
    {
        /// <summary>The locked themes: the level they open at and the keys that unlock them; the others open at level 1 by level alone.</summary>
        static readonly Dictionary<string, int> UnlockLevels = new Dictionary<string, int> { ["Fortune"] = 3, ["Vault"] = 2 };
        static readonly Dictionary<string, int> KeyCosts = new Dictionary<string, int> { ["Vault"] = 3 };

        public static void Register(PrefabFootprintConfig footprint)
        {
            footprint.downloadingAnimation = "downloading-animation";
            Player.Prefab(footprint.downloadingAnimation, go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<DownloadAnimationControllerBase>()._text = Text("Status", go.transform);
            });
        }

        public static ThemeSpecificSettings Settings(SlotMachineLobbyConfig theme)
        {
            UnlockLevels.TryGetValue(theme._id, out int level);
            KeyCosts.TryGetValue(theme._id, out int keys);
            return new ThemeSpecificSettings { _theme = theme, _requiresLevel = true, _unlockLevel = Math.Max(level, 1), _requiresKeys = keys > 0, _keyCost = keys };
        }

        /// <summary>The tags a tile can carry (the tile writes the level into the level tag) and the mastery stars.</summary>
        public static void TagsProvider(GameObject go)
        {
            go.AddComponent<RectTransform>();
            ThemeTagsArtProvider provider = go.AddComponent<ThemeTagsArtProvider>();
            provider._art = new[]
            {
                Tag(ThemeSelectorTags.TagType.ComingSoon, "COMING SOON"),
                Tag(ThemeSelectorTags.TagType.UnlockLevel, string.Empty),
                Tag(ThemeSelectorTags.TagType.NeedsMoreKeys, "NEEDS KEYS"),
                Tag(ThemeSelectorTags.TagType.UnlockNow, "UNLOCK NOW"),
            };
            provider._masterStarsPrefab = Player.Prefab("mastery-stars", go =>
            {
                go.AddComponent<RectTransform>();
                MasteryStarsView view = go.AddComponent<MasteryStarsView>();
                view._levelText = Text("Level", go.transform);
                view._stars = new GameObject[3];
                for (int i = 0; i < 3; i++)
                {
                    view._stars[i] = Ui("Star" + (i + 1), go.transform, typeof(Image));
                    view._stars[i].SetActive(false);
                }
            }).GetComponent<MasteryStarsView>();
        }

        static ThemeSelectorTags.ThemeSelectorTagArt Tag(ThemeSelectorTags.TagType type, string text)
        {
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
            ui._keyLocator = keys;
            ui._keysText = Text("Text", keys.transform, "0");
        }
    }
}
