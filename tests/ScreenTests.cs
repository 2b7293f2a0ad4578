/*
 * Checks screen-dependent layout and the off-screen cameras that show winning symbols, by booting
 * at a chosen resolution and entering the SMB1 machine. EnterSMB1 passes the resolution through
 * GAME_SCREEN only for the boot, then waits for the lobby, the tuning data and the theme. The
 * camera scenarios either call InitForTheme with a theme config built in code or win real spins.
 * They then read the camera list, the cell-to-camera map and the symbol copies returned by
 * GetAnimations. Back returns to the lobby from the machine and is shared by the layout and camera
 * scenarios.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class ScreenTests
    {
        const string Machine = "Cameras/Root/slot-machine(Clone)/UI/";

        [Fact]
        public void OnReelsOfUnevenHeightsACellBelowAShorterReelsWindowTakesThatReelsEdgeCamera() { NewPlayer.Run(typeof(ScreenTests), nameof(UnevenEdgeCamera)); }

        static void UnevenEdgeCamera()
        {
            using GameServer.Server server = EnterSMB1("1920x1080");
            OffScreenCameras offscreen = OffScreenCameras.instance;
            // Reels showing 3, 4 and 3 symbols: the first reel's cameras are 0-2.
            SlotMachineThemeConfig config = new GameObject("Uneven").AddComponent<SlotMachineThemeConfig>();
            config._reelsConfig = config.gameObject.AddComponent<ReelsConfig>();
            config._reelsConfig._NumReels = 3;
            config._reelsConfig._Reels = new[] { new ReelsConfig.Reel(), new ReelsConfig.Reel { _numSymbolsVisible = 4 }, new ReelsConfig.Reel() };
            // InitForTheme rebuilds the cameras and the cell map for this config while the SMB1
            // reels stay in view, so GetSymbols(0, true) still returns the machine's own symbols,
            // including visible id 3.
            offscreen.InitForTheme(config);
            ReelSymbol[] reel = ReelManagerView.instance.GetSymbols(0, true);
            ReelSymbol top = reel.Single(s => s._SymbolVisibleId == 0), below = reel.Single(s => s._SymbolVisibleId == 3);
            offscreen.PlayAnimation(top, OffScreenCameras.AnimationSource.Normal, new PaylineController.PaylineAnimationState());
            offscreen.PlayAnimation(below, OffScreenCameras.AnimationSource.Normal, new PaylineController.PaylineAnimationState());
            // The symbol at visible id 3 lies below reel 0's three-cell window. It takes camera 2,
            // the reel's bottom edge camera, and not camera 3, which belongs to the next reel.
            Assert.Same(top, offscreen._cameras[0]._reelSymbol);
            Assert.Same(below, offscreen._cameras[2]._reelSymbol);
        }

        [Fact]
        public void BarsAndTheMachineFitA4To3ScreenAndStayAsBuiltOn16To9()
        {
            NewPlayer.Run(typeof(ScreenTests), nameof(Tablet));
            NewPlayer.Run(typeof(ScreenTests), nameof(Widescreen));
        }

        static GameServer.Server EnterSMB1(string screen)
        {
            // The variable is cleared in finally so that it never carries into later boots, even
            // when BootToLobby throws.
            Environment.SetEnvironmentVariable("GAME_SCREEN", screen);
            GameServer.Server server;
            try { server = NewPlayer.BootToLobby(); }
            finally { Environment.SetEnvironmentVariable("GAME_SCREEN", null); }
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB1");
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            return server;
        }

        static void Tablet()
        {
            using GameServer.Server server = EnterSMB1("1024x768");
            // At 1024x768, a 4:3 screen, the game is not in widescreen mode, and the bars, the Win
            // label and the Spin button are scaled and moved to fit.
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
            // The Bet label must sit midway between BetDown and BetUp. For example, buttons at x
            // 100 and 300 put it at 200.
            float left = Player.Find(Machine + "BetDown").transform.position.x, right = Player.Find(Machine + "BetUp").transform.position.x;
            Assert.Equal((left + right) / 2f, Player.Find(Machine + "Bet").transform.position.x, 3);

            // The theme's cameras: zoomed out, the reels' cameras and the off-screen offset moved down-left, wider 3D view.
            CameraLocator cameras = CameraLocator.instance;
            Assert.Equal(0.84f, cameras._zoomFactor, 3);
            Assert.Equal(0.84f, cameras._reelsOverlay.ZoomFactor, 3);
            Assert.Equal(new Vector3(512f - 33f, 384f - 43f, 0f), cameras._reels.transform.localPosition);
            Assert.Equal(new Vector3(512f - 33f, 384f - 43f, 0f), OffScreenCameras.instance._camOffset);
            Assert.Equal(40f, Camera3DController.instance._3DSceneAbove.fieldOfView, 3);
            Assert.Equal(0.76f, Camera3DController.instance._3DAspectRatioAdjustment[0].localPosition.y, 3);

            // Back in the lobby the machine's cameras are as before the theme; entering again fits them from there.
            Back();
            // Leaving the machine restores zoom 1 and the 512, 384 positions, the same values
            // Widescreen checks at 1920x1080.
            Assert.Equal(1f, cameras._zoomFactor);
            Assert.Equal(new Vector3(512f, 384f, 0f), cameras._reels.transform.localPosition);
            Assert.Equal(new Vector3(512f, 384f, 0f), OffScreenCameras.instance._camOffset);
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby(), 5f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB1");
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.InSlotMachine && Camera3DController.instance != null, 5f));
            // The zoom is 0.84 again and not 0.84 × 0.84 ≈ 0.71, so the fit starts from the
            // restored values instead of stacking on the last fit.
            Assert.Equal(0.84f, cameras._zoomFactor, 3);
            Assert.Equal(new Vector3(512f - 33f, 384f - 43f, 0f), OffScreenCameras.instance._camOffset);
        }

        static void Widescreen()
        {
            using GameServer.Server server = EnterSMB1("1920x1080");
            // At 1920x1080 the layout keeps its built values: unit scales, the full 1920 bar
            // width, and the default camera zoom and offset.
            Assert.True(Brain._widescreen);
            Assert.Equal(1f, Player.Find("Cameras/Root/top-bar(Clone)").transform.localScale.x);
            Assert.Equal(1920f, ((RectTransform)Player.Find("bottom-bar(Clone)").transform).sizeDelta.x);
            Assert.Equal(new Vector3(600f, -400f, 0f), Player.Find(Machine + "Win").transform.localPosition);
            RectTransform spin = (RectTransform)Player.Find(Machine + "Spin").transform;
            Assert.Equal(new Vector2(800f, -450f), spin.anchoredPosition);
            Assert.Equal(1f, spin.localScale.x);
            Assert.NotNull(Player.Find(Machine + "WideFrame"));
            Assert.Null(Player.Find(Machine + "TabletFrame"));
            Assert.Equal(1f, CameraLocator.instance._zoomFactor);
            Assert.Equal(new Vector3(512f, 384f, 0f), OffScreenCameras.instance._camOffset);
            Assert.Equal(32f, Camera3DController.instance._3DSceneBelow.fieldOfView);
            // The camera above aims at the reels' focus.
            Transform above = Camera3DController.instance._3DSceneAbove.transform;
            Vector3 aim = Player.Find("Cameras/Root/slot-machine(Clone)/Theme/theme-smb1(Clone)/Focus").transform.position - above.position;
            // Rotating the unit forward vector keeps its length at 1, so the dot product divided
            // by the aim's length is the cosine of the angle between them. Matching 1 to three
            // decimals needs a cosine of at least 0.9995, which means an angle within about 1.8
            // degrees.
            Vector3 forward = above.rotation * new Vector3(0f, 0f, 1f);
            Assert.Equal(1f, (forward.x * aim.x + forward.y * aim.y + forward.z * aim.z) / aim.magnitude, 3);
        }

        static void Back()
        {
            // When _visibleHud is false, an extra Escape and two frames are sent first. The
            // following Escape and a one-second run must then leave the machine.
            if (!DebugButtonsHandler._visibleHud) { Player.Key(KeyCode.Escape); Player.Step(2); }
            Player.Key(KeyCode.Escape);
            Player.Run(1f);
            Assert.False(UiManager.instance.InSlotMachine);
        }

        [Fact]
        public void AWinPlacesAnOffScreenCameraOverEachWinningSymbolsCopyAndTheNextSpinPutsThemAway() { NewPlayer.Run(typeof(ScreenTests), nameof(WinCameras)); }

        /// <summary>The symbol's copy is seen through its camera where the symbol itself is seen through the reels' camera.</summary>
        static void AssertFramed(ReelSymbol symbol)
        {
            OffScreenCameras offscreen = OffScreenCameras.instance;
            // The camera is looked up by the symbol's reel and visible position, and it must be
            // active and bound to this very symbol.
            OffScreenCameras.CameraEntry camera = offscreen._cameras[offscreen._symbolPositionToCameraId[symbol._ReelId, symbol._SymbolVisibleId]];
            Assert.True(camera._camera.gameObject.activeInHierarchy);
            Assert.Same(symbol, camera._reelSymbol);
            // Single proves there is one copy per symbol value, shared by every symbol with that
            // value.
            OffScreenCameras.SymbolEntry copy = offscreen.GetAnimations().Single(e => e._symbolValue == symbol._SymbolValue);
            Assert.True(copy._animation.gameObject.activeInHierarchy);
            // The copy's offset from its camera must equal the symbol's offset from the reels'
            // camera in x and y, so both images line up. The copy sits 1750 units along z from its
            // camera.
            Vector3 seen = copy._animation.transform.position - camera._t.position, onReels = symbol._SymbolRoot.position - CameraLocator.instance._reels.transform.position;
            Assert.Equal(onReels.x, seen.x, 2);
            Assert.Equal(onReels.y, seen.y, 2);
            Assert.Equal(1750f, seen.z, 2);
            // Camera depth is 3.5 plus 0.01 per symbol id, so symbol id 7 gives 3.57 and each
            // symbol's camera draws in its own order.
            Assert.Equal(3.5f + 0.01f * symbol._SymbolId, camera._unityCamera.depth, 3);
        }

        static void WinCameras()
        {
            using GameServer.Server server = EnterSMB1("1920x1080");
            // Seed 51 gives a spin with more than one winning payline, which the count check below
            // needs.
            Brain.instance._rnd = new UnityRandom(51);
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            List<PaylineResult> wins = SlotMachine.instance._model._currentPaylineResults;
            Assert.True(wins.Count > 1);
            // Runs for the show time of every payline before the cameras are checked.
            Player.Run(PaylineController.instance._paylineShowTime * wins.Count);

            // Each payline lists _count cells by reel and visible position. Distinct counts a
            // symbol on several lines once, so a symbol on two winning lines gets one camera.
            List<ReelSymbol> winning = wins.SelectMany(w => Enumerable.Range(0, w._count).Select(i => ReelManagerView.instance.GetSymbols(w._reelPositions[i])[w._symbolPositions[i]])).Distinct().ToList();
            foreach (ReelSymbol symbol in winning) AssertFramed(symbol);
            // There must be one camera per distinct winning symbol and no spare ones.
            Assert.Equal(winning.Count, OffScreenCameras.instance._camerasRoot.GetComponentsInChildren<Camera>().Length);
            // One copy per symbol, reused; it plays its animation in place of the still frame, framed in the theme's color but for scatters.
            Assert.Equal(winning.Select(s => s._SymbolValue).Distinct().Count(), OffScreenCameras.instance.GetAnimations().Count);
            foreach (OffScreenCameras.SymbolEntry copy in OffScreenCameras.instance.GetAnimations())
            {
                Assert.False(copy._animation._staticAnimationSR.gameObject.activeSelf);
                Assert.Equal(copy._symbolValue != SymbolValue.Hi_Scatter, copy._frameAnimation != null);
                if (copy._frameAnimation != null) Assert.Equal(new Color(1f, 0.8f, 0f), copy._frameAnimation.GetComponent<SpriteRenderer>().color);
            }

            // The reels holder moves: the cameras follow their symbols.
            SlotMachine.instance._reelsHolder.position += new Vector3(30f, -20f, 0f);
            Player.Step(2);
            foreach (ReelSymbol symbol in winning) AssertFramed(symbol);

            // The next spin must remove every camera and hide every copy, while the copies
            // themselves are kept.
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.True(SlotMachine.instance._isSpinning);
            Assert.Empty(OffScreenCameras.instance._camerasRoot.GetComponentsInChildren<Camera>());
            Assert.All(OffScreenCameras.instance.GetAnimations(), e => Assert.False(e._animation.gameObject.activeSelf));

            // Leaving the machine takes the copies and cameras away.
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            Back();
            Assert.Empty(OffScreenCameras.instance.GetAnimations());
            Assert.Equal(0, OffScreenCameras.instance._camerasRoot.childCount);
        }
            [Fact]
        public void ACopyRestartsOnTheFirstRoundOnlyUnlessItRewindsEachAndCellsOutOfViewShareTheEdgeCamera() { NewPlayer.Run(typeof(ScreenTests), nameof(PulsesAndCameraMap)); }

        static void PulsesAndCameraMap()
        {
            using GameServer.Server server = EnterSMB1("1920x1080");
            OffScreenCameras offscreen = OffScreenCameras.instance;
            // Index 0 of reel 1's extended symbols is the one above the window, with visible id
            // -1. It shares camera [1, 0], the top cell's camera.
            ReelSymbol above = ReelManagerView.instance.GetSymbols(1, true)[0];
            Assert.Equal(-1, above._SymbolVisibleId);
            offscreen.PlayAnimation(above, OffScreenCameras.AnimationSource.Normal, new PaylineController.PaylineAnimationState());
            Assert.Same(above, offscreen._cameras[offscreen._symbolPositionToCameraId[1, 0]]._reelSymbol);

            SymbolAnimation copy = offscreen.GetAnimations().Single()._animation;
            Spine.TrackEntry track = copy.GetComponentInChildren<SkeletonAnimation>().state.GetCurrent(0);
            // Lets half a second of the animation play, replays the symbol with the given pulse
            // number, and returns the track time to show whether the animation restarted.
            Func<int, float> pulse = n =>
            {
                Player.Run(0.5f);
                offscreen.PlayAnimation(above, OffScreenCameras.AnimationSource.Normal, new PaylineController.PaylineAnimationState { _pulseNumber = n });
                return track.TrackTime;
            };
            // Pulse 1 carries on, so at least 0.5 seconds have run. Pulse 0 restarts at 0, and
            // once _rewindOnEachPulse is set, pulse 1 restarts too.
            Assert.True(pulse(1) >= 0.5f);
            Assert.Equal(0f, pulse(0));
            copy._rewindOnEachPulse = true;
            Assert.Equal(0f, pulse(1));
            // All three replays reused the single copy.
            Assert.Single(offscreen.GetAnimations());

            // Reels showing 3, 4 and 3 symbols: cameras 0-2, 3-6 and 7-9, one per cell in view.
            SlotMachineThemeConfig config = new GameObject("Uneven").AddComponent<SlotMachineThemeConfig>();
            config._reelsConfig = config.gameObject.AddComponent<ReelsConfig>();
            config._reelsConfig._NumReels = 3;
            config._reelsConfig._Reels = new[] { new ReelsConfig.Reel(), new ReelsConfig.Reel { _numSymbolsVisible = 4 }, new ReelsConfig.Reel() };
            offscreen.InitForTheme(config);
            // Ten cameras cover 3 + 4 + 3 cells. The checked entries are the first and last cells
            // of reel 1 and the first cell of reel 2, the boundaries where a miscount would show.
            Assert.Equal(10, offscreen._cameras.Length);
            Assert.Equal(new[] { 3, 6, 7 }, new[] { offscreen._symbolPositionToCameraId[1, 0], offscreen._symbolPositionToCameraId[1, 3], offscreen._symbolPositionToCameraId[2, 0] });
        }

        [Fact]
        public void APhoneWiderThan16To9KeepsTheWidescreenLayout() { NewPlayer.Run(typeof(ScreenTests), nameof(WiderPhone)); }

        static void WiderPhone()
        {
            using GameServer.Server server = EnterSMB1("2160x1080");
            // 2160x1080 is wider than 16:9 (2:1 against about 1.78:1), yet it gets the same values
            // as 1920x1080.
            Assert.Equal(1f, Player.Find("Cameras/Root/top-bar(Clone)").transform.localScale.x);
            Assert.Equal(1920f, ((RectTransform)Player.Find("bottom-bar(Clone)").transform).sizeDelta.x);
            Assert.Equal(new Vector3(600f, -400f, 0f), Player.Find(Machine + "Win").transform.localPosition);
        }

        [Fact]
        public void TheFovBlendSkipsAnUnassignedCameraAndAChainedCameraTransitionCompletes() { NewPlayer.Run(typeof(ScreenTests), nameof(FovAndTransitions)); }

        static void FovAndTransitions()
        {
            using GameServer.Server server = EnterSMB1("1920x1080");
            Camera3DController rig = Camera3DController.instance;
            // With _3DSceneMid unassigned, one frame of the field-of-view blend at _Fov 1 must
            // still set the other three cameras to 60 degrees.
            rig._3DSceneMid = null;
            rig._Fov = 1f;
            Player.Step();
            Assert.Equal(new[] { 60f, 60f, 60f }, new[] { rig._3DSceneAbove, rig._3DSceneBelow, rig._3DSceneAboveEverything }.Select(c => c.fieldOfView));

            // A transition's completion that starts the next one: the next one's completion runs at its own end.
            CameraAnimator animator = rig.GetComponent<CameraAnimator>();
            bool done = false;
            // ZoomIn's completion callback starts ZoomOut. The first CameraTransitionComplete ends
            // only ZoomIn, and done turns true only at the second.
            animator.Animate("ZoomIn", () => animator.Animate("ZoomOut", () => done = true));
            animator.CameraTransitionComplete();
            Assert.False(done);
            animator.CameraTransitionComplete();
            Assert.True(done);
        }
}
}
