// The host's part for the win celebrations (J5): the big win banner with its tap area, the coin spew,
// the win sounds of the game's audio, and what a theme's prefab carries for its wins (the banner skin
// with its animator and messages, the floating payout, the exclamations, the win sounds, the big win
// flow), built in code with the game's own components (art blank). SMB2 carries the five of a kind
// skin and plays on strips of its own (example/data/smb2-reels.txt); Fortune carries the Shinobi skin
// with its free spins banners; SMB1 carries SMB2's free spins banners only; UE shows its wilds'
// multipliers. Other themes are left as they are, so their spins are not held by banners.
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class WinScenes
    {
        /// <summary>
        /// The free max bet quest's screens: the start one (its seconds, the button that starts its timer)
        /// and the one that counts up what it won, which a tap ends.
        /// </summary>
        public static void Register(PrefabFootprintConfig footprint)
        {
            footprint.timedQuestStartScreen = "timed-quest-start";
            Player.Prefab(footprint.timedQuestStartScreen, go =>
            {
                go.AddComponent<RectTransform>();
                TimedQuestStartScreen screen = go.AddComponent<TimedQuestStartScreen>();
                screen._secondsLeft = Text("SecondsLeft", go.transform);
                WindowsScenes.Button("Start", go.transform, screen, "StartClicked", "START");
            });
            footprint.freeMaxBetCountUpScreen = "free-max-bet-count-up";
            Player.Prefab(footprint.freeMaxBetCountUpScreen, go =>
            {
                go.AddComponent<RectTransform>();
                FreeMaxBetCountUpScreen screen = go.AddComponent<FreeMaxBetCountUpScreen>();
                screen._congratsTexts = Ui("Congrats", go.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
                Text("Text", screen._congratsTexts.transform, "FREE MAX BET IS OVER!");
                screen._countUp = Ui("CountUp", go.transform).AddComponent<CreditBalance>();
                screen._countUp._textBox = Text("Text", screen._countUp.transform, "0");
                screen._screenButton = WindowsScenes.Button("TapArea", go.transform, screen, "ScreenClicked");
            });
        }

        /// <summary>The banner: BigWinText and the full-screen tap area that skips and closes it.</summary>
        public static void BigTexts(GameObject go)
        {
            go.AddComponent<RectTransform>();
            BigWinText bigWin = go.AddComponent<BigWinText>();
            Button tap = Ui("TapArea", go.transform, typeof(Image)).AddComponent<Button>();
            Set(bigWin, "_tapArea", tap);
        }

        public static void SpewManager(GameObject go)
        {
            SpewManager spew = go.AddComponent<SpewManager>();
            spew._coinPrefab = Player.Prefab("coin", c => c.AddComponent<SpriteRenderer>());
            spew._coinSound = Clip("coin-hit", 0.1f);
        }

        /// <summary>The game's win sounds: one for small wins, one per big win tier, one for five of a kind.</summary>
        public static void Audio(GlobalAudio audio)
        {
            audio._bigWinSound = Clip("big-win", 6f);
            audio._rangedWinSounds = new[] { Ranged("small-win", 1.5f) };
            audio._rangedBigWinSounds = new[] { Ranged("win-tier-0", 2f), Ranged("big-win-tune", 4f), Ranged("mega-win-tune", 6f), Ranged("epic-win-tune", 8f) };
            audio._ranged5OAKSounds = new[] { Ranged("five-of-a-kind-tune", 3f) };
        }

        /// <summary>The machine's free spins texts, shown and hidden by the free spins banners.</summary>
        public static void Machine(UiManagerSlotMachine uism)
        {
            uism._freeSpinsTexts = Text("FreeSpinsTexts", uism.transform, "FREE SPINS").gameObject;
            uism._freeSpinUi = uism._freeSpinsTexts.AddComponent<CanvasGroup>();
            uism._freeSpinsTexts.SetActive(false);
        }

        /// <summary>What a theme's prefab carries for its wins; SMB2 has a five of a kind banner.</summary>
        public static void Theme(GameObject go, string id)
        {
            // UE (MechanicsScenes) shows its wilds' multipliers; SMB1 has free spins banners only;
            // SMB2 and Fortune (on the Shinobi skin, with its free spins banners) celebrate their wins.
            if (id == "UE") Multiplier(go);
            if (id == "SMB1") FreeSpinsBanners(Node(go, "BigWinSkin").AddComponent<BigWinTextSkin>(), true);
            if (id != "SMB2" && id != "Fortune") return;
            bool smb = id == "SMB2";
            SlotMachineThemeConfig config = go.GetComponent<SlotMachineThemeConfig>();
            config._reelSpinList._randomExclamationAmount = 2f;
            if (smb)
            {
                // Every line has three Mid4; one Mid4 lands on reels 4 and 5 each, on a random row. A
                // five of a kind line makes 17.5 bets, under the big win's 20; two of them make a big win.
                config._reelStrips = DataText("smb2-reels.txt");
                config._reelSpinList._bigWinAmount = 20f;
            }

            // Its ambience (J25): birds on waking, then every 4 to 6 seconds (1 to 2 in free spins).
            CustomAmbientSounds ambient = Node(go, "Ambience").AddComponent<CustomAmbientSounds>();
            ambient._sounds = new[] { new CustomAmbientSounds.SoundEntry { _sound = new[] { Clip("ambient-birds", 3f) }, _timeRange = new Vector2(4f, 6f), _timeRangeFreeSpins = new Vector2(1f, 2f), _playOnAwake = true } };
            ambient.gameObject.AddComponent<CustomAmbianceMusic>();

            BigWinFlow flow = Node(go, "BigWinFlow").AddComponent<BigWinFlow>();
            flow.executionOrder = 1;

            GenericBigWinSounds sounds = Node(go, "WinSounds").AddComponent<GenericBigWinSounds>();
            sounds._playFiveOfAKindSound = true;
            sounds._numSoundPerBigWinType = new[] { 1, 1, 1 };
            sounds._bigWinVos = new[] { Clip("vo-big-win", 1f), Clip("vo-what-a-win", 1f) };
            // Its small wins' voices are the clips of the game's voice pack (J25), as the prefab refers to them.
            AudioVoPack vo = Resources.Load<GameObject>("AudioPlayer").GetComponent<AudioPlayer>()._globalVo;
            sounds._randomExclamations = new[] { vo._lights_VO_Wow, vo._lights_VO_Awesome };

            WinningsAnimation winnings = Node(go, "Winnings").AddComponent<WinningsAnimation>();
            Set(winnings, "_text", Text("Text", winnings.transform));
            Set(winnings, "_startPos", Node(go, "WinningsStart").transform);
            Set(winnings, "_startPosTablet", Node(go, "WinningsStartTablet").transform);

            WinExclamations exclamations = Node(go, "Exclamations").AddComponent<WinExclamations>();
            var entries = new System.Collections.Generic.List<WinExclamations.Entry>();
            foreach (string word in new[] { "WOW!", "SWEET!", "AMAZING!" })
                entries.Add(new WinExclamations.Entry { _prefab = Player.Prefab("exclamation-" + word.TrimEnd('!').ToLowerInvariant(), e => Text("Text", e.transform, word)).transform });
            Set(exclamations, "_entries", entries);

            BigWinTextSkin skin = Skin(go, smb);
            if (smb) return;
            FreeSpinsBanners(skin, false);
            CustomBackgroundChanger background = Node(go, "Background").AddComponent<CustomBackgroundChanger>();
            background._normalBackground = Node(background.gameObject, "Normal");
            background._freeSpinsBackground = Node(background.gameObject, "FreeSpins");
            background._freeSpinsBackground.SetActive(false);
        }

        /// <summary>The "x2", "x3" over the reels for the wilds' multipliers, and the static one in free spins.</summary>
        static void Multiplier(GameObject go)
        {
            WinMultiplierAnimation multiplier = Node(go, "WinMultiplier").AddComponent<WinMultiplierAnimation>();
            multiplier._anchor = Node(go, "MultiplierAnchor").transform;
            multiplier._animationContainerPrefab = Player.Prefab("multiplier-container", c => { });
            multiplier._animationContainerStaticPrefab = Player.Prefab("multiplier-container-static", c => { });
            multiplier._animationPrefab = Player.Prefab("wild-multiplier", m =>
            {
                WildsMultiplierAnimation a = m.AddComponent<WildsMultiplierAnimation>();
                a._t = m.transform;
                a._text = Text("Text", m.transform);
            }).GetComponent<WildsMultiplierAnimation>();
        }

        /// <summary>
        /// The banner skin: SMB2's (SMB2BigWinAnimator, a Spine title, five of a kind) or Shinobi's
        /// (ShinobiBigWinAnimator), with a message per tier and a count-up.
        /// </summary>
        static BigWinTextSkin Skin(GameObject go, bool smb)
        {
            GameObject skinGo = Node(go, "BigWinSkin");
            BigWinTextSkin skin = skinGo.AddComponent<BigWinTextSkin>();
            BigWinText.CustomBigWin custom = skin._customBigWin = Banner(skinGo.transform, "Banner", null, true);
            custom._messages = new[]
            {
                Message(BigWinText.BigWinType.BigWin, "BIG WIN", "big_in"),
                Message(BigWinText.BigWinType.MegaWin, "MEGA WIN", "mega_in"),
                Message(BigWinText.BigWinType.EpicWin, "EPIC WIN", "epic_in"),
            };

            if (smb)
            {
                skin._containsFiveOfAKind = true;
                custom._fiveOfAKind = Message(BigWinText.BigWinType.None, "FIVE OF A KIND", "5oak_in");
                BigWinTextTitle title = custom._title = Title(custom._banner);

                SMB2BigWinAnimator animator = skinGo.AddComponent<SMB2BigWinAnimator>();
                Set(animator, "_title", title);
                Set(animator, "_countUp", custom._countUp._textBox);
                Set(animator, "_idleAnimNames", new[] { "idle" });
                Set(animator, "_spineAnimTime", 0.3f);
                Set(animator, "_hideDelay", 0.5f);
                custom._animator = animator;
            }
            else
            {
                ShinobiBigWinAnimator animator = skinGo.AddComponent<ShinobiBigWinAnimator>();
                Set(animator, "_outroObject", Ui("Outro", custom._banner));
                Set(animator, "_animatedT", custom._banner);
                custom._animator = animator;
            }
            return skin;
        }

        /// <summary>
        /// The skin's free spins banners: SMB2's (SMB2FSAnimator: Spine panels, a retrigger panel, the
        /// start button) or Shinobi's (ShinFSAnimator: masks that slide apart, a retrigger panel that
        /// flies to the spin button); the intro announces, the summary counts up what they won.
        /// </summary>
        static void FreeSpinsBanners(BigWinTextSkin skin, bool smb)
        {
            for (int i = 0; i < 2; i++)
            {
                bool summary = i == 1;
                BigWinText.CustomBigWin custom = Banner(skin.transform, summary ? "FreeSpinsSummary" : "FreeSpinsIntro", summary ? "FREE SPINS WON" : "FREE SPINS", summary);
                if (summary) skin._freeSpinsSummary = custom; else skin._freeSpinsIntro = custom;
                BigWinAnimator animator;
                if (smb)
                {
                    SMB2FSAnimator fs = custom._banner.gameObject.AddComponent<SMB2FSAnimator>();
                    custom._title = Title(custom._banner);
                    custom._messages[0]._titleAnim = "fs_in";
                    Set(fs, "_title", custom._title);
                    Set(fs, "_anim", Spine("Panel", custom._banner));
                    Set(fs, "_retriggerAnim", Spine("RetriggerPanel", custom._banner));
                    foreach (string part in new[] { "in", "idle", "hide" })
                    {
                        Set(fs, "_" + part + "Anim", part);
                        Set(fs, "_" + part + "RetriggerAnim", "more_" + part);
                    }
                    Set(fs, "_fx", new[] { Ui("Fx", custom._banner).AddComponent<ParticleSystem>() });
                    Set(fs, "_outAnimTime", 0.5f);
                    Set(fs, "_useBlackLayer", true);
                    if (!summary)
                    {
                        GameObject start = Ui("Start", custom._banner, typeof(CanvasGroup));
                        Text("Text", start.transform, "START");
                        Set(fs, "_startButton", start.GetComponent<CanvasGroup>());
                        Set(fs, "_hideStartButtonOnRetrigger", true);
                    }
                    animator = fs;
                }
                else
                {
                    ShinFSAnimator fs = custom._banner.gameObject.AddComponent<ShinFSAnimator>();
                    GameObject root = Ui("Panel", custom._banner);
                    Set(fs, "_normalPanel", new ShinFSAnimator.Normal
                    {
                        _root = root, _leftMask = (RectTransform)Ui("LeftMask", root.transform).transform, _rightMask = (RectTransform)Ui("RightMask", root.transform).transform,
                        _outroObject = Ui("Outro", root.transform), _maskDelay = 0.2f, _maskDuration = 0.5f, _endDelay = 0.6f,
                    });
                    ShinFSAnimator.Retrigger retrigger = new ShinFSAnimator.Retrigger { _idleTime = 1f, _spinButtonYOffset = 40f };
                    if (!summary)
                    {
                        retrigger._root = Ui("RetriggerPanel", custom._banner);
                        retrigger._animatedObject = Text("More", retrigger._root.transform, "+ FREE SPINS").transform;
                    }
                    Set(fs, "_retriggerPanel", retrigger);
                    Set(fs, "_tapToContinueText", Text("TapToContinue", custom._banner, "TAP TO CONTINUE").gameObject);
                    Set(fs, "_fadeLastWin", true);
                    Set(fs, summary ? "_hideFSUI" : "_showFSUI", true);
                    animator = fs;
                }
                animator._animateScore = summary;
                custom._animator = animator;
            }
        }

        /// <summary>A banner with its title text and, when it shows a score, its count-up.</summary>
        static BigWinText.CustomBigWin Banner(Transform skin, string name, string title, bool score)
        {
            BigWinText.CustomBigWin custom = new BigWinText.CustomBigWin { _banner = Ui(name, skin).transform };
            custom._titleText = Text("Title", custom._banner);
            if (score)
            {
                custom._countUp = Ui("CountUp", custom._banner).AddComponent<CreditBalance>();
                custom._countUp._textBox = Text("Text", custom._countUp.transform, "0");
            }
            custom._messages = new[] { Message(BigWinText.BigWinType.None, title, null) };
            return custom;
        }

        /// <summary>A banner's Spine title, which comes in with it and plays its hide animation as it goes.</summary>
        static BigWinTextTitle Title(Transform banner)
        {
            BigWinTextTitle title = Spine("TitleAnimation", banner).gameObject.AddComponent<BigWinTextTitle>();
            Set(title, "_animation", title.GetComponent<SkeletonAnimation>());
            return title;
        }

        static SkeletonAnimation Spine(string name, Transform parent)
        {
            SkeletonAnimation spine = Ui(name, parent).AddComponent<SkeletonAnimation>();
            spine.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            spine.skeletonDataAsset.StandInDefaultAnimationLength = 0.5f;
            return spine;
        }

        static BigWinText.CustomBigWin.Message Message(BigWinText.BigWinType type, string title, string anim)
        {
            return new BigWinText.CustomBigWin.Message { _type = type, _title = title, _titleAnim = anim };
        }

        static GenericBigWinSounds.RangedSound Ranged(string name, float seconds)
        {
            return new GenericBigWinSounds.RangedSound { _clip = Clip(name, seconds) };
        }

        static FCSoundClip Clip(string name, float seconds)
        {
            return new FCSoundClip { _audioClip = AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false) };
        }

        static GameObject Node(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
