/*
 * Represents one piece of HUD text with its font, colour, position, display time, visibility
 * flags, optional outline, optional hover colour and a list of controller-button icons to draw
 * over it. Each constructor places the text one of three ways: aligned to an edge or the centre of
 * CTMain.TITLESAFEAREA, at a given point, or word-wrapped into a rectangle while stepping back
 * through CTMain.FontList until it fits or no earlier font remains. AddButtons then swaps tags
 * such as [AB] for runs of spaces and records where each icon goes, so it needs the final text and
 * font. Hover and click tests read CTMain's current and previous mouse states.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Pairs a button icon with the screen position computed for it by AddButtons.
    /// </summary>
    public struct ButtonMsgInfo
    {
        public Vector2 Position;
        public Texture2D Texture;

        public ButtonMsgInfo(Texture2D texture, Vector2 pos)
        {
            Texture = texture;
            Position = pos;
        }
    }

    public class Message
    {
        // Clickable text on the PC screens: drawn in its hover colour while the mouse is over it.
        bool clickable;
        Color hoverColor;

        public void MakeClickable(Color color)
        {
            clickable = true;
            hoverColor = color;
        }

        bool Hovered
        {
            get
            {
                Vector2 size = Font.MeasureString(Text);
                // The hit box is the measured text size placed at Position, so for wrapped text it
                // covers the widest line across all lines. Text that is not clickable or not
                // visible never counts as hovered.
                return clickable && Visible && new Rectangle((int)Position.X, (int)Position.Y, (int)size.X, (int)size.Y).Contains(CTMain.MousePoint);
            }
        }

        public Color DrawColor
        {
            get { return Hovered ? hoverColor : Color; }
        }

        /// <summary>
        /// True in the frame the left mouse button is released over clickable text.
        /// </summary>
        public bool WasClicked
        {
            get
            {
                // Needs the button pressed in the previous state and released in the current one,
                // a release edge. Releasing after the cursor has left the text gives no click.
                return Hovered && CTMain.MouseState.LeftButton == ButtonState.Released &&
                    CTMain.OldMouseState.LeftButton == ButtonState.Pressed;
            }
        }

        public string Text;
        public SpriteFont Font;
        public float DisplayTime;
        public Color Color = CTHUD.cWhite;
        public Vector2 Position;
        public List<ButtonMsgInfo> ButtonList;
        public bool Visible;

        public bool OutlineEnabled;
        public Color OutlineColor = Color.Black;
        public float OutlineOffset;

        public bool TimerActive;
        public bool ResetVisibility;

        public bool Persistent;

        public bool ButtonsAdded;


        public Message(string text, SpriteFont font, Color color, float disptime, HorizontalPosition hpos, VerticalPosition vpos)
        {
            Text = text;
            Font = font;
            DisplayTime = disptime;
            Color = color;
            Visible = false;

            Position = new Vector2();
            
            ButtonList = new List<ButtonMsgInfo>();

            if (hpos == HorizontalPosition.Left)
            {
                Position.X = CTMain.TITLESAFEAREA.X;
            }
            else if (hpos == HorizontalPosition.Right)
            {
                // Right alignment subtracts the measured width from the safe area's right edge:
                // with the edge at 1000 and text 200 wide, X is 800.
                Position.X = CTMain.TITLESAFEAREA.Right - Font.MeasureString(Text).X;
            }
            else if (hpos == HorizontalPosition.Center)
            {
                Position.X = CTMain.TITLESAFEAREA.Center.X - (Font.MeasureString(Text).X / 2);
            }

            // The vertical tests are separate ifs. A value that matches none of them leaves Y at 0
            // from the new Vector2, just as an unmatched horizontal value leaves X at 0.
            if (vpos == VerticalPosition.Top)
            {
                Position.Y = CTMain.TITLESAFEAREA.Y;
            }
            if (vpos == VerticalPosition.Bottom)
            {
                Position.Y = CTMain.TITLESAFEAREA.Bottom - Font.MeasureString(Text).Y;
            }
            if (vpos == VerticalPosition.Center)
            {
                Position.Y = CTMain.TITLESAFEAREA.Center.Y - (Font.MeasureString(Text).Y /2); 
            }
        }

        public Message(string text, SpriteFont font, Color color, float disptime, Vector2 position)
        {
            Text = text;
            Font = font;
            DisplayTime = disptime;
            Color = color;
            Visible = false;
            Position = position;
            ButtonList = new List<ButtonMsgInfo>();
        }
            
        public Message(string text, SpriteFont font, Color color, float disptime, Rectangle rectangle, int numInputs)
        {
            Text = text;
            Font = font;
            DisplayTime = disptime;
            Color = color;
            Visible = false;

            // Goes through the static rectVector, which every instance shares, to form the
            // rectangle's top-left corner.
            rectVector.X = rectangle.X;
            rectVector.Y = rectangle.Y;

            Position = rectVector;

            ButtonList = new List<ButtonMsgInfo>();

            // Finds the font's index in CTMain.FontList. If the font is absent or first, the index
            // stays 0 and the text is wrapped once with no shrinking.
            int fontListIndex = 0; 
            for (int j = 0; j < CTMain.FontList.Count; j++)
            {
                if (Font == CTMain.FontList[j])
                {
                    fontListIndex = j;
                    break;
                }
            }

            bool resize = true;

            string NewString = "";
            {
                resize = true;

                string SmallerString = ""; //CONTAINS STRINGS SHORTER THAN THE MAX LINE LENGTH, SO BUTTONS CAN JUST BE ADDED TO THE END.
                char CheckString;

                NewString = "";
                int LastSpaceIndex = 0;
                int NewSpaceIndex = 0;
                Text += " "; //ADDS A SPACE SO THAT IT CAN END THE LAST WORD WITHOUT INCLUDING IT.

                // Each pass rewraps the whole text at the current font. A pass that comes out too
                // tall steps the font back one entry and sets resize to false to run again, so the
                // loop ends once the text fits or index 0 is reached.
                do
                {
                    resize = true;

                    SmallerString = "";
                    CheckString = ' ';
                    NewString = "";

                    LastSpaceIndex = 0;
                    NewSpaceIndex = 0;

                    for (int i = 0; i < Text.Length; i++)
                    {
                        CheckString = Text[i];
                        SmallerString += Text[i];

                        // On each space, measures the run since the last break. While the run
                        // fits, NewSpaceIndex records this space as the latest safe break.
                        if (CheckString == ' ')
                        {
                            if (Font.MeasureString(SmallerString).X > rectangle.Width)
                            {
                                // A word too wide for the line is written out on a line of its own.
                                if (NewSpaceIndex < LastSpaceIndex || Text[NewSpaceIndex] != ' ') { NewSpaceIndex = i; }
                                // The text before the last fitting space goes out as a line.
                                // Example: with room for "the cat " but not "the cat sat ", at i =
                                // 11 the characters up to index 7 become "the cat\n". i returns to
                                // 7, the next line starts at 8, and "sat " is left for the tail.
                                for (int j = LastSpaceIndex; j < NewSpaceIndex; j++)
                                {
                                    NewString += Text[j];

                                }
                                NewString += "\n";

                                i = NewSpaceIndex;
                                LastSpaceIndex = NewSpaceIndex + 1;


                                SmallerString = "";
                            }
                            else
                            {
                                NewSpaceIndex = i;
                            }
                        }

                    }

                    // Whatever follows the last break never exceeded the width, so it is appended
                    // as the final line, trailing space included.
                    if (SmallerString != "" && SmallerString != null)
                    {
                        NewString += SmallerString;
                    }

                    // Each input row reserves 56 pixels. A 568-pixel-high rectangle with two
                    // inputs allows text up to 568 - 112 + 16 = 472 pixels tall before the font
                    // steps down.
                    if (Font.MeasureString(NewString).Y > rectangle.Height - (56 * numInputs) + 16 && fontListIndex > 0)
                    {
                        fontListIndex--;
                        Font = CTMain.FontList[fontListIndex];
                        resize = false;
                    }
                }
                while (resize == false);

                // Text is replaced by the wrapped version, so later measurements, including those
                // in AddButtons, see the line breaks.
                Text = NewString;
            }
        }

        public void AddOutline(float offset, Color color)
        {
            OutlineEnabled = true;
            OutlineColor = color;
            OutlineOffset = offset;
        }

        public void AddButtons()
        {
            string buttonName = "";
            Texture2D buttonTexture = CTHUD.btnA;
            // Icons take the place of spaces, so an icon's width is converted into a count of
            // spaces in this font.
            float spaceSize = Font.MeasureString(" ").X;

            // This loop checks every position where a four-character tag can start, including a
            // tag at the very end of the text.
            for (int i = 0; i <= Text.Length - 4; i++)
            {
                buttonName = Text.Substring(i, 4);

                if (buttonName == "[AB]") { buttonTexture = CTHUD.btnA; }
                else if (buttonName == "[BB]") { buttonTexture = CTHUD.btnB; }
                else if (buttonName == "[XB]") { buttonTexture = CTHUD.btnX; }
                else if (buttonName == "[YB]") { buttonTexture = CTHUD.btnY; }
                else if (buttonName == "[SB]") { buttonTexture = CTHUD.btnStart; }
                else if (buttonName == "[bB]") { buttonTexture = CTHUD.btnBack; }
                else if (buttonName == "[LS]") { buttonTexture = CTHUD.btnLStick; }
                else if (buttonName == "[RS]") { buttonTexture = CTHUD.btnRStick; }
                else if (buttonName == "[LT]") { buttonTexture = CTHUD.btnLTrig; }
                else if (buttonName == "[RT]") { buttonTexture = CTHUD.btnRTrig; }
                else if (buttonName == "[LB]") { buttonTexture = CTHUD.btnLShoulder; }
                else if (buttonName == "[RB]") { buttonTexture = CTHUD.btnRShoulder; }
                else if (buttonName == "[DU]") { buttonTexture = CTHUD.btnDUp; }
                else if (buttonName == "[DD]") { buttonTexture = CTHUD.btnDDown; }
                else if (buttonName == "[DL]") { buttonTexture = CTHUD.btnDLeft; }
                else if (buttonName == "[DR]") { buttonTexture = CTHUD.btnDRight; }
                else { buttonName = ""; }

                if (buttonName != "")
                {
                    string buttonSpacing = "";

                    
                    // The space count is the icon width divided by the space width, truncated: a
                    // 64-pixel icon with 12-pixel spaces gives 5 spaces.
                    for (int k = 0; k < (int)(buttonTexture.Width / spaceSize); k++)
                    {
                        buttonSpacing += " ";
                    }

                    System.Text.StringBuilder str = new System.Text.StringBuilder(Text);
                    // StringBuilder.Replace swaps every occurrence of this tag in the text, not
                    // only the one at i.
                    str.Replace(buttonName, buttonSpacing);

                    Text = str.ToString();

                    // Each icon is placed where the tag was: after the text before it on its line,
                    // and centred on the height of that line of text.
                    string textBefore = Text.Substring(0, i);
                    int lineStart = textBefore.LastIndexOf('\n') + 1;
                    // lineNumber counts the newlines before the tag. A tag on the third line has
                    // two before it and sits 2 × LineSpacing below Position.Y.
                    int lineNumber = textBefore.Split('\n').Length - 1;
                    ButtonList.Add(new ButtonMsgInfo(buttonTexture, new Vector2(Position.X + Font.MeasureString(textBefore.Substring(lineStart)).X, Position.Y + lineNumber * Font.LineSpacing + Font.MeasureString("I").Y / 2 - (buttonTexture.Height / 2f) - 4)));
                }
            }
        }



        /// <summary>
        /// Static scratch vector shared by all messages, written and read only by the rectangle
        /// constructor.
        /// </summary>
        public static Vector2 rectVector = Vector2.Zero;
    }

}
