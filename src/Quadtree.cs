using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System;

namespace CuteThingsDyingViolently
{
    /// <summary>
    /// Built with MaxLevels 2, the tree is the root, 4 quadrants and 16 bottom quads, each a
    /// sixteenth of the viewport.
    /// </summary>
    public class Quadtree
    {
        /// <summary>
        /// Read while the tree is built, so changing it only affects trees built afterwards.
        /// </summary>
        public static int MaxLevels = 2;
        public static bool ContainmentCheckOnly = true;

        public Quad QuadRoot;

        public Quadtree()
        {
            //root has no parent
            QuadRoot = new Quad(null, 0);
        }
    }

    public class Quad
    {
        public Rectangle BoundingRectangle;

        public Quad QuadParent;
        //if level 0 (QuadRoot) parent = null
        //if level 1 (none of the 4 top quadrants) parent = QuadRoot
        public Quad[] QuadChildren;
        //four child quads themselves have children too
        public List<LevelObject> ListOfSolidObjects;
        //used for solids --> remove ladders, buzzsaws, bullseyes, bombs, buttons
        public bool IsBottomQuad;

        public int QuadLevel;

        //each Quad when first created will recursively create
        //four more child Quads inside itself, bound by containment
        //with four points of BoundingRectangle
        public Quad(Quad parentQuad, int creationNumber)
        {
            int x;
            if (parentQuad == null)
            {
                //root of the four quads

                BoundingRectangle = new Rectangle(
                    0, 0,
                    CTMain.graphics.GraphicsDevice.Viewport.Width,
                    CTMain.graphics.GraphicsDevice.Viewport.Height
                );
                QuadParent = null;
                QuadLevel = 0;
                QuadChildren = new Quad[4];

                for (x = 0; x < 4; x++)
                {
                    QuadChildren[x] = new Quad(this, x);
                    //(0) - Upper Left, (1) - Upper Right, (2) - Lower Left, (3) - Lower Right
                }
                return;
            }
            else
            {
                QuadParent = parentQuad;
                QuadLevel = parentQuad.QuadLevel + 1;
                // With MaxLevels 2 only level 2 is bottom; MaxLevels 0 would never match and
                // recurse without end.
                if (QuadLevel == Quadtree.MaxLevels) IsBottomQuad = true;

                if (creationNumber == 0)
                {
                    // Halving uses integer division, so an odd width drops a pixel: width 1281
                    // gives children of 640, leaving the rightmost column uncovered.
                    BoundingRectangle = new Rectangle(
                        QuadParent.BoundingRectangle.X, QuadParent.BoundingRectangle.Y,
                        QuadParent.BoundingRectangle.Width / 2, QuadParent.BoundingRectangle.Height / 2);
                }
                else if (creationNumber == 1)
                {
                    BoundingRectangle = new Rectangle(
                        QuadParent.BoundingRectangle.X + (QuadParent.BoundingRectangle.Width / 2), QuadParent.BoundingRectangle.Y,
                        QuadParent.BoundingRectangle.Width / 2, QuadParent.BoundingRectangle.Height / 2);
                }
                else if (creationNumber == 2)
                {
                    BoundingRectangle = new Rectangle(
                        QuadParent.BoundingRectangle.X, QuadParent.BoundingRectangle.Y + (QuadParent.BoundingRectangle.Height / 2),
                        QuadParent.BoundingRectangle.Width / 2, QuadParent.BoundingRectangle.Height / 2);
                }
                else if (creationNumber == 3)
                {
                    BoundingRectangle = new Rectangle(
                        QuadParent.BoundingRectangle.X + (QuadParent.BoundingRectangle.Width / 2), QuadParent.BoundingRectangle.Y + (QuadParent.BoundingRectangle.Height / 2),
                        QuadParent.BoundingRectangle.Width / 2, QuadParent.BoundingRectangle.Height / 2);
                }
            }

            int i;

            //determine if child Quad / children Quads need to be creeated
            if (!IsBottomQuad)
            {
                QuadChildren = new Quad[4];
                for (i = 0; i < 4; i++)
                {
                    QuadChildren[i] = new Quad(this, i);
                    //(0) - Upper Left, (1) - Upper Right, (2) - Lower Left, (3) - Lower Right
                }
                return;
            }

            // Reads CTIngame.LevelCurrent, so the level must be loaded before a Quadtree is
            // created, and the tree goes stale when objects move or are added.
            ListOfSolidObjects = new List<LevelObject>();
            foreach (LevelObject obj in CTIngame.LevelCurrent.ListAllObjects)
            {
                // Intersects, not containment, so an object spanning a border is listed in every
                // bottom quad it touches.
                if (obj.IsSolidObject && obj.Type != typeof(Buzzsaw) && obj.Type != typeof(Bullseye) && obj.Type != typeof(Bomb) && obj.Type != typeof(Button) && obj.BoundingRectangle.Intersects(BoundingRectangle))
                {
                    ListOfSolidObjects.Add(obj);
                }
            }
        }
    }
}
