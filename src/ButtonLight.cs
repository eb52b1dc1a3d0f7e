using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// A light that represents a button/switch's on/off state.
    /// </summary>
    public class ButtonLight : LevelObject
    {
        #region Fields
        // We do it this clunky way because for some reason, serializing Color objects breaks because ??????
        /// <summary>
        /// Color to use when button is on.
        /// </summary>
        [XmlIgnore]
        public Color ColorOn = Color.Black;
        /// <summary>
        /// Color to use when button is off.
        /// </summary>
        [XmlIgnore]
        public Color ColorOff = Color.Black;

        // Event subscribing
        [XmlIgnore]
        private ButtonEventHandler eLightButton;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ButtonLight class with default values.
        /// </summary>
        public ButtonLight()
        {
            BoundingRectangle = new Rectangle();
            Type = GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortDecalsFront;

            Colorable = true;
            Color = CTIngame.ColorList[ColorIndex];

            Origin = new Vector2(32, 32);
        }

        /// <summary>
        /// Initializes a new instance of the ButtonLight class with default values.
        /// </summary>
        /// <param name="boundingRectangle">Collision box to use.</param>
        /// <param name="texID">Texture to use.</param>
        public ButtonLight(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;
            Type = GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortDecalsFront;

            Colorable = true;
            Color = CTIngame.ColorList[ColorIndex];

            Origin = new Vector2(32, 32);

            ColorOn = ColorOff = Color;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Retrieves a clone of this instance.
        /// </summary>
        /// <returns></returns>
        public override LevelObject Clone()
        {
            return new ButtonLight(BoundingRectangle, TextureID) { ColorIndex = ColorIndex };
        }

        /// <summary>
        /// Clones this instance into the specified Level.
        /// </summary>
        /// <param name="level"></param>
        public override void Clone(Level level)
        {
            CloneType(new ButtonLight(), level);
        }

        /// <summary>
        /// Unsubcribes object from events.
        /// </summary>
        public override void Unsubcribe()
        {
            Button.ButtonHandler -= eLightButton;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="gameTime"></param>
        public override void Update(Level level, GameTime gameTime)
        {
            // Black for both colours marks a light not yet set up; this runs the subscription once
            // per new instance.
            if (ColorOn == Color.Black && ColorOff == Color.Black) // Prevents object from receiving tons of event handlers after editing so will only run on a newly cloned object
            {
                eLightButton = new ButtonEventHandler(OnButtonClick); // Subscribe to button down event
                Button.ButtonHandler += eLightButton;
                // On and off colours are both the placed colour, so toggling changes Enabled but
                // not the visible colour unless the editor sets ColorOn.
                ColorOn = ColorOff = Color; // This but an ON state will not work, if user wants the ON state, then uses the Editor instead
                Color = ColorOff; // Start the button light in off state
            }

            base.Update(level, gameTime);
        }
        #endregion

        /// <summary>
        /// Handles button events to toggle on/off state of button light.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="alert"></param>
        public void OnButtonClick(Button button, ButtonAlert alert)
        {
            // Lights match buttons by ColorIndex, not Activator, so all same-coloured buttons
            // drive it and it toggles on both Down and Up.
            if (button.ColorIndex == ColorIndex)
            {
                Enabled = !Enabled;
                if (Enabled)
                    Color = ColorOn;
                else
                    Color = ColorOff;
            }
        }
    }
}
