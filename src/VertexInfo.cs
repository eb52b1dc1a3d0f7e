using System;
using Microsoft.Xna.Framework;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Contains vertex information for a bounding rectangle.
    /// </summary>
    public struct VertexInfo
    {
        /// <summary>
        /// Vector2 array containing the vertices of a collision box.
        /// Index 0 is the top left corner, 1 is top right corner, 2 is bottom right corner, 3 is bottom left corner, 4 is center, 5 is left midpoint, 
        /// 6 is bottom mid point, 7 is right midpoint, and 8 is top midpoint
        /// </summary>
        public Vector2[] Vertex;

        /// <summary>
        /// Initializes a new instance of the VertexInfo struct using the provided LevelObject.
        /// </summary>
        /// <param name="lvlobject"></param>
        public VertexInfo(LevelObject lvlobject)
        {
            // Nine points, in the order given in the Vertex summary; callers index by that order.
            Vertex = new Vector2[9];
            for (int i = 0; i < 9; i++)
            {
                Vertex[i] = new Vector2();
                if (i == 0)
                {
                    Vertex[i].X = lvlobject.BoundingRectangle.X;
                    Vertex[i].Y = lvlobject.BoundingRectangle.Y;
                }
                if (i == 1)
                {
                    Vertex[i].X = lvlobject.BoundingRectangle.Right;
                    Vertex[i].Y = lvlobject.BoundingRectangle.Y;
                }
                if (i == 2)
                {
                    Vertex[i].X = lvlobject.BoundingRectangle.Right;
                    Vertex[i].Y = lvlobject.BoundingRectangle.Bottom;
                }
                if (i == 3)
                {
                    Vertex[i].X = lvlobject.BoundingRectangle.X;
                    Vertex[i].Y = lvlobject.BoundingRectangle.Bottom;
                }
                if (i == 4)
                {
                    Vertex[i].X = lvlobject.BoundingRectangle.Center.X;
                    Vertex[i].Y = lvlobject.BoundingRectangle.Center.Y;
                }
                if (i == 5)
                {
                    Vertex[i].X = lvlobject.BoundingRectangle.X;
                    // Integer halving: a height of 65 gives 32, so the midpoint lies 33 above
                    // Bottom.
                    Vertex[i].Y = lvlobject.BoundingRectangle.Bottom - (lvlobject.BoundingRectangle.Height / 2);
                }
                if (i == 6)
                {
                    // Integer halving here too, so odd widths put the midpoint half a pixel left.
                    Vertex[i].X = lvlobject.BoundingRectangle.X + (lvlobject.BoundingRectangle.Width / 2);
                    Vertex[i].Y = lvlobject.BoundingRectangle.Bottom;
                }
                if (i == 7)
                {
                    Vertex[i].X = lvlobject.BoundingRectangle.Right;
                    Vertex[i].Y = lvlobject.BoundingRectangle.Bottom - (lvlobject.BoundingRectangle.Height / 2);
                }
                if (i == 8)
                {
                    Vertex[i].X = lvlobject.BoundingRectangle.X + (lvlobject.BoundingRectangle.Width / 2);
                    Vertex[i].Y = lvlobject.BoundingRectangle.Y;
                }
            }
        }
    }
}
