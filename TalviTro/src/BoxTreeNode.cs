using System;
using Microsoft.Xna.Framework;

namespace TalviTro
{
    /// <summary>
    /// A node of a collision object's box tree: an axis-aligned box, in model space, around the
    /// triangles below it. A BoxTreeInnerNode has two sons; a BoxedTriangle is a leaf that holds
    /// itself as its one triangle.
    /// </summary>
    public abstract class BoxTreeNode
    {
        internal BoundingBox m_Box;

        public abstract int getSonsNumber();
        public abstract BoxTreeNode getSon(int which);
        public abstract int getTrianglesNumber();
        public abstract BoxedTriangle getTriangle(int which);

        public float getVolume()
        {
            Vector3 size = m_Box.Max - m_Box.Min;
            return size.X * size.Y * size.Z;
        }

        /// <summary>
        /// Box against box. The other node's box is in its own model's space, which rs maps into
        /// this one's; there it is widened to the axis-aligned box around it, so boxes that only
        /// nearly touch may pass and the triangle test decides. A node without triangles meets
        /// nothing.
        /// </summary>
        public bool intersect(BoxTreeNode other, RotationState rs)
        {
            if (getTrianglesNumber() == 0 || other.getTrianglesNumber() == 0)
                return false;
            Vector3 center = Vector3.Transform((other.m_Box.Min + other.m_Box.Max) * 0.5f, rs.t.m);
            Vector3 half = (other.m_Box.Max - other.m_Box.Min) * 0.5f;
            Vector3 extent = Vector3.Zero;
            for (int i = 0; i < 3; i++)
                extent += LANVANIACollisionMath.GetVectorIndex(ref half, i) *
                    new Vector3(Math.Abs(rs.N[i].X), Math.Abs(rs.N[i].Y), Math.Abs(rs.N[i].Z));
            return m_Box.Intersects(new BoundingBox(center - extent, center + extent));
        }

        /// <summary>
        /// True when the segment from origin along dir, up to segmax lengths of dir, meets the box.
        /// </summary>
        public bool intersect(ref Vector3 origin, ref Vector3 dir, float segmax)
        {
            float? t = new Ray(origin, dir).Intersects(m_Box);
            return getTrianglesNumber() > 0 && t <= segmax;
        }
    }
}
