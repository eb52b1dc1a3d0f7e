using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Fan pushes entities in a direction.
    /// </summary>
    public class Fan : LevelObject
    {
        /// <summary>
        /// Field that contains fan's push zone.
        /// </summary>
        [XmlIgnore]
        public FanPushZone PushZone; // It's not actually a field but I need the same functionality

        // Event subscribing
        [XmlIgnore]
        private ButtonEventHandler eFanButton;

        /// <summary>
        /// Initializes a new instance of the Fan class with default values.
        /// </summary>
        public Fan()
        {
            BoundingRectangle = new Rectangle();
            Type = GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortSolidItems;

            Toggleable = true;
            Rotatable = true;

            // Centre of the 128×64 frame width-wise; FanPushZone builds its zone with 64-pixel
            // offsets from Position, which matches this origin.
            Origin = new Vector2(64, 64);

            AnimationFrame.Width = 128;
            AnimationFrame.Height = 64;
            // The default constructor uses texture 15 with 20 frames, while the other uses
            // TextureID with 6 frames.
            AnimationCurrent = new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, 15), 20, 2, 0);
            AnimationList.Add("Idle", AnimationCurrent);
            AnimationList["Idle"].Play();
        }

        /// <summary>
        /// Initializes a new instance of the Fan class with default values.
        /// </summary>
        /// <param name="boundingRectangle">Collision box to use.</param>
        /// <param name="texID">Texture to use.</param>
        public Fan(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortSolidItems;

            Toggleable = true;
            Rotatable = true;
            
            Origin = new Vector2(64, 64);

            AnimationFrame.Width = 128;
            AnimationFrame.Height = 64;
            AnimationCurrent = new Animation(AnimationFrame, CTMain.GetTexture(LevelStyle.Debug, TextureID), 6, 2, 0);
            AnimationList.Add("Idle", AnimationCurrent);
            AnimationList["Idle"].Play();
        }

        /// <summary>
        /// Retrieves a clone of this instance.
        /// </summary>
        /// <returns></returns>
        public override LevelObject Clone()
        {
            return new Fan(BoundingRectangle, TextureID);
        }

        /// <summary>
        /// Clones this instance into the specified Level.
        /// </summary>
        /// <param name="level"></param>
        public override void Clone(Level level)
        {
            CloneType(new Fan(), level);
        }

        /// <summary>
        /// Unsubcribes object from events.
        /// </summary>
        public override void Unsubcribe()
        {
            Button.ButtonHandler -= eFanButton;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="gameTime"></param>
        public override void Update(Level level, GameTime gameTime)
        {
            // Subscribed once on the first update; Unsubcribe must run before the fan is dropped
            // or the static event keeps it alive.
            if (!EventSubscribed) // This should really be in the constructor/clone method but those methods break upon level selectping here for wrmhl reasons
            {
                eFanButton = new ButtonEventHandler(OnButtonClick); // Subscribe to button down event
                Button.ButtonHandler += eFanButton;
                EventSubscribed = true;
            }

            if (Enabled)
            {
                AnimationCurrent.Update(gameTime);
            }

            // The zone is made on the first update, after placement, because it copies Position
            // and Rotation once; rotating or moving the fan later does not rebuild it.
            if (PushZone == null) // Create pushbox
            {
                // No push happens on the frame the zone is created; it starts on the next update.
                PushZone = new FanPushZone(this);
            }
            else
            {
                PushZone.Update(gameTime, level); // Update and effect entities
            }
 

            base.Update(level, gameTime);
        }

        /// <summary>
        /// Fan button handler. Turns on/off.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="alert"></param>
        private void OnButtonClick(Button button, ButtonAlert alert)
        {
            // Toggles on both Down and Up alerts from the matching button.
            if (button.UniqueID == Activator)
            {
                Enabled = !Enabled;
            }
        }
    }
}
