/*
 * A box-tree leaf that keeps its triangle twice, as given and as last moved, each with its own
 * box. m_Box stays in model space for the tree's box tests, while BBox follows TriTranslated.
 */
using Microsoft.Xna.Framework;

namespace TalviTro
{
    /// <summary>
    /// A leaf of the box tree holding one triangle: Tri in model space, and TriTranslated with
    /// its box BBox, the same triangle as last moved by Transform.
    /// </summary>
    public class BoxedTriangle : BoxTreeNode
    {
        public LANVANIA3DTriangle Tri;
        public LANVANIA3DTriangle TriTranslated;
        public BoundingBox BBox;

        public BoxedTriangle(ref Vector3 v1, ref Vector3 v2, ref Vector3 v3)
        {
            Tri = new LANVANIA3DTriangle(v1, v2, v3);
            // A second object, so Transform can overwrite TriTranslated while Tri stays as given;
            // until Transform runs, both are the same.
            TriTranslated = new LANVANIA3DTriangle(v1, v2, v3);
            m_Box = new BoundingBox(Vector3.Min(Vector3.Min(v1, v2), v3), Vector3.Max(Vector3.Max(v1, v2), v3));
            // BoundingBox is a struct, so BBox is a copy, and Transform changing it leaves m_Box
            // as it was.
            BBox = m_Box;
        }

        /// <summary>
        /// Always starts from Tri, so calls don't add up: each one replaces the last move.
        /// </summary>
        public void Transform(ref Matrix m)
        {
            Vector3.Transform(ref Tri.v1, ref m, out TriTranslated.v1);
            Vector3.Transform(ref Tri.v2, ref m, out TriTranslated.v2);
            Vector3.Transform(ref Tri.v3, ref m, out TriTranslated.v3);
            // Taken per axis over the moved corners, so under a rotation the box grows to stay
            // axis-aligned.
            BBox.Min = Vector3.Min(Vector3.Min(TriTranslated.v1, TriTranslated.v2), TriTranslated.v3);
            BBox.Max = Vector3.Max(Vector3.Max(TriTranslated.v1, TriTranslated.v2), TriTranslated.v3);
        }

        public override int getSonsNumber()
        {
            return 0;
        }

        public override BoxTreeNode getSon(int which)
        {
            return null;
        }

        public override int getTrianglesNumber()
        {
            return 1;
        }

        /// <summary>
        /// There is one triangle, so which is ignored.
        /// </summary>
        public override BoxedTriangle getTriangle(int which)
        {
            return this;
        }
    }
}
