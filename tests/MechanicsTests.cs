using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class MechanicsTests
    {
        const string Machine = "Cameras/Root/slot-machine(Clone)/UI/";

        static GameServer.Server Enter(string theme)
        {
            GameServer.Server server = NewPlayer.BootToLobby();
            Assert.True(NewPlayer.RunUntil(() => UiManager.instance.CanLeaveLobby() && TuningDataManager._data != null, 10f));
            Player.Tap("Canvas/tiled-lobby(Clone)/Scroll/Tiles/" + theme);
            Assert.True(NewPlayer.RunUntil(() => SlotMachine.instance._themeConfig != null, 5f));
            Player.Step(2);
            return server;
        }

        static void SpinToEnd(int seed)
        {
            Brain.instance._rnd = new UnityRandom(seed);
            Player.Key(KeyCode.Space);
            Player.Step(2);
            Assert.True(NewPlayer.RunUntil(() => !SlotMachine.instance.IsSpinningOrEndOfSpin, 10f));
        }

        /// <summary>The strip symbol under each cell of the final board.</summary>
        static SymbolValue[][] Strips(SymbolCollectionManagerModel scmm)
        {
            string[] lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, "data", "mech-reels.txt"));
            return scmm._finalBoard.Select((reel, r) => reel.Select(c => SlotMachineSpinResolverModel.StringToSymbolValue(lines[r].Split('\t')[c._reelStripPosition])).ToArray()).ToArray();
        }

        [Fact]
        public void TaxiSpinsShowTheMysterySymbolsReplacedByTheirWeights() { NewPlayer.Run(typeof(MechanicsTests), nameof(Taxi)); }

        static void Taxi()
        {
            using GameServer.Server server = Enter("Taxi");
            SlotMachineModel model = SlotMachine.instance._model;
            model.GetCustomMechanics<CustomAllSymbolTypeReplace>()._triggerChance = 0f;
            int mysteries = 0;
            for (int seed = 1; seed <= 4; seed++)
            {
                SpinToEnd(seed);
                SymbolCollectionManagerModel scmm = model._symbolCollectionManagerModel;
                SymbolValue[][] strips = Strips(scmm);
                SymbolValue[] picks = scmm._finalBoard.SelectMany((reel, r) => reel.Where((c, row) => strips[r][row] == SymbolValue.Hi_Special1)).Select(c => c._symbolValue).Distinct().ToArray();
                Assert.True(picks.Length <= 1);
                Assert.All(picks, p => Assert.Contains(p, new[] { SymbolValue.Mid7, SymbolValue.Mid6, SymbolValue.Hi_Wild }));
                mysteries += picks.Length;
                for (int reel = 0; reel < 5; reel++)
                    Assert.Equal(scmm._finalBoard[reel].Select(c => c._symbolValue), ReelManagerView.instance.GetSymbols(reel).Select(s => s._SymbolValue));
            }
            Assert.True(mysteries > 0);
        }
    }
}
