/*
 * Simulates fires that grow, spread to oil decals, burn level objects and then die out. Each Fire
 * adds itself to FireManager.Fires and, in its own Update, lights new Fires on nearby oil decals,
 * which then spread further. Non-permanent fires fade their linked decal with them. FireManager
 * sorts fires by time left and sets the crackle loop's volume from how many fires are burning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;


namespace CuteThingsDyingViolently
{
    #region Fire
    public class Fire
    {
        public Vector2 Position = Vector2.Zero;
        public Vector2 Origin = new Vector2(64, 96);
        public float Scale = 0f;
        /// <summary>
        /// A small random offset between 0.0001 and 0.0127, so overlapping fires get distinct draw
        /// depths.
        /// </summary>
        public float DrawOrderModifier;
        public Rectangle BoundingRectangle = new Rectangle(0, 0, 0, 0);
        public bool ScheduleRemoval = false;
        public bool HeatEnabled = true;
        public float HeatRotation = 0f;
        /// <summary>
        /// Either -1 or 1, set in the constructor, so the heat effect spins clockwise or
        /// counter-clockwise.
        /// </summary>
        public int HeatRotationDir = 0;
        public float life = 0f;
        /// <summary>
        /// Burning time before the fade starts, in the same time units as life, which adds
        /// milliseconds scaled by CTMain.GT.
        /// </summary>
        public float lifeSpan = 10f;
        private Level level;
        public Animation AnimationCurrent;
        public Dictionary<string, Animation> AnimationList = new Dictionary<string, Animation>(); 
        public Rectangle AnimationFrame = new Rectangle(0, 0, 128, 128);
        /// <summary>
        /// Permanent fires skip the whole grow and fade cycle and never remove themselves or touch
        /// their decal.
        /// </summary>
        public bool Permanent = false;
        public bool BossFireballs = false;
        private Rectangle heatEffectRect = new Rectangle();
        public Rectangle HeatEffectRect
        {
            get
            {
                heatEffectRect.Width = (int)(HeatEffectWidth * Scale);
                heatEffectRect.Height = (int)(128 * Scale);
                // The half-width is multiplied by Scale again after Width already includes Scale.
                // The rectangle is then raised one scaled tile above Position.
                heatEffectRect.X = (int)(Position.X - (heatEffectRect.Width / 2f) * Scale);
                heatEffectRect.Y = (int)(Position.Y - (heatEffectRect.Height / 2f) * Scale);
                heatEffectRect.Y -= (int)(128 * Scale);
                return heatEffectRect;
            }
        }
        public float HeatEffectWidth = 128f;
        /// <summary>
        /// Non-permanent fires write to this decal while fading, so the code that creates them has
        /// to set it.
        /// </summary>
        public Decal decal;
        public bool Drawable = true;

        private Texture2D Texture;
        private Decal d;
        /// <summary>
        /// Starts at scale 0 and grows in Update. It adds itself to FireManager.Fires, so the
        /// caller only needs to keep the reference when it must link a decal.
        /// </summary>
        public Fire(Level lvl, Vector2 position)
        {
            Position = position;
            Scale = 0f;
            level = lvl;
            FireManager.Fires.Add(this);
            Texture = CTIngame.texFire;
            DrawOrderModifier = ((float)CTIngame.Random.Next(1, 128)) * 0.0001f;
            AnimationCurrent = new Animation(AnimationFrame, Texture, 12, 8, 0);
            AnimationList.Add("Idle", AnimationCurrent);
            AnimationList["Idle"].Play(true);
            HeatRotation = MathHelper.ToRadians((float)CTIngame.Random.Next(0, 360));
            // Random.Next(0, 2) - 1 yields -1 or 0, and 0 is then changed to 1.
            HeatRotationDir = CTIngame.Random.Next(0, 2) - 1;
            if (HeatRotationDir == 0) HeatRotationDir = 1;
        }
        public void Update(GameTime gameTime)
        {
            HeatRotation += MathHelper.ToRadians(30f) * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT * HeatRotationDir;
            AnimationCurrent.Update(gameTime);
            if (!Permanent)
            {
                life += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                // While alive, the scale grows by 0.5 per time unit until it reaches 1 and is then
                // clamped. After lifeSpan it shrinks by 0.25 per unit, and the decal's alpha
                // follows the scale (scale 0.5 gives alpha 127).
                if (life <= lifeSpan)
                {
                    if (Scale < 1f)
                    {
                        Scale += 0.5f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    }
                    else if (Scale > 1f)
                    {
                        Scale = 1f;
                    }
                }
                else if (Scale > 0.01f)
                {
                    Scale -= 0.25f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                    decal.Color.A = (byte)(255f * Scale);
                }
                else if (Scale < 0.01f)
                {
                    // Below 0.01 the fire and its decal are both flagged for removal.
                    Scale = 0f;
                    ScheduleRemoval = true;
                    decal.Color.A = 0;
                    decal.ScheduleRemoval = true;
                }
            }
            // At scale 1 the box spans 48 units either side of Position and runs from 96 above it
            // to 24 below. At scale 0 it is empty.
            BoundingRectangle.X = (int)(Position.X - 48f * Scale);
            BoundingRectangle.Width = (int)(96f * Scale);
            BoundingRectangle.Y = (int)(Position.Y - 96 * Scale);
            BoundingRectangle.Height = (int)((128 - 8) * Scale);

            for (int i = DecalManager.TotalDecals - 1; i >= 0; i--)
            {
                d = DecalManager.Decals[i];
                if (d.DecalType == DecalType.Oil)
                {
                    // An oil decal ignites when it is within 64 units at full scale, or when its
                    // point lies inside the box. Each new Fire runs this same check, so fire
                    // travels along connected oil.
                    if (Vector2.Distance(d.Position, Position) <= 64f * Scale || BoundingRectangle.Contains(d.Point))
                    {
                        if (d.Fire == null)
                        {
                            Fire f = new Fire(level, d.Position);
                            d.Fire = f;
                            f.decal = d;
                        }
                    }
                }
            }

            LevelObject lvlObj;
            for (int i = 0; i < level.ListAllObjects.Count; i++)
            {
                lvlObj = level.ListAllObjects[i];
                if (BoundingRectangle.Intersects(lvlObj.BoundingRectangle))
                {
                    if (!lvlObj.ScheduleRemoval)
                    {
                        if (lvlObj.Type != typeof(Critter) && lvlObj.IsExplosive)
                        {
                            // The green and blue channels double as a burn meter. HP drains 16 per
                            // time unit, or 48 for boss fireballs, and G and B are set from HP, so
                            // the object reddens. Once G reaches 0 it explodes on a later frame.
                            if (lvlObj.Color.G > 0)
                            {
                                lvlObj.HP -= 16f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                                if (lvlObj.IsExplosive && BossFireballs == true)
                                {
                                    lvlObj.HP -= 32f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                                }
                                lvlObj.Color.G = lvlObj.Color.B = (byte)(lvlObj.HP);
                            }
                            else
                            {
                                CTMain.ParticleManager.CreateFX_Explosion(lvlObj.Position);
                                lvlObj.ScheduleRemoval = true;
                                if (lvlObj.Type == typeof(Oildrum))
                                {
                                    Oildrum o = (Oildrum)lvlObj;
                                    o.ParticleEmitter.ScheduleRemoval = true;
                                }
                            }
                        }
                        else if(lvlObj.Type == typeof(Critter))
                        {
                            Critter critter = (Critter)lvlObj;
                            if (!critter.Dead &&
                                !critter.ScheduleRemoval && 
                                BoundingRectangle.Intersects(critter.BoundingRectangle) &&
                                !critter.Captured)
                            {
                                // An unoiled critter loses 64 HP per time unit and reddens. An
                                // oiled critter, or one whose HP has hit 0, dies at once.
                                if (critter.HP > 0f && !critter.IsOiled)
                                {
                                    critter.HP -= 64f * gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                                    critter.Color.G = critter.Color.B = (byte)(critter.HP);
                                }
                                else if (critter.HP <= 0 || critter.IsOiled)
                                {
                                    // A burning critter is released from either drag slot before
                                    // Kill, so no player keeps holding it.
                                    if (critter == CTIngame.lvlDragObject[0])
                                    {
                                        CTIngame.lvlDragObject[0] = null;
                                    }
                                    if (critter == CTIngame.lvlDragObject[1])
                                    {
                                        CTIngame.lvlDragObject[1] = null;
                                    }
                                    critter.Kill(DeathType.Burned, null);
                                    // The frame, origin and colour are reset after Kill to suit
                                    // the 128-pixel burned animation, and any oil emitter is
                                    // stopped.
                                    critter.AnimationCurrent.animationFrame.Width = 128;
                                    critter.AnimationCurrent.animationFrame.Height = 128;
                                    critter.Origin.X = 64f;
                                    critter.Origin.Y = 64f;
                                    critter.Color = CTHUD.cWhite;
                                    if (critter.OilEmitter != null)
                                    {
                                        critter.OilEmitter.ScheduleRemoval = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Static registry of every live Fire, plus control of the shared crackle sound.
    /// </summary>
    public static class FireManager
    {
        public static List<Fire> Fires = new List<Fire>();
        private static int i = 0;
        public static void Update()
        {
            // Sorts ascending by remaining life, so the fires closest to burning out come first.
            // Permanent fires never advance life and keep a remaining value of 10.
            Fires.Sort(delegate(Fire f1, Fire f2)
            {
                return (f1.lifeSpan - f1.life).CompareTo(f2.lifeSpan - f2.life);
            });
        }
        public static void AdjustVolume(GameTime gameTime)
        {
            // The fire count is capped at 16: four fires give 4/16 = 0.25 of the sound volume, and
            // 16 or more give the full volume.
            i = Fires.Count;
            if (i > 16) i = 16;
            // With no fires, a playing loop is paused and the method returns early. If the loop is
            // already paused, it falls through and the volume is set to 0.
            if (i == 0 && AudioManager.sndFireCrackleInstance.State == SoundState.Playing)
            {
                AudioManager.sndFireCrackleInstance.Pause();
                return;
            }
            else if (i > 0)
            {
                if (
                    AudioManager.sndFireCrackleInstance.State == SoundState.Paused ||
                    AudioManager.sndFireCrackleInstance.State == SoundState.Stopped)
                {
                    AudioManager.sndFireCrackleInstance.Play();
                }
            }
            AudioManager.sndFireCrackleInstance.Volume = ((float)i / 16f) * (float)AudioManager.VolumeSound;
        }
    }
    #endregion
}
