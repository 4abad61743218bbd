using System.Linq;
using Assets._Scripts.Game;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.GamePlayer.OrderableActions;
using Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;
using UnityStandIn;
using Xunit;
using static Game.Tests.BattleCoreTests;

namespace Game.Tests
{
    // The grid, path finding and targeting rules the battle's units rest on.
    public class BattleRuleTests
    {
        static Target Spawn(string key, byte team, int w, int l) =>
            NetServices.Instance.GetFreeObject(key, team, new Index(w, l), Quaternion.identity).GetComponent<Target>();

        [Fact]
        public void TheLoadedGridPutsEachIndexWhereItsNodeStands()
        {
            Play(1, 0.1f);
            var grid = GridBuilder.Instance.Grid;
            foreach (var (w, l) in new[] { (0, 1), (45, 40), (46, 40), (90, 80) })
                Assert.True((grid.GetIndexPosition(w, l) - grid.GetNode(w, l).Position).magnitude < 0.001f, w + " " + l);
        }

        [Fact]
        public void AUnitWalledInAtTheGridsEdgeFindsItsWayRound()
        {
            Play(1, 1f);
            // Only the cell behind it, away from its target, is left open; two of its neighbours are off the grid.
            var start = GridBuilder.Instance.Grid.GetNode(0, 40);
            var castle = InPlay(0).First(t => t.name.Contains("Castle"));
            foreach (var node in start.Neighbors.Where(n => n != null && !(n.Index.W == 0 && n.Index.L == 39))) node.Set(castle);

            var unit = Spawn("Myrmidon", 0, 0, 40);
            Engine.Run(3f);

            Assert.True(unit.Hex.Index.W >= 2, unit.Hex.Index.ToString());
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AUnitOnADetourStepsFromCellToNeighbouringCell()
        {
            Play(1, 1f);
            // Walled in but for the cell behind it, the unit searches a detour of several steps.
            var start = GridBuilder.Instance.Grid.GetNode(10, 40);
            var castle = InPlay(0).First(t => t.name.Contains("Castle"));
            foreach (var node in start.Neighbors.Where(n => !(n.Index.W == 10 && n.Index.L == 39))) node.Set(castle);

            var unit = Spawn("Myrmidon", 0, 10, 40);
            var cell = unit.Hex;
            for (var frame = 0; frame < 90; frame++)
            {
                Engine.Frame(1f / 30f);
                Assert.True(unit.Hex == cell || cell.Neighbors.Contains(unit.Hex), cell.Index + " to " + unit.Hex.Index);
                cell = unit.Hex;
            }
            Assert.True(Index.Distance(unit.Hex.Index, start.Index) >= 2, unit.Hex.Index.ToString());
        }

        [Fact]
        public void AnArtilleryUnitFindsEnemiesRoundItsCellAndCanBeBanished()
        {
            Play(1, 1f);
            var catapult = Spawn("Catapult", 0, 45, 40);
            var grove = Spawn("Treant Grove", 1, 46, 40);
            var found = new Target[4];
            var offsets = new[] { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1), new Vector3(-1, 0, 0), new Vector3(0, -1, 0), new Vector3(0, 0, -1) };
            Assert.Equal(1, catapult.GetComponent<TargetSystem>().GetEnamyesInArea(catapult.Hex.Index, 2f, offsets, found));
            Assert.Same(grove, found[0]);
            // A box, as turned any way, holds what lies in it on every side of its centre: here a unit three to the west.
            var myrmidon = Spawn("Myrmidon", 1, 43, 40);
            myrmidon.Hex.Set(myrmidon);
            var system = catapult.GetComponent<TargetSystem>();
            Assert.Contains(myrmidon, found.Take(system.GetEnamyesInArea(catapult.Hex.Index, new Vector3(3.5f, 0, 0.5f), Quaternion.identity, found)));
            Assert.Contains(myrmidon, found.Take(system.GetEnamyesInArea(catapult.Hex.Index, new Vector3(0.5f, 0, 3.5f), Quaternion.Euler(0, 90, 0), found)));
            // At the grid's edge both leave out the cells off it.
            Assert.Equal(0, system.GetEnamyesInArea(new Index(0, 40), 4f, offsets, found));
            Assert.Equal(0, system.GetEnamyesInArea(new Index(0, 40), new Vector3(3.5f, 0, 3.5f), Quaternion.identity, found));

            var druid = Spawn("Druid", 1, 46, 41);
            var banish = druid.GetComponent<Banish>();
            MergeAttack.SetSkillDamage(banish.AttackData, catapult.DefendData, banish);
            Engine.Frame(0.1f);
            Assert.Equal(0, catapult.DefendData.Stats.Speed);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AUnitWithNoTargetLeftTakesTheOneThatAttacksIt()
        {
            Play(1, 1f);
            // the enemy's castle and towers gone, as when they fall
            foreach (var fort in InPlay(1)) fort.Stop();
            var system = Spawn("Myrmidon", 0, 60, 48).GetComponent<TargetSystem>();
            Assert.Null(system.TargetObject);
            // asked twice in a frame, as its attack and its skills ask
            system.NeadNewTarget(false);
            system.NeadNewTarget(false);

            var harpooner = Spawn("Harpooner", 1, 60, 52);
            system.AddAttacker((IDynamicTarget)harpooner, 1);
            system.NeadNewTarget(false);
            Assert.Same(harpooner, system.TargetObject);
        }
    }
}
