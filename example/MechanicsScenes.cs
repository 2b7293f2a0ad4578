// The host's part for the theme reel mechanics (J6): the mechanics that the Taxi and UE themes' machine
// prefabs carry, added in code to the themes MachineScenes builds. Both spin strips with mystery symbols
// (example/data/mech-reels.txt): Taxi replaces them by the weights of example/data/taxi-mystery.txt and
// may turn every mid symbol of a losing board into one, and drives the taxi scene whose admin debug buttons
// turn the street and force a sequence; UE replaces them per reel.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Example
{
    using static Scenes;

    public static class MechanicsScenes
    {
        public static void Theme(GameObject go, string id)
        {
            if (id != "Taxi" && id != "UE") return;
            SlotMachineThemeConfig config = go.GetComponent<SlotMachineThemeConfig>();
            config._reelStrips = DataText("mech-reels.txt");
            Symbol mystery = Child(go.transform.Find("Symbols").gameObject, "Hi_Special1").AddComponent<Symbol>();
            mystery._value = SymbolValue.Hi_Special1;
            mystery._symbolStatic = Child(mystery.gameObject, "Art").AddComponent<SymbolStatic>();

            foreach (Symbol symbol in config.GetSymbols())
            {
                // The symbols' art is animated: a still frame, a special animation and a tint shown while dark.
                SymbolAnimation animation = symbol._symbolStatic.gameObject.AddComponent<SymbolAnimation>();
                animation._staticAnimationSR = symbol._symbolStatic.gameObject.AddComponent<SpriteRenderer>();
                animation._reelTint = Child(animation.gameObject, "Tint");
                animation._reelTint.SetActive(false);
            }

            GameObject mechanics = Child(go, "Mechanics");
            if (id == "Taxi")
            {
                mechanics.AddComponent<CustomSymbolReplacement>()._SymbolReplacementData = DataText("taxi-mystery.txt");
                mechanics.AddComponent<CustomRespins>();
                CustomAllSymbolTypeReplace fall = mechanics.AddComponent<CustomAllSymbolTypeReplace>();
                fall._typeToReplace = SymbolType.Mid;
                fall._triggerChance = 0.5f;
                // Only a board without scatters falls.
                fall._preCheckReelSpinConditionBlock = new ReelSpinConditionBlock { _symbol = SymbolValue.Hi_Scatter, _minCount = 0, _maxCount = 0 };

                // Wilds and scatters play their landing animation once the reels stop.
                SymbolLandAnimation land = mechanics.AddComponent<SymbolLandAnimation>();
                land._symbols.Add(SymbolValue.Hi_Wild);
                land._symbols.Add(SymbolValue.Hi_Scatter);
                Child(go, "SymbolLandAnimationFlow").AddComponent<SymbolLandAnimationFlow>().executionOrder = -1;
                TaxiScene(go, config._reelSpinList);
            }
            else
            {
                CustomSymbolReplacementPerReel perReel = mechanics.AddComponent<CustomSymbolReplacementPerReel>();
                perReel._globalWeights = new[] { Weight(SymbolValue.Mid4, 2), Weight(SymbolValue.Mid5, 1) };
                perReel._weightsPerReel = new CustomSymbolReplacementPerReel.WeightsPerReel[5];
                for (int i = 0; i < 5; i++)
                    perReel._weightsPerReel[i] = new CustomSymbolReplacementPerReel.WeightsPerReel { _chanceToOverride = 0.25f, _weights = new[] { Weight(SymbolValue.Mid7, 2), Weight(SymbolValue.Hi_Wild, 1) } };
                perReel._multiReelOverrides = new[] { new CustomSymbolReplacementPerReel.MultiReelOverride { _chanceToOverride = 0.2f, _reelIndexes = new[] { 1, 2, 3 }, _symbolValue = SymbolValue.Mid6 } };

                // Wilds multiply the wins through them by x2 or x3 (x3 or x5 in free spins), x2 more in free spins.
                WildsMultiplier wilds = mechanics.AddComponent<WildsMultiplier>();
                wilds._weights = new[] { Multiplier(2, 2), Multiplier(3, 1) };
                wilds._freeSpinWeights = new[] { Multiplier(3, 1), Multiplier(5, 1) };
                mechanics.AddComponent<ConsistentWildMultipliers>()._extraFreeSpinsMultiplier = 2f;
                mechanics.AddComponent<CustomAnimationsBoardState>();
                mechanics.AddComponent<UEThemeSaves>();

                // Symbols not in the wins are darkened while the paylines show.
                DarkSymbolsWhenNotInPaylines dark = mechanics.AddComponent<DarkSymbolsWhenNotInPaylines>();
                dark._darkMaterial = new Material((Shader)null) { name = "dark" };
                dark._defaultMaterial = new Material((Shader)null) { name = "default" };

                // Two wilds or more make the reel holder pulse after the reels stop.
                ReelHolderSonicMachine holder = mechanics.AddComponent<ReelHolderSonicMachine>();
                holder._reelHolder = Child(go, "ReelHolder").transform;
                Child(go, "ReelHolderSonicMachineFlow").AddComponent<ReelHolderSonicMachineFlow>().executionOrder = -1;

                // The higher bet guide, shown while the bet panel is open.
                UEGuide guide = Child(go, "Guide").AddComponent<UEGuide>();
                guide._higherBetTutorialPrefab = guide._higherBetTutorialTabletPrefab = Player.Prefab("higher-bet-guide", w =>
                {
                    w.AddComponent<RectTransform>();
                    w.AddComponent<FullScreenWindowAnimator>();
                    UEGuideWindow window = w.AddComponent<UEGuideWindow>();
                    window._image = Ui("Image", w.transform, typeof(Image)).transform;
                    window._containerValue = Text("Value", window._image);
                }).GetComponent<UEGuideWindow>();
            }
        }

        /// <summary>
        /// The taxi scene behind the reels: its cameras, the street it drives down, and the full reels
        /// respin sequence its debug button forces (no share, so never picked otherwise).
        /// </summary>
        static void TaxiScene(GameObject go, ReelSpinList list)
        {
            TaxiController taxi = Child(go, "TaxiScene").AddComponent<TaxiController>();
            taxi._t = taxi.transform;
            taxi._cameraRoot = Child(taxi.gameObject, "CameraRoot").transform;
            taxi._cameras = Player.Prefab("taxi-cameras", c => { c.AddComponent<Animator>(); Child(c, "Camera").AddComponent<Camera>(); }).transform;
            StreetBlockController street = taxi._streetBlockController = Child(taxi.gameObject, "Street").AddComponent<StreetBlockController>();
            street._blockPrefab = Player.Prefab("street-block", b => { }).transform;
            street._turnBlockPrefab = Player.Prefab("street-turn", b => { }).transform;

            ReelSpinSequence respin = Object.Instantiate(list._normalSpinNoSuspense);
            respin._statsName = "CTFullReelsRespin";
            list._genericSequences = new System.Collections.Generic.List<ReelSpinSequenceWithProbability> { new ReelSpinSequenceWithProbability(0f, respin, 0f) { maxWinRatio = double.MaxValue } };
        }

        static SymbolValueWeightPair Weight(SymbolValue value, int weight)
        {
            return new SymbolValueWeightPair { _symbolValue = value, _weight = weight };
        }

        static WildsMultiplier.MultiplierWeight Multiplier(int multiplier, int weight)
        {
            return new WildsMultiplier.MultiplierWeight { _multiplier = multiplier, _weight = weight };
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
