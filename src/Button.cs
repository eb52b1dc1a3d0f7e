using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace CuteThingsDyingViolently
{
    #region Enums/Delegates

    /// <summary>
    /// State of button.
    /// </summary>
    public enum ButtonAlert
    {
        /// <summary>
        /// Raised when a button starts moving in from its rest position.
        /// </summary>
        Down, // Button is pushed in
        /// <summary>
        /// Raised when a non-OneTouch button arrives back at rest.
        /// </summary>
        Up // Button is pushed out
    }

    /// <summary>
    /// Button handler information, including the button itself and alert state.
    /// </summary>
    /// <param name="button"></param>
    /// <param name="alert"></param>
    public delegate void ButtonEventHandler(Button button, ButtonAlert alert);
    #endregion

    /// <summary>
    /// A button.
    /// </summary>
    public class Button : LevelSolidObject
    {
        #region Fields
        /// <summary>
        /// Button will remain pushed in after being touched, even if touching object leaves.
        /// </summary>
        public bool OneTouch;

        /// <summary>
        /// Button was previously pressed, so button will not recall down event again.
        /// </summary>
        [XmlIgnore]
        private bool HasBeenTouched;

        /// <summary>
        /// Button has a collider on it, and should be held down.
        /// </summary>
        [XmlIgnore]
        private bool HasCollider; // Only used for OneTouch. Removing object that is pressing button will continue to hold down button.

        /// <summary>
        /// The bounding box top-left from the first update; the box is pinned there each frame so
        /// the moving sprite never moves the collision area.
        /// </summary>
        [XmlIgnore]
        private Point OriginalPosition;

        // Event handler
        private static ButtonEventHandler buttonHandlers;

        /// <summary>
        /// Contains Button event handling structure for sending info up/down.
        /// </summary>
        public static event ButtonEventHandler ButtonHandler
        {
            add
            {
                // Lock-free add: retries until no other thread changed the list between reading
                // and swapping.
                ButtonEventHandler current = buttonHandlers; // Thanks MSDN for this.
                ButtonEventHandler tmp;
                do
                {
                    tmp = current;
                    ButtonEventHandler combined = (ButtonEventHandler)System.Delegate.Combine(tmp, value);
                    current = System.Threading.Interlocked.CompareExchange<ButtonEventHandler>(ref buttonHandlers, combined, tmp);
                } while (current != tmp);
            }
            remove
            {
                ButtonEventHandler current = buttonHandlers;
                ButtonEventHandler tmp;
                do
                {
                    tmp = current;
                    ButtonEventHandler removed = (ButtonEventHandler)System.Delegate.Remove(tmp, value);
                    current = System.Threading.Interlocked.CompareExchange<ButtonEventHandler>(ref buttonHandlers, removed, tmp);
                } while (current != tmp);
            }
        }

        public Vector2 Axis = new Vector2();
        private Vector2 tempVec = Vector2.Zero;
        private Vector2 moveAmount = Vector2.Zero;
        private Vector2 defaultPosition = Vector2.Zero;
        private Vector2 pushPosition = Vector2.Zero;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Button class with default values.
        /// </summary>
        public Button()
        {
            BoundingRectangle = new Rectangle();
            // The box is raised 16 pixels so objects resting on top of the button still intersect
            // it.
            BoundingRectangleOffset = new Point(0, -16); // -16 to allow proper push-in detection
            Type = GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortSolidObjects;
            Rotatable = true;

            Colorable = true;
            Color = CTIngame.ColorList[ColorIndex];

            Origin = new Vector2(32, 32);

            Axis.X = (float)Math.Cos(Rotation - MathHelper.ToRadians(90f));
            Axis.Y = (float)Math.Sin(Rotation - MathHelper.ToRadians(90f));
            // Normalizing this unit cos/sin vector has no effect; Update recomputes Axis each
            // frame anyway.
            Axis = Vector2.Normalize(Axis);
            moveAmount = 320 * Axis;
        }

        /// <summary>
        /// Initializes a new instance of the Button class with default values.
        /// </summary>
        /// <param name="boundingRectangle">Collision box to use.</param>
        /// <param name="texID">Texture to use.</param>
        public Button(Rectangle boundingRectangle, int texID)
        {
            BoundingRectangle = boundingRectangle;
            BoundingRectangleOffset = new Point(0, -16); // -16 to allow proper push-in detection
            TextureID = texID;
            Type = GetType();
            CollisionRules = CollisionRules.Intangible;
            DrawOrder = CTIngame.sortSolidObjects;
            Rotatable = true;

            Colorable = true;
            Color = CTIngame.ColorList[ColorIndex];

            Origin = new Vector2(32, 32);

            Axis.X = (float)Math.Cos(Rotation - MathHelper.ToRadians(90f));
            Axis.Y = (float)Math.Sin(Rotation - MathHelper.ToRadians(90f));
            Axis = Vector2.Normalize(Axis);
            moveAmount = 320 * Axis;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Retrieves a clone of this instance.
        /// </summary>
        /// <returns></returns>
        public override LevelObject Clone()
        {
            // ColorIndex and Color are copied here, as in ButtonLight's Clone.
            return new Button(BoundingRectangle, TextureID) { OneTouch = OneTouch, ColorIndex = ColorIndex, Color = Color }; // Make sure OneTouch still works after cloning
        }

        /// <summary>
        /// Clones this instance into the specified Level.
        /// </summary>
        /// <param name="level"></param>
        public override void Clone(Level level)
        {
            Button Clone = new Button();
            Clone.OneTouch = OneTouch;
            CloneType(Clone, level); // Clone button and preserve OneTouch property
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="level"></param>
        /// <param name="gameTime"></param>
        public override void Update(Level level, GameTime gameTime)
        {
            Axis.X = (float)Math.Cos(Rotation - MathHelper.ToRadians(90f));
            Axis.Y = (float)Math.Sin(Rotation - MathHelper.ToRadians(90f));
            // Flipped so Axis points in the direction the button moves when pressed.
            Axis *= -1f;

            if (Axis.Length() > 1f)
            {
                Axis = Vector2.Normalize(Axis);
            }
            // moveAmount is taken before tiny components are zeroed, so it keeps the unrounded
            // direction.
            moveAmount = 320 * Axis;
            if (Math.Abs(Axis.X) < 0.001f)
                Axis.X = 0;
            if (Math.Abs(Axis.Y) < 0.001f)
                Axis.Y = 0;


            // (0, 0) means unset, so a button placed exactly at the origin resets its rest
            // position every frame.
            if (defaultPosition.X == 0 && defaultPosition.Y == 0) // If button is not set to default position, fix it with this.
                defaultPosition = Position; // As long as it's at 0, 0. Duhur.

            if (pushPosition.X == 0 && pushPosition.Y == 0) // Another one to set it
            {
                // The pressed position is 20 pixels along Axis from rest.
                pushPosition = defaultPosition;
                pushPosition.X += Axis.X * 20;
                pushPosition.Y += Axis.Y * 20;
                OriginalPosition = new Point(BoundingRectangle.X, BoundingRectangle.Y);
            }


            HasCollider = false;
            
            // Each intersecting object moves the button again, so two objects push it twice as far
            // in one frame before the clamp.
            for (int i = level.ListAllObjects.Count - 1; i >= 0; i--)
            {
                if (!(level.ListAllObjects[i].IsPhysical && level.ListAllObjects[i].Type != typeof(Target)))
                    continue;

                if (level.ListAllObjects[i].BoundingRectangle.Intersects(BoundingRectangle))
                {   
                    // Down is raised only while the button sits exactly at rest, so it fires once
                    // per press even though contact lasts many frames.
                    if (Position == defaultPosition && buttonHandlers != null)
                    {
                        buttonHandlers(this, ButtonAlert.Down);
                        CTMain.Audio.PlaySound(AudioManager.sndButtonClickPressure, 0.5f);
                    }
                    HasBeenTouched = true;
                    HasCollider = true;

                    Position = Position + (moveAmount * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);

                    // The clamps use 0.2 thresholds so a zeroed or near-zero component does not
                    // snap the button early.
                    if (Axis.X > 0.2f && Position.X > pushPosition.X)
                    {
                        Position = pushPosition;
                    }

                    if (Axis.X < -0.2f && Position.X < pushPosition.X)
                    {
                        Position = pushPosition;
                    }

                    if (Axis.Y > 0.2f && Position.Y > pushPosition.Y)
                    {
                        Position = pushPosition;
                    }
                    if (Axis.Y < -0.2f && Position.Y < pushPosition.Y)
                    {
                        Position = pushPosition;
                    }
                }
            }

            // OneTouch buttons keep moving in and stay pressed after the object leaves, and never
            // raise Up.
            if (OneTouch && HasBeenTouched && !HasCollider)
            {
                Position = Position + (moveAmount * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);
                
                if (Axis.X > 0.2f && Position.X > pushPosition.X)
                {
                    Position = pushPosition;
                }

                if (Axis.X < -0.2f && Position.X < pushPosition.X)
                {
                    Position = pushPosition;
                }

                if (Axis.Y > 0.2f && Position.Y > pushPosition.Y)
                {
                    Position = pushPosition;
                }
                if (Axis.Y < -0.2f && Position.Y < pushPosition.Y)
                {
                    Position = pushPosition;
                }
            }
            else if (!OneTouch && !HasCollider && Position != defaultPosition)
            {
                Position = Position - (moveAmount * (float)gameTime.ElapsedGameTime.Milliseconds * CTMain.GT);

                if (Axis.X > 0.2f && Position.X < defaultPosition.X)
                {
                    Position = defaultPosition;
                }

                if (Axis.X < -0.2f && Position.X > defaultPosition.X)
                {
                    Position = defaultPosition;
                }

                if (Axis.Y > 0.2f && Position.Y < defaultPosition.Y)
                {
                    Position = defaultPosition;
                }
                if (Axis.Y < -0.2f && Position.Y > defaultPosition.Y)
                {
                    Position = defaultPosition;
                }

                // Up is raised on the frame the return clamp lands exactly on rest.
                if (Position == defaultPosition && buttonHandlers != null)
                {
                    buttonHandlers(this, ButtonAlert.Up);
                    CTMain.Audio.PlaySound(AudioManager.sndButtonClickPressure, 0.5f);
                }
            }
            BoundingRectangle.X = OriginalPosition.X;
            BoundingRectangle.Y = OriginalPosition.Y;


            base.Update(level, gameTime);
        }
        #endregion
    }
}
