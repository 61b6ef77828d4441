using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalviTro
{
    /// <summary>
    /// An inner node of the box tree. divide() fits its box around its triangles and splits them
    /// into two sons, by their centres along the box's longest side, until each leaf is one
    /// BoxedTriangle.
    /// </summary>
    public class BoxTreeInnerNode : BoxTreeNode
    {
        public List<BoxedTriangle> m_Boxes;
        BoxTreeNode m_First;
        BoxTreeNode m_Second;

        public BoxTreeInnerNode(Vector3 min, Vector3 max, int capacity)
        {
            m_Box = new BoundingBox(min, max);
            m_Boxes = new List<BoxedTriangle>(capacity);
        }

        public void divide()
        {
            if (m_Boxes.Count == 0)
                return;
            m_Box = m_Boxes[0].m_Box;
            foreach (BoxedTriangle bt in m_Boxes)
                m_Box = BoundingBox.CreateMerged(m_Box, bt.m_Box);

            Vector3 size = m_Box.Max - m_Box.Min;
            int axis = (size.X >= size.Y && size.X >= size.Z) ? 0 : (size.Y >= size.Z ? 1 : 2);
            m_Boxes.Sort((a, b) => LANVANIACollisionMath.GetVectorIndex(a.m_Box.Min + a.m_Box.Max, axis)
                .CompareTo(LANVANIACollisionMath.GetVectorIndex(b.m_Box.Min + b.m_Box.Max, axis)));

            // A lone triangle gets an empty second son, which meets nothing.
            int half = (m_Boxes.Count + 1) / 2;
            m_First = makeSon(0, half);
            m_Second = makeSon(half, m_Boxes.Count - half);
        }

        BoxTreeNode makeSon(int start, int count)
        {
            if (count == 1)
                return m_Boxes[start];
            BoxTreeInnerNode son = new BoxTreeInnerNode(Vector3.Zero, Vector3.Zero, count);
            son.m_Boxes.AddRange(m_Boxes.GetRange(start, count));
            son.divide();
            return son;
        }

        public override int getSonsNumber()
        {
            return m_First == null ? 0 : 2;
        }

        public override BoxTreeNode getSon(int which)
        {
            return which == 0 ? m_First : m_Second;
        }

        public override int getTrianglesNumber()
        {
            return m_Boxes.Count;
        }

        public override BoxedTriangle getTriangle(int which)
        {
            return m_Boxes[which];
        }
    }
}
