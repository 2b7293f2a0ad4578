/*
 * Drives the trophy-card feature through the real UI of a booted player. A losing spin at the top
 * bet grants cards, the grant window reveals them and the completed trophy pays. Cards given
 * directly must fill trophies in the trophy window, pay each trophy and the season once, and let
 * one trophy consume a card another needs. Level-ups must grant the tutorial, its card pack and
 * later cards, and the grant row must fit a canvas scaled to half. The helpers share the window
 * paths, and each test ends by disposing the server that Lobby returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class CardTests
    {
        const string Windows = "Cameras/Root/ui-manager(Clone)/Windows/";
        const string Grant = Windows + "grant-window(Clone)/";

        /// <summary>
        /// Waits up to 10 s until the lobby can be left and tuning is loaded; the caller owns and
        /// disposes the returned server.
        /// </summary>
        static GameServer.Server Lobby()
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            return server;
        }

        /// <summary>
        /// The path constants end in '/' so that child names can be appended, and the trailing
        /// slash is trimmed before lookup.
        /// </summary>
        static GameObject Find(string path) { return Player.Find(path.TrimEnd('/')); }

        static double Coins() { return Brain.instance._credits.GetCredits(); }

        static string Texts(string path)
        {
            // Joins every TextBoxProxy text under the path in hierarchy order, separated by " | ",
            // so the expected strings list the texts in that same order.
            return string.Join(" | ", Find(path).GetComponentsInChildren<TextBoxProxy>().Select(t => t.text));
        }

        static void Spin()
        {
            // Two steps let the spin begin before the caller starts waiting on the spin state.
            Player.Key(KeyCode.Space);
            Player.Step(2);
        }

        [Fact]
        public void ALosingSpinAtTheCardBetGrantsCardsTheWindowRevealsThemAndTheCompletedTrophyPays() { NewPlayer.Run(typeof(CardTests), nameof(LosingSpin)); }

        static void LosingSpin()
        {
            // The device writes decimals with a comma: the tuning's chances are read all the same.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Only the boot, where the tuning is read, runs under a comma-decimal culture; the
            // culture is restored right after, so the later "75,000" style texts are checked in
            // the original culture.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            using GameServer.Server server = Lobby();
            CultureInfo.CurrentCulture = culture;
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/Sonic");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            Player.Tap("Cameras/Root/slot-machine(Clone)/UI/MaxBet");
            // Seeded after the max bet is chosen, so every run sees the same boards.
            Brain.instance._rnd = new UnityRandom(51);

            // Winning spins grant nothing; the first losing one at the 1,000 bet grants the rare table's four.
            double before = 0;
            // At most ten spins, stopping as soon as the grant window exists; before is
            // overwritten on each pass, so it ends as the balance before the granting spin.
            for (int i = 0; i < 10 && Find(Grant) == null; i++)
            {
                before = Coins();
                Spin();
                Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin || Find(Grant) != null, 10f));
                // A spin either wins or opens the grant window, never both and never neither.
                Assert.Equal(Find(Grant) == null, SlotMachine.instance._model._currentSpinResultSummary._containsAnyWin);
            }
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Grant + "Cards/Buttons/Continue") != null, 10f));
            // The grant window opens while the machine is still in its end-of-spin phase.
            Assert.True(SlotMachine.instance.IsSpinningOrEndOfSpin);
            Assert.Equal(new[] { "Banana", "Gold Ring", "Monkey Ball", "Ninja" },
                Player.Find(Grant + "Cards/Row").GetComponentsInChildren<CollectableCardPrefab>().Select(c => c._nameText.text).OrderBy(n => n));
            Assert.Equal("You received 4 new cards!", Player.Find(Grant + "Cards/Message").GetComponent<TextBoxProxy>().text);
            // Worked: the max bet takes 1,000, and the four granted cards complete the Jungle
            // Trophy worth 75,000, which is already credited while the window is still open.
            Assert.Equal(before - 1000 + 75000, Coins());

            Player.Tap(Grant + "Cards/Buttons/Continue");
            Player.Run(3f);
            Assert.Equal("COMPLETED | Jungle Trophy | 75,000 | 4/4 | CONTINUE | SEE TROPHIES", Texts(Grant + "Trophy"));
            Player.Tap(Grant + "Trophy/Continue");
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 5f));
            Assert.Null(Find(Grant));
            // Trophy 1 is recorded as completed, and card 2 is gone again because the completed
            // trophy consumed it.
            Assert.Equal(new[] { 1 }, CardManagerModel.GetCompletedTrophies());
            Assert.Equal(0, CardManagerModel.GetCardCount(2));
        }

        [Fact]
        public void TheTrophyWindowShowsProgressTrophiesPayOnceWithOwnedCardsAndTheSeasonPaysOnce() { NewPlayer.Run(typeof(CardTests), nameof(TrophiesAndSeason)); }

        static void TrophiesAndSeason()
        {
            using GameServer.Server server = Lobby();
            // Cards 3 and 4 put the Jungle Trophy at 2/4 and leave the Speed Trophy at 0/3, as the
            // window text shows.
            CardManagerModel.DebugGiveSpecificCard(new List<int> { 3, 4 });
            Player.Tap("bottom-bar(Clone)/Trophies");
            Player.Run(1f);
            const string Trophies = Windows + "trophy-window(Clone)/AllTrophies/";
            // Worked out from the current UTC time, so the expected string differs from day to
            // day.
            int days = (new DateTime(2027, 6, 30) - DateTime.UtcNow).Days;
            Assert.Equal("Speed Trophy | 0/3 | Jungle Trophy | 2/4 | <sprite=0> 200,000 | " + days + " Days | ? | X", Texts(Trophies));
            // Opens the second trophy row, which is the Jungle Trophy.
            Player.Tap(Find(Trophies + "Trophies").transform.GetChild(1).Find("Open").gameObject);
            Player.Step(2);
            Assert.Equal("2/4 | Jungle Trophy | <sprite=0> 75,000 | Gold Ring | Monkey Ball | x1 | Banana | x1 | Ninja | BACK",
                Texts(Windows + "trophy-window(Clone)/TrophyPage"));
            Player.Tap(Windows + "trophy-window(Clone)/TrophyPage/Back");
            Player.Tap(Trophies + "Close");
            Player.Run(1f);

            // The Speed Trophy consumes card 2, which the Jungle Trophy needs too.
            double start = Coins();
            CardManagerModel.DebugGiveSpecificCard(new List<int> { 0, 1, 2, 5 });
            // Cards 0, 1, 2 and 5 complete the Speed Trophy for 50,000.
            Assert.Equal(start + 50000, Coins());
            // The Jungle Trophy now holds 3: cards 3, 4 and 5, because card 2 went to the Speed
            // Trophy.
            Assert.Equal(3, CardManagerModel.GetTrophyProgress(CardManagerModel.AllTrophies[1]));
            Assert.False(CardManagerModel._justCompletedSeason);

            CardManagerModel.DebugGiveSpecificCard(new List<int> { 2 });
            // Card 2 completes the Jungle Trophy (75,000), which completes the season (200,000) in
            // the same call.
            Assert.Equal(start + 50000 + 75000 + 200000, Coins());
            Assert.True(CardManagerModel._justCompletedSeason);
            UiManager.instance.ShowTrophyCardGrantWindow();
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Grant + "Cards/Buttons/Continue") != null, 10f));
            Player.Tap(Grant + "Cards/Buttons/Continue");
            Player.Run(3f);
            Assert.Null(Player.Find(Grant + "Trophy/Trophies"));
            Player.Tap(Grant + "Trophy/Continue");
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Grant + "Season/Buttons/Continue") != null, 10f));
            Player.Run(1f);
            Assert.Equal("200,000", Player.Find(Grant + "Season/Prize/Amount/Text").GetComponent<TextBoxProxy>().text);
            Player.Tap(Grant + "Season/Buttons/Continue");
            Player.Run(1f);
            Assert.Null(Find(Grant));

            // Giving all six cards again completes nothing; the total stays at 325,000, which is
            // 50,000 + 75,000 + 200,000.
            CardManagerModel.DebugGiveSpecificCard(new List<int> { 0, 1, 2, 3, 4, 5 });
            Assert.Empty(CardManagerModel.LastTrophiesCompleted);
            Assert.Equal(start + 325000, Coins());
        }

        [Fact]
        public void LevelUpsGrantTheTutorialAndItsCardPackThenCardsEveryTenLevelsAndGrantsAreDistinct() { NewPlayer.Run(typeof(CardTests), nameof(Grants)); }

        static void Grants()
        {
            using GameServer.Server server = Lobby();
            // Level 2 grants nothing, and level 3 grants the tutorial cards, three distinct ones.
            CardManagerModel.CheckForLevelUpCards(2, false);
            Assert.Null(CardManagerModel.LastCardGrant);
            CardManagerModel.CheckForLevelUpCards(3, false);
            Assert.True(CardManagerModel.GotTutorialCards);
            Assert.Equal(3, CardManagerModel.LastCardGrant.Distinct().Count());

            // The tutorial pages, then the tutorial's cards as a card pack opened by a tap.
            const string Tutorial = Windows + "tutorial-window(Clone)/";
            UiManager.instance.ShowTrophyCardTutorialWindow();
            Player.Run(1f);
            // The " | X" close-button text is dropped, and three Next taps reach the last tutorial
            // page.
            Assert.Equal("Lose a spin or level up to win cards. | >", Texts(Tutorial.TrimEnd('/')).Replace(" | X", ""));
            Player.Tap(Tutorial + "Next");
            Player.Tap(Tutorial + "Next");
            Player.Tap(Tutorial + "Next");
            Assert.Equal("Complete the season's trophies for the grand prize. | <", Texts(Tutorial.TrimEnd('/')).Replace(" | X", ""));
            Player.Tap(Tutorial + "Close");
            // Closing the tutorial opens the grant window with the cards as an unopened pack.
            Assert.True(NewPlayer.RunUntil(() => Find(Grant + "Cards/CardPack") != null, 5f));
            Player.Run(1f);
            Assert.Equal("You received a card pack!", Find(Grant + "Cards/Message").GetComponent<TextBoxProxy>().text);
            Player.Tap(Grant + "Cards/CardPack");
            Assert.True(NewPlayer.RunUntil(() => Find(Grant + "Cards/Buttons/Continue") != null, 10f));
            Assert.Equal(3, Find(Grant + "Cards/Row").GetComponentsInChildren<CollectableCardPrefab>().Length);
            // The grant window chains pages behind Continue; the loop taps at most three times and
            // stops as soon as the window is gone.
            for (int i = 0; i < 3 && Find(Grant) != null; i++)
            {
                Player.Tap(Find(Grant).GetComponentsInChildren<WindowButton>().First(b => b.name == "Continue").gameObject);
                Player.Run(3f);
            }
            Assert.Null(Find(Grant));

            // The rare table holds four cards: a grant of six gives those four.
            CardManagerModel.GetRandomCards(6, "rare");
            // The rare table holds only cards 2 to 5, so a request for six returns those four.
            Assert.Equal(new[] { "2", "3", "4", "5" }, CardManagerModel.LastCardGrant.Select(c => c._number).OrderBy(n => n));

            CardManagerModel.CheckForLevelUpCards(14, false);
            // With true as the second argument, level 15 grants nothing; with false, it grants two
            // distinct cards and clears the tutorial flag.
            CardManagerModel.CheckForLevelUpCards(15, true);
            Assert.False(CardManagerModel.GotCardsFromLevelUp);
            CardManagerModel.CheckForLevelUpCards(15, false);
            Assert.True(CardManagerModel.GotCardsFromLevelUp);
            Assert.Equal(2, CardManagerModel.LastCardGrant.Distinct().Count());
            Assert.False(CardManagerModel.GotTutorialCards);

            // On a canvas scaled to half (the window's sizes in world units, as the cards' positions), the
            // default table's six cards end inside the row they started in.
            Find(Windows).transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            // The prefab itself is edited, so the window shown next is built with these sizes.
            TrophyCardGrantWindow prefab = Resources.Load<GameObject>(GameSettings.instance._footprint.trophyCardGrantWindow).GetComponent<TrophyCardGrantWindow>();
            prefab._cardWidth = 100f;
            prefab._cardSpacingX = 125f;
            CardManagerModel.GetRandomCards(6, "default");
            UiManager.instance.ShowTrophyCardGrantWindow();
            Assert.True(NewPlayer.RunUntil(() => Find(Grant + "Cards/Row") != null, 5f));
            Vector3[] row = new Vector3[4];
            ((RectTransform)Find(Grant + "Cards/Row").transform).GetWorldCorners(row);
            Assert.True(NewPlayer.RunUntil(() => Find(Grant + "Cards/Buttons/Continue") != null, 10f));
            CollectableCardPrefab[] cards = Find(Grant + "Cards/Row").GetComponentsInChildren<CollectableCardPrefab>();
            Assert.Equal(6, cards.Length);
            // Worked: a card 100 wide on a canvas scaled to 0.5 is 50 world units wide. row[0] is
            // the bottom-left corner and row[2] the top-right, so each card's centre must lie half
            // a card inside both edges; 49.9 allows for rounding.
            Assert.All(cards, c => Assert.InRange(c.transform.position.x, row[0].x + 49.9f, row[2].x - 49.9f));
        }
    }
}
