// The host's part for quests and levels (J10): the quest bar, the new-bet banner, the bet panel and the testers'
// quest picker of the machine's UI, the next reward manager on the machine, the quest flow on every theme (and the UE theme's bet
// hint), and the quest overview and reward windows, built in code with the game's own components (art is
// blank). Their animations' events (GenericAnimation._events) stand in for the clips' event tracks.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class QuestScenes
    {
        /// <summary>
        /// Each screen's name is stored on the footprint first and then registered under that same
        /// string with its builder, so a lookup by the footprint's names finds these builders;
        /// Overview and Reward are handed over as callbacks that build the prefab's content.
        /// </summary>
        public static void Register(PrefabFootprintConfig footprint)
        {
            footprint.questOverviewScreen = "quest-overview";
            footprint.questRewardScreen = "quest-reward";
            Player.Prefab(footprint.questOverviewScreen, Overview);
            Player.Prefab(footprint.questRewardScreen, Reward);
        }

        /// <summary>The machine's parts: next reward manager, quest bar, new-bet banner, bet panel, the quest picker (its toggle shows with the admin UI).</summary>
        public static void Machine(GameObject go)
        {
            // The next reward manager sits on the machine's root, while everything after it goes
            // under the machine's UI child.
            go.AddComponent<NextRewardSliderManager>();
            // The machine must already have a child named UI carrying a UiManagerSlotMachine: Find
            // returns null otherwise, and reading gameObject from that null throws.
            GameObject ui = go.transform.Find("UI").gameObject;
            ui.AddComponent<CanvasGroup>();
            UiManagerSlotMachine uism = ui.GetComponent<UiManagerSlotMachine>();
            uism._newBetUnlocked = Text("NewBet", ui.transform);
            // The new-bet banner starts hidden until the game turns it on.
            uism._newBetUnlocked.gameObject.SetActive(false);

            BetExpandingUI bets = Ui("BetPanel", ui.transform).AddComponent<BetExpandingUI>();
            bets._button = Ui("Open", bets.transform, typeof(Image)).AddComponent<Button>();
            bets._panel = Ui("Bets", bets.transform);

            GameObject barGo = Ui("QuestBar", ui.transform);
            QuestBar bar = barGo.AddComponent<QuestBar>();
            bar._root = Ui("Root", barGo.transform);
            bar._normalBg = (RectTransform)Ui("Background", bar._root.transform, typeof(Image)).transform;
            bar._progressBarFillSizeRef = (RectTransform)Ui("FillSize", bar._root.transform).transform;
            // The fill size reference is 300 wide, while the fill itself starts at 20, equal to
            // the minimum fill width set below, so an empty bar still shows a 20-unit stub.
            bar._progressBarFillSizeRef.sizeDelta = new Vector2(300f, 20f);
            bar._progressBarFill = (RectTransform)Ui("Fill", bar._root.transform, typeof(Image)).transform;
            bar._progressBarFill.sizeDelta = new Vector2(20f, 20f);
            bar._minFillWidth = 20f;
            bar._progressBarFillFxScale = Ui("FillFx", bar._root.transform).transform;
            // The tip's particle system shares the object of the fill effect's scale transform, so
            // the two refer to one object.
            bar._progressBarFillFXTip = bar._progressBarFillFxScale.gameObject.AddComponent<ParticleSystem>();
            bar._description = Text("Description", bar._root.transform);
            bar._levelText = Text("Level", bar._root.transform);
            bar._disabledOverlay = Ui("BetTooLow", bar._root.transform);
            bar._disabledDescription = Text("Text", bar._disabledOverlay.transform);
            bar._debugText = Text("Debug", bar._root.transform);
            // The debug text exists but starts hidden.
            bar._debugText.gameObject.SetActive(false);
            bar._bonusPercentRoot = (RectTransform)Ui("Bonus", bar._root.transform).transform;
            // The bonus percent sits 100 units below the bar's root.
            bar._bonusPercentRoot.anchoredPosition = new Vector2(0f, -100f);
            bar._bonusPercentText = Text("Text", bar._bonusPercentRoot);
            // The level-complete object is a hidden child of the bar, handed over as a transform
            // through Set by field name rather than assigned directly.
            GameObject complete = Ui("LevelComplete", bar._root.transform);
            complete.SetActive(false);
            Set(bar, "_levelCompletePrefab", complete.transform);

            QuestDebugSelect select = Ui("QuestDebugSelect", ui.transform).AddComponent<QuestDebugSelect>();
            // The toggle calls ToggleQuestSelect with the label QUESTS; a Button is added to the
            // returned object and then hidden, so it shows only when something turns it back on.
            select._toggleButton = WindowsScenes.Button("Toggle", select.transform, select, "ToggleQuestSelect", "QUESTS").gameObject.AddComponent<Button>();
            select._toggleButton.gameObject.SetActive(false);
            // The button template carries a RectTransform, a TextMeshPro text, a text proxy and a
            // Button; its Button is what the picker keeps.
            select._buttonPrefab = Player.Prefab("quest-debug-button", b => { b.AddComponent<RectTransform>(); b.AddComponent<TextMeshProUGUI>(); b.AddComponent<TextBoxProxy>(); b.AddComponent<Button>(); }).GetComponent<Button>();
            select._root = Ui("Picker", select.transform);
            select._themeRoot = Ui("Themes", select._root.transform).transform;
            select._questRoot = Ui("Quests", select._root.transform).transform;
            select._questInfo = Text("Info", select._root.transform);
            // Start and Restart both call StartQuest; Restart differs only by its int argument of
            // 1.
            WindowsScenes.Button("Start", select._root.transform, select, "StartQuest", "START");
            WindowsScenes.Button("Restart", select._root.transform, select, "StartQuest", "RESTART")._intArgument = 1;
        }

        /// <summary>
        /// Every theme runs the quest flow after its reels stop, once the big win banner (BigWinFlow) has gone: a
        /// quest done in the spin (a big win counted as it hides, a timed quest's seconds run out) completes at its
        /// end; the UE theme hints at the quest's bet.
        /// </summary>
        public static void Theme(GameObject go, string id)
        {
            // Every theme gets the quest flow; its execution order of 2 is what places it relative
            // to the theme's other flows, such as the ones the mechanics set to -1.
            Ui("QuestsFlow", go.transform).AddComponent<QuestsFlow>().executionOrder = 2;
            // Only the UE theme goes on to get the bet hint.
            if (id != "UE") return;
            UEQuestsBetHint hint = Ui("QuestsBetHint", go.transform).AddComponent<UEQuestsBetHint>();
            // The hint is built inside the theme and left inactive; the phone and tablet fields
            // both refer to this one AnimatedBehaviour.
            GameObject prefab = Ui("Hint", go.transform, typeof(CanvasGroup), typeof(CustomAnimator));
            AnimatedBehaviour animated = prefab.AddComponent<AnimatedBehaviour>();
            Text("Text", prefab.transform, "Raise your bet to play the quest!");
            prefab.SetActive(false);
            Set(hint, "_hintPrefab", animated);
            Set(hint, "_hintPrefabTablet", animated);
        }

        static void Overview(GameObject go)
        {
            go.AddComponent<RectTransform>();
            QuestOverviewScreen screen = go.AddComponent<QuestOverviewScreen>();
            // A GenericAnimation wraps the Animator, and its event list fires AnimStarted at 0.3
            // seconds in place of a clip's event track; the helper component points back at the
            // screen.
            GameObject anim = Ui("Animation", go.transform, typeof(Animator));
            GenericAnimation animation = anim.AddComponent<GenericAnimation>();
            animation._animator = anim.GetComponent<Animator>();
            animation._events = new[] { Event(0.3f, "AnimStarted") };
            anim.AddComponent<QuestOverviewScreenAnimHelper>()._overviewScreen = screen;
            Set(screen, "_animator", animation);

            Transform levels = Ui("Levels", go.transform, typeof(CanvasGroup)).transform;
            Set(screen, "_levelsAlpha", levels.GetComponent<CanvasGroup>());
            // Each field name also names its object once the leading underscore is dropped, for
            // example _prevLevel becomes prevLevel, and each level gets a root with a Text child.
            foreach (string level in new[] { "_prevPrevLevel", "_prevLevel", "_currLevel", "_nextLevel" })
            {
                GameObject root = Ui(level.Substring(1), levels);
                Set(screen, level, new QuestOverviewScreen.LevelButton { _root = root.transform, _level = Text("Text", root.transform) });
            }

            Set(screen, "_title", Text("Title", go.transform, "NEW QUEST"));
            GameObject single = Ui("Single", go.transform);
            Set(screen, "_singleInfo", single);
            Set(screen, "_questDescription2", Text("Description", single.transform));
            Set(screen, "_minBet", Text("MinBet", single.transform));
            Set(screen, "_dividerImage", Ui("Divider", single.transform, typeof(Image)));
            Image symbol = Ui("Symbol", single.transform, typeof(Image)).GetComponent<Image>();
            // The symbol image and the free max bet image both start hidden.
            symbol.gameObject.SetActive(false);
            Set(screen, "_symbolImage", symbol);
            GameObject freeMaxBet = Ui("FreeMaxBet", single.transform, typeof(Image));
            freeMaxBet.SetActive(false);
            Set(screen, "_freeMaxBetImage", freeMaxBet);

            GameObject multiBonus = Ui("BonusRows", go.transform);
            Set(screen, "_multiRowBonusPercent", multiBonus);
            Set(screen, "_questDescriptionMultiRow", Text("Description", multiBonus.transform));
            QuestSelectBets selectBets = multiBonus.AddComponent<QuestSelectBets>();
            // Three bet rows are built, each with a bet text and a bonus text under its own root.
            selectBets._rows = new QuestSelectBets.Row[3];
            for (int i = 0; i < selectBets._rows.Length; i++)
            {
                GameObject row = Ui("Row" + i, multiBonus.transform);
                selectBets._rows[i] = new QuestSelectBets.Row { _root = row, _bet = Text("Bet", row.transform), _bonus = Text("Bonus", row.transform) };
            }
            Set(screen, "_questSelectBets", selectBets);

            GameObject chests = Ui("Chests", go.transform);
            Set(screen, "_multiRowChests", chests);
            Set(screen, "_questDescription", Text("Description", chests.transform));
            QuestSelect select = chests.AddComponent<QuestSelect>();
            // Three chest tiers, each with name, goal, min bet and reward texts and a Locked
            // overlay object.
            select._tiers = new QuestSelect.Tier[3];
            for (int i = 0; i < select._tiers.Length; i++)
            {
                Transform tier = Ui("Tier" + i, chests.transform).transform;
                select._tiers[i] = new QuestSelect.Tier { _name = Text("Name", tier), _goal = Text("Goal", tier), _minBet = Text("MinBet", tier), _reward = Text("Reward", tier), _locked = Ui("Locked", tier) };
            }
            Set(screen, "_questSelect", select);

            GameObject betButtons = Ui("BetButtons", go.transform);
            Set(screen, "_betButtons", betButtons);
            // These buttons reach the screen's methods by name; only Continue's object is kept, as
            // the overlay button.
            WindowsScenes.Button("IncreaseBet", betButtons.transform, screen, "IncreaseBetButton", "RAISE BET");
            WindowsScenes.Button("KeepBet", betButtons.transform, screen, "KeepBetButton", "KEEP BET");
            Set(screen, "_overlayButton", WindowsScenes.Button("Continue", go.transform, screen, "OnCloseClick", "GO!").gameObject);

            GameObject confirm = Ui("Confirm", go.transform);
            // The confirm popup starts hidden.
            confirm.SetActive(false);
            Set(screen, "_confirmPopupRoot", confirm);
            Set(screen, "_confirmPopupText", Text("Text", confirm.transform));
        }

        static void Reward(GameObject go)
        {
            go.AddComponent<RectTransform>();
            QuestRewardScreen screen = go.AddComponent<QuestRewardScreen>();
            GameObject anim = Ui("Animation", go.transform, typeof(Animator));
            GenericAnimation animation = anim.AddComponent<GenericAnimation>();
            animation._animator = anim.GetComponent<Animator>();
            // The reward animation's events run in time order: QuestComplete at 0.2 seconds,
            // LevelBar at 0.5 and ShowPrize at 2.5.
            animation._events = new[] { Event(0.2f, "QuestComplete"), Event(0.5f, "LevelBar"), Event(2.5f, "ShowPrize") };
            Set(screen, "_animator", animation);

            GameObject questComplete = Ui("QuestComplete", go.transform);
            Set(screen, "_questComplete", questComplete);
            Set(screen, "_title", Ui("Title", questComplete.transform).transform);
            // The title is read back through Get to parent its text, so _title must be set on the
            // line before; the description below follows the same order.
            Set(screen, "_titleText", Text("Text", ((Transform)Get(screen, "_title")), "QUEST COMPLETE!"));
            Set(screen, "_description", Ui("Description", questComplete.transform).transform);
            Set(screen, "_questDescription", Text("Text", (Transform)Get(screen, "_description")));

            Transform level = Ui("LevelPanel", go.transform).transform;
            Set(screen, "_levelPanel", new QuestRewardScreen.LevelPanel
            {
                _root = level,
                _level = Ui("Level", level).transform,
                _levelText = Text("Text", level),
                _progressBar = Ui("Bar", level, typeof(Image)).transform,
            });
            // The level panel is built fully and only then hidden, so its parts exist while it is
            // off.
            level.gameObject.SetActive(false);
            GameObject vfx = Ui("LevelCompleteVfx", go.transform);
            vfx.SetActive(false);
            Set(screen, "_levelCompleteVfx", vfx);

            Transform chestRoot = Ui("Chest", go.transform, typeof(Image)).transform;
            Set(screen, "_chestRoot", chestRoot);
            WindowButton chestButton = WindowsScenes.Button("Button", chestRoot, screen, "OnChestClicked");
            // The chest button's argument is its own Button component, which OnChestClicked
            // receives.
            chestButton._argument = chestButton.gameObject.AddComponent<Button>();
            // The three chest arrays share an index from 0 to 2, one per difficulty; each root is
            // named by Quest.GetDifficultyText, starts hidden and holds a Closed and an Open
            // child.
            screen._chestRoots = new GameObject[3];
            screen._closedChests = new GameObject[3];
            screen._collectingChests = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                screen._chestRoots[i] = Ui(Quest.GetDifficultyText(i), chestRoot);
                screen._chestRoots[i].SetActive(false);
                screen._closedChests[i] = Ui("Closed", screen._chestRoots[i].transform);
                screen._collectingChests[i] = Ui("Open", screen._chestRoots[i].transform);
            }
            GameObject glow = Ui("Glow", chestRoot);
            glow.SetActive(false);
            Set(screen, "_chestGlow", glow);
            // The prize badge stays active, unlike the glow above it.
            screen._prizeNotifRoot = Ui("PrizeBadge", chestRoot);
            screen._prizeText = Text("Text", screen._prizeNotifRoot.transform);

            Transform prizes = Ui("Prizes", go.transform).transform;
            ((RectTransform)prizes).sizeDelta = new Vector2(810f, 200f);
            Set(screen, "_prizeRoot", prizes);
            Set(screen, "_prizeStart", chestRoot);
            // For each prize, say Gem, this builds GemPrize under the screen itself rather than
            // under Prizes, and sets _gemPrize and _gemText.
            foreach (string prize in new[] { "Coin", "Gem", "Pinata" })
            {
                Transform t = Ui(prize + "Prize", go.transform).transform;
                Set(screen, "_" + prize.ToLowerInvariant() + "Prize", t);
                Set(screen, "_" + prize.ToLowerInvariant() + "Text", Text("Text", t));
            }

            CanvasGroup unlock = Ui("UnlockTier", go.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            Set(screen, "_unlockTierRoot", unlock);
            Set(screen, "_unlockTitle", Text("Title", unlock.transform));
            // The tap hint starts hidden.
            GameObject tap = Ui("TapToContinue", go.transform);
            Text("Text", tap.transform, "Tap the chest to continue");
            tap.SetActive(false);
            Set(screen, "_tapToContinue", tap);
        }

        /// <summary>
        /// Builds one timed, named event for a GenericAnimation's event list.
        /// </summary>
        static GenericAnimation.AnimEvent Event(float time, string name)
        {
            return new GenericAnimation.AnimEvent { _time = time, _name = name };
        }
    }
}
