/*
 * A weightless, intangible PhysObject drawn at HUD order. When placed into a level, Clone(Level)
 * limits how many exist by filling the level's target slots. Singleplayer allows one target and
 * multiplayer two; when every slot is taken, it shows a message instead of adding one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace CuteThingsDyingViolently
{
    public class Target : PhysObject
    {
        public Vector2 DrawOrigin = new Vector2(128);

        public Target()
            : base()
        {
            // Zero gravity and bounce keep it in place. In HandleCollisions springs never move a
            // Target, and solid pushes apply only when the other object's IsSolidObject is set.
            Bounce = 0;
            Velocity = Vector2.Zero;
            Gravity = 0;
            BoundingRectangle = new Rectangle();
            Type = this.GetType();

            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortHUD;
        }

        public Target(Rectangle boundingRectangle, int texID)
            : base()
        {
            Bounce = 0;
            Velocity = Vector2.Zero;
            Gravity = 0;
            Type = this.GetType();
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortHUD;
        }

        public override LevelObject Clone()
        {
            Target tempObj = new Target(BoundingRectangle, TextureID);
            return tempObj;
        }
        public override void Clone(Level level)
        {
            if (level.RulesetType == RulesetType.Singleplayer)
            {
                // A negative slot ID marks a free slot; the new target's UniqueID then fills it,
                // so a second clone finds it taken.
                if (level.MP_TargetPlayer1 < 0)
                {
                    Target tempObj = new Target();
                    CloneType(tempObj, level);
                    level.MP_TargetPlayer1 = tempObj.UniqueID;
                    return;
                }
            }
            else
            {
                if (level.MP_TargetPlayer1 < 0)
                {
                    Target tempObj = new Target();
                    CloneType(tempObj, level);
                    level.MP_TargetPlayer1 = tempObj.UniqueID;
                    return;
                }
                else if (level.MP_TargetPlayer2 < 0)
                {
                    Target tempObj = new Target();
                    CloneType(tempObj, level);
                    level.MP_TargetPlayer2 = tempObj.UniqueID;
                    return;
                }
            }
            // Reached only when every slot the ruleset allows is taken, after CloneType has not
            // been called.
            Message tempMessage = new Message("You must delete an old Target before adding a new one.",
                CTMain.Font24, CTHUD.cWhite, 2.5f, HorizontalPosition.Center, VerticalPosition.Bottom);
            tempMessage.TimerActive = true;
            tempMessage.Visible = true;
            CTHUD.AddMessage(tempMessage);
        }
    }
}
