/*
 * Vertex layout for grass: position, normal, texture coordinate and a per-vertex random float.
 * Pack = 1 removes padding, so the struct matches the 36-byte Size and the offsets in Elements.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace TalviTro
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TerrainGrassVertex
    {
        private Vector3 position, normal;
        private Vector2 texcoord;
        private float random;
        public const int Size = 36;
        public TerrainGrassVertex(Vector3 position, Vector3 normal, Vector2 texcoord, float random)
        {
            this.position = position;
            this.normal = normal;
            this.texcoord = texcoord;
            this.random = random;
        }
        public void Set(Vector3 position, Vector3 normal, Vector2 texcoord, float random)
        {
            this.position = position;
            this.normal = normal;
            this.texcoord = texcoord;
            this.random = random;
        }
        /// <summary>
        /// The offsets follow the field sizes: position at 0 (12 bytes), normal at 12 (12 bytes),
        /// texcoord at 24 (8 bytes), and the random float at 32 as texture coordinate channel 1,
        /// ending at 36.
        /// </summary>
        public static VertexElement[] Elements = new VertexElement[]
       {
           new VertexElement(0, VertexElementFormat.Vector3,
               VertexElementUsage.Position, 0),
           new VertexElement(12, VertexElementFormat.Vector3,
               VertexElementUsage.Normal, 0),
           new VertexElement(24, VertexElementFormat.Vector2,
               VertexElementUsage.TextureCoordinate, 0),
           new VertexElement(32, VertexElementFormat.Single,
               VertexElementUsage.TextureCoordinate, 1),
       };
    }
}
