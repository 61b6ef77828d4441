using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace TalviTro
{
    /// <SUMMARY>
    /// The QuadRenderHelper class is used by the vision manager to
    /// render screen-filling quads.
    ///
    /// The class internally defines a vertex array for rendering the quad.
    /// </SUMMARY>
    public class LANVANIA3D_QuadRenderer
    {
        /// <summary>
        /// SetUp must run before Draw, since Draw uses the vertex array.
        /// </summary>
        private VertexPositionTexture[] verts;

        //An index array used to show to the API how to draw a quad using the vertex buffer above
        private short[] ib;

        public LANVANIA3D_QuadRenderer()
        { }

        /// <SUMMARY>
        /// This sets up the basic static arrays.
        /// </SUMMARY>
        internal void SetUp()
        {
            // Create the verts
            verts = new VertexPositionTexture[4] { 
                new VertexPositionTexture(new Vector3(0, 0, 0), new Vector2(1, 1)), 
                new VertexPositionTexture(new Vector3(0, 0, 0), new Vector2(0, 1)),
                new VertexPositionTexture(new Vector3(0, 0, 0), new Vector2(0, 0)),
                new VertexPositionTexture(new Vector3(0, 0, 0), new Vector2(1, 0))
            };

            //Create the indices (IB)
            ib = new short[] { 0, 1, 2, 2, 3, 0 };
        }

        /// <SUMMARY>
        /// This method actually rasters the render target.
        /// </SUMMARY>
        internal void Draw(Vector2 v1, Vector2 v2)
        {
            // v1 and v2 are opposite corners, and Z stays 0. v1 gets texcoord (0,1) and v2 gets
            // (1,0), so with v1 (-1,-1) and v2 (1,1) the texture's top row lands at y = 1.
            // Mirroring the corners on one axis reverses the winding of both triangles.
            verts[0].Position.X = v2.X; verts[0].Position.Y = v1.Y;
            verts[1].Position.X = v1.X; verts[1].Position.Y = v1.Y;
            verts[2].Position.X = v1.X; verts[2].Position.Y = v2.Y;
            verts[3].Position.X = v2.X; verts[3].Position.Y = v2.Y;

            //Do the actual rendering, enclose this piece of code into the Begin() and End() methods of a sprite batch
            GameSystem.Current3DSystem.Device.GraphicsDevice.DrawUserIndexedPrimitives(
                PrimitiveType.TriangleList, verts, 0, 4, ib, 0, 2);
        }
    }
}
