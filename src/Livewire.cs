using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Live wire found in Iris's level.
    /// </summary>
    public class Livewire : LevelObject
    {
        private float period;

        // Event subscribing
        [XmlIgnore]
        private ButtonEventHandler eWireButton;

        /// <summary>
        /// Flash for sparks.
        /// </summary>
        private ExplosionFlash flash;
        /// <summary>
        /// Position of the flash.
        /// </summary>
        private Vector2 vecFlashPos;

        /// <summary>
        /// Initializes a new instance of the Livewire class with default values.
        /// </summary>
        public Livewire()
        {
            BoundingRectangle = new Rectangle();
            Type = GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortSolidItems;

            // Origin at the top centre of a 32-wide wire, so the sway below swings around its top
            // end.
            Origin = new Vector2(16, 0);
            Toggleable = true;
        }

        /// <summary>
        /// Initializes a new instance of the LiveWire class with default values.
        /// </summary>
        /// <param name="boundingRectangle">Collision box to use.</param>
        /// <param name="texID">Texture to use.</param>
        public Livewire(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = GetType();
            CollisionRules = CollisionRules.Intangible;
            // Uses sortSolidObjects here, while the parameterless constructor uses sortSolidItems.
            DrawOrder = CTIngame.sortSolidObjects;

            Origin = new Vector2(16, 0);
            Toggleable = true;
        }

        /// <summary>
        /// Retrieves a clone of this instance.
        /// </summary>
        /// <returns></returns>
        public override LevelObject Clone()
        {
            return new Livewire(BoundingRectangle, TextureID);
        }

        /// <summary>
        /// Clones this instance into the specified Level.
        /// </summary>
        /// <param name="level"></param>
        public override void Clone(Level level)
        {
            CloneType(new Livewire(), level);
        }

        /// <summary>
        /// Unsubcribes object from events.
        /// </summary>
        public override void Unsubcribe()
        {
            Button.ButtonHandler -= eWireButton;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="gameTime"></param>
        public override void Update(Level level, GameTime gameTime)
        {
            if (!EventSubscribed) // This should really be in the constructor/clone method but those methods break upon level selectping here for wrmhl reasons
            {
                // Subscribed once; Unsubcribe removes this same delegate, so it must be kept in
                // the field.
                eWireButton = new ButtonEventHandler(OnButtonClick); // Subscribe to button down event
                Button.ButtonHandler += eWireButton;
                // The flash point is the wire's lower end, fixed at the first update; later moves
                // do not shift it.
                vecFlashPos = new Vector2(Position.X, Position.Y + BoundingRectangle.Height);
                EventSubscribed = true;
            }

                period += gameTime.ElapsedGameTime.Milliseconds * CTMain.GT;
                // period grows in milliseconds, so the sine is taken on milliseconds as radians;
                // the swing is at most ±0.25 rad.
                Rotation = (float)Math.Sin(period) / 4f;
                // Sparks fire only near the zero crossing of the sway (under 0.25 degrees) and
                // only while the wire is enabled.
                if (Math.Abs(MathHelper.ToDegrees(Rotation)) < 0.25f && Enabled)
                {
                    CTMain.ParticleManager.CreateFX_Sparks(this);
                    CTMain.Audio.PlaySound(AudioManager.sndLiveWireSparks);

                    flash = new ExplosionFlash(vecFlashPos, 0.1f);
                    flash.Color = CTHUD.cOrange; // Iris's sparks are orange, not white because the idle sparks are white
                }
            

            base.Update(level, gameTime);
        }

        /// <summary>
        /// Wire on/off switch.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="alert"></param>
        public void OnButtonClick(Button button, ButtonAlert alert)
        {
            // Every button event reaches every wire; only the button whose UniqueID matches
            // Activator toggles it. Both Down and Up toggle.
            if (Activator == button.UniqueID)
            {
                Enabled = !Enabled;
            }
        }
    }
}
