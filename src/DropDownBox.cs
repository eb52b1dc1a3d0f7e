using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Mouse-only drop-down list. The static OpenBox makes sure only one box is open at a time.
    /// </summary>
    public class DropDownBox
    {
        /// <summary>
        /// The reference object of the currently open dropdown menu
        /// </summary>
        public static DropDownBox OpenBox;

        #region Properties
        /// <summary>
        /// The selection as int
        /// </summary>
        private int currentSelection;
        /// <summary>
        /// Setting the value also syncs oldValue, so a change made in code never raises
        /// ValueChanged.
        /// </summary>
        public int CurrentSelection { get { return currentSelection; } set { currentSelection = oldValue = value; } }

        /// <summary>
        /// The current selected string
        /// </summary>
        public string CurrentString { get { if (Entries.Count > 0) return Entries[CurrentSelection]; return nullStr; } }

        /// <summary>
        /// The current font used
        /// </summary>
        public SpriteFont Font;

        /// <summary>
        /// The position of this object
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// Width of the box
        /// </summary>
        public int Width;

        /// <summary>
        /// Height of the box (width and height are separate to be able to set them different)
        /// </summary>
        public int Height;

        #region Rectangle Properties
        /// <summary>
        /// Main area used to calculate whether this region is clicked
        /// </summary>
        private Rectangle rectMainArea { get { testRect.X = (int)Position.X; testRect.Y = (int)Position.Y; testRect.Width = Width; testRect.Height = Height; return testRect; } }

        /// <summary>
        /// The area holding the drop down box entries (only when visible)
        /// </summary>
        private Rectangle rectDropdownArea { get { testRect.X = (int)Position.X; testRect.Y = (int)Position.Y + Height; testRect.Width = Width; testRect.Height = (int)spacing * Entries.Count; return testRect; } }

        /// <summary>
        /// Area for the down-arrow
        /// </summary>
        public Rectangle RectDownArrow { get { rectDownArrow.X = rectMainArea.Right - Height; rectDownArrow.Y = rectMainArea.Y; rectDownArrow.Width = rectDownArrow.Height = Height; return rectDownArrow; } }

        /// <summary>
        /// The actual frame used to draw the dropdown (contains 2 frames side by side, only shows part of spritesheet)
        /// </summary>
        public Rectangle RectDownArrowFrame { get { if (IsOpen) rectDownArrowFrame.X = 32; else rectDownArrowFrame.X = 0; return rectDownArrowFrame; } }

        /// <summary>
        /// Used as temporarily storing the bounds during update
        /// </summary>
        private Rectangle testRect;
        
        /// <summary>
        /// Rectangle for the dropdown arrow
        /// </summary>
        private Rectangle rectDownArrow;
 
        /// <summary>
        /// Spritesheet: Frame used to draw the drop down arrow 
        /// </summary>
        private Rectangle rectDownArrowFrame;

        /// <summary>
        /// Rectangle for drawing the border of the box
        /// </summary>
        private Rectangle rectBorder;
        #endregion

        /// <summary>
        /// Used as temporarily storing the text position during draw
        /// </summary>
        private Vector2 testVector;
        
        /// <summary>
        /// Is this Dropdown showing or not
        /// </summary>
        public bool Visible = true;

        /// <summary>
        /// Visibility toggle of the dropdown menu
        /// </summary>
        public bool IsOpen;

        /// <summary>
        /// This is used to keep track when the dropdown box is closing only
        /// </summary>
        private bool openValueChanged;

        /// <summary>
        /// Has this value changed
        /// </summary>
        private bool valueChanged;

        /// <summary>
        /// Used during the moment when the box is open to check for value changes respectively during each update
        /// </summary>
        private int oldValue;

        /// <summary>
        /// Whether if value has changed
        /// </summary>
        public bool ValueChanged { get { return valueChanged; } }
        #endregion

        #region Colors
        /// <summary>
        /// List of dropdown entries
        /// </summary>
        private List<string> Entries = new List<string>();

        /// <summary>
        /// Default string used to prevent null exceptions
        /// </summary>
        private string nullStr = "";

        public Color ColorBack = Color.White, ColorHighlight = CTHUD.cMaroon, ColorHighlightText = Color.White, ColorBorder = Color.Black, ColorText = Color.Black;
        
        /// <summary>
        /// With of the border of the drop down box
        /// </summary>
        public int BorderWidth = 1;
        #endregion
        
        /// <summary>
        /// Textoffset
        /// </summary>
        private Vector2 textOffset = new Vector2(4, 0);
        
        /// <summary>
        /// Y-spacing given by the font. Since it's a non-virtual dropdown menu, it will add these respectively
        /// </summary>
        private float spacing;

        public DropDownBox(SpriteFont font)
        {
            this.Font = font;
            // "Ig" covers an ascender and a descender, so one line height fits any entry.
            spacing = font.MeasureString("Ig").Y;
            Height = (int)spacing;
            // Narrower viewports get a thicker border, which presumably stays visible after
            // scaling down.
            if (CTMain.graphics.GraphicsDevice.Viewport.Width < 1280)
            {
                BorderWidth = 2;
            }
            rectDownArrowFrame = new Rectangle(0, 0, 32, 32);
            // If the intial value is setup, the oldValue must be the same
            oldValue = CurrentSelection;
        }

        /// <summary>
        /// Adds an entry to the dropdown menu
        /// </summary>
        public void AddEntry(string str)
        {
            Entries.Add(str);
        }

        /// <summary>
        /// Sets the with of the dropdown menu accordingly to the string with the most characters
        /// </summary>
        public void SetWidthToLongestEntry(int buffer)
        {
            float maxWidth = 0;
            // The widest string is picked by measured pixels, not by character count. An empty
            // list gives a width of just the buffer.
            foreach (string str in Entries) if (Font.MeasureString(str).X > maxWidth) maxWidth = Font.MeasureString(str).X;
            Width = (int)maxWidth + buffer;
        }

        /// <summary>
        /// Update and wait for clicks
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // An open message box freezes all drop-downs, including hover and clicks.
            if (!Visible || CTHUD.CurrentMessageBox != null) return;

            if (IsOpen)
            {
                // Hovering over the list changes the selection live. The result is committed only
                // when the box closes.
                Rectangle testRect = rectDropdownArea;
                // For example, a spacing of 24 and a mouse 50 pixels below the list top gives
                // entry 2. The bottom edge is excluded, so the index stays below Count.
                if (testRect.Contains(CTMain.MousePoint))
                    currentSelection = (CTMain.MousePoint.Y - rectDropdownArea.Y) / (int)spacing;
            }

            if (CTMain.MouseState.LeftButton == ButtonState.Pressed && CTMain.OldMouseState.LeftButton == ButtonState.Released)
            {
                // Another box that is already open blocks this one from opening. A click outside
                // the box only closes it.
                if (rectMainArea.Contains(CTMain.MousePoint) && (OpenBox == null || OpenBox == this))
                {
                    IsOpen = !IsOpen;
                    if (IsOpen)
                        OpenBox = this;
                    else
                        OpenBox = null;
                    CTMain.Audio.PlaySound(AudioManager.sndMenuMove, 0.5f);
                }
                else if (IsOpen)
                {
                    IsOpen = false;
                    OpenBox = null;
                }
            }

            // A change seen while the list is open is latched, so ValueChanged is reported once,
            // on the frame the list closes.
            if (oldValue != currentSelection) openValueChanged = true;

            if (!IsOpen && openValueChanged)
            {
                valueChanged = true;
                openValueChanged = false;
            }
            else
            {
                // valueChanged is true for exactly one Update call. Readers must check it in the
                // same frame.
                valueChanged = false;
            }
            oldValue = currentSelection;

        }

        /// <summary>
        /// Draw stuff
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            if (!Visible) return;
            
            rectBorder.X = (int)Position.X;
            rectBorder.Y = (int)Position.Y;
            rectBorder.Width = Width;
            rectBorder.Height = Height;

            CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorBack);

            if (IsOpen)
            {
                // The open list is drawn as one background block below the box.
                rectBorder.Y += rectBorder.Height;
                rectBorder.Height = (int)spacing * Entries.Count;
                CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorBack);
            }

            CTMain.SpriteBatch.Draw(CTHUD.texDropdownClick, RectDownArrow, RectDownArrowFrame, CTHUD.cWhite);

            if (IsOpen)
            {
                rectBorder.X = (int)Position.X;
                // The highlight bar is drawn over the selected entry row, not over the box itself.
                rectBorder.Y = (int)Position.Y + Height + CurrentSelection * (int)spacing; 
                rectBorder.Width = Width;
                rectBorder.Height = Height;
                CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorHighlight);
            }

            if (!IsOpen)
            {
                // TOP
                rectBorder.X = (int)Position.X;
                rectBorder.Y = (int)Position.Y;
                rectBorder.Width = Width;
                rectBorder.Height = BorderWidth;
                CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorBorder);

                // BOTTOM
                rectBorder.Y += (Height - BorderWidth);
                CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorBorder);
                
                //// LEFT
                rectBorder.Y = (int)Position.Y;
                rectBorder.Width = BorderWidth;
                rectBorder.Height = Height;
                CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorBorder);

                //// RIGHT
                rectBorder.X += (Width - BorderWidth);
                CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorBorder);
                
            }
            else
            {
                // TOP
                rectBorder.X = (int)Position.X;
                rectBorder.Y = (int)Position.Y;
                rectBorder.Width = Width;
                rectBorder.Height = BorderWidth;
                CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorBorder);
                
                // BOTTOM
                rectBorder.Y += (Height - BorderWidth);
                CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorBorder);

                // LOWER-BOTTOM
                rectBorder.Y += (int)spacing * Entries.Count;
                CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorBorder);
                
                // LEFT
                rectBorder.Y = (int)Position.Y;
                rectBorder.Width = BorderWidth;
                rectBorder.Height = Height + (int)spacing * Entries.Count;
                CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorBorder);

                // RIGHT
                rectBorder.X = (int)Position.X + Width - BorderWidth;
                CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectBorder, ColorBorder);
            }
            // The actual box
            CTMain.SpriteBatch.DrawString(Font, CurrentString, Position + textOffset, ColorText);

            if (IsOpen)
            {
                testVector = Position;
                // Row 0 starts one spacing below Position, which matches rectDropdownArea only
                // while Height equals spacing.
                testVector.Y += spacing;
                for (int i = 0; i < Entries.Count; i++)
                {
                    CTMain.SpriteBatch.DrawString(Font, Entries[i], testVector + textOffset, i == CurrentSelection ? ColorHighlightText : ColorText);
                    testVector.Y += spacing;
                }
            }
        }
    }
}
