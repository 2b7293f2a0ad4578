using System;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class ScreenTests
    {
        const string Machine = "Cameras/Root/slot-machine(Clone)/UI/";

        [Fact]
        public void BarsAndTheMachineFitA4To3ScreenAndStayAsBuiltOn16To9()
        {
            NewPlayer.Run(typeof(ScreenTests), nameof(Tablet));
            NewPlayer.Run(typeof(ScreenTests), nameof(Widescreen));
        }

        static void EnterSMB1(string screen)
        {
            Environment.SetEnvironmentVariable("GAME_SCREEN", screen);
            try { NewPlayer.BootToLobby(); }
            finally { Environment.SetEnvironmentVariable("GAME_SCREEN", null); }
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB1");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
        }

        static void Tablet()
        {
            EnterSMB1("1024x768");
            Assert.False(Brain._widescreen);
            Assert.Equal(0.85f, Player.Find("Cameras/Root/top-bar(Clone)").transform.localScale.x, 3);
            Assert.Equal(1440f, ((RectTransform)Player.Find("bottom-bar(Clone)").transform).sizeDelta.x, 0);
            Vector3 win = Player.Find(Machine + "Win").transform.localPosition;
            Assert.Equal(450f, win.x, 0);
            Assert.Equal(-420f, win.y, 0);
            RectTransform spin = (RectTransform)Player.Find(Machine + "Spin").transform;
            Assert.Equal(new Vector2(420f, -330f), spin.anchoredPosition);
            Assert.Equal(0.8f, spin.localScale.x);
            Assert.NotNull(Player.Find(Machine + "TabletFrame"));
            Assert.Null(Player.Find(Machine + "WideFrame"));
            float left = Player.Find(Machine + "BetDown").transform.position.x, right = Player.Find(Machine + "BetUp").transform.position.x;
            Assert.Equal((left + right) / 2f, Player.Find(Machine + "Bet").transform.position.x, 3);
        }

        static void Widescreen()
        {
            EnterSMB1("1920x1080");
            Assert.True(Brain._widescreen);
            Assert.Equal(1f, Player.Find("Cameras/Root/top-bar(Clone)").transform.localScale.x);
            Assert.Equal(1920f, ((RectTransform)Player.Find("bottom-bar(Clone)").transform).sizeDelta.x);
            Assert.Equal(new Vector3(600f, -400f, 0f), Player.Find(Machine + "Win").transform.localPosition);
            RectTransform spin = (RectTransform)Player.Find(Machine + "Spin").transform;
            Assert.Equal(new Vector2(800f, -450f), spin.anchoredPosition);
            Assert.Equal(1f, spin.localScale.x);
            Assert.NotNull(Player.Find(Machine + "WideFrame"));
            Assert.Null(Player.Find(Machine + "TabletFrame"));
        }
    }
}
