/*
 * Clickable on-screen buttons that are polled once per frame from the shared mouse state in
 * CTMain. Update turns presses and releases over RectClickArea into IsDown and a one-frame
 * WasClicked flag, and Draw renders the matching sprite frame. Plain buttons report a click on
 * release over the area, while sticky buttons toggle on press. MenuButton and ExitButton pick
 * frames from a two-frame sprite sheet, and IconButton draws separate up, down and icon textures
 * through its own branch in Draw. While CTHUD has a message box open, only buttons marked
 * MessageBoxButton respond.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;



namespace CuteThingsDyingViolently
{
    public class CommandButton
    {
        /// <summary>
        /// Scale multiplies Width and Height for the click area, and IconButton also passes it to
        /// its draw calls.
        /// </summary>
        public float Scale = 1f;
        private string text = "";
        public bool MessageBoxButton;
        /// <summary>
        /// IsSticky switches Update to toggle mode, where each press over the button flips IsDown.
        /// UnstickManually makes a sticky button ignore presses while it is down, so only Unstick
        /// releases it.
        /// </summary>
        public bool IsSticky;
        public bool UnstickManually;
        public bool IsDown;


        private bool visible;
        public bool Visible
        {
            get { return visible; }
            set
            {
                // Showing or hiding clears any pending click, so a stale WasClicked is not read
                // after the change.
                visible = value;
                WasClicked = false;
            }
        }
        /// <summary>
        /// Cleared at the start of every Update that gets past the visibility check, so it stays
        /// true for at most one frame.
        /// </summary>
        public bool WasClicked;
        
        
        private static string strNull = "";
        private Vector2 vecZero = Vector2.Zero;
        private Vector2 vec2 = new Vector2(0f, 2f);

        /// <summary>
        /// Cached rectangle that the property refills on each read. Draw reads this field directly,
        /// so its hover test uses the bounds from the last RectClickArea read, which happens in
        /// Update.
        /// </summary>
        private Rectangle rectClickArea;
        internal Rectangle RectClickArea
        {
            get
            {
                rectClickArea.X = (int)Position.X;
                rectClickArea.Y = (int)Position.Y;
                // For example, Width 64 at Scale 0.5 gives a 32-pixel click area, and Position
                // stays its top-left corner.
                rectClickArea.Width = (int)(Width * Scale);
                rectClickArea.Height = (int)(Height * Scale);
                return rectClickArea;
            }
        }


        internal Rectangle rectDrawFrameUp;
        internal Rectangle rectDrawFrameDown;


        internal string Text
        {
            get { return text; }
            set
            {
                text = value;
                // Centers the text in the unscaled button, so Font, Width and Height must be set
                // first. For example, a 192×64 button with text measuring 100×20 gives (46, 22).
                vecStringPos.Y = Height / 2f - Font.MeasureString(text).Y / 2f;
                vecStringPos.X = Width / 2f - Font.MeasureString(text).X / 2f;
            }
        }

        public void ResetWasClicked()
        {
            WasClicked = false;
        }

        internal int Width;
        internal int Height;
        
        public Vector2 Position;
        internal SpriteFont Font;
        internal Vector2 vecStringPos;
        internal Color ColorText;
        internal Texture2D Texture;
        internal Texture2D TextureLight;

        private bool locked;

        public Type Type;

        public void Update(GameTime gameTime)
        {
            // Hidden buttons, and non-message-box buttons while a message box is open, keep their
            // state untouched.
            if (Visible == false || (CTHUD.CurrentMessageBox != null && (!MessageBoxButton)))
                return;
            

            WasClicked = false;

            if (!IsSticky)
            {
                // A press that begins outside the area locks the button until the mouse button is
                // released, so dragging onto it and letting go is not a click.
                if (CTMain.MouseState.LeftButton == ButtonState.Released)
                    locked = false;
                if (CTMain.MouseState.LeftButton == ButtonState.Pressed && CTMain.OldMouseState.LeftButton == ButtonState.Released)
                {
                    if (RectClickArea.Contains(CTMain.MousePoint) == false)
                        locked = true;
                }
                if (locked)
                    return;


                // Releasing over the button after pressing there is the click. These release
                // checks run before the press check, which returns early.
                if (RectClickArea.Contains(CTMain.MousePoint) &&
                    CTMain.MouseState.LeftButton == ButtonState.Released &&
                    CTMain.OldMouseState.LeftButton == ButtonState.Pressed &&
                    IsDown == true)
                {
                    IsDown = false;
                    WasClicked = true;
                }

                // Releasing away from the button cancels the press without reporting a click.
                if (!RectClickArea.Contains(CTMain.MousePoint) &&
                    IsDown == true &&
                    CTMain.MouseState.LeftButton == ButtonState.Released &&
                    CTMain.OldMouseState.LeftButton == ButtonState.Pressed)
                {

                    IsDown = false;
                    WasClicked = false;

                }


                if (RectClickArea.Contains(CTMain.MousePoint) &&
                    CTMain.MouseState.LeftButton == ButtonState.Pressed &&
                    CTMain.OldMouseState.LeftButton == ButtonState.Released)
                {
                    // The sound plays only on the transition from up to down.
                    if (IsDown == false)
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                    IsDown = true;

                    return;
                }
            }
            else
            {
                if (RectClickArea.Contains(CTMain.MousePoint) &&
                    CTMain.MouseState.LeftButton == ButtonState.Pressed &&
                    CTMain.OldMouseState.LeftButton == ButtonState.Released)
                {


                    // Without UnstickManually every press toggles. With it, only a press while up
                    // does anything, and Unstick is the only way back up.
                    if (!UnstickManually || IsDown == false)
                    {
                        CTMain.Audio.PlaySound(AudioManager.sndMenuClick);
                        IsDown = !IsDown;
                        WasClicked = true;
                    }
                }
            }

        }

        public void Unstick()
        {
            WasClicked = false;
            IsDown = false;
        }

        public void Draw()
        {
            if (Visible == false)
                return;

            // Type is set only by the IconButton constructors, so other buttons leave it null and
            // draw from sprite-sheet frames here.
            if (Type != typeof(IconButton))
            {
                // A hovered button uses the lighter texture with the same frame.
                if (!rectClickArea.Contains(CTMain.MousePoint))
                    CTMain.SpriteBatch.Draw(Texture, Position, IsDown ? rectDrawFrameDown : rectDrawFrameUp, CTHUD.cWhite);
                else
                    CTMain.SpriteBatch.Draw(TextureLight, Position, IsDown ? rectDrawFrameDown : rectDrawFrameUp, CTHUD.cWhite);
                if (Text != strNull)
                {
                    // The outline is drawn first so the colored string sits on top, and pressing
                    // shifts the text down 2 pixels.
                    CTMain.CTHUD.DrawOutline(Font, Text, Position + vecStringPos + (IsDown ? vec2 : vecZero),
                                                 CTHUD.cBlack, 1f);
                    CTMain.SpriteBatch.DrawString(Font, Text, Position + vecStringPos + (IsDown ? vec2 : vecZero), ColorText);
                }
            }
            else
            {
                // The cast holds because Type equals typeof(IconButton) only when the IconButton
                // constructors set it.
                IconButton temp = (IconButton)this;
                CTMain.SpriteBatch.Draw(IsDown ? temp.TextureDown : temp.TextureUp,
                                        Position, null, CTHUD.cWhite, 0f, temp.Origin, temp.Scale, SpriteEffects.None,
                                        0f);

                // The icon shifts down by VecOffset (4 pixels) while pressed, and both textures
                // share Origin and Scale.
                CTMain.SpriteBatch.Draw(temp.TextureIcon, Position + (IsDown ? temp.VecOffset : temp.VecZero),
                                        null, CTHUD.cWhite, 0f, temp.Origin, temp.Scale, SpriteEffects.None,
                                        0f);

            }
        }
    }

    public class IconButton : CommandButton
    {
        public Texture2D TextureIcon;
        public Texture2D TextureUp;
        public Texture2D TextureDown;
        public Vector2 Origin;
        public Vector2 VecZero = Vector2.Zero;
        public Vector2 VecOffset = new Vector2(0f, 4f);

        public IconButton(Texture2D up, Texture2D down, Texture2D icon)
        {
            TextureUp = up;
            TextureDown = down;
            TextureIcon = icon;

            Type = GetType();
            // Icon buttons have a fixed 64×64 base size, and their click area scales with Scale.
            Width = Height = 64;
        }

        public IconButton(Texture2D up, Texture2D down, Texture2D icon, float scale)
        {
            TextureUp = up;
            TextureDown = down;
            TextureIcon = icon;
            Scale = scale;

            Type = GetType();
            Width = Height = 64;
        }
    }

    public class MenuButton : CommandButton
    {
        public MenuButton(SpriteFont font, string text, Color color)
        {
            Font = font;
            // The Text setter runs here while Width and Height are still zero, so the string
            // position is recomputed below once the size is known.
            Text = text;

            Width = 192;
            Height = 64;

            ColorText = color;


            Texture = CTHUD.texButtonClick;
            TextureLight = CTHUD.texButtonLight;
            rectDrawFrameUp = new Rectangle(0, 0, Width, Height);
            // Sprite sheet layout: the up frame is at the top and the down frame directly below
            // it.
            rectDrawFrameDown = new Rectangle(0, Height, Width, Height);


            vecStringPos.Y = Height / 2f - Font.MeasureString(Text).Y / 2f;
            vecStringPos.X = Width / 2f - Font.MeasureString(Text).X / 2f;
        }

    }

    public class ExitButton : CommandButton
    {
        public ExitButton()
        {
            Width = 32;
            Height = 32;

            Texture = CTHUD.texExitClick;
            TextureLight = CTHUD.texExitLight;
            rectDrawFrameUp = new Rectangle(0, 0, Width, Height);
            // The exit sheet places the down frame to the right of the up frame.
            rectDrawFrameDown = new Rectangle(Width, 0, Width, Height);
        }
    }
}
