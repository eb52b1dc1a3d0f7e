/*
 * A level bomb that explodes when its linked button is pressed. On its first update it fixes its
 * bounds to 48 by 48 and subscribes to the global button event; a Down alert from the button whose
 * UniqueID equals Activator schedules removal and spawns an explosion effect.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    // Bom! Bom fa la! It's the Bomb!!
    public class Bomb : LevelObject
    {
        /// <summary>
        /// Stored so Unsubcribe removes the exact delegate added in Update.
        /// </summary>
        [XmlIgnoreAttribute]
        private ButtonEventHandler eBombButton;

        public Bomb() : base()
        {
            BoundingRectangle = new Rectangle();

            Type = base.GetType();
            CollisionRules = CollisionRules.Solid;
            DrawOrder = CTIngame.sortDecalsFront;
            IsSolidObject = true;
            Toggleable = true;
            HP = 255;
            IsExplosive = true;
        }

        public Bomb(Rectangle boundingRectangle, int texID) : base()
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;

            Type = base.GetType();
            CollisionRules = CollisionRules.Solid;
            DrawOrder = CTIngame.sortDecalsFront;
            Origin = new Vector2(BoundingRectangle.Width / 2, BoundingRectangle.Height / 2);
            IsSolidObject = true;
            Toggleable = true;
            HP = 255;
            IsExplosive = true;
        }

        public override LevelObject Clone()
        {
            return new Bomb(BoundingRectangle, TextureID);
        }

        public override void Clone(Level level)
        {
            this.CloneType(new Bomb(), level);
        }

        public override void Unsubcribe()
        {
            Button.ButtonHandler -= eBombButton;
        }

        /// <summary>
        /// EventSubscribed guards the one-time setup so a handler is added only once; this override
        /// does not call base.Update.
        /// </summary>
        public override void Update(Level level, GameTime gameTime)
        {
            if (!EventSubscribed)
            {
                BoundingRectangle.Width = 48;
                BoundingRectangle.Height = 48;
                eBombButton = new ButtonEventHandler(OnButtonClick);
                Button.ButtonHandler += eBombButton;
                EventSubscribed = true;
            }
        }

        public void OnButtonClick(Button button, ButtonAlert alert)
        {
            // The ScheduleRemoval check keeps a repeated press from spawning a second explosion
            // before the bomb is removed.
            if (button.UniqueID == Activator && alert == ButtonAlert.Down && !ScheduleRemoval)
            {
                ScheduleRemoval = true;
                CTMain.ParticleManager.CreateFX_Explosion(Position);
            }
        }

        /// <summary>
        /// Spawns the explosion at ScreenPosition, whereas the button path uses Position.
        /// </summary>
        public override void Destroy()
        {
            CTMain.ParticleManager.CreateFX_Explosion(ScreenPosition);
        }
    }
}
