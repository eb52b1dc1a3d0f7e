/*
 * A mouse-driven slider that splits Area into MaxValue - MinValue + 1 equal slots and maps the
 * slot holding the slider to an integer value. Each frame, Update either drags the slider with the
 * mouse or snaps it to the slot under its center, which sets currentValue. A click on the track
 * jumps the slider to the clicked slot. ValueChanged reports whether the value differs from the
 * previous Update. Draw paints an outlined gray frame and the slider, darkened while dragged or
 * hovered.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CuteThingsDyingViolently
{
    public enum ScrollBarType
    {
        Horizontal,
        Vertical
    }

    public class ScrollBar
    {
        public Rectangle Area;
        public ScrollBarType Type;

        private int currentValue;

        public int MinValue;
        public int MaxValue = 10;

        public int Increment = 1;

        public bool UnderMouseControl;

        private Rectangle Slider;

        /// <summary>
        /// Value at the end of the previous Update, compared against currentValue to set
        /// ValueChanged.
        /// </summary>
        private int oldValue;

        public bool ValueChanged;

        private Rectangle checkSnap;


        public int OutlineWidth = 1;
        public int OutlineBuffer = 4;

        public int Width
        {
            get { return Area.Width; }
        }

        public int Height
        {
            get { return Area.Height; }
        }

        public int CurrentValue
        {
            get { return currentValue; }
            set
            {
                // Places the slider value slots from Area's start. For example, value 3 with
                // 20-pixel slots puts it 60 pixels in.
                currentValue = value;
                if (Type == ScrollBarType.Horizontal)
                    Slider.X = Area.X + (Slider.Width * value);
                else
                    Slider.Y = Area.Y + Slider.Height * (value);
            }
        }


        public ScrollBar(ScrollBarType type, int min, int max, int increment, Rectangle rect)
        {
            Area = rect;

            Type = type;
            MinValue = min;
            MaxValue = max;
            Increment = increment;

            // The slider size must be known before snapping, because snapping compares slot
            // rectangles of that size.
            SetSliderWidth();

            Slider.X = Area.X;
            Slider.Y = Area.Y;

            SnapSliderPosition();

            oldValue = currentValue;

            // The outline thickens to 2 pixels on screens narrower than 1280.
            if (CTMain.SCREENAREA.Width < 1280)
                OutlineWidth = 2;
        }


        public void Update()
        {
            if (CTHUD.CurrentMessageBox != null)
                return;

            // Grabbing requires the press to start on the slider, and releasing anywhere ends the
            // drag.
            if (CTMain.MouseState.LeftButton == ButtonState.Pressed && CTMain.OldMouseState.LeftButton == ButtonState.Released &&
                Slider.Contains(CTMain.MousePoint))
            {
                UnderMouseControl = true;
            }
            else if (CTMain.MouseState.LeftButton == ButtonState.Released)
            {
                UnderMouseControl = false;
            }

            if (UnderMouseControl)
            {
                
                // Moves the slider by the mouse movement since the last frame, along the bar's
                // axis.
                if (Type == ScrollBarType.Horizontal)
                    Slider.X += CTMain.MouseState.X - CTMain.OldMouseState.X;
                else
                    Slider.Y += CTMain.MouseState.Y - CTMain.OldMouseState.Y;

                // Only the first matching bound is corrected in each frame.
                if (Slider.X < Area.X)
                    Slider.X = Area.X;
                else if (Slider.Right > Area.Right)
                    Slider.X = Area.Right - Slider.Width;
                else if (Slider.Y < Area.Y)
                    Slider.Y = Area.Y;
                else if (Slider.Bottom > Area.Bottom)
                    Slider.Y = Area.Bottom - Slider.Height;

            }
            else
            {
                // Snapping on each idle frame is what updates currentValue, so the value stays
                // unchanged while dragging.
                SnapSliderPosition();
            }


            if (CTMain.MouseState.LeftButton == ButtonState.Pressed && CTMain.OldMouseState.LeftButton == ButtonState.Released &&
                Area.Contains(CTMain.MousePoint) && Slider.Contains(CTMain.MousePoint) == false)
            {
                if (Type == ScrollBarType.Horizontal)
                {
                    // Starts one slot before Area and steps one slot at a time until the slider
                    // covers the pointer. If that leaves Area, as when the pointer sits in spare
                    // pixels past the last whole slot, it goes to the last slot. The value follows
                    // on the next frame's snap.
                    Slider.X = Area.X - Slider.Width;
                    do
                    {
                        Slider.X += Slider.Width;
                    }
                    while (Slider.Contains(CTMain.MousePoint) == false);

                    if (Area.Contains(Slider) == false)
                        Slider.X = Area.X + Slider.Width * (MaxValue - MinValue);
                }
                else
                {
                    Slider.Y = Area.Y - Slider.Height;
                    do
                    {
                        Slider.Y += Slider.Height;
                    }
                    while (Slider.Contains(CTMain.MousePoint) == false);


                    if (Area.Contains(Slider) == false)
                        Slider.Y = Area.Y + Slider.Height * (MaxValue - MinValue);

                }
            }


            if (oldValue != currentValue)
                ValueChanged = true;

            else
                ValueChanged = false;

            oldValue = currentValue;
        }

        public void SetSliderWidth()
        {
            if (Type == ScrollBarType.Horizontal)
            {
                // For example, width 220 with range 0 to 10 gives 11 slots of 20 pixels. Integer
                // division leaves spare pixels at the end, and MaxValue must be at least MinValue
                // to keep the divisor positive.
                Slider.Width = Area.Width / (MaxValue - MinValue + 1);
                Slider.Height = Area.Height;
            }
            else
            {
                Slider.Height = Area.Height / (MaxValue - MinValue + 1);
                Slider.Width = Area.Width;
            }
        }

        public void SnapSliderPosition()
        {
            checkSnap.Width = Slider.Width;
            checkSnap.Height = Slider.Height;

            checkSnap.X = Area.X;
            checkSnap.Y = Area.Y;

            // Walks the slots from Area's start, and the first slot containing the slider's center
            // wins, with i advancing by Increment per slot. If no slot contains the center,
            // neither the slider nor the value changes.
            for (int i = MinValue; i <= MaxValue; i += Increment)
            {
                if (checkSnap.Contains(Slider.Center))
                {
                    Slider = checkSnap;
                    currentValue = i;
                    return;
                }

                if (Type == ScrollBarType.Horizontal)
                    checkSnap.X += Slider.Width;
                else
                    checkSnap.Y += Area.Height / (MaxValue - MinValue + 1);
            }
        }


        Rectangle rectTemp;
        public void Draw()
        {
            // Draws only on PC and not during menu transitions.
            if (CTMain.IsOnPC == false || CTMain.MenuTransitioning == true)
                return;

            // The background fills Area plus OutlineBuffer on every side.
            rectTemp.X = Area.X - OutlineBuffer;
            rectTemp.Y = Area.Y - OutlineBuffer;
            rectTemp.Width = Area.Width + OutlineBuffer * 2;
            rectTemp.Height = Area.Height + OutlineBuffer * 2;
            CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectTemp, CTHUD.cGrayMedium);

            rectTemp.X = Area.X - OutlineBuffer;
            rectTemp.Y = Area.Y - OutlineBuffer;
            rectTemp.Width = Area.Width + OutlineBuffer * 2;
            // The top edge comes first, then the same rectangle is reused for the bottom, left and
            // right edges.
            rectTemp.Height = OutlineWidth;
            CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectTemp, Color.Gray);

            rectTemp.Y = Area.Bottom + OutlineBuffer;
            CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectTemp, Color.Gray);

            rectTemp.Y = Area.Y - OutlineBuffer;
            rectTemp.Width = OutlineWidth;
            rectTemp.Height = Area.Height + OutlineBuffer * 2;
            CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectTemp, Color.Gray);

            rectTemp.X = Area.Right + OutlineBuffer - OutlineWidth;
            CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, rectTemp, Color.Gray);

            // The slider is darker while dragged, or while hovered with no message box open.
            CTMain.SpriteBatch.Draw(CTLevelEditor.texWhite, Slider, (UnderMouseControl == true || (Slider.Contains(CTMain.MousePoint) &&
                CTHUD.CurrentMessageBox == null) ? CTHUD.cDarkGray : Color.Gray));
        }
    }
}
