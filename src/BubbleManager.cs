/*
 * Spawns bubbles from bubble makers on a timer, grows each one on top of its maker, then floats it
 * upward and pops it when it touches a solid object, a buzzsaw, a fire or an enabled zapper.
 * Update works in two passes over the shared static Bubbles list. The first pass spawns, moves and
 * tests bubbles, and it only sets ScheduleRemoval. The second pass removes the flagged bubbles,
 * plays the pop sound and effect, and hands any carried child back to the level's gravity.
 * Collision data comes from the level's object list and from FireManager.Fires.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CuteThingsDyingViolently
{
    public static class BubbleManager
    {
        /// <summary>
        /// Bubbles persist here between frames until the removal pass pops them, so the whole game
        /// shares one set.
        /// </summary>
        public static List<Bubble> Bubbles = new List<Bubble>();

        public static void Update(Level level, GameTime gameTime)
        {
            // Loop through and update all BubbleMakers
            foreach (LevelObject levelobject in level.ListAllObjects)
            {
                // The test compares the object's Type field rather than its runtime type, so only
                // objects whose Type is set to BubbleMaker are cast.
                if (levelobject.Type == typeof(BubbleMaker))
                {
                    BubbleMaker bm = (BubbleMaker)levelobject;
                    // The timer grows by elapsed milliseconds times CTMain.GT. It is reset to 0
                    // rather than reduced by EmissionReset, so any overshoot is dropped and a
                    // maker spawns at most one bubble per frame.
                    bm.EmissionTimer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    if (bm.EmissionTimer >= bm.EmissionReset)
                    {
                        bm.EmissionTimer = 0;
                        Bubbles.Add(new Bubble(bm));
                    }
                }
            }
            // Loop through and update bubbles and remove any that are flagged
            if (Bubbles.Count > 0)
            {
                // This pass removes nothing; it only sets flags, and the loop below acts on them.
                for (int i = Bubbles.Count - 1; i >= 0; i--)
                {
                    // Bubble scaling
                    if (Bubbles[i].Scale < 1) // Bubble is still growing on its maker
                    {
                        // While growing, the bubble is pinned 32 units above its maker on every
                        // frame, so it follows a maker that moves.
                        Bubbles[i].Position = Bubbles[i].Parent.Position;
                        Bubbles[i].Position.Y -= (32);
                        // Scale rises by 0.66 per unit of elapsed ms × GT; for example, a frame
                        // where that product is 0.5 adds 0.33.
                        Bubbles[i].Scale += 0.66f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                        if (Bubbles[i].Scale >= 1)
                        {
                            // At full size the scale is clamped to 1, the bubble lifts a further
                            // 64 units (96 above the maker), starts rising at -64, and gets a
                            // 48×48 box centred on its position; a position of (200,100) gives a
                            // box from (176,76) to (224,124).
                            Bubbles[i].Scale = 1;
                            Bubbles[i].Position.Y -= (64);
                            Bubbles[i].Origin.X = 64;
                            Bubbles[i].Origin.Y = 64;
                            Bubbles[i].Velocity.Y = -64;
                            Bubbles[i].BoundingRectangle = new Rectangle((int)Bubbles[i].Position.X - 24, (int)Bubbles[i].Position.Y - 24, 48, 48);
                        }
                    }
                    else
                    {
                        // Movement is scaled by ms × GT, so a velocity of -64 lifts the bubble 64
                        // units per unit of that product, and the box is re-centred to match.
                        Bubbles[i].Position += Bubbles[i].Velocity * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT; // Bubble's velocity moves
                        Bubbles[i].BoundingRectangle.X = (int)Bubbles[i].Position.X - 24; // Update each bubble's rect
                        Bubbles[i].BoundingRectangle.Y = (int)Bubbles[i].Position.Y - 24;
                        if (Bubbles[i].Child != null)
                        {
                            // The child is snapped onto the bubble's position with no offset.
                            Bubbles[i].Child.Position = Bubbles[i].Position; // if it has a child, make the child move along with the Bubble
                        }
                    }
                    // Flag the bubble for removal if it hits anything
                    foreach (LevelObject l in level.ListAllObjects)
                    {
                        // Check for collision with LevelObjects
                        if (l.CollisionRules == CollisionRules.Solid && Bubbles[i].BoundingRectangle.Intersects(l.BoundingRectangle))
                        {
                            Bubbles[i].ScheduleRemoval = true;
                        }
                        // Buzzsaws
                        if (l.Type == typeof(Buzzsaw))
                        {
                            Buzzsaw buzzsaw = (Buzzsaw)l;
                            // This is a circle test: the bubble pops when the centres are closer
                            // than 48 plus the saw's scaled radius; for example, radius 40 at
                            // scale 0.5 pops it within 68 units.
                            if (Vector2.Distance(Bubbles[i].Position, buzzsaw.Position) < 48 + (buzzsaw.Radius * buzzsaw.Scale))
                            {
                                Bubbles[i].ScheduleRemoval = true;
                            }
                        }
                        // Zappers
                        if (l.Type == typeof(Zapper))
                        {
                            Zapper zapper = (Zapper)l;
                            // A zapper pops the bubble only while it is enabled, and the test uses
                            // its child's rectangle rather than the zapper's own.
                            if (Bubbles[i].BoundingRectangle.Intersects(zapper.Child.BoundingRectangle) && zapper.Enabled)
                            {
                                Bubbles[i].ScheduleRemoval = true;
                            }
                        }
                    }
                    // Check for fires
                    foreach (Fire f in FireManager.Fires)
                    {
                        // Any overlap with a fire's rectangle pops the bubble.
                        if (f.BoundingRectangle.Intersects(Bubbles[i].BoundingRectangle))
                        {
                            Bubbles[i].ScheduleRemoval = true;
                        }
                    }
                    // Check for enabled zappers
                    foreach (LevelObject l in level.ListAllObjects)
                    {
                        if (l.Type == typeof(Zapper))
                        {
                            if (l.Enabled)
                            {
                                Zapper zapper = (Zapper)l;
                                if (zapper.Child.BoundingRectangle.Intersects(Bubbles[i].BoundingRectangle))
                                {
                                    Bubbles[i].ScheduleRemoval = true;
                                }
                            }
                        }
                    }
                }
            }
            if (Bubbles.Count > 0)
            {
                // Removal runs backwards in its own pass, so RemoveAt(i) only shifts entries that
                // have already been visited.
                for (int i = Bubbles.Count - 1; i >= 0; i--)
                {
                    if (Bubbles[i].ScheduleRemoval)
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndBubblePop, 0.6f);
                        CTMain.ParticleManager.CreateFX_BubblePop(Bubbles[i].Position);
                        // Release the Child (if there is one)
                        if (Bubbles[i].Child != null)
                        {
                            // Releasing the child stops its vertical motion and gives it the
                            // level's gravity, so it falls from the spot where the bubble popped.
                            Bubbles[i].Child.Velocity.Y = 0;
                            Bubbles[i].Child.Gravity = level.ccGRAVITY;
                        }
                        Bubbles[i] = null;
                        Bubbles.RemoveAt(i);
                    }
                }
            }
        }
    }
}
