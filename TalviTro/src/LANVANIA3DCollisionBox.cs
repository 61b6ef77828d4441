/*
 * Keeps one axis-aligned box in local space in two forms: a BoxCollider.CollisionBox that Draw
 * renders and an XNA BoundingBox that the Collision overloads test against spheres. Create must
 * run before Draw or Collision, which shift the local box by a world position or offset given on
 * each call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    public class LANVANIA3DCollisionBox
    {
        internal BoxCollider.CollisionBox Box;

        internal BoundingBox BBox = new Microsoft.Xna.Framework.BoundingBox();
        internal BoundingBox TestBox = new Microsoft.Xna.Framework.BoundingBox();

        private Vector3 WorkingMin = Vector3.Zero;
        private Vector3 WorkingMax = Vector3.Zero;
        private Matrix WorkingMatrix = Matrix.Identity;
        private float TempFloat = 0;

        ////////////////////////////////////////////////////////////////////////////////////////////////////////
        public void Create(float Width, float Height, float StepHeight)
        {
            // Halving centres the box on the origin in X and Z, while Y runs from StepHeight to
            // Height; for example Width 2, StepHeight 0.3, Height 1.8 gives min (-1, 0.3, -1) and
            // max (1, 1.8, 1).
            Width /= 2.0f;
            Box = new BoxCollider.CollisionBox(new Vector3(-Width, StepHeight, -Width), new Vector3(Width, Height, Width));
            BBox = new BoundingBox(new Vector3(-Width, StepHeight, -Width), new Vector3(Width, Height, Width));
        }

        public void Create(Vector3 min, Vector3 max)
        {
            Box = new BoxCollider.CollisionBox(min, max);
            BBox = new BoundingBox(min, max);
        }

        public void Draw(GraphicsDevice gd, Vector3 Position)
        {
            // Draw it
            Box.min += Position;
            Box.max += Position;
            Box.Draw(gd);
            // Subtracting the same position puts the box back in local space, so the next Draw
            // does not add to an offset left from this one.
            Box.min -= Position;
            Box.max -= Position;
        }

        ////////////////////////////////////////////////////////////////////////////////////////////////////////
        // Test a sphere against the box with a offset
        public bool Collision(ref Vector3 Offset, ref BoundingSphere Sphere)
        {
            // TestBox is a shared field overwritten on each call, so BBox stays local; any
            // touching or containment counts as a hit.
            TestBox.Min = BBox.Min + Offset;
            TestBox.Max = BBox.Max + Offset;

            // If no collision, exit
            if (Sphere.Contains(TestBox) == ContainmentType.Disjoint)
                return false;
  
            // Something hit
            return true;
        }   // End of Collision

        /// <summary>
        /// Same test as above with the offset passed by value.
        /// </summary>
        public bool Collision(Vector3 Offset, ref BoundingSphere Sphere)
        {
            TestBox.Min = BBox.Min + Offset;
            TestBox.Max = BBox.Max + Offset;

            // If no collision, exit
            if (Sphere.Contains(TestBox) == ContainmentType.Disjoint)
                return false;

            // Something hit
            return true;
        }   // End of Collision
    }   // End of LANVANIA3DCollisionBox class
}   // End of namespace
