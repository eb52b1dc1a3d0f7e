/*
 * Defines a 256 by 256 animated shield that stays centred on its parent and, each update, destroys
 * or kills what comes within 128 units. For each level object it builds a VertexInfo and checks
 * whether any vertex lies within that radius. Matching explosives are flagged for removal, and
 * matching critters that are not dead are killed as zapped. It adds itself to the current level's
 * object list and flags itself for removal once the parent is flagged.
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
    public class BossBotShield : LevelObject
    {
        public LevelObject Parent;

        public BossBotShield(LevelObject parent)
        {
            BoundingRectangle = new Rectangle(0, 0, 256, 256);

            TextureID = 52;

            Type = GetType();

            CollisionRules = CollisionRules.Intangible;

            DrawOrder = parent.DrawOrder;

            DrawOrderModifier = parent.DrawOrderModifier - 0.0001f;

            // 128,128 is the centre of the 256 by 256 frame, the same figure as the radius tested
            // in Update.
            Origin = new Vector2(128, 128);

            IsSolidObject = false;
            Parent = parent;

            AnimationFrame.Width = 256;
            AnimationFrame.Height = 256;
            AnimationList.Add("Idle", new Animation(AnimationFrame,
                CTMain.GetTexture(LevelStyle.Debug, 52), 12, 4, 0));

            AnimationCurrent = AnimationList["Idle"];

            AnimationCurrent.Play();

            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public override void Update(Level level, GameTime gameTime)
        {
            AnimationCurrent.Update(gameTime);
            Position = Parent.Position;
            // Walks the list from the end; objects are only flagged here, not taken out of the
            // list.
            for (int i = level.ListAllObjects.Count - 1; i >= 0; i--)
            {
                if (level.ListAllObjects[i].IsExplosive && 
                    !level.ListAllObjects[i].ScheduleRemoval)
                {
                    VertexInfo info = new VertexInfo(level.ListAllObjects[i]);
                    for (int j = 0; j < info.Vertex.Length; j++)
                    {
                        // Any single vertex counts, so an object whose centre lies 200 away is
                        // still hit if one vertex lies 120 away.
                        if (Vector2.Distance(Position, info.Vertex[j]) <= 128)
                        {
                            level.ListAllObjects[i].ScheduleRemoval = true;
                            break;
                        }
                    }
                }

                // An explosive critter already flagged by the check above fails the
                // ScheduleRemoval test here, so it is not killed as well.
                if (level.ListAllObjects[i].Type == typeof(Critter) &&
                    !level.ListAllObjects[i].ScheduleRemoval)
                {
                    Critter critter = level.ListAllObjects[i] as Critter;
                    VertexInfo info = new VertexInfo(critter);
                    for (int j = 0; j < info.Vertex.Length; j++)
                    {
                        if (Vector2.Distance(Position, info.Vertex[j]) <= 128 &&
                            !critter.Dead)
                        {
                            critter.Kill(DeathType.Zapped, null);
                            break;
                        }
                    }
                }
            }
            if (Parent.ScheduleRemoval || Parent == null)
            {
                ScheduleRemoval = true;
            }
        }
    }
}
