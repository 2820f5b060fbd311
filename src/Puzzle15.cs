/*
 * Runs a sliding fifteen-puzzle game with a home screen and a play screen on a 480 by 800 back
 * buffer. Each frame, Update reads the touch panel (or the left mouse button), acts only on the
 * first frame of a new press, and sends it to the home or play handler for the current screen;
 * Draw then paints that screen. The play handler maps the touch to a cell, asks Grid whether that
 * cell borders the gap, swaps the tile in, records the gap's new pixel corner, and then asks Grid
 * whether the board is solved. Grid keeps the tile numbers in a square array with the gap's row
 * and column in step, while the gap's pixel corner is set by Initialize, Reset or the play
 * handler. Tile numbers double as indexes into the tile texture array, with 0 standing for the
 * gap.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Puzzle15
{
    public class Puzzle15 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Selects which touch handler Update calls and which routine Draw paints.
        /// </summary>
        private enum SCREEN { Home, Play };
        SCREEN currentScreen;

        Texture2D homeScreenBackgroundTexture;
        Rectangle homeScreenRectangle;
        Texture2D titleButtonTexture;
        Rectangle titleButtonRectangle;

        Rectangle startButtonRectangle;
        Rectangle exitButtonRectangle;

        Rectangle resetButtonRectangle;
        Rectangle backButtonRectangle;

        Texture2D gridTexture;
        Rectangle gridRectangle;

        Texture2D gridBorderTexture;
        Rectangle gridBorderRectangle;

        Texture2D youWonTexture;
        Rectangle youWonRectangle;

        Texture2D[] itemTextures;

        bool gameWon;

        Grid grid;

        /// <summary>
        /// True from the frame a press is handled until every contact lifts, so a held finger acts
        /// once rather than on every frame.
        /// </summary>
        bool touching;
        

        public Puzzle15()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            graphics.PreferredBackBufferWidth = 480;
            graphics.PreferredBackBufferHeight = 800;


            // 333333 ticks of 100 ns each is about 33.3 ms, so Update runs roughly 30 times a
            // second.
            TargetElapsedTime = TimeSpan.FromTicks(333333);

            // Extend battery life under lock.
            InactiveSleepTime = TimeSpan.FromSeconds(1);

            // A 4 by 4 board; Initialize lays it out in solved order with the gap in the
            // bottom-right cell, and it is shuffled only when start is pressed.
            grid = new Grid(4);
            grid.Initialize();

            // One texture per cell value, 0 to 15; the grid's values index straight into this
            // array.
            itemTextures = new Texture2D[grid.Size * grid.Size];
          

             gameWon = false;

            currentScreen = SCREEN.Home;
        }

        private void LoadItemTextures()
        {
            for (int i = 0; i < grid.Size * grid.Size; i++)
            {
                // Loads tile0 to tile15; since value 0 marks the gap, tile0 is what the empty cell
                // shows.
                itemTextures[i] = Content.Load<Texture2D>("tile" + Convert.ToString(i));
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            /*** HOME SCREEN ***/
           
            LoadHomeScreenTextures();

            /*** PLAY SCREEN ***/
            LoadPlayScreenTextures();

            LoadItemTextures();
        }

        private void LoadHomeScreenTextures()
        {
            
            homeScreenBackgroundTexture = Content.Load<Texture2D>("homescreen_back");
            homeScreenRectangle = new Rectangle(0, 0, spriteBatch.GraphicsDevice.Viewport.Width, spriteBatch.GraphicsDevice.Viewport.Height);

            titleButtonTexture = Content.Load<Texture2D>("title");

            // Width by width, so on the 480-wide buffer this is a 480 by 480 square at the top.
            titleButtonRectangle = new Rectangle(0, 0, spriteBatch.GraphicsDevice.Viewport.Width, spriteBatch.GraphicsDevice.Viewport.Width);
            // Fixed hit boxes in back-buffer pixels; start and exit are tested only on the home
            // screen, reset and back only on the play screen.
            startButtonRectangle = new Rectangle(38, 203, 256, 100);
            exitButtonRectangle = new Rectangle(175, 462, 222, 120);
            resetButtonRectangle = new Rectangle(108, 510, 262, 101);
            backButtonRectangle = new Rectangle(108, 628, 262, 101);
        }

        private void LoadPlayScreenTextures()
        {
            gridTexture = Content.Load<Texture2D>("playscreen_back");
            gridRectangle = new Rectangle(0, 0, spriteBatch.GraphicsDevice.Viewport.Width, spriteBatch.GraphicsDevice.Viewport.Height);

            gridBorderTexture = Content.Load<Texture2D>("gridborder");
            gridBorderRectangle = new Rectangle(0, 0, spriteBatch.GraphicsDevice.Viewport.Width, spriteBatch.GraphicsDevice.Viewport.Width);

            youWonTexture = Content.Load<Texture2D>("youwon");
            // Covers the same top square as the board, so the banner is drawn over the tiles.
            youWonRectangle = new Rectangle(0, 0, 480, 480);
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back ==
                ButtonState.Pressed)
            {
                // Leaving play keeps the board as it is, but start reshuffles it on the way back
                // in; from the home screen the back button quits.
                if (currentScreen == SCREEN.Play)
                {
                    currentScreen = SCREEN.Home;
                }
                else
                {
                    this.Exit();
                }
            }

            TouchCollection touchCollection = TouchPanel.GetState();

            // Where no touch panel feeds the game, the left mouse button stands in for a finger.
            MouseState mouseState = Mouse.GetState();
            // The mouse is read only when no real touch is present, and becomes a single pressed
            // contact with id 0.
            if (touchCollection.Count == 0 && mouseState.LeftButton == ButtonState.Pressed)
            {
                touchCollection = new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(mouseState.X, mouseState.Y)) });
            }

            // Only the first frame of a press reaches a handler; later frames of the same press
            // fall through both branches.
            if (!touching && touchCollection.Count > 0)
            {
                touching = true;
                // Only the first contact is used; any further fingers are ignored.
                TouchLocation tl = touchCollection.First();

                switch (currentScreen)
                {
                    case SCREEN.Home:
                        HandleHomeScreenTouch(tl);
                        break;
                    case SCREEN.Play:
                        HandlePlayScreenTouch(tl);
                        break;
                }
            }
            else if (touchCollection.Count == 0)
            {
                // Re-arms only when no contact remains, so lifting one of two fingers does not
                // trigger a second action.
                touching = false;
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // With the default sort mode SpriteBatch draws in call order, so later draws land on
            // top of earlier ones.
            spriteBatch.Begin();
            switch (currentScreen)
            {
                case SCREEN.Home:
                    DrawHomeScreen();
                    break;
                case SCREEN.Play:
                    DrawPlayScreen();
                    break;
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }

        private void DrawHomeScreen()
        {
            spriteBatch.Draw(homeScreenBackgroundTexture,
                        homeScreenRectangle,
                        Color.White);
        }

        private void DrawWonMessage()
        {
            spriteBatch.Draw(youWonTexture, youWonRectangle, Color.White);
        }

        private void DrawPlayScreen()
        {
            // Order matters: background, then border, then tiles, then the win banner over
            // everything.
            DrawGrid();
            DrawGridItems();

            if (gameWon)
            {
                DrawWonMessage();
            }
        }

        private void DrawGrid()
        {
            spriteBatch.Draw(gridTexture, 
                             gridRectangle,
                             Color.White);

            spriteBatch.Draw(gridBorderTexture, 
                             gridBorderRectangle, 
                             Color.White);

            
        }

        private void DrawGridItems()
        {
            Rectangle tileRectangle = Rectangle.Empty;
            int rowsCount = grid.Size;
            int columnsCount = grid.Size;

            for (int i = 0; i < rowsCount; i++)
            {
                for (int j = 0; j < columnsCount; j++)
                {
                    // Cell (i, j) has its top-left at (BorderSize + j·w, BorderSize + i·h), with w
                    // and h from tile1's texture; if tiles are 115 pixels, as Reset's step
                    // assumes, cell (3, 3) sits at 355, 355.
                    tileRectangle = new Rectangle(
                        grid.BorderSize + j * itemTextures[1].Width, 
                        grid.BorderSize + i * itemTextures[1].Height,
                        itemTextures[1].Width,
                        itemTextures[1].Height);

                   
                    // The number held in the cell picks the texture, so the gap draws tile0.
                    spriteBatch.Draw(itemTextures[grid.GetTileIndex(i, j)], tileRectangle, Color.White);
                }
            }
        }

        private void HandlePlayScreenTouch(TouchLocation touch)
        {
            float touchX = touch.Position.X;
            float touchY = touch.Position.Y;

            Rectangle tileRectangle = Rectangle.Empty;
            int rowsCount = grid.Size;
            int columnsCount = grid.Size;

          
        
                // Back is tested first and returns, so that touch neither moves a tile nor runs
                // the win check.
                if (backButtonRectangle.Contains((int)touchX, (int)touchY))
                {
                    currentScreen = SCREEN.Home;
                    return;
                }

                // After a reset the rest of the handler still runs for the same touch, including
                // the tile search and the win check.
                if (resetButtonRectangle.Contains((int)touchX, (int)touchY))
                {
                    grid.Reset();
                    gameWon = false;
                }

                // Once the game is won the tiles stop reacting until reset or start is pressed.
                if (!gameWon)
                {
                    for (int i = 0; i < rowsCount; i++)
                    {
                        for (int j = 0; j < columnsCount; j++)
                        {
                            // Must match the geometry in DrawGridItems so that the hit test lines
                            // up with what is drawn.
                            tileRectangle = new Rectangle(
                                grid.BorderSize + j * itemTextures[1].Width,
                                grid.BorderSize + i * itemTextures[1].Height,
                                itemTextures[1].Width,
                                itemTextures[1].Height);


                            if (tileRectangle.Contains((int)touchX, (int)touchY))
                            {
                                // Built from the stored pixel corner, not from the gap's row and
                                // column, so that corner has to stay current for taps on the gap
                                // to be ignored.
                                Rectangle emptyTileRectangle = new Rectangle(Convert.ToInt32(grid.EmptyTileLocation.X), 
                                                            Convert.ToInt32(grid.EmptyTileLocation.Y),
                                                            itemTextures[1].Width,
                                                            itemTextures[1].Height);
                            
                            
                            
                                if (!emptyTileRectangle.Contains((int)touchX, (int)touchY))
                                {
                                    // Only a tile directly above, below, left or right of the gap
                                    // moves; diagonal or distant taps do nothing.
                                    if (grid.IsMovePossible(i, j))
                                    {
                                        grid.MoveTileIndexToEmptySpace(i, j);
                                        // After the swap the gap occupies the touched cell, so its
                                        // pixel corner becomes that tile's corner.
                                        grid.SetEmptyTileLocation(new Vector2(tileRectangle.Location.X, tileRectangle.Location.Y));
                                    }

                                   
                                }
                            }

                        }


                    }
                }

                // Check winner
                if (grid.IsWon())
                {
                    // Runs after every play-screen touch, a reset press included; once set, the
                    // tiles stay frozen until reset or start clears it.
                    gameWon = true;
                }
            }

        private void HandleHomeScreenTouch(TouchLocation touch)
        {
            float touchX = touch.Position.X;
            float touchY = touch.Position.Y;


            if (startButtonRectangle.Contains((int)touchX, (int)touchY))
            {
                // Every start reshuffles from the current board and clears the win flag before
                // switching screens.
                grid.Reset();
                gameWon = false;

                currentScreen = SCREEN.Play;
                return;
            }

            if (exitButtonRectangle.Contains((int)touchX, (int)touchY))
            {
                this.Exit();
            }
        }
    }


     /// <summary>
     /// Holds the puzzle state: tile numbers by row and column, plus the gap's cell and pixel
     /// corner.
     /// </summary>
     class Grid
    {
        /// <summary>
        /// Indexed [row, column]; after Initialize it holds 1 to 15 and a single 0 for the gap.
        /// </summary>
        private int[,] valuesGrid;
        private int _size;
        private int _count;

        /// <summary>
        /// Pixel top-left of the gap's cell on screen, read by the play handler to ignore taps on
        /// the gap.
        /// </summary>
        private Vector2 emptyTileLocation;

        /// <summary>
        /// Row and column of the gap; IsMovePossible and MoveTileIndexToEmptySpace both measure
        /// from these.
        /// </summary>
        private int emptyTileI;
        private int emptyTileJ;

        public int Size
        {
            get { return _size; }
        }

        public int Count
        {
            get { return _count; }
        }

        public int BorderSize
        {
            // Pixel offset of the board from the screen's top-left corner.
            get { return 10; }
        }

        public Vector2 EmptyTileLocation
        {
            get { return emptyTileLocation; }
            set { emptyTileLocation = value; }
        }

        public Grid(int size)
        {
            _size = size;
            _count = _size * _size;
            valuesGrid = new int[_size, _size];

            // Here Reset runs on the freshly allocated array, so Initialize must follow to place
            // the numbered tiles.
            Reset();
        }

        public void Initialize()
        {
            int rowsCount = _size;
             int columnsCount = _size;

             // Starting at 1 fills the cells row by row with 1 to 16 on a 4 by 4 board.
             int index = 1;
             int i;

             for (i = 0; i < rowsCount; i++)
             {
                 for (int j = 0; j < columnsCount; j++)
                 {
                     valuesGrid[i, j] = index;
                     index++;
                 }
             }

             // The loop leaves i equal to the size, so i - 1 is the last row; reusing it for the
             // column picks the bottom-right cell, whose 16 becomes the gap's 0.
             i = i - 1;

             valuesGrid[i, i] = 0;

            emptyTileI = i;
            emptyTileJ = i;

            // 355 = BorderSize 10 + 3 × 115, the same formula Reset uses for cell (3, 3).
            emptyTileLocation.X = 355;
            emptyTileLocation.Y = 355;

         
        }

        public void Reset()
        {
            // Seeded from the clock's ticks truncated to int, so successive resets give different
            // shuffles.
            Random r = new Random((int)DateTime.Now.Ticks);
            int direction;

            // 1000 random attempts; moves off the edge are skipped, so fewer slides actually
            // happen, and each one applied is legal, keeping the board solvable.
            for (int i = 0; i < 1000; i++)
            {
               
                direction=r.Next(4);

                switch(direction)
                {
                    // Directions 0 to 3 slide in the tile above, below, left or right of the gap,
                    // in that order.
                    case 0 : if(IsMovePossible(emptyTileI-1,emptyTileJ))
                    {
                        MoveTileIndexToEmptySpace(emptyTileI-1,emptyTileJ);
                    
                    }
                    break;

                    case 1: if (IsMovePossible(emptyTileI + 1, emptyTileJ))
                    {
                        MoveTileIndexToEmptySpace(emptyTileI + 1, emptyTileJ);
                    
                    }
                    break;
                    case 2: if (IsMovePossible(emptyTileI, emptyTileJ - 1))
                    {
                        MoveTileIndexToEmptySpace(emptyTileI, emptyTileJ -1);
                    
                    }
                    break;
                    case 3: if (IsMovePossible(emptyTileI, emptyTileJ + 1))
                    {
                        MoveTileIndexToEmptySpace(emptyTileI, emptyTileJ + 1);
                        
                    }
                    break;
                }
            }

            // The gap's pixel corner follows it to its new cell, as Initialize sets it.
            emptyTileLocation.X = BorderSize + 115 * emptyTileJ;
            emptyTileLocation.Y = BorderSize + 115 * emptyTileI;
        }

        public int GetTileIndex(int i, int j)
        {
            return valuesGrid[i, j];
        }

        public void SetTileIndex(int i, int j, int val)
        {
             valuesGrid[i, j]=val;
        }

        public void SetEmptyTileLocation(Vector2 location)
        {
            emptyTileLocation = location;
        }

        /// <summary>
        /// Swaps the cell's value with the gap's and moves the gap's indexes there, without
        /// checking adjacency or touching the pixel corner; e.g. with the gap at (3, 3), moving (2,
        /// 3) puts its number at (3, 3) and the gap at (2, 3).
        /// </summary>
        public void MoveTileIndexToEmptySpace(int i, int j)
        {
            int temp=valuesGrid[i,j];

            valuesGrid[i,j] = valuesGrid[emptyTileI,emptyTileJ];

            valuesGrid[emptyTileI, emptyTileJ] = temp;


            emptyTileI = i;
            emptyTileJ = j;

        }

        public bool IsMovePossible(int i, int j)
        {
            // Out-of-range cells are rejected first, which lets Reset try neighbours past the edge
            // without going out of the array.
            if ((i < 0) || (i >= _size) || (j < 0) || (j >= _size))
            {
                return false;
            }

            // Same column, one row above or below the gap.
            if ((i == emptyTileI - 1) || (i == emptyTileI + 1))
            {
                if (j == emptyTileJ)
                {
                    return true;
                }
            }

            if ((j == emptyTileJ - 1) || (j == emptyTileJ + 1))
            {
                if (i == emptyTileI)
                {
                    return true;
                }
            }
            // Diagonal cells, farther cells and the gap itself all end up here.
            return false;
        }

        public bool IsWon()
        {
            bool won = true;
            int val=1;

            // With the gap off both the last row and the last column, the board cannot be solved,
            // so no scan is needed.
            if ((emptyTileI != _size - 1) && (emptyTileJ != _size - 1))
            {
                won = false;
               
            }
            else
            {
          
            // Scans row by row expecting 1, 2, 3 and so on; if the gap lies elsewhere on the last
            // row or column, its 0 sits where a number is expected, e.g. 12 at (2, 3), and the
            // check fails.
            for (int i = 0; i < _size; i++)
            {
                for (int j = 0; j < _size; j++)
                {

                    // Skips the final cell, where the gap belongs; since this is the last inner
                    // step of the last row, the scan ends there.
                    if ((i == _size - 1) && (j == _size - 1))
                        break;

                    if (valuesGrid[i, j] != val)
                    {
                        won = false;
                        // Leaves only the inner loop; later rows are still scanned, but won stays
                        // false.
                        break;
                    }
                    val++;

                }
            }
        }
 	        return won;
        }
    }
}
