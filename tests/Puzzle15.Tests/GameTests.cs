using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Puzzle15;
using Xunit;

// Drives the real game in its window: taps with the mouse through xdotool and reads what each
// frame drew, one step every few frames.
sealed class Player : DrawableGameComponent
{
    public static readonly Color Home = new Color(46, 94, 140), Play = new Color(60, 122, 74), YouWon = new Color(194, 59, 59);

    public readonly Color[] Pixels = new Color[480 * 800];
    readonly Queue<Action> steps = new Queue<Action>();
    public int Frames { get; private set; }

    public Player(Game game) : base(game)
    {
        game.Components.Add(this);
        // A tap that closes the game is let go here, or the next game would start under a pressed button.
        game.Exiting += delegate { Xdotool("mouseup 1"); };
    }

    public int StepsLeft { get { return steps.Count; } }

    public Player Then(Action step) { steps.Enqueue(step); return this; }

    public Player Tap(Func<Point> at)
    {
        return Then(() =>
        {
            Point point = at() + Game.Window.ClientBounds.Location;
            Xdotool($"mousemove {point.X} {point.Y} mousedown 1");
        }).Then(() => Xdotool("mouseup 1"));
    }

    public Player Tap(int x, int y) { return Tap(() => new Point(x, y)); }

    public Color At(int x, int y) { return Pixels[y * 480 + x]; }

    // The middle of cell k, row-major.
    public static Point Cell(int k) { return new Point(67 + 115 * (k % 4), 67 + 115 * (k / 4)); }

    // The value of the tile drawn in cell k: tileN is a grey of level 16 * N.
    public int Tile(int k) { return At(Cell(k).X, Cell(k).Y).R / 16; }

    public int[] Board() { return Enumerable.Range(0, 16).Select(Tile).ToArray(); }

    public override void Draw(GameTime gameTime)
    {
        GraphicsDevice.GetBackBufferData(Pixels);
        if (++Frames % 4 == 0)
        {
            if (steps.Count == 0)
            {
                throw new TimeoutException("the game is still running after the last step");
            }
            steps.Dequeue()();
        }
    }

    static void Xdotool(string arguments)
    {
        Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false }).WaitForExit();
    }
}

// A game is never disposed here: once SDL has shut down with the first one, Mesa's GLX crashes the
// process when the next one opens its window, so each test leaves its game behind.
public class GameTests
{
    [Fact]
    public void TheGameLoadsItsTexturesAndDrawsItsFirstFrame()
    {
        var game = new Puzzle15.Puzzle15();
        var player = new Player(game);
        // LoadContent throws unless all 21 textures load; the window is not shown yet, so its
        // pixels are read in the tests that run the game.
        game.RunOneFrame();

        Assert.Equal(1, player.Frames);
    }

    [Fact]
    public void ItOpensOnTheHomeScreenAndTapsStartSlideResetGoBackAndExit()
    {
        var game = new Puzzle15.Puzzle15();
        var player = new Player(game);
        int[] board = null;
        int gap = 0, far = 0, near = 0;
        player.Then(() => Assert.Equal(Player.Home, player.At(240, 400)));
        player.Tap(150, 250).Then(() =>
        {
            Assert.Equal(Player.Play, player.At(240, 700));
            board = player.Board();
            Assert.Equal(Enumerable.Range(0, 16), board.OrderBy(v => v));
            gap = Array.IndexOf(board, 0);
            // Two cells away in the gap's row, and next to it in its column.
            far = gap / 4 * 4 + (gap + 2) % 4;
            near = gap < 4 ? gap + 4 : gap - 4;
        });
        player.Tap(() => Player.Cell(far)).Then(() => Assert.Equal(board, player.Board()));
        player.Tap(() => Player.Cell(near)).Then(() =>
        {
            Assert.Equal(0, player.Tile(near));
            Assert.Equal(board[near], player.Tile(gap));
            board = player.Board();
        });
        player.Tap(240, 560).Then(() => Assert.NotEqual(board, player.Board()));
        player.Tap(240, 680).Then(() => Assert.Equal(Player.Home, player.At(240, 400)));
        player.Tap(280, 520);

        game.Run();
        // Closed on the Exit press, before the step that lets it go.
        Assert.Equal(1, player.StepsLeft);
    }

    [Fact]
    public void ASolvedBoardShowsTheWinPictureAndFreezesUntilResetOrStart()
    {
        var game = new Puzzle15.Puzzle15();
        var player = new Player(game);
        var grid = (Grid)typeof(Puzzle15.Puzzle15).GetField("grid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        // One tap from solved: 15 sits in the bottom-right cell, the gap left of it.
        Action oneMoveFromSolved = () =>
        {
            grid.Initialize();
            grid.MoveTileIndexToEmptySpace(3, 2);
            grid.SetEmptyTileLocation(new Vector2(240, 355));
        };

        player.Tap(150, 250).Then(oneMoveFromSolved);
        player.Tap(() => Player.Cell(15)).Then(() => Assert.Equal(Player.YouWon, player.At(240, 240)));
        player.Tap(() => Player.Cell(14)).Then(() =>
        {
            Assert.Equal(0, grid.GetTileIndex(3, 3));
            Assert.Equal(Player.YouWon, player.At(240, 240));
        });
        player.Tap(240, 680).Tap(150, 250).Then(() => Assert.NotEqual(Player.YouWon, player.At(240, 240)));
        player.Then(oneMoveFromSolved).Tap(() => Player.Cell(15)).Then(() => Assert.Equal(Player.YouWon, player.At(240, 240)));
        player.Tap(240, 560).Then(() => Assert.NotEqual(Player.YouWon, player.At(240, 240))).Then(game.Exit);

        game.Run();
        Assert.Equal(0, player.StepsLeft);
    }
}
