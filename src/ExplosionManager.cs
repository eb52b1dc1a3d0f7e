/*
 * Runs the explosions in the current level. Each new Explosion registers itself, leaves a scorch
 * decal, spawns a flash and triggers rumble. ExplosionManager.Update grows each radius and applies
 * it to oil decals, bubbles and level objects, and only afterwards deletes finished explosions. It
 * also ages flashes and fades splashes. LevelCurrent must be set before Update runs, because every
 * explosion reads its object list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;


namespace CuteThingsDyingViolently
{
    public class Explosion
    {
        /// <summary>
        /// Centre of the blast, used for every distance test in ExplosionManager.Update.
        /// </summary>
        public Vector2 Position = Vector2.Zero;
        public float MaxRadius = 128f;
        /// <summary>
        /// Starts at zero and grows each frame in ExplosionManager.Update, so nearby things are hit
        /// before distant ones.
        /// </summary>
        public float Radius = 0f;
        /// <summary>
        /// Set once Radius reaches MaxRadius; the explosion is removed only after that frame's
        /// effects have been applied.
        /// </summary>
        public bool ScheduleRemoval = false;
        /// <summary>
        /// Registers itself in ExplosionManager.Explosions, so the count used for the rumble below
        /// already includes this explosion.
        /// </summary>
        public Explosion(Vector2 position, float maxRadius)
        {
            Position = position;
            MaxRadius = maxRadius;
            ExplosionManager.Explosions.Add(this);
            DecalManager.AddDecal(position, CTIngame.texCharMark01, DecalType.Explosion);
            new ExplosionFlash(position, 1f);
            // The two middle strengths grow with the number of live explosions, then cap: one
            // explosion gives 0.2 and 0.15, five or more give 1 and 0.75.
            Rumble.Vibrate(
                0.5f,
                MathHelper.Min(0.2f * ExplosionManager.Explosions.Count, 1f),
                MathHelper.Min(0.15f * ExplosionManager.Explosions.Count, 0.75f),
                0f,
                0f);
        }
    }
    /// <summary>
    /// Shared static lists that the Explosion, ExplosionFlash and Splash instances are added to;
    /// Update walks and prunes them once per frame.
    /// </summary>
    public static class ExplosionManager
    {
        public static List<Explosion> Explosions = new List<Explosion>();
        public static List<ExplosionFlash> Flashes = new List<ExplosionFlash>();
        public static List<Splash> Splashes = new List<Splash>();
        /// <summary>
        /// Must point at the active level before Update runs; its ListAllObjects is scanned for
        /// every explosion.
        /// </summary>
        public static Level LevelCurrent;
        public static void Update(GameTime gameTime)
        {
            #region Logic for Everything
            for (int i = 0; i < Explosions.Count; i++)
            {
                // Growth is 1200 times the frame's milliseconds scaled by CTMain.GT, so the
                // expansion rate follows that factor rather than the frame count.
                Explosions[i].Radius += 1200f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (Explosions[i].Radius >= Explosions[i].MaxRadius)
                {
                    Explosions[i].ScheduleRemoval = true;
                }
                #region Affect Decals
                // Oil decals inside the current radius catch fire; the Fire reference on the decal
                // stops a second Fire starting on the same decal in later frames.
                for (int d = DecalManager.TotalDecals - 1; d >= 0; d--)
                {
                    if (DecalManager.Decals[d].DecalType == DecalType.Oil)
                    {
                        if (Vector2.Distance(
                            Explosions[i].Position,
                            DecalManager.Decals[d].Position) <= Explosions[i].Radius)
                        {
                            if (DecalManager.Decals[d].Fire == null)
                            {
                                Fire f = new Fire(LevelCurrent, DecalManager.Decals[d].Position);
                                DecalManager.Decals[d].Fire = f;
                                // The back reference lets the fire fade and remove this decal when
                                // it burns out.
                                f.decal = DecalManager.Decals[d];
                            }
                        }
                    }
                }
                #endregion
                #region Affect Bubbles
                foreach (Bubble b in BubbleManager.Bubbles)
                {
                    // Bubbles get a 64-unit margin beyond the radius, so they pop slightly before
                    // the blast front reaches them.
                    if (Vector2.Distance(b.Position, Explosions[i].Position) <= Explosions[i].Radius + 64)
                    {
                        b.ScheduleRemoval = true;
                    }
                }
                #endregion
                #region Affect LevelObjects
                // Walks backwards, and objects are only flagged here, not removed, so indices stay
                // valid.
                for (int j = LevelCurrent.ListAllObjects.Count - 1; j >= 0; j--)
                {
                    #region Detect by LevelObject types
                    // The explosive test comes first, so an explosive object never reaches the
                    // type-specific branches below.
                    if (LevelCurrent.ListAllObjects[j].IsExplosive)
                    {
                        if (!LevelCurrent.ListAllObjects[j].ScheduleRemoval)
                        {
                            VertexInfo v = new VertexInfo(LevelCurrent.ListAllObjects[j]);
                            // A hit on any vertex of the object's outline counts, so large objects
                            // are caught as soon as an edge is inside the radius.
                            for (int d = 0; d < v.Vertex.Length; d++)
                            {
                                if (Vector2.Distance(v.Vertex[d], Explosions[i].Position) <= Explosions[i].Radius)
                                {
                                    CTMain.ParticleManager.CreateFX_Explosion(LevelCurrent.ListAllObjects[j].ScreenPosition);
                                    LevelCurrent.ListAllObjects[j].ScheduleRemoval = true;
                                    // Oildrums and bombs also flag their particle emitters, so the
                                    // effects attached to them stop along with the object.
                                    if (LevelCurrent.ListAllObjects[j].Type == typeof(Oildrum))
                                    {
                                        Oildrum o = (Oildrum)LevelCurrent.ListAllObjects[j];
                                        o.ParticleEmitter.ScheduleRemoval = true;
                                    }
                                    if (LevelCurrent.ListAllObjects[j].Type == typeof(puBomb))
                                    {
                                        puBomb p = (puBomb)LevelCurrent.ListAllObjects[j];
                                        p.Emitter.ScheduleRemoval = true;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    #region Detect by LevelObject type
                    else if (LevelCurrent.ListAllObjects[j].Type == typeof(BossBot))
                    {
                        // The boss is hit at three quarters of the radius, or when the blast
                        // centre lies inside its bounding rectangle. The break means at most one
                        // TakeDamage call per explosion per frame.
                        if (!LevelCurrent.ListAllObjects[j].ScheduleRemoval)
                        {
                            VertexInfo v = new VertexInfo(LevelCurrent.ListAllObjects[j]);
                            Point p = new Point((int)Explosions[i].Position.X, (int)Explosions[i].Position.Y);
                            for (int d = 0; d < v.Vertex.Length; d++)
                            {
                                if (Vector2.Distance(v.Vertex[d], Explosions[i].Position) <= Explosions[i].Radius * 0.75f ||
                                    LevelCurrent.ListAllObjects[j].BoundingRectangle.Contains(p))
                                {
                                    BossBot bb = (BossBot)LevelCurrent.ListAllObjects[j];
                                    bb.TakeDamage();
                                    break;
                                }
                            }
                        }
                    }
                    else if (LevelCurrent.ListAllObjects[j].Type == typeof(LevelBreakableObject))
                    {
                        // Breakable walls shatter on the first vertex inside the radius and are
                        // then flagged for removal.
                        if (!LevelCurrent.ListAllObjects[j].ScheduleRemoval)
                        {
                            VertexInfo v = new VertexInfo(LevelCurrent.ListAllObjects[j]);
                            for (int d = 0; d < v.Vertex.Length; d++)
                            {
                                if (Vector2.Distance(v.Vertex[d], Explosions[i].Position) <= Explosions[i].Radius)
                                {
                                    CTMain.ParticleManager.CreateFX_BrokenWall(
                                        LevelCurrent.ListAllObjects[j].Position, LevelCurrent.LevelStyle);
                                    LevelCurrent.ListAllObjects[j].ScheduleRemoval = true;
                                    break;
                                }
                            }
                        }
                    }
                    else if (LevelCurrent.ListAllObjects[j].Type == typeof(Critter))
                    {
                        // Captured critters and critters already flagged are skipped. A dead
                        // critter breaks out without calling Kill again.
                        if (!LevelCurrent.ListAllObjects[j].Captured && !LevelCurrent.ListAllObjects[j].ScheduleRemoval)
                        {
                            VertexInfo v = new VertexInfo(LevelCurrent.ListAllObjects[j]);
                            for (int d = 0; d < v.Vertex.Length; d++)
                            {
                                if (Vector2.Distance(v.Vertex[d], Explosions[i].Position) <= Explosions[i].Radius)
                                {
                                    Critter c = (Critter)LevelCurrent.ListAllObjects[j];
                                    if (c.Dead) break;
                                    c.Kill(DeathType.Exploded, null);
                                    break;
                                }
                            }
                        }
                    }
                    #endregion
                }
                #endregion
            }
            #endregion
            #region Remove/Clean Up Unused Animation, Models, etc.
            // Removal runs backwards, after all effects have been applied, so a blast still acts
            // on the frame it reaches MaxRadius.
            if (Explosions.Count > 0)
            {
                for (int i = Explosions.Count - 1; i >= 0; i--)
                {
                    if (Explosions[i].ScheduleRemoval)
                    {
                        Explosions.RemoveAt(i);
                    }
                }
            }
            for (int i = Flashes.Count - 1; i >= 0; i--)
            {
                // A flash lives until its accumulated time passes TimeThreshold; its Color getter
                // uses the same ratio to fade out.
                Flashes[i].Timer += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                if (Flashes[i].Timer > Flashes[i].TimeThreshold)
                {
                    Flashes.RemoveAt(i);
                }
            }
            for (int i = Splashes.Count - 1; i >= 0; i--)
            {
                // A splash first counts its LifeSpan down. After that it loses 128 alpha per real
                // second, with no CTMain.GT scaling, so a fully opaque splash disappears in about
                // two seconds.
                if (Splashes[i].LifeSpan > 0f)
                {
                    Splashes[i].LifeSpan -= gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                }
                if (Splashes[i].LifeSpan <= 0f)
                {
                    Splashes[i].Alpha -= 128f * gameTime.ElapsedGameTime.Milliseconds * 0.001f;
                    if (Splashes[i].Alpha < 0)
                    {
                        Splashes.RemoveAt(i);
                    }
                    else
                    {
                        // Alpha is kept as a float so that small fractional decrements accumulate;
                        // only the byte copy goes into Color.
                        Splashes[i].Color.A = (byte)Splashes[i].Alpha;
                    }
                }
            }
            #endregion
        }
    }
    /// <summary>
    /// Short white flash drawn at an explosion; it registers itself with ExplosionManager, which
    /// removes it once Timer passes TimeThreshold.
    /// </summary>
    public class ExplosionFlash
    {
        public Vector2 Position = Vector2.Zero;
        public float TimeThreshold = 0.37f;
        public float Timer = 0f;
        public float Scale = 1f;
        public float BaseAlpha = 255f;
        float alpha = 0f;
        Color color;
        public Color Color
        {
            get
            {
                // Linear fade: halfway through (Timer 0.185 of 0.37) the alpha is 255 × 0.5, which
                // becomes byte 127.
                alpha = BaseAlpha * (1f - (Timer / TimeThreshold));
                MathHelper.Clamp(alpha, 0, 255);
                color.A = (byte)(alpha);
                return color;
            }
            set
            {
                color = value;
            }
        }
        public ExplosionFlash(Vector2 position, float scale)
        {
            Position = position;
            // The scale passed in is doubled, so Explosion's value of 1 gives a flash drawn at
            // scale 2.
            Scale = scale * 2;
            color = Color.White;
            ExplosionManager.Flashes.Add(this);
        }
    }
}
