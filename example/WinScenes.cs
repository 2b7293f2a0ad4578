// The host's part for the win celebrations (J5): the big win banner with its tap area, the coin spew,
// the win sounds of the game's audio, and what a theme's prefab carries for its wins (the banner skin
// with its animator and messages, the floating payout, the exclamations, the win sounds, the big win
// flow), built in code with the game's own components (art blank). SMB2 carries the five of a kind
// skin and plays on strips of its own (example/data/smb2-reels.txt); UE shows its wilds' multipliers.
// Other themes are left as they are, so their spins are not held by banners.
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

        /// <summary>What a theme's prefab carries for its wins; SMB2 has a five of a kind banner.</summary>
        public static void Theme(GameObject go, string id)
        {
            // UE (MechanicsScenes) shows its wilds' multipliers; SMB2 celebrates its wins.
            if (id == "UE") Multiplier(go);
            if (id != "SMB2") return;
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

            Skin(go, smb);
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
        /// The banner skin: SMB2's (SMB2BigWinAnimator, a Spine title, five of a kind) or the others'
        /// (ShinobiBigWinAnimator), with a message per tier and a count-up.
        /// </summary>
        static void Skin(GameObject go, bool smb)
        {
            GameObject skinGo = Node(go, "BigWinSkin");
            BigWinTextSkin skin = skinGo.AddComponent<BigWinTextSkin>();
            BigWinText.CustomBigWin custom = skin._customBigWin;
            custom._banner = Ui("Banner", skinGo.transform).transform;
            custom._titleText = Text("Title", custom._banner);
            custom._countUp = Ui("CountUp", custom._banner).AddComponent<CreditBalance>();
            custom._countUp._textBox = Text("Text", custom._countUp.transform, "0");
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
                BigWinTextTitle title = Ui("TitleAnimation", custom._banner).AddComponent<BigWinTextTitle>();
                SkeletonAnimation spine = title.gameObject.AddComponent<SkeletonAnimation>();
                spine.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
                spine.skeletonDataAsset.StandInDefaultAnimationLength = 0.5f;
                Set(title, "_animation", spine);
                custom._title = title;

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
