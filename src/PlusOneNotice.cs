/*
 * Holds a notice's position, movement, timer and two colours, starting fully opaque at alpha 255.
 * Each new instance adds itself to CTHUD.PlusOneList from its constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;


namespace CuteThingsDyingViolently
{
    public class PlusOneNotice
    {
        private float alpha;
        public float Alpha
        {
            get
            {
                return alpha;
            }
            set
            {
                // The float is cast to a byte for both colours' alpha, dropping the fraction:
                // 127.9 becomes 127.
                alpha = value;

                ColorFront.A = (byte)alpha;

                ColorBack.A = (byte)alpha;
            }
        }

        public Vector2 Position;
        public Vector2 MovementAmount;

        public float Timer;

        public Color ColorFront;
        public Color ColorBack;

        public PlusOneNotice(Vector2 pos)
        {
            Position = pos;

            MovementAmount = new Vector2(64, -64);

            Timer = 0;

            ColorFront = Color.White;
            ColorBack = Color.Black;

            alpha = 255;

            CTHUD.PlusOneList.Add(this);
        }
    }
}
