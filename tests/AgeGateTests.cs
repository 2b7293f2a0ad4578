/*
 * Drives the age gate by taps and checks what gets saved. ServerWithFlag copies the test data to a
 * fresh temp folder, turns one flag on in its tuning.json, starts a server on it and exports the
 * server's Url in GAME_SERVER_URL. A game booted after that shows the gate at first start. The
 * second test opens the gate from the lobby and checks the lock after a second under-age answer.
 * Each fact hands its static body to NewPlayer.Run by type and method name.
 */
using System;
using System.IO;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class AgeGateTests
    {
        /// <summary>
        /// Hierarchy path of the gate window; controls are found by appending child names such as
        /// Digits/3 or OK.
        /// </summary>
        const string Gate = "Cameras/Root/ui-manager(Clone)/Windows/age-gate(Clone)/";

        static string Text(string path) { return Player.Find(Gate + path).GetComponent<TextBoxProxy>().text; }

        /// <summary>A server over the example's data with the tuning turning the flag on; the game's setting points at it.</summary>
        internal static GameServer.Server ServerWithFlag(string flag, out string store)
        {
            string source = Path.Combine(AppContext.BaseDirectory, "data");
            // A GUID in N format gives every call its own data folder, and the store sits beside
            // it under the same name plus -store.
            string data = Path.Combine(Path.GetTempPath(), "game-test-data-" + Guid.NewGuid().ToString("N"));
            store = data + "-store";
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(data, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            JObject tuning = JObject.Parse(File.ReadAllText(Path.Combine(data, "tuning.json")));
            // The whole flags object is replaced, so the copied tuning ends up with this one flag
            // set and no others.
            tuning["flags"] = new JObject { [flag] = true };
            File.WriteAllText(Path.Combine(data, "tuning.json"), tuning.ToString());
            GameServer.Server server = new GameServer.Server(data, store).Start();
            // Set before the caller boots the game; the variable is process-wide, so it stays set
            // after this server is disposed.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
            return server;
        }

        [Fact]
        public void AFirstStartAsksTheAgeWhenTheTuningDoesAndSavesItWithTheGender() { NewPlayer.Run(typeof(AgeGateTests), nameof(FirstStart)); }

        static void FirstStart()
        {
            using GameServer.Server server = ServerWithFlag(AgeGateScreen.AGE_GATE_KEY, out string store);
            Host.Boot();
            Assert.True(NewPlayer.RunUntil(() => GameLoadingManager._allLoadingDone, 30f));
            Player.Run(0.5f);
            Assert.IsType<AgeGateScreen>(WindowManager.instance.GetCurrentWindow());
            // No Close child exists at first start, so the gate cannot be dismissed.
            Assert.Null(Player.Find(Gate + "Close"));

            // 00 is no age: OK refuses it.
            Player.Tap(Gate + "Digits/0");
            Player.Tap(Gate + "Digits/0");
            Player.Tap(Gate + "OK");
            Assert.Equal("Please enter your age.", Text("Error/Text"));
            Player.Tap(Gate + "Clear");
            foreach (string digit in new[] { "3", "4", "5" }) Player.Tap(Gate + "Digits/" + digit);
            // Three digits were tapped but only 34 shows: the field keeps two digits.
            Assert.Equal("34", Text("Age"));
            Player.Tap(Gate + "Female");
            Player.Tap(Gate + "OK");
            Player.Run(1f);

            Assert.False(WindowManager.instance.IsShowingWindow());
            Assert.Equal(34, DataPersister.instance._data.age);
            Assert.Equal("female", DataPersister.instance._data.gender);
            Assert.True(DataPersister.instance._log.seenAgeGateScreen);
            // The server writes its track log into the store folder, which is how the event and
            // the gender are checked.
            string track = File.ReadAllText(Path.Combine(store, "track.log"));
            Assert.Contains("\"age_gate\"", track);
            Assert.Contains("\"female\"", track);
        }

        [Fact]
        public void ASecondUnderAgeAnswerLocksTheGateUntilTheSetTime() { NewPlayer.Run(typeof(AgeGateTests), nameof(UnderAge)); }

        static void UnderAge()
        {
            using GameServer.Server server = NewPlayer.BootToLobby();
            // The example's tuning does not ask: nothing opens at start.
            Assert.False(WindowManager.instance.IsShowingWindow());
            LobbyTopBar.instance.ShowAgeScreen(true);
            Player.Run(0.5f);

            Player.Tap(Gate + "Digits/1");
            Player.Tap(Gate + "Digits/5");
            Player.Tap(Gate + "OK");
            // The first under-age answer is saved but does not mark the gate as seen.
            Assert.Equal(15, DataPersister.instance._data.age);
            Assert.False(DataPersister.instance._log.seenAgeGateScreen);
            Player.Tap(Gate + "Digits/1");
            Player.Tap(Gate + "Digits/6");
            Assert.Equal("16", Text("Age"));
            // Taken before the OK tap, so the lock time must fall within a minute either way of
            // now plus four hours.
            DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow(false);
            Player.Tap(Gate + "OK");
            Assert.InRange(DataPersister.instance._log.canSelectAgeAgainTime, now.AddHours(4).AddMinutes(-1), now.AddHours(4).AddMinutes(1));

            // Locked: digits are refused with the under-age message.
            Player.Tap(Gate + "Digits/4");
            Assert.Equal("16", Text("Age"));
            Assert.Equal("Sorry, you must be 18 or older to play.", Text("Error/Text"));

            // The set time passes: input is taken again.
            DataPersister.instance._log.canSelectAgeAgainTime = now.AddMinutes(-1);
            Player.Step(1);
            Player.Tap(Gate + "Digits/4");
            Assert.Equal("4", Text("Age"));
        }
    }
}
