/*
 * Checks the board model directly, with no window. Each test builds a four-wide grid and calls
 * Initialize before any move. It then reads the cells back through Values and compares them with
 * the solved layout, the movable cells, a single swap, or a Reset shuffle.
 */
using System.Linq;
using Puzzle15;
using Xunit;

public class GridTests
{
    static int[] Values(Grid grid)
    {
        // Cell k is row k / 4, column k % 4, so the array is row-major; k = 6 reads row 1, column
        // 2.
        return Enumerable.Range(0, 16).Select(k => grid.GetTileIndex(k / 4, k % 4)).ToArray();
    }

    [Fact]
    public void InitializeLaysOutASolvedBoard()
    {
        var grid = new Grid(4);
        grid.Initialize();

        Assert.Equal(Enumerable.Range(1, 15).Append(0), Values(grid));
        Assert.True(grid.IsWon());
    }

    [Fact]
    public void OnlyTheGapsFourNeighboursCanMove()
    {
        var grid = new Grid(4);
        grid.Initialize();
        // These two moves walk the gap from (3,3) to (2,2), an inner cell with all four neighbours
        // on the board.
        grid.MoveTileIndexToEmptySpace(3, 2);
        grid.MoveTileIndexToEmptySpace(2, 2);

        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                // Only cells at Manhattan distance one may move; the gap itself, at distance zero,
                // must report false.
                Assert.Equal(System.Math.Abs(i - 2) + System.Math.Abs(j - 2) == 1, grid.IsMovePossible(i, j));
            }
        }
        Assert.False(grid.IsMovePossible(-1, 2));
        Assert.False(grid.IsMovePossible(2, 4));
    }

    [Fact]
    public void AMoveSwapsTheTileWithTheGap()
    {
        var grid = new Grid(4);
        grid.Initialize();
        grid.MoveTileIndexToEmptySpace(2, 3);

        Assert.Equal(0, grid.GetTileIndex(2, 3));
        Assert.Equal(12, grid.GetTileIndex(3, 3));
        Assert.False(grid.IsWon());
    }

    [Fact]
    public void ResetLeavesASolvableShuffleWithTheGapCornerOnItsCell()
    {
        var grid = new Grid(4);
        grid.Initialize();
        grid.Reset();

        int[] values = Values(grid);
        Assert.Equal(Enumerable.Range(0, 16), values.OrderBy(v => v));

        int[] tiles = values.Where(v => v != 0).ToArray();
        int inversions = 0;
        for (int a = 0; a < tiles.Length; a++)
        {
            inversions += tiles.Skip(a + 1).Count(b => b < tiles[a]);
        }
        int gap = System.Array.IndexOf(values, 0);
        // On a board four wide, the gap's row from the top and the inversions have odd parity together.
        Assert.Equal(1, (inversions + gap / 4) % 2);

        // The gap's top-left corner steps by 115 from 10, so gap 5 expects (125, 125).
        Assert.Equal(new Microsoft.Xna.Framework.Vector2(10 + 115 * (gap % 4), 10 + 115 * (gap / 4)), grid.EmptyTileLocation);
    }
}
