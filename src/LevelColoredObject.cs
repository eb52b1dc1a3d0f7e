/*
 * A solid block tinted from CTIngame.ColorList by its ColorIndex that toggles between solid and
 * intangible when a button fires. On its first update it subscribes to the global button event and
 * sets collision, solidity and texture from Enabled; afterwards each matching button alert flips
 * all of them together.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public class LevelColoredObject : LevelSolidObject
    {
        /// <summary>
        /// Zero alpha marks setup as not yet done; it is filled with the current Color on the first
        /// update.
        /// </summary>
        [XmlIgnoreAttribute]
        public Color OriginalColor;

        [XmlIgnoreAttribute]
        private ButtonEventHandler eObjButton;

        public LevelColoredObject() : base()
        {
            BoundingRectangle = new Rectangle();

            Type = base.GetType();
            CollisionRules = CollisionRules.Solid;
            DrawOrder = CTIngame.sortSolidObjects;
            IsSolidObject = true;
            Rotatable = true;
            Toggleable = true;
            Enabled = true;
            Colorable = true;
            Color = CTIngame.ColorList[ColorIndex];
        }

        public LevelColoredObject(Rectangle boundingRectangle, int texID) : base()
        {
            BoundingRectangle = boundingRectangle;
            TextureID = texID;

            Type = base.GetType();
            CollisionRules = CollisionRules.Solid;
            DrawOrder = CTIngame.sortSolidObjects;
            Origin = new Vector2(BoundingRectangle.Width / 2, BoundingRectangle.Height / 2);
            IsSolidObject = true;
            Rotatable = true;
            Toggleable = true;
            Enabled = true;
            Colorable = true;
            Color = CTIngame.ColorList[ColorIndex];
        }

        public override LevelObject Clone()
        {
            return new LevelColoredObject(BoundingRectangle, TextureID);
        }

        public override void Clone(Level level)
        {
            this.CloneType(new LevelColoredObject(), level);
        }

        public override void Unsubcribe()
        {
            Button.ButtonHandler -= eObjButton;
        }

        public override void Update(Level level, GameTime gameTime)
        {

            // OriginalColor's alpha serves as the first-run flag, since it is assigned from Color
            // just below.
            if (OriginalColor.A == 0)
            {
                eObjButton = new ButtonEventHandler(OnButtonClick);
                Button.ButtonHandler += eObjButton;

                OriginalColor = Color;

                // Disabled blocks start intangible with texture 55, enabled ones solid with
                // texture 23, the same pairs OnButtonClick switches between.
                if (!Enabled)
                {
                    CollisionRules = CollisionRules.Intangible;
                    IsSolidObject = false;
                    TextureID = 55;
                }
                else
                {
                    CollisionRules = CollisionRules.Solid;
                    IsSolidObject = true;
                    TextureID = 23;
                }
            }

            base.Update(level, gameTime);
        }

        /// <summary>
        /// A button matches by equal ColorIndex or, when Activator is non-zero, by UniqueID. The
        /// alert value is not checked, so every alert raised by a matching button flips the state;
        /// a CollisionRules value other than Solid or Intangible leaves the block unchanged.
        /// </summary>
        public void OnButtonClick(Button button, ButtonAlert alert)
        {
            if (button.ColorIndex == ColorIndex || (Activator != 0 && Activator == button.UniqueID))
            {
                if (this.CollisionRules == CollisionRules.Intangible)
                {
                    this.CollisionRules = CollisionRules.Solid;
                    IsSolidObject = true;
                    TextureID = 23;
                    Enabled = !Enabled;
                }
                else if (this.CollisionRules == CollisionRules.Solid)
                {
                    this.CollisionRules = CollisionRules.Intangible;
                    IsSolidObject = false;
                    TextureID = 55;
                    Enabled = !Enabled;
                }
            }
        }
    }
}
