/*
 * Defines a boss attachment that follows its BossBot parent 128 units below it, copies its facing
 * and plays a looping idle animation. Each update, while the parent is not dying, it handles every
 * level object whose bounding rectangle overlaps its own and that is not already flagged for
 * removal. Explosives other than bombs are removed, bombs get their timer set to 4.76, live
 * critters are killed as chopped, and breakable level objects are removed with a drill sound. It
 * adds itself to the current level's object list and flags itself for removal once the parent is
 * flagged.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;
using Microsoft.Xna.Framework.Storage;

namespace CuteThingsDyingViolently
{
    public class BossBotDrill : LevelObject
    {
        public BossBot Parent;

        public BossBotDrill(BossBot parent)
        {
            BoundingRectangle = new Rectangle(0, 0, 32, 96);

            TextureID = 49;

            Type = GetType();

            // Intangible and non-solid; everything the drill does to other objects happens in the
            // overlap loop in Update.
            CollisionRules = CollisionRules.Intangible;

            DrawOrder = CTIngame.sortCritters;

            Origin = new Vector2(BoundingRectangle.Width / 2, 
                                 BoundingRectangle.Height / 2);

            IsSolidObject = false;

            // This second assignment replaces the half-size origin above; 64,64 is the centre of
            // the 128 by 128 animation frame.
            Origin = new Vector2(64, 64);

            Parent = parent;

            // Offset by 0.001 from the parent's modifier so the two never share one sort key.
            DrawOrderModifier = parent.DrawOrderModifier - 0.001f;

            AnimationFrame.Width = 128;
            AnimationFrame.Height = 128;
            AnimationList.Add("Idle", new Animation(AnimationFrame,
                CTMain.GetTexture(LevelStyle.Debug, 49), 12, 4, 0));

            AnimationCurrent = AnimationList["Idle"];

            AnimationCurrent.Play();

            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public override void Update(Level level, GameTime gameTime)
        {
            // Example: a parent at (400, 200) puts the drill at (400, 328).
            Position = Parent.Position + new Vector2(0, 128);
            SpriteEffects = Parent.SpriteEffects;
            AnimationCurrent.Update(gameTime);

            if (Parent.ScheduleRemoval || Parent == null)
            {
                ScheduleRemoval = true;
            }

            if (!Parent.Dying)
            {
                foreach (LevelObject item in level.ListAllObjects)
                {
                    if (item.BoundingRectangle.Intersects(BoundingRectangle) &&
                        !item.ScheduleRemoval)
                    {
                        // Bombs are excluded here because the next branch handles them separately.
                        if (item.IsExplosive && item.Type != typeof(puBomb))
                        {
                            item.ScheduleRemoval = true;
                        }
                        else if (item.Type == typeof(puBomb))
                        {
                            puBomb bomb = item as puBomb;
                            bomb.timer = 4.76f;
                        }
                        else if (item.Type == typeof(Critter))
                        {
                            Critter critter = item as Critter;
                            // Without this check, a critter that stays in the overlap would be
                            // killed again on every frame.
                            if (!critter.Dead)
                            {
                                critter.Kill(DeathType.Chopped, null);
                            }
                        }
                        else if (item.Type == typeof(LevelBreakableObject))
                        {
                            CTMain.Audio.PlaySound(AudioManager.sndDrill);
                            item.ScheduleRemoval = true;
                        }
                    }
                }
            }
        }
    }
}
