/*
 * Records a quadtree node's level and its rectangle on the ground plane; the Y of each Vector2
 * holds a Z coordinate.
 */
using Microsoft.Xna.Framework;
namespace TalviTro
{
    public class NodeDrawn
    {
        public int level;
        public Vector2 upperLeft;
        public Vector2 lowerRight;
        internal NodeDrawn(int lev, float lX, float tZ, float rX, float bZ)
        {
            level = lev;
            upperLeft.X = lX;
            upperLeft.Y = tZ;
            lowerRight.X = rX;
            lowerRight.Y = bZ;
        }
    }
}
