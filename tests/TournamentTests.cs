/*
 * Drives a booted game through its tournament flow and checks the numbers it shows against the
 * tournament data manager. Each Fact hands a static scenario to NewPlayer.Run. Each scenario boots
 * to the lobby with a GameServer that is disposed at its end, waits on polled conditions with time
 * limits, and taps UI objects by their hierarchy paths. One scenario spins a tournament theme and
 * follows the points from the spin summary to the stored score, the leaderboard fetched at pause,
 * and the tournament window. The other rewrites tournament times and unlock levels, watches the
 * bottom bar page between its messages, and checks that a locked theme scores nothing.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class TournamentTests
    {
        /// <summary>
        /// Reads the text of the TextBoxProxy found at a hierarchy path, so labels can be compared
        /// with expected strings.
        /// </summary>
        static string Text(string path) { return Player.Find(path).GetComponent<TextBoxProxy>().text; }

        [Fact]
        public void SpinsInATournamentThemeScorePointsThatThePauseAndTheLeaderboardShow() { NewPlayer.Run(typeof(TournamentTests), nameof(PlayATournament)); }

        static void PlayATournament()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            // Waits up to 10 s for tournament data and a lobby that can be left; Assert.True turns
            // a timeout into a failure instead of a silent pass.
            Assert.True(NewPlayer.RunUntil(() => TournamentDataManager._dataLoaded && UiManager.instance.CanLeaveLobby(), 10f));
            // Five more seconds of game time let the top bar's badge fill in its prize pool text.
            Player.Run(5f);
            Assert.Equal("5,000,000", Text("Cameras/Root/top-bar(Clone)/tournament-lobby-badge(Clone)/Root/PrizePool/Text"));

            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/Sonic");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            // The two steps after the theme config appears come before the random source is
            // replaced, so the spins below use the seeded generator.
            Player.Step(2);
            // A fixed seed makes both spins give the same results on every run, so the summed
            // points can be checked exactly.
            Brain.instance._rnd = new UnityRandom(51);
            double points = 0;
            for (int spin = 0; spin < 2; spin++)
            {
                Player.Key(KeyCode.Space);
                Player.Step(2);
                Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
                // Points are summed from each spin's summary, read only after the machine has left
                // both the spinning and the end-of-spin states.
                points += SlotMachine.instance._lastSpinResultSummary._tournamentPoints;
            }
            Assert.True(points > 0);
            // Single throws unless exactly one tournament has this key, so a missing or duplicated
            // tournament fails here.
            Tournament sprint = TournamentDataManager.instance._tournaments.Single(t => t.key == "sonic-sprint");
            Assert.Equal(points, TournamentDataManager.instance.GetScore(sprint));

            Player.Pause();
            // The leaderboard stays null until it arrives after the pause; with this one player it
            // holds a single row whose s is the score.
            Assert.True(NewPlayer.RunUntil(() => TournamentDataManager.instance._leaderboard != null, 5f));
            Assert.Equal(points, TournamentDataManager.instance._leaderboard.Single().s);
            Player.Resume();

            Player.Tap("bottom-bar(Clone)/Tournaments/Root/Open");
            Player.Run(1f);
            const string Window = "Cameras/Root/ui-manager(Clone)/Windows/tournament-lobby-window(Clone)/";
            Assert.Equal("Sonic Sprint", Text(Window + "Title"));
            // The row shows the score with group separators, as N0 formats it.
            Assert.Equal(points.ToString("N0"), Text(Window + "Leaderboard/Rank1/Points"));
            Assert.Equal(TournamentDataManagerModel.GetGuestName(DataPersister.instance._data.guid), Text(Window + "Leaderboard/Rank1/Name"));

            // Filled again with a guest after a Facebook player, the row no longer shows the player's photo.
            TournamentLeaderboardRow row = Player.Find(Window + "Leaderboard/Rank1").GetComponent<TournamentLeaderboardRow>();
            // The photo is in the run's picture cache, so no request leaves the machine.
            ((System.Collections.Generic.Dictionary<string, Texture2D>)typeof(FCQuadSpriteDownload).GetField("_memoryCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                [SocialNetworkFacebook.GetFacebookPicFilename("1001", false)] = new Texture2D(2, 2);
            // A row filled with an f value shows a FacebookPicture object, whose picture comes
            // from the cache entry set above.
            row.Fill(new LeaderboardRank { r = 0, s = 900, n = "Ann", f = "1001" });
            Assert.NotNull(Player.Find(Window + "Leaderboard/Rank1/FacebookPicture"));
            // Refilling the same row instance with a guest entry (g set, no f) checks that Fill
            // removes what the earlier fill added instead of only adding to it.
            row.Fill(new LeaderboardRank { r = 0, s = points, g = DataPersister.instance._data.guid });
            Assert.Null(Player.Find(Window + "Leaderboard/Rank1/FacebookPicture"));
        }
    

        [Fact]
        public void TheBarPagesTheUnlockLevelOrANewTournamentAndALockedTournamentScoresNothing() { NewPlayer.Run(typeof(TournamentTests), nameof(Pages)); }

        /// <summary>
        /// Pages the bottom bar through three states: the prize message, the starting message once
        /// a tournament's start moves to a minute ago, and the locked page once the unlock level is
        /// raised; then a spin while locked must earn no points.
        /// </summary>
        static void Pages()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => TournamentDataManager._dataLoaded && UiManager.instance.CanLeaveLobby(), 10f));
            const string Bar = "bottom-bar(Clone)/Tournaments/Root/";
            Player.Run(3f);
            Assert.Equal("5,000,000!", Text(Bar + "Message/Text"));

            Tournament[] tournaments = TournamentDataManager.instance._tournaments;
            // Times come from the server clock, so a start one minute back and an end a week ahead
            // place now inside the first tournament.
            DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow();
            tournaments[0].startTime = now.AddMinutes(-1);
            tournaments[0].endTime = now.AddDays(7);
            // The bar switches pages at most every 5 s of the clock, not of game time.
            System.Threading.Thread.Sleep(5000);
            Player.Run(3f);
            Assert.Equal("STARTING NOW!", Text(Bar + "Message/Text"));

            // Raising every tournament's unlockLevel to 3 makes the bar show its locked page.
            foreach (Tournament t in tournaments) t.unlockLevel = 3;
            System.Threading.Thread.Sleep(5000);
            Player.Run(3f);
            Assert.Equal("Unlock at Level 3", Text(Bar + "Locked/Text"));
            // JoinRoot, the bar's join part, must be gone while the tournaments are locked.
            Assert.False(Player.Find(Bar + "JoinRoot") != null);

            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/Sonic");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            // A fixed seed keeps the spin's outcome the same from run to run.
            Brain.instance._rnd = new UnityRandom(1);
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            // While locked, the spin summary carries zero points and the second tournament's score
            // stays at zero.
            Assert.Equal(0d, SlotMachine.instance._lastSpinResultSummary._tournamentPoints);
            Assert.Equal(0d, TournamentDataManager.instance.GetScore(tournaments[1]));
        }
    }
}
