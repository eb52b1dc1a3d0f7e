/*
 * Represents one powerup flying across the screen. On construction it picks a random type from
 * Ruleset.PowerupOdds_AvailableTypes, points its idle animation at that type's sprite-sheet cell
 * and adds itself to the current level's object list. Its own Update does nothing: the owning
 * Powerup moves it, tests pickups and schedules its removal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace CuteThingsDyingViolently
{
    public class PowerupChild : LevelObject
    {
        /// <summary>
        /// Set by Powerup.Update once the child first overlaps the screen.
        /// </summary>
        public bool HasEnteredScreen;
        public PowerupType PowerupType;
        public Rectangle rectDrawFrame;

        public PowerupChild(Vector2 startPos)
        {
            this.Origin = new Vector2(64, 64);
            this.BoundingRectangle = new Rectangle(0, 0, 96, 96);
            this.TextureID = 56;
            this.DrawOrder = CTIngame.sortHUD;
            this.Type = GetType();
            this.CollisionRules = CollisionRules.Intangible;
            this.Position = startPos;
            // A uniform pick by index, so a type listed twice in the array is twice as likely.
            int randPU = CTIngame.Random.Next(0, Ruleset.PowerupOdds_AvailableTypes.Length);
            this.PowerupType = Ruleset.PowerupOdds_AvailableTypes[randPU];
            // Frames are 128x128 on the sheet, larger than the 96x96 bounding box.
            this.AnimationFrame.Width = 128;
            this.AnimationFrame.Height = 128;
            this.AnimationList.Add("Idle", new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 30), 1, 1, 0));
            this.AnimationCurrent = AnimationList["Idle"];
            this.AnimationCurrent.Play(true);

            // Set the graphics rectangle based upon the randomly generated Powerup type
            if (PowerupType == PowerupType.Fireball)
            {
                rectDrawFrame = CTIngame.rectPU_Fireball;
            }
            else if (PowerupType == PowerupType.Bomb)
            {
                rectDrawFrame = CTIngame.rectPU_Bomb;
            }
            else if (PowerupType == PowerupType.Gravity)
            {
                rectDrawFrame = CTIngame.rectPU_Gravity;
            }
            else if (PowerupType == PowerupType.Laser)
            {
                rectDrawFrame = CTIngame.rectPU_Laser;
            }
            else if (PowerupType == PowerupType.Shockwave )
            {
                rectDrawFrame = CTIngame.rectPU_Shockwave;
            }
            else if (PowerupType == PowerupType.Oilspray)
            {
                rectDrawFrame = CTIngame.rectPU_Oil;
            }
            else if (PowerupType == PowerupType.WaterBalloon)
            {
                rectDrawFrame = CTIngame.rectPU_Water;
            }

            // Only X and Y of the matching cell are copied, so width and height stay 128. A type
            // not matched above leaves rectDrawFrame at its default, so the frame starts at (0,0).
            this.AnimationCurrent.animationFrame.X = rectDrawFrame.X;
            this.AnimationCurrent.animationFrame.Y = rectDrawFrame.Y;
            CTIngame.LevelCurrent.ListAllObjects.Add(this);
        }

        public override void Update(Level level, GameTime gameTime)
        {
            
        }

    }

}
