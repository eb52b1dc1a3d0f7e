/*
 * Builds a dialog box centred on CTMain.TITLESAFEAREA. It has an outer rectangle of the requested
 * size, a display rectangle inset by 16 pixels for the body text, and prompt lines chosen by
 * MessageBoxPrompt stacked along the bottom edge. The body is either one Message wrapped into the
 * display rectangle or several stacked messages. Every Message the box creates is registered with
 * CTHUD.AddMessage during construction, body first. The Visible setter shows or hides the body and
 * all prompt lines together, and instruction boxes can take a set of header textures with an index
 * starting at the first.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;


namespace CuteThingsDyingViolently
{
    public class MessageBox
    {
        #region Texture Variables
        public Texture2D[] TexInstructionsHeader;

        public int TexCurrentImage;
        #endregion

        public bool MessageReceived;  

        public bool MultipleMessages;
        
        public Message Message;
        public Message[] Messages;

        public Message[] Input;

        public Rectangle DrawRectangleFront;

        private Rectangle drawRectangleBack;
        /// <summary>
        /// Recomputed on every read as the front rectangle shifted 32 pixels right and down at the
        /// same size: a front at (240, 60) gives a back at (272, 92).
        /// </summary>
        public Rectangle DrawRectangleBack
        {
            get
            {
                drawRectangleBack = DrawRectangleFront;

                drawRectangleBack.X = DrawRectangleFront.X + 32;
                drawRectangleBack.Y = DrawRectangleFront.Y + 32;

                return drawRectangleBack;
            }
        }

        private Rectangle displayRectangle;
        public Rectangle DisplayRectangle
        {
            get
            {
                return displayRectangle;
            }
        }

        public MessageBoxPrompt Prompt;

        private bool visible;
        public bool Visible
        {
            get
            {
                return visible;
            }
            // Setting visibility pushes the value to every prompt line and to either the single
            // body message or each stacked message. Input and the body must therefore exist
            // already, which both constructors ensure before returning.
            set
            {
                visible = value;

                for (int i = 0; i < Input.Length; i++)
                {
                    Input[i].Visible = value;
                }

                if (MultipleMessages == false)
                {
                    Message.Visible = value;
                }
                else
                {
                    for (int j = 0; j < Messages.Length; j++)
                    {
                        Messages[j].Visible = value;
                    }
                }
            }
        }

        public MessageBox(string text, SpriteFont font, MessageBoxPrompt prompt, int width, int height)
        {
            MultipleMessages = false;

            SpriteFont Font = font;

            // Centring subtracts half the size from the safe-area centre: with the centre at (640,
            // 360), an 800 x 600 box starts at (240, 60).
            DrawRectangleFront = new Rectangle(CTMain.TITLESAFEAREA.Center.X - (width / 2),
                                              CTMain.TITLESAFEAREA.Center.Y - (height / 2),
                                               width, height);

            drawRectangleBack = DrawRectangleFront;

            Rectangle DisplayRect = DrawRectangleFront;

            // The display area loses 16 pixels on every side, so an 800 x 600 box wraps its text
            // within 768 x 568.
            displayRectangle = new Rectangle(DisplayRect.X + 16, DisplayRect.Y + 16, DisplayRect.Width - 32, DisplayRect.Height - 32);


            Prompt = prompt;

            visible = false;


            // Prompt lines stack upward from the bottom edge 48 pixels apart: the last line sits
            // at Bottom - 48, the one above at Bottom - 96, and a third row at Bottom - 144.
            if (prompt == MessageBoxPrompt.Okay)
            {
                Input = new Message[1];

                Input[0] = new Message("[AB] Okay", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }
            else if (prompt == MessageBoxPrompt.OkayAndCancel)
            {
                Input = new Message[2];

                Input[0] = new Message("[AB] Okay", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 96));

                Input[1] = new Message("[BB] Cancel", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }
            else if (prompt == MessageBoxPrompt.BuyAndCancel)
            {
                Input = new Message[2];

                Input[0] = new Message("[XB] Purchase from the Xbox Marketplace", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 96));

                Input[1] = new Message("[BB] Cancel", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }
            else if (prompt == MessageBoxPrompt.OkayAndDelete)
            {
                Input = new Message[2];

                Input[0] = new Message("[AB] Okay", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 96));

                Input[1] = new Message("[BB] Delete this Info Point", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }
            else if (prompt == MessageBoxPrompt.YesAndNo)
            {
                Input = new Message[2];

                Input[0] = new Message("[AB] Yes", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 96));

                Input[1] = new Message("[BB] No", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }
            else if (prompt == MessageBoxPrompt.Paused)
            {
                Input = new Message[4];

                Input[0] = new Message("[YB] Hold to view Controls", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 144));
                Input[1] = new Message("[bB] Quit to Menu", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 96));
                Input[2] = new Message("[LB] + ", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
                // The Restart line starts 112 pixels in, on the same row as the "[LB] + " line, so
                // the two share the bottom row.
                Input[3] = new Message("[RB] Restart Level", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 112, DrawRectangleFront.Bottom - 48));
            }
            else if (prompt == MessageBoxPrompt.Instructions)
            {
                Input = new Message[3];

                Input[0] = new Message("[AB] Next", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 96));
                // Back starts 160 pixels in, on the same row as Next, leaving Close alone on the
                // bottom row.
                Input[1] = new Message("[BB] Back", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 160, DrawRectangleFront.Bottom - 96));
                Input[2] = new Message("[bB] Close", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }
            else
            {
                // Any other prompt value gets the single Okay line.
                Input = new Message[1];

                Input[0] = new Message("[AB] Okay", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }

            // Paused and Instructions reserve room for only two input rows when sizing the body,
            // although they have four and three prompt lines. Other prompts reserve one row per
            // input, so the 800 x 600 trial box with two inputs allows a body at most 472 pixels
            // tall.
            Message = new Message(text, Font, CTHUD.cWhite, 3, displayRectangle, prompt == MessageBoxPrompt.Paused || prompt == MessageBoxPrompt.Instructions ? 2 : Input.Length);
            CTHUD.AddMessage(Message);

            for (int m = 0; m < Input.Length; m++)
            {
                CTHUD.AddMessage(Input[m]);
            }
        }

        public MessageBox(string[] msgs, SpriteFont font, MessageBoxPrompt prompt, int width, int height)
        {
            MultipleMessages = true;

            DrawRectangleFront = new Rectangle(CTMain.TITLESAFEAREA.Center.X - (width / 2),
                                              CTMain.TITLESAFEAREA.Center.Y - (height / 2),
                                               width, height);

            drawRectangleBack = DrawRectangleFront;

            Rectangle DisplayRect = DrawRectangleFront;

            displayRectangle = new Rectangle(DisplayRect.X + 16, DisplayRect.Y + 16, DisplayRect.Width - 32, DisplayRect.Height - 32);


            Prompt = prompt;

            Messages = new Message[msgs.Length];

            for (int i = 0; i < msgs.Length; i++)
            {
                // Each message is wrapped on its own with zero input rows reserved, so its font
                // only steps down if it alone is taller than the display area plus 16 pixels. Any
                // icons in its list are cleared.
                Messages[i] = new Message(msgs[i], font, CTHUD.cWhite, 3, displayRectangle, 0);

                Messages[i].ButtonList.Clear();

                CTHUD.AddMessage(Messages[i]);

                // Each message after the first moves below the previous one by that message's
                // wrapped height, measured with the font passed in, plus a 24-pixel gap. A message
                // at Y 76 that is 60 pixels tall puts the next at 160.
                if (i > 0)
                {
                    float AmtUp = font.MeasureString(Messages[i - 1].Text).Y + 24;

                    Messages[i].Position.Y = Messages[i - 1].Position.Y + AmtUp;
                }
            }

            visible = false;


            // This constructor has no BuyAndCancel branch, so that prompt gets the single Okay
            // line. Its Paused first line reads Continue rather than the controls hint.
            if (prompt == MessageBoxPrompt.Okay)
            {
                Input = new Message[1];

                Input[0] = new Message("[AB] Okay", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }
            else if (prompt == MessageBoxPrompt.OkayAndCancel)
            {
                Input = new Message[2];

                Input[0] = new Message("[AB] Okay", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 96));

                Input[1] = new Message("[BB] Cancel", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }
            else if (prompt == MessageBoxPrompt.OkayAndDelete)
            {
                Input = new Message[2];

                Input[0] = new Message("[AB] Okay", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 96));

                Input[1] = new Message("[BB] Delete This Info Point", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }
            else if (prompt == MessageBoxPrompt.YesAndNo)
            {
                Input = new Message[2];

                Input[0] = new Message("[AB] Yes", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 96));

                Input[1] = new Message("[BB] No", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }
            else if (prompt == MessageBoxPrompt.Paused)
            {
                Input = new Message[4];

                Input[0] = new Message("[SB] Continue", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 144));
                Input[1] = new Message("[bB] Quit to Menu", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 96));
                Input[2] = new Message("[LB] + ", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
                Input[3] = new Message("[RB] Restart Level", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 112, DrawRectangleFront.Bottom - 48));
            }
            else if (prompt == MessageBoxPrompt.Instructions)
            {
                Input = new Message[3];

                Input[0] = new Message("[AB] Next", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 96));
                Input[1] = new Message("[BB] Back", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 160, DrawRectangleFront.Bottom - 96));
                Input[2] = new Message("[bB] Close", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }
            else
            {
                Input = new Message[1];

                Input[0] = new Message("[AB] Okay", CTMain.Font24, CTHUD.cWhite, 10, new Vector2(DrawRectangleFront.X + 16, DrawRectangleFront.Bottom - 48));
            }

            // Here the body messages were registered one by one inside the stacking loop, so they
            // still precede the prompt lines.
            for (int m = 0; m < Input.Length; m++)
            {
                CTHUD.AddMessage(Input[m]);
            }
        }


        /// <summary>
        /// Keeps the given array and resets TexCurrentImage to 0, so the first texture is the
        /// current one.
        /// </summary>
        public void AddInstructionTextures(Texture2D[] textures)
        {
            TexInstructionsHeader = textures;
            TexCurrentImage = 0;
        }
    }
}
