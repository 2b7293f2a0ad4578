using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class WinTests
    {
        const string Theme = "Cameras/Root/slot-machine(Clone)/Theme/theme-smb2(Clone)/";
        const string Banner = Theme + "BigWinSkin/Banner/";

        static GameServer.Server Enter(string theme = "SMB2", int level = 1)
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            if (level > 1)
            {
                DataPersister.instance._data.xpLevel = level;
                QuestManager.instance.StartQuestForLevel();
            }
            NewPlayer.ScrollLobbyToEnd();
            GameSettings.instance._allThemesUnlocked = true;
            Player.Find("Canvas/tiled-lobby(Clone)/Scroll/Tiles/" + theme).GetComponent<UITileNew>().ResetLockedStatus();
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/" + theme);
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            return server;
        }

        /// <summary>Spins on the seed and runs until the big win banner is up.</summary>
        static BigWinText SpinToBanner(int seed)
        {
            Brain.instance._rnd = new UnityRandom(seed);
            Player.Key(KeyCode.Space);
            BigWinText bigWin = Core.Get<BigWinText>();
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Banner + "Title") != null, 6f));
            return bigWin;
        }

        static string Shown(string path) { return Player.Find(path).GetComponent<TextBoxProxy>().text; }

        [Fact]
        public void FiveOfAKindAndBigWinsShowTheirBannerCountUpAndATapSkips() { NewPlayer.Run(typeof(WinTests), nameof(Banners)); }

        static void Banners()
        {
            using GameServer.Server server = Enter();
            SlotMachineModel model = SlotMachine.instance._model;

            // Seed 1: a five Mid4 line and three Mid4 on the others, 17.5 bets, under SMB2's big win (20 bets).
            BigWinText bigWin = SpinToBanner(1);
            Assert.True(model._got5OAK && !model._gotBigWin);
            Assert.Equal("FIVE OF A KIND", Shown(Banner + "Title"));
            Assert.Contains(Player.Find("AudioPlayer(Clone)").GetComponentsInChildren<AudioSource>(), s => s.clip.name == "five-of-a-kind-tune");
            Player.Run(0.5f);
            double shown = double.Parse(Shown(Banner + "CountUp/Text"), System.Globalization.NumberStyles.Number);
            Assert.InRange(shown, 1, 1749);
            Assert.True(bigWin._isBlockingFlow && SlotMachine.instance.IsSpinningOrEndOfSpin);
            Assert.True(SpewManager.instance.Shown());

            // A tap skips the count-up to the win; the banner holds, then goes and the spin ends.
            Assert.True(Player.Tap("big-texts(Clone)/TapArea"));
            Player.Step(2);
            Assert.True(bigWin._interrupted);
            Assert.Equal("1,750", Shown(Banner + "CountUp/Text"));
            Assert.True(bigWin._isBlockingFlow);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            Assert.Null(Player.Find(Banner + "Title"));
            Assert.Equal("1,750", Shown(Theme + "Winnings/Text"));

            // Seed 5: 27 bets, a mega win by the game's tiers, with the mega win tune.
            SpinToBanner(5);
            Assert.True(model._gotBigWin);
            Assert.Equal("MEGA WIN", Shown(Banner + "Title"));
            Assert.Contains(Player.Find("AudioPlayer(Clone)").GetComponentsInChildren<AudioSource>(), s => s.clip.name == "mega-win-tune");
            // Untapped, it counts up in the tier's time, holds and goes by itself.
            Player.Run(7f);
            Assert.Equal("2,700", Shown(Banner + "CountUp/Text"));
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 12f));
            Assert.False(bigWin._interrupted);
        }

        [Fact]
        public void ASmallWinFloatsItsPayoutAndAnExclamationThatTheNextSpinClears() { NewPlayer.Run(typeof(WinTests), nameof(SmallWin)); }

        static void SmallWin()
        {
            using GameServer.Server server = Enter();
            Brain.instance._rnd = new UnityRandom(3);
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
            Assert.Equal("950", Shown(Theme + "Winnings/Text"));
            Assert.Null(Player.Find(Banner + "Title"));
            GameObject exclamation = Player.RootObjects.Single(g => g.name.StartsWith("exclamation-"));
            Assert.InRange(exclamation.transform.position.y, 100f, 700f);
            // Its voice is one of the voice pack's small-win exclamations (J25).
            AudioVoPack vo = AudioPlayer.instance._globalVo;
            Assert.Contains(Player.Find("AudioPlayer(Clone)").GetComponentsInChildren<AudioSource>(), s => s.isPlaying && (s.clip == vo._lights_VO_Wow._audioClip || s.clip == vo._lights_VO_Awesome._audioClip));

            Brain.instance._rnd = new UnityRandom(2);
            Player.Key(KeyCode.Space);
            Player.Run(0.5f);
            Assert.True(exclamation == null);
        }

        [Fact]
        public void TiersComeFromTheSkinsOwnRatiosOrTheGamesAndBannersCanBeTurnedOff() { NewPlayer.Run(typeof(WinTests), nameof(Tiers)); }

        static void Tiers()
        {
            using GameServer.Server server = Enter();
            Assert.Equal(BigWinText.BigWinType.None, BigWinText.GetBigWinType(9.9f));
            Assert.Equal(BigWinText.BigWinType.MegaWin, BigWinText.GetBigWinType(25f));
            Assert.Equal(BigWinText.BigWinType.EpicWin, BigWinText.GetBigWinType(500f));
            Assert.Equal(8f, CreditBalance.AnimationTimeForWinAmountCountUp(BigWinText.BigWinType.EpicWin, 1));
            Assert.Equal(0f, CreditBalance.AnimationTimeForWinAmountCountUp(BigWinText.BigWinType.EpicWin, 0));

            BigWinText.CustomBigWin custom = Core.Get<BigWinText>()._customBigWinSkin._customBigWin;
            custom._useOwnRatios = true;
            custom._messages[0]._minRatio = 15f;
            custom._messages[1]._minRatio = 100f;
            custom._messages[2]._minRatio = 1000f;
            Assert.Equal(BigWinText.BigWinType.BigWin, BigWinText.GetBigWinType(25f));
            Assert.Equal(BigWinText.BigWinType.MegaWin, BigWinText.GetBigWinType(25f * 4));
            // The win sounds go by the game's tiers.
            Assert.Equal(BigWinText.BigWinType.MegaWin, BigWinText.GetBigWinType(25f, false));

            // With the banners off, a big win shows none and the spin ends at once.
            GameSettings.instance._animationSettings._hasBigWinBanners = false;
            Brain.instance._rnd = new UnityRandom(5);
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 4f));
            Assert.True(SlotMachine.instance._model._gotBigWin);
            Assert.False(Core.Get<BigWinText>()._isBlockingFlow);
        }

        [Fact]
        public void WonFreeSpinsShowTheSkinsIntroBannerAndItsSummaryCountsUpWhatTheyWon() { NewPlayer.Run(typeof(WinTests), nameof(FreeSpinsBanners)); }

        static void FreeSpinsBanners()
        {
            // Fortune has the Shinobi skin with its free spins banners (ShinFSAnimator).
            using GameServer.Server server = Enter("Fortune");
            const string Fortune = "Cameras/Root/slot-machine(Clone)/Theme/theme-fortune(Clone)/", Texts = "Cameras/Root/slot-machine(Clone)/UI/FreeSpinsTexts";
            SlotMachine machine = SlotMachine.instance;
            double won = -1;
            machine.OnEndFreeSpins += payout => won = payout;
            // Every big win shows the Shinobi banner at its size (its Out shrinks it).
            Brain.instance._rnd = new UnityRandom(2);
            for (int i = 0; i < 2; i++)
            {
                DebugButtonsHandler.instance.ForceBigWin();
                Player.Key(KeyCode.Space);
                Assert.True(NewPlayer.RunUntil(() => Player.Find(Fortune + "BigWinSkin/Banner/Title") != null, 8f));
                Player.Run(1f);
                Assert.Equal(1f, Player.Find(Fortune + "BigWinSkin/Banner").transform.localScale.x);
                Assert.True(NewPlayer.RunUntil(() => !machine.IsSpinningOrEndOfSpin, 20f));
            }
            Brain.instance._rnd = new UnityRandom(1);
            DebugButtonsHandler.instance.ForceScatters();
            Player.Key(KeyCode.Space);
            // The intro announces (no count-up) and turns the free spins background on; the spin's end waits on it.
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Fortune + "BigWinSkin/FreeSpinsIntro/Panel") != null, 8f));
            Assert.Equal("FREE SPINS", Shown(Fortune + "BigWinSkin/FreeSpinsIntro/Title"));
            Assert.Null(Player.Find(Fortune + "BigWinSkin/FreeSpinsIntro/CountUp"));
            Player.Run(3f);
            Assert.NotNull(Player.Find(Fortune + "Background/FreeSpins"));
            Assert.True(machine.IsSpinningOrEndOfSpin && machine._model._numFreeSpins == 7);
            // As it goes the free spins texts show; after the last free spin the summary counts up what they won.
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Fortune + "BigWinSkin/FreeSpinsSummary/Panel") != null, 90f));
            Assert.NotNull(Player.Find(Texts));
            TextBoxProxy countUp = Player.Find(Fortune + "BigWinSkin/FreeSpinsSummary/CountUp/Text").GetComponent<TextBoxProxy>();
            Assert.True(machine.IsSpinningOrEndOfSpin);
            Assert.True(NewPlayer.RunUntil(() => !machine.IsSpinningOrEndOfSpin, 20f));
            Assert.Equal(won.ToString("N0"), countUp.text);
            Assert.Null(Player.Find(Fortune + "Background/FreeSpins"));
            Assert.Null(Player.Find(Texts));
        }

        [Fact]
        public void AFreeMaxBetQuestsScreenStartsItsTimerAndWhenItsSecondsAreOutTheCoinsWonDuringItCountUp() { NewPlayer.Run(typeof(WinTests), nameof(FreeMaxBet)); }

        static void FreeMaxBet()
        {
            // At level 2 SMB2's quest is a 30 seconds free max bet: its screen shows them, its button starts them.
            using GameServer.Server server = Enter("SMB2", 2);
            const string Windows = "Cameras/Root/ui-manager(Clone)/Windows/", Screen = Windows + "timed-quest-start(Clone)/", CountUp = Windows + "free-max-bet-count-up(Clone)/CountUp/Text";
            // Back closes the screen without START: no timer runs, and a spin pays its max bet.
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Screen + "Start") != null, 3f));
            Player.Run(0.5f);
            if (!DebugButtonsHandler._visibleHud) { Player.Key(KeyCode.Escape); Player.Step(2); }
            Player.Key(KeyCode.Escape);
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + "timed-quest-start(Clone)") == null, 3f));
            Brain.instance._rnd = new UnityRandom(1);
            double paid = Brain.instance._credits.GetCredits();
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.Equal(paid - 2000, Brain.instance._credits.GetCredits());
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 20f));
            Assert.Equal(0d, QuestManager.instance.GetCurrentQuest().GetProgressPercent());
            double paidWon = SlotMachine.instance._model._currentSpinResultSummary._totalPayout;
            // Back in the machine, the screen shows again.
            Player.Key(KeyCode.Escape);
            Player.Step(2);
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby(), 10f));
            Assert.True(Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/SMB2"));
            SlotMachine machine = SlotMachine.instance;
            Quest quest = QuestManager.instance.GetCurrentQuest();
            double won = 0, coins = 0, balance = 0;
            int late = 0;
            machine.OnPayout += () => { won += machine._model._currentSpinResultSummary._totalPayout; balance = Brain.instance._credits.GetCredits(); };
            machine.OnSpinStart += () => late += quest.IsComplete() ? 1 : 0;
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Screen + "Start") != null, 10f));
            Assert.Equal("Free Max Bet Seconds Left: 0:30", Shown(Screen + "SecondsLeft"));
            Player.Run(0.5f);
            Brain.instance._rnd = new UnityRandom(1);
            Player.Tap(Screen + "Start");
            float start = Time.time;
            coins = Brain.instance._credits.GetCredits();
            // Spins play its seconds out; the quest completes at the end of the spin they run out in (no spin after).
            while (Player.Find(CountUp) == null && Time.time - start < 60f)
            {
                Player.Tap("Cameras/Root/slot-machine(Clone)/UI/Spin");
                Player.Step();
            }
            Assert.InRange(Time.time - start, 30f, 50f);
            Assert.True(won > 0 && quest.IsComplete() && late == 0);
            // Its max bet spins are free: the balance gained all they won.
            Assert.Equal(coins + won, balance);
            // The count-up holds all the coins won in the quest, the paid spin's too.
            Assert.True(NewPlayer.RunUntil(() => Shown(CountUp) == (paidWon + won).ToString("N0"), 10f));
        }

        [Fact]
        public void WhenAFreeMaxBetQuestsSecondsRunOutIdleItsFlowLocksTheSpinButtonAndTheSpinKeyUntilItIsOver() { NewPlayer.Run(typeof(WinTests), nameof(FreeMaxBetOutIdle)); }

        static void FreeMaxBetOutIdle()
        {
            using GameServer.Server server = Enter("SMB2", 2);
            // SMB2's next quest is a free max bet too, not yet started.
            TuningDataManager._data.ql += "\nSMB2\t3\tFreeMaxBet\t\t\t20\t20\t20\t100\t100\t100\t2000\t8000\t15000\t0\t1";
            QuestManager.instance.GotTuningData(TuningDataManager._data);
            const string Windows = "Cameras/Root/ui-manager(Clone)/Windows/", Start = Windows + "timed-quest-start(Clone)/Start";
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Start) != null, 3f));
            Player.Run(0.5f);
            Player.Tap(Start);
            Assert.True(NewPlayer.RunUntil(() => QuestManager.instance.GetCurrentQuest().IsComplete(), 35f));
            Player.Step(2);
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.False(SlotMachine.instance.IsSpinningOrEndOfSpin);
            // Once the flow is over the buttons are the player's again, and the next quest's spins are paid until its START.
            foreach (string button in new[] { "quest-reward(Clone)/Chest/Button", "new-game-unlocked(Clone)/Theme/ThemeButtons/Later", "new-game-unlocked(Clone)/FreeMaxBet/Play" })
            {
                Assert.True(NewPlayer.RunUntil(() => Player.Find(Windows + button) != null, 20f));
                Player.Run(6f);
                Assert.True(Player.Tap(Windows + button));
            }
            // Back on its screen.
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Start) != null, 5f));
            Player.Run(0.5f);
            if (!DebugButtonsHandler._visibleHud) { Player.Key(KeyCode.Escape); Player.Step(2); }
            Player.Key(KeyCode.Escape);
            Assert.True(NewPlayer.RunUntil(() => !WindowManager.instance.IsShowingWindow(), 3f));
            Assert.Equal(Quest.Type.FreeMaxBet, QuestManager.instance.GetCurrentQuest()._type);
            double coins = Brain.instance._credits.GetCredits();
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.Equal(coins - SlotMachine.instance._model._currentBetAmount, Brain.instance._credits.GetCredits());
        }

        [Fact]
        public void ATapSkipsABigWinBannerWhoseSkinHasNoIdleClips() { NewPlayer.Run(typeof(WinTests), nameof(SkipWithoutIdleClips)); }

        static void SkipWithoutIdleClips()
        {
            using GameServer.Server server = Enter();
            BigWinAnimator animator = Core.Get<BigWinText>()._customBigWinSkin._customBigWin._animator;
            typeof(SMB2BigWinAnimator).GetField("_idleAnimNames", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(animator, new string[0]);
            BigWinText bigWin = SpinToBanner(5);
            // The tap comes while the title's in clip plays: it skips the count-up and stops the win's tune.
            Player.Run(0.2f);
            System.Func<bool> tune = () => Player.Find("AudioPlayer(Clone)").GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name == "mega-win-tune");
            Assert.True(tune());
            Assert.True(Player.Tap("big-texts(Clone)/TapArea"));
            Player.Run(1.5f);
            Assert.False(tune());
            Assert.True(bigWin._interrupted);
            Assert.Equal("2,700", Shown(Banner + "CountUp/Text"));
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 12f));
        }

        [Fact]
        public void ASkipDuringAFreeSpinsRetriggerBannerLeavesTheNextFreeSpinsIntroItsFullTime() { NewPlayer.Run(typeof(WinTests), nameof(RetriggerSkip)); }

        static void RetriggerSkip()
        {
            using GameServer.Server server = Enter("Fortune");
            const string Intro = "Cameras/Root/slot-machine(Clone)/Theme/theme-fortune(Clone)/BigWinSkin/FreeSpinsIntro";
            SlotMachine machine = SlotMachine.instance;
            Brain.instance._rnd = new UnityRandom(1);
            DebugButtonsHandler.instance.ForceScatters();
            Player.Key(KeyCode.Space);
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Intro + "/Panel") != null, 8f));
            // The first free spin lands scatters too: the retrigger banner shows, and a tap skips it.
            DebugButtonsHandler.instance.ForceScatters();
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Intro + "/RetriggerPanel") != null, 30f));
            Player.Run(0.5f);
            Assert.True(Player.Tap("big-texts(Clone)/TapArea"));
            Assert.True(NewPlayer.RunUntil(() => !machine._model._isFreeSpinningOrWonFreeSpins && !machine.IsSpinningOrEndOfSpin, 200f));
            // The next free spins' intro holds its banner flat for its first second.
            DebugButtonsHandler.instance.ForceScatters();
            Player.Key(KeyCode.Space);
            Assert.True(NewPlayer.RunUntil(() => Player.Find(Intro + "/Panel") != null, 8f));
            Player.Run(0.5f);
            Assert.Equal(0f, Player.Find(Intro).transform.localScale.y);
        }
    }
}
