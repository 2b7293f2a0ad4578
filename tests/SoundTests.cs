/*
 * Checks sound inside the SMB2 machine by watching which AudioSource components under the
 * AudioPlayer object are playing a clip of a given name. EnterSMB2 scrolls the lobby to its end
 * before tapping SMB2's tile, then waits for the theme config. The tests cover ambient clip timing
 * and muting, a clip shared by several users, and the removal of the ambient handler from
 * MusicController's fade event when the player leaves the machine.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class SoundTests
    {
        static GameServer.Server EnterSMB2()
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            NewPlayer.ScrollLobbyToEnd();
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB2");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            return server;
        }

        static AudioSource[] Playing(string clip)
        {
            // Filtering on isPlaying leaves out sources that hold the clip but have stopped, so an
            // empty result means nothing with that name is audible.
            return Player.Find("AudioPlayer(Clone)").GetComponentsInChildren<AudioSource>().Where(s => s.clip.name == clip && s.isPlaying).ToArray();
        }

        [Fact]
        public void AmbientClipsPlayAtRandomIntervalsInTheirRangeAndGoQuietWithTheMusicOff() { NewPlayer.Run(typeof(SoundTests), nameof(Ambient)); }

        static void Ambient()
        {
            using GameServer.Server server = EnterSMB2();
            // The birds play on waking, then every 4 to 6 seconds.
            // A play starts when a bird clip plays from its beginning (a source may be used again).
            int plays = 0;
            float last = -1f;
            for (float t = 0f; t < 20f; t += Player.FrameTime)
            {
                Player.Step();
                AudioSource s = Playing("ambient-birds").FirstOrDefault();
                float time = s != null ? s.time : -1f;
                // A play is counted when a source appears after a frame with none (last is -1
                // then), or when its time drops, which happens when a source restarts the clip.
                if (s != null && (last < 0f || time < last)) plays++;
                last = time;
            }
            // Over 20 s, with a first play on waking and gaps of 4 to 6 s, plays land at 0, 4, 8,
            // 12 and 16 at the shortest gaps or at 0, 6, 12 and 18 at the longest, so 4 or 5 plays
            // are expected.
            Assert.InRange(plays, 4, 6);

            Player.Tap("Cameras/Root/top-bar(Clone)/Options");
            Player.Run(1f);
            // A clip that has just started, so it still plays while the music goes off.
            AudioSource source = null;
            // The 7 s limit is longer than the 6 s longest gap, so a fresh play is reached if the
            // interval rule holds.
            Assert.True(NewPlayer.RunUntil(() => (source = Playing("ambient-birds").FirstOrDefault(s => s.time < 1f)) != null, 7f));
            Assert.Equal(1f, source.volume);
            Player.Tap("Cameras/Root/ui-manager(Clone)/Windows/options-screen(Clone)/Tabs/Settings/Music");
            Assert.False(DataPersister.instance._data.music);
            Player.Step(2);
            // Two frames after the music switch, the volume is expected to have dropped to 0.001,
            // compared to three decimals.
            Assert.Equal(0.001f, source.volume, 3);
        }

        [Fact]
        public void ASharedClipPlaysOnceForAllItsUsersAndStopsWhenTheLastLetsGo() { NewPlayer.Run(typeof(SoundTests), nameof(Shared)); }

        static void Shared()
        {
            using GameServer.Server server = EnterSMB2();
            // The clip is 44100 x 30 samples at 44100 Hz, thirty seconds long, so it cannot end by
            // itself during the two seconds the test runs.
            SharedSoundClip shared = new SharedSoundClip { _sound = new FCSoundClip { _audioClip = AudioClip.Create("reel-hum", 44100 * 30, 1, 44100, false) } };
            shared.Play();
            shared.Play();
            Player.Step();
            // Two Play calls give one playing source, not two.
            Assert.Single(Playing("reel-hum"));
            shared.Stop();
            Player.Run(1f);
            Assert.Single(Playing("reel-hum"));
            shared.Stop();
            Player.Run(1f);
            Assert.Empty(Playing("reel-hum"));
        }

        [Fact]
        public void LeavingTheMachineTakesItsAmbienceOffTheMusicsFades() { NewPlayer.Run(typeof(SoundTests), nameof(AmbienceLeaves)); }

        static void AmbienceLeaves()
        {
            using GameServer.Server server = EnterSMB2();
            Player.Step(2);
            // OnFadeMusic is a private field read by reflection. Only invocation targets that are
            // CustomAmbientSounds are counted, so other listeners do not change the result.
            System.Func<int> listeners = () =>
            {
                System.Delegate fade = (System.Delegate)typeof(MusicController).GetField("OnFadeMusic", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(MusicController.instance);
                return fade == null ? 0 : fade.GetInvocationList().Count(d => d.Target is CustomAmbientSounds);
            };
            Assert.Equal(1, listeners());
            // When _visibleHud is false, one more Escape is sent before the one that is expected
            // to leave the machine.
            if (!DebugButtonsHandler._visibleHud) { Player.Key(KeyCode.Escape); Player.Step(2); }
            Player.Key(KeyCode.Escape);
            Player.Run(1f);
            Assert.False(UiManager.instance.InSlotMachine);
            Assert.Equal(0, listeners());
        }
    }
}
