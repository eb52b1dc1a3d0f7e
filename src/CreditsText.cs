/*
 * Builds the static list of credit lines. Each constructor fills in a line's text, font and
 * horizontal X position, then appends the struct to CreditsList, so creating an entry is enough to
 * register it. Y is always left at 0, and PosMod is stored unchanged.
 */
using System.Collections.Generic;
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CuteThingsDyingViolently
{
    public struct CreditsText
    {
        /// <summary>
        /// The indents are read only while a constructor runs, so changing them later does not move
        /// lines already stored in CreditsList.
        /// </summary>
        public static float LeftIndent = 0;
        public static float RightIndent = 0;

        public string Text;
        public Vector2 Position;
        public bool IsBreak;
        public SpriteFont Font;
        public int PosMod;

        public static List<CreditsText> CreditsList = new List<CreditsText>();

        /// <summary>
        /// A break entry has empty text, the Font36 font and a zero position, and IsBreak holds
        /// whatever was passed in.
        /// </summary>
        public CreditsText(bool isbreak)
        {
            Text = "";
            Position = Vector2.Zero;
            IsBreak = isbreak;
            Font = CTMain.Font36;
            PosMod = 0;
            CreditsList.Add(this);
        }

        public CreditsText(string text, HorizontalPosition pos, SpriteFont font)
        {
            this.Text = text;
            this.Font = font;
            IsBreak = false;
            Position = Vector2.Zero;
            PosMod = 0;

            // Centering subtracts half the measured text width from the title-safe center; for a
            // center of 640 and a text width of 200, X becomes 540.
            if (pos == HorizontalPosition.Center)
                Position.X = CTMain.TITLESAFEAREA.Center.X - Font.MeasureString(Text).X / 2;
            else if (pos == HorizontalPosition.Left)
                Position.X = LeftIndent;
            else if (pos == HorizontalPosition.Right)
                Position.X = RightIndent;
            else Position = Vector2.Zero;

            // CreditsText is a struct, so the list stores a copy, and later edits to this value do
            // not reach the stored entry.
            CreditsList.Add(this);
        }

        public CreditsText(string text, HorizontalPosition pos, SpriteFont font, int posMod)
        {
            this.Text = text;
            this.Font = font;
            this.PosMod = posMod;
            IsBreak = false;
            Position = Vector2.Zero;

            if (pos == HorizontalPosition.Center)
                Position.X = CTMain.TITLESAFEAREA.Center.X - Font.MeasureString(Text).X / 2;
            else if (pos == HorizontalPosition.Left)
                Position.X = LeftIndent;
            else if (pos == HorizontalPosition.Right)
                Position.X = RightIndent;
            else Position = Vector2.Zero;

            CreditsList.Add(this);
        }
    }
}
