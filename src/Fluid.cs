/*
 * Simulates fluid on a grid of GridSize-pixel cells spanning the screen area, where each cell
 * holds an amount up to AmountMax and a velocity. Initialize creates the static grid on its first
 * call and, on each call, works out which cells level geometry blocks; it must run before
 * UpdateTest. UpdateTest refills one fixed source cell, then scans rows top to bottom, adding
 * gravity to each enabled cell and letting it pull fluid from its eight neighbours through
 * FluidCheck. FluidCheck adds to shared static totals that UpdateTest averages into the cell's
 * velocity. Cells change in place, so later cells in the scan see earlier results.
 */
#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace CuteThingsDyingViolently
{
    public struct FluidCell
    {
        public bool Enabled;
        private bool filled;
        public float AmountMax;
        private float amount;
        public Vector2 Velocity;
        public bool DontModifyVelocity;

        public Rectangle DrawRectangle;

        /// <summary>
        /// Read-only; it changes only through the Amount setter, so it stays in step with Amount.
        /// </summary>
        public bool Filled
        {
            get { return filled; }
        }
        public float Amount
        {
            get { return amount; }
            // Negative values are clamped to 0 and Filled is recomputed, so setting -3 stores 0
            // and clears Filled. The setter does not cap at AmountMax; FluidCheck limits each
            // transfer to the free space instead.
            set
            {
                amount = value;
                if (amount < 0) { amount = 0; }
                if (amount == 0) { filled = false; }
                else { filled = true; }
            }
        }

        /// <summary>
        /// Zeroing the whole struct first meets the rule that a struct constructor assigns every
        /// field. A default FluidCell() skips this constructor and keeps AmountMax at 0, which
        /// leaves FluidCheck no free space to fill.
        /// </summary>
        public FluidCell(bool enb)
        {
            this = new FluidCell();
            Enabled = enb;
            filled = false;
            amount = 0;
            Velocity = Vector2.Zero;
            AmountMax = 256;
            DontModifyVelocity = false;
            DrawRectangle = new Rectangle();
            DrawRectangle.Width = DrawRectangle.Height = FluidManager.GridSize;
        }
    }
    public static class FluidManager
    {
        #region Declarations
        /// <summary>
        /// Xsize, Ysize and every loop bound divide by this value, but the grid array is sized only
        /// when first created, so the value must not change after Initialize.
        /// </summary>
        public static int GridSize = 16;

        public static FluidCell[,] FluidGrid;
        public static float Gravity = 1;
        /// <summary>
        /// Integer division drops partial cells: a 1000-pixel-wide screen gives 62 columns and
        /// leaves 8 pixels uncovered.
        /// </summary>
        public static int Xsize { get { return CTMain.SCREENAREA.Width / GridSize; } }
        public static int Ysize { get { return CTMain.SCREENAREA.Height / GridSize; } }

        private static int xx = 0;
        private static int yy = 0;

        private static Vector2 velocityInherit = Vector2.Zero;
        private static float velocityInheritXcheck = 0;
        private static float velocityInheritYcheck = 0;
        private static float testAmount = 0;
        #endregion
        #region Initialize()
        public static void Initialize()
        {
            // The grid is allocated only once; later calls keep amounts and velocities and only
            // recompute Enabled.
            if (FluidGrid == null)
            {
                FluidGrid = new FluidCell[CTMain.SCREENAREA.Width / GridSize, CTMain.SCREENAREA.Height / GridSize];

                for (int yIndex = 0; yIndex < CTMain.SCREENAREA.Height / GridSize; yIndex++)
                {
                    for (int xIndex = 0; xIndex < CTMain.SCREENAREA.Width / GridSize; xIndex++)
                    {
                        FluidGrid[xIndex, yIndex] = new FluidCell(true);
                        FluidGrid[xIndex, yIndex].DrawRectangle.X = xIndex * GridSize;
                        FluidGrid[xIndex, yIndex].DrawRectangle.Y = yIndex * GridSize;
                    }
                }
            }

            // Cells fully covered by a solid, breakable or enabled coloured block are disabled.
            // Cells are turned back on first, so a grid reused across levels drops old walls.
            for (int yIndex = 0; yIndex < CTMain.SCREENAREA.Height / GridSize; yIndex++)
            {
                for (int xIndex = 0; xIndex < CTMain.SCREENAREA.Width / GridSize; xIndex++)
                {
                    FluidGrid[xIndex, yIndex].Enabled = true;
                    if (CTIngame.LevelCurrent != null)
                    {
                        foreach (LevelObject lvlObj in CTIngame.LevelCurrent.ListAllObjects)
                        {
                            if (lvlObj.Type == typeof(LevelSolidObject) || lvlObj.Type == typeof(LevelBreakableObject) || (lvlObj.Type == typeof(LevelColoredObject) && lvlObj.Enabled))
                            {
                                // Contains needs the whole cell inside the object, so partly
                                // covered cells stay enabled. One covering object is enough to
                                // stop the search.
                                if (lvlObj.BoundingRectangle.Contains(FluidGrid[xIndex, yIndex].DrawRectangle))
                                { FluidGrid[xIndex, yIndex].Enabled = false; break; }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        public static void UpdateTest(GameTime gameTime)
        {
            // The source cell is refilled to capacity on every call with a fixed Y velocity of 80,
            // and DontModifyVelocity stops the averaging below from replacing it. The grid needs
            // at least 41 columns and 23 rows for this index.
            FluidGrid[40, 22].Amount = FluidGrid[40, 22].AmountMax;
            FluidGrid[40, 22].Velocity.Y = 80;
            FluidGrid[40, 22].DontModifyVelocity = true;

            for (yy = 0; yy < CTMain.SCREENAREA.Height / GridSize; yy++)
            {
                for (xx = 0; xx < CTMain.SCREENAREA.Width / GridSize; xx++)
                {
                    if (FluidGrid[xx, yy].Enabled)
                    {
                        // Gravity is added before the neighbour pass. If any neighbour then pushes
                        // in vertically, the Y velocity is replaced by their average, so this
                        // increment lasts only while nothing flows in from above or below.
                        FluidGrid[xx, yy].Velocity.Y += FluidManager.Gravity;

                        velocityInherit.X = velocityInherit.Y = velocityInheritXcheck = velocityInheritYcheck = 0;
                        for (int yA = -1; yA < 2; yA++)
                        {
                            for (int xA = -1; xA < 2; xA++)
                            {
                                // Every neighbour inside the grid passes this test; the cell itself
                                // is skipped.
                                if (!(yA == 0 && xA == 0) && yy + yA >= 0 && xx + xA >= 0 && yy + yA < Ysize && xx + xA < Xsize)
                                {
                                    FluidCheck(ref FluidGrid[xx, yy], ref FluidGrid[xx + xA, yy + yA], gameTime);
                                }
                            }
                        }
                        if (!FluidGrid[xx, yy].DontModifyVelocity)
                        {
                            // Averages only neighbours whose velocity points at this cell, whether
                            // or not fluid moved: neighbours pushing in with X velocities 4 and -2
                            // give 1.
                            if (velocityInheritXcheck > 0) { FluidGrid[xx, yy].Velocity.X = velocityInherit.X / velocityInheritXcheck; }
                            if (velocityInheritYcheck > 0) { FluidGrid[xx, yy].Velocity.Y = velocityInherit.Y / velocityInheritYcheck; }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pulls fluid from cellTest into cellCurrent along each axis where cellTest's velocity
        /// points toward cellCurrent. Both are passed by ref, so changes land in the grid. A
        /// neighbour in the same column never passes the X test, and one in the same row never
        /// passes the Y test.
        /// </summary>
        private static void FluidCheck(ref FluidCell cellCurrent, ref FluidCell cellTest, GameTime gameTime)
        {
            if (cellTest.Filled && cellTest.Enabled)
            {
                if ((cellTest.Velocity.X > 0 && cellCurrent.DrawRectangle.X > cellTest.DrawRectangle.X) || (cellTest.Velocity.X < 0 && cellCurrent.DrawRectangle.X < cellTest.DrawRectangle.X))
                {
                    // Flow is speed times elapsed milliseconds times CTMain.GT: velocity 2 over 16
                    // ms gives 32 times CTMain.GT.
                    testAmount = System.Math.Abs(cellTest.Velocity.X * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                    if (testAmount > cellCurrent.AmountMax - cellCurrent.Amount)
                    {
                        // When the flow exceeds the free space, only the free space is filled.
                        testAmount = MathHelper.Min(cellCurrent.AmountMax - cellCurrent.Amount, cellTest.Amount);
                        cellCurrent.Amount += testAmount;
                        cellTest.Amount -= testAmount;
                    }
                    else
                    {
                        // Capped by what the neighbour holds: with free space 100, a flow of 40
                        // and 25 in the neighbour, 25 moves and the neighbour's Filled clears.
                        testAmount = MathHelper.Min(cellTest.Amount, testAmount);
                        cellCurrent.Amount += testAmount;
                        // The neighbour loses exactly the amount that was added.
                        cellTest.Amount -= testAmount;
                    }
                    velocityInherit.X += cellTest.Velocity.X;
                    velocityInheritXcheck++;
                }
                if ((cellTest.Velocity.Y > 0 && cellCurrent.DrawRectangle.Y > cellTest.DrawRectangle.Y) || (cellTest.Velocity.Y < 0 && cellCurrent.DrawRectangle.Y < cellTest.DrawRectangle.Y))
                {
                    testAmount = System.Math.Abs(cellTest.Velocity.Y * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                    if (testAmount > cellCurrent.AmountMax - cellCurrent.Amount)
                    {
                        testAmount = MathHelper.Min(cellCurrent.AmountMax - cellCurrent.Amount, cellTest.Amount);
                        cellCurrent.Amount += testAmount;
                        cellTest.Amount -= testAmount;
                    }
                    else
                    {
                        testAmount = MathHelper.Min(cellTest.Amount, testAmount);
                        cellCurrent.Amount += testAmount;
                        cellTest.Amount -= testAmount;
                    }
                    velocityInherit.Y += cellTest.Velocity.Y;
                    velocityInheritYcheck++;
                }
            }
        }
    }
}
