/*
 * Drives the Shinobi machine through spins supplied by the local game server, and feeds hand-built
 * spin blobs straight to ServerSpinsManager. EnterShinobi boots to the lobby, waits for tuning
 * data, opens the machine and returns the server, which each test disposes through its using
 * declaration. Spin measures one spin's payout from the change in credits. Blob encodes spins in
 * the server's layout, so the loader's checksum check and record skipping can be tested without
 * the server.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class ServerSpinsTests
    {
        const string Machine = "Cameras/Root/slot-machine(Clone)/UI/";

        /// <summary>
        /// A spins blob as the server sends it: per spin the flags byte (paid, record count), the 5
        /// reel stops, the win ratio times 100, free spins, ftue/minigames, the records; then the
        /// 8-byte checksum (the hash taken with 0..7 in its place).
        /// </summary>
        static byte[] Blob(params (byte[] stops, ushort ratio, byte[] records)[] spins)
        {
            MemoryStream ms = new MemoryStream();
            foreach (var s in spins)
            {
                // The high bit is always set, so every built spin is paid. The low bit is set
                // whenever any record bytes follow, however many there are.
                ms.WriteByte((byte)(0x80 | (s.records.Length > 0 ? 1 : 0)));
                ms.Write(s.stops);
                // BitConverter writes the ratio in the machine's byte order. The tests pass 150
                // and 25, which read back as 1.5 and 0.25.
                ms.Write(System.BitConverter.GetBytes(s.ratio));
                // These two zero bytes are the free spins and ftue/minigames fields, so no built
                // spin awards either.
                ms.WriteByte(0);
                ms.WriteByte(0);
                ms.Write(s.records);
            }
            ms.Write(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7 });
            byte[] b = ms.ToArray();
            // The hash covers the whole buffer with 0..7 as the last eight bytes, then its first
            // eight bytes overwrite them, so a reader must put 0..7 back before rehashing to
            // compare. Two spins without records make 2 x 10 + 8 = 28 bytes.
            System.Array.Copy(SHA256.HashData(b), 0, b, b.Length - 8, 8);
            return b;
        }

        static GameServer.Server EnterShinobi()
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/Shinobi");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            return server;
        }

        static double Spin()
        {
            double before = Brain.instance._credits.GetCredits();
            Player.Tap(Machine + "Spin");
            Player.Step(2);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            // The bet leaves the balance when the spin starts, so adding it back gives the payout:
            // with a bet of 100 and a payout of 200 the balance rises by 100, and 100 + 100 = 200.
            return Brain.instance._credits.GetCredits() - before + SlotMachine.instance._model._lastBetAmount;
        }

        [Fact]
        public void ShinobiSpinsStopOnTheServerBoardsInOrderPayTheirRatioAndAskForMore() { NewPlayer.Run(typeof(ServerSpinsTests), nameof(Play)); }

        static void Play()
        {
            using GameServer.Server server = EnterShinobi();
            Assert.True(ServerSpinsManager.HasSpinsForTheme);
            SymbolCollectionManagerModel board = SlotMachine.instance._model._symbolCollectionManagerModel;
            // Each entry is the five reel stops that the server's spins carry for this theme, in
            // the order they must be played.
            int[][] stops = { new[] { 0, 0, 0, 0, 0 }, new[] { 3, 7, 2, 5, 9 }, new[] { 10, 1, 14, 2, 6 }, new[] { 5, 12, 8, 16, 0 } };
            double[] ratios = { 0, 2, 2, 0 };
            // The second spin names the spin doctor's sequence; the others pick as usual.
            string[] sequences = { "normal", "tease", "normal", "normal" };
            for (int i = 0; i < 4; i++)
            {
                double won = Spin();
                Assert.Equal(stops[i], board._lastFinalBoardPositions);
                // Spin returns the coins won, so a ratio of 2 means twice the last bet and 0 means
                // the spin paid nothing.
                Assert.Equal(ratios[i] * SlotMachine.instance._model._lastBetAmount, won);
                // _currentSequence is private, so it is read by reflection, and renaming that
                // field breaks this line at run time rather than at compile time.
                Assert.Equal(sequences[i], ((ReelSpinSequence)typeof(ReelSpinManager).GetField("_currentSequence", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ReelSpinManager.instance))._statsName);
            }
            Assert.False(Brain._trackEverySpin);
            Assert.False(ServerSpinsManager.HasSpinsForTheme);

            // Out of spins, the next save (30 s apart) asks the server for more; they then play from the top.
            Player.Run(30f);
            Spin();
            Assert.True(NewPlayer.RunUntil(() => ServerSpinsManager.HasSpinsForTheme, 10f));
            Spin();
            // The refilled spins start again at the first stop set, 0 0 0 0 0.
            Assert.Equal(stops[0], board._lastFinalBoardPositions);
        }

        [Fact]
        public void ABlobWithAWrongChecksumIsRefusedAndAnUnknownRecordKeepsTheStride() { NewPlayer.Run(typeof(ServerSpinsTests), nameof(Blobs)); }

        static void Blobs()
        {
            using GameServer.Server server = EnterShinobi();
            PersistedData pd = DataPersister.instance._data;
            SlotMachineThemeConfig theme = SlotMachine.instance._themeConfig;
            var a = (new byte[] { 1, 2, 3, 4, 5 }, (ushort)150, new byte[0]);
            var b = (new byte[] { 6, 7, 8, 9, 10 }, (ushort)0, new byte[] { 0x7E });
            var c = (new byte[] { 11, 12, 13, 14, 15 }, (ushort)25, new byte[0]);

            byte[] bad = Blob(a, c);
            // Byte 0 is the flags, so byte 3 is the third reel stop of the first spin. Changing it
            // after Blob hashed the buffer makes the checksum mismatch, and the whole blob is
            // refused.
            bad[3] ^= 1;
            ServerSpinsManager.LoadNextSpinsFile(pd, theme, bad);
            Assert.False(ServerSpinsManager.HasSpinsForTheme);

            ServerSpinsManager.LoadNextSpinsFile(pd, theme, Blob(a, b, c));
            // The 0x7E record is one the loader does not know, yet it must step over it to reach
            // c. Three spins, with c at index 2, show that the stride was kept.
            Assert.Equal(3, ServerSpinsManager.AvailableSpinsAmount);
            Assert.Equal(c.Item1, ServerSpinsManager.GetSpinAtIndex(2)._reelIndexes);
            // c's ratio of 25 hundredths reads back as 0.25.
            Assert.Equal(0.25, ServerSpinsManager.GetSpinAtIndex(2).GetRoundedWinRatio());
        }
    }
}
