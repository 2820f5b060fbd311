// Creates the puzzle game, runs its loop until it exits, then disposes it.
using (var game = new Puzzle15.Puzzle15())
    game.Run();
