/*
 * Checks the hex geometry and indexing that the pathfinding uses. A Hex keeps three sizes in step:
 * r, the inner radius, R, the outer radius, and T, its side, which for a regular hexagon equals R.
 * Grid and RadialPositionFinding map world points to cells. Index gives Chebyshev and octile
 * distances and arithmetic on cells.
 */
using Assets._Scripts.Game.HexPathfinding;
using Xunit;

namespace Game.Tests
{
    public class HexGridTests
    {
        [Fact]
        public void SettingAnySizeOfAHexRecomputesTheOthers()
        {
            // With r of 1, R comes out at 2/√3, about 1.1547, and T equals it.
            var hex = new Hex { r = 1f };
            Assert.Equal(2f / System.MathF.Sqrt(3f), hex.R, 4);
            Assert.Equal(hex.R, hex.T);

            // With R of 2, r becomes √3, about 1.732.
            hex.R = 2f;
            Assert.Equal(System.MathF.Sqrt(3f), hex.r, 4);
            Assert.Equal(2f, hex.T);

            hex.T = 4f;
            Assert.Equal(4f, hex.R);
            Assert.Equal(2f * System.MathF.Sqrt(3f), hex.r, 4);
        }

        [Fact]
        public void ALoadedHexKnowsThePointsInsideIt()
        {
            // A round trip through JsonUtility, so the hex under test is one loaded from JSON.
            var hex = UnityEngine.JsonUtility.FromJson<Hex>(UnityEngine.JsonUtility.ToJson(new Hex { R = 1f }));
            Assert.True(hex.PointInHex(UnityEngine.Vector2.zero, new UnityEngine.Vector2(0.5f, 0f)));
            Assert.True(hex.PointInHex(UnityEngine.Vector2.zero, new UnityEngine.Vector2(0f, 0.95f)));
            // With R of 1 a corner lies on the y axis, so 0.95 up is inside. Along x the edge is
            // only r, about 0.866, away, so 0.95 across is outside.
            Assert.False(hex.PointInHex(UnityEngine.Vector2.zero, new UnityEngine.Vector2(0.95f, 0f)));
        }

        [Fact]
        public void TheRadialLookupFindsTheCellUnderAPoint()
        {
            var grid = new Grid(new UnityEngine.Rect(0, 0, 20, 20), new Hex { R = 1f }, true);
            var finding = new RadialPositionFinding(grid, new[] { new Index(5, 5) });
            // two rows out: the far end of the reference point's own column
            Assert.Equal("W 5 L 7", finding.GetIndex(grid.GetNode(5, 7).Position).ToString());
            // the first cell probed in that row is locked, its mirror is not
            grid.GetNode(6, 4).IsLock = true;
            // Locking (6, 4) makes the lookup answer with its mirror, (4, 4).
            Assert.Equal("W 4 L 4", finding.GetIndex(grid.GetNode(4, 4).Position).ToString());
        }

        [Fact]
        public void IndexDistancesAreChebyshevAndOctile()
        {
            var from = new Index(1, 2);
            var to = new Index(4, 8);
            // Chebyshev distance: the larger of the steps, max(3, 6), is 6, whichever way round.
            Assert.Equal(6, Index.Distance(from, to));
            Assert.Equal(6, Index.Distance(to, from));
            // three diagonal steps and three straight ones
            Assert.Equal(3 * 1.4142135f + 3, Index.DiagonalDistance(from, to), 4);
            // Indices add by their parts: (1, 2) plus (4, 8) is (5, 10).
            Assert.Equal(new Index(5, 10).W, (from + to).W);
            // Scaling (3, 5) by 0.5 gives an L of 2, not 2.5.
            Assert.Equal(new Index(1, 2).L, (new Index(3, 5) * 0.5f).L);
        }
    }
}
