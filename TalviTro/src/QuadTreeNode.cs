/*
 * Builds a terrain quadtree in its constructors, recursing until each block fits the leaf size,
 * and draws it with frustum culling. The tree's Heights, Width, Depth, CellSize and Device must be
 * set before the root is built. Draw expects the caller to have applied an effect pass.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    /// <summary>
    /// A block of the terrain grid, cells [col0, col1) by [row0, row1), with the box around its
    /// heights. A block wider or deeper than the leaf size is split in halves along that side, into
    /// up to four children; a leaf holds the vertices and indices of its cells, two triangles each.
    /// </summary>
    public class QuadTreeNode
    {
        BoundingBox Bounds;
        List<QuadTreeNode> Children = new List<QuadTreeNode>();
        VertexBuffer Vertices;
        IndexBuffer Indices;

        internal QuadTreeNode(Quadtree tree, int col0, int row0, int col1, int row1, int leafSize)
        {
            int cols = col1 - col0;
            int rows = row1 - row0;
            if (cols > leafSize || rows > leafSize)
            {
                // Halves round up, so each side gets at most two pieces. For example, 20 columns
                // with leaf size 8 gives 10 and 10, then 5 and 5; 9 columns gives 5 and 4.
                int stepX = cols > leafSize ? (cols + 1) / 2 : cols;
                int stepZ = rows > leafSize ? (rows + 1) / 2 : rows;
                for (int row = row0; row < row1; row += stepZ)
                    for (int col = col0; col < col1; col += stepX)
                        Children.Add(new QuadTreeNode(tree, col, row, Math.Min(col + stepX, col1), Math.Min(row + stepZ, row1), leafSize));
                // The parent box covers all of its children, so a block culled here skips its
                // whole subtree.
                Bounds = Children[0].Bounds;
                foreach (QuadTreeNode child in Children)
                    Bounds = BoundingBox.CreateMerged(Bounds, child.Bounds);
                return;
            }

            // Grid points on both edges are included, so neighbouring leaves each hold their
            // shared edge vertices.
            VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[(cols + 1) * (rows + 1)];
            int i = 0;
            for (int row = row0; row <= row1; row++)
                for (int col = col0; col <= col1; col++)
                {
                    Vector3 position = new Vector3(col * tree.CellSize, tree.Heights[row, col], row * tree.CellSize);
                    // Texture coordinates run from 0 to 1 across the whole terrain, not per leaf.
                    vertices[i++] = new VertexPositionNormalTexture(position, tree.GetNormalAt(col, row),
                        new Vector2((float)col / (tree.Width - 1), (float)row / (tree.Depth - 1)));
                }
            Bounds = BoundingBox.CreateFromPoints(Array.ConvertAll(vertices, v => v.Position));

            // Clockwise seen from above, so the default culling keeps the top side.
            short[] indices = new short[cols * rows * 6];
            i = 0;
            for (int row = 0; row < rows; row++)
                for (int col = 0; col < cols; col++)
                {
                    // Local row-major vertex index with cols + 1 per row. With cols 2, the cell at
                    // row 1, col 0 has corner 3 and triangles 3,4,6 and 4,7,6.
                    short corner = (short)(row * (cols + 1) + col);
                    indices[i++] = corner;
                    indices[i++] = (short)(corner + 1);
                    indices[i++] = (short)(corner + cols + 1);
                    indices[i++] = (short)(corner + 1);
                    indices[i++] = (short)(corner + cols + 2);
                    indices[i++] = (short)(corner + cols + 1);
                }

            // The largest index, (cols+1)*(rows+1)-1, has to fit a short for the 16-bit index
            // buffer.
            Vertices = new VertexBuffer(tree.Device, typeof(VertexPositionNormalTexture), vertices.Length, BufferUsage.WriteOnly);
            Vertices.SetData(vertices);
            Indices = new IndexBuffer(tree.Device, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            Indices.SetData(indices);
        }

        internal void Draw(BoundingFrustum frustum)
        {
            if (!frustum.Intersects(Bounds))
                return;
            foreach (QuadTreeNode child in Children)
                child.Draw(frustum);
            // Only leaves have buffers; inner nodes only recurse.
            if (Vertices != null)
            {
                GraphicsDevice device = Vertices.GraphicsDevice;
                device.SetVertexBuffer(Vertices);
                device.Indices = Indices;
                // Each cell gives six indices, so this draws cols*rows*2 triangles.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, Indices.IndexCount / 3);
            }
        }
    }
}
