using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    /// <summary>
    /// Height-grid terrain. Grid point [row, col] lies at x = col * CellSize, z = row * CellSize.
    /// The grid is split into a quadtree of blocks of at most LeafSize cells a side, and only the
    /// blocks inside the view frustum are drawn. Every LeafSize by LeafSize block of cells is one
    /// world module, numbered from StartingWorldModule row by row.
    /// </summary>
    public class Quadtree
    {
        public static bool DrawEnabled;
        public static int CurrentWorldModule;
        public int StartingWorldModule;

        public Texture2D Texture;
        public Texture2D DetailTexture;
        public Matrix View;
        public Matrix Projection;

        ContentManager Content;
        internal GraphicsDevice Device;
        internal float[,] Heights;
        internal int Width, Depth;
        internal float CellSize;
        int LeafSize;
        QuadTreeNode Root;
        BoundingFrustum Frustum = new BoundingFrustum(Matrix.Identity);
        List<TerrainGrassVertex> Grass;
        VertexBuffer GrassVertices;
        Random random = new Random();

        public Quadtree(ContentManager content, GraphicsDevice device)
        {
            Content = content;
            Device = device;
        }

        public void Initialize()
        {
            Grass = new List<TerrainGrassVertex>();
        }

        /// <summary>
        /// Heights are the red channel of the height map, 0 to 255.
        /// </summary>
        public void Create(Texture2D heightmap, float cellSize, int leafSize)
        {
            Color[] pixels = new Color[heightmap.Width * heightmap.Height];
            heightmap.GetData(pixels);
            float[,] heights = new float[heightmap.Height, heightmap.Width];
            for (int row = 0; row < heightmap.Height; row++)
                for (int col = 0; col < heightmap.Width; col++)
                    heights[row, col] = pixels[row * heightmap.Width + col].R;
            CreateFromRawData(ref heights, heightmap.Width, heightmap.Height, cellSize, leafSize);
        }

        /// <summary>
        /// Reads the 16-bit raw height file, relative to the content folder.
        /// </summary>
        public void CreateFromRaw(string name, int width, int height, float cellSize, int leafSize)
        {
            float[,] heights = LANVANIA3D_Terrain.LoadHeightDataFromRaw(Path.Combine(Content.RootDirectory, name), width, height);
            CreateFromRawData(ref heights, width, height, cellSize, leafSize);
        }

        public void CreateFromRawData(ref float[,] heights, int width, int height, float cellSize, int leafSize)
        {
            Heights = heights;
            Width = width;
            Depth = height;
            CellSize = cellSize;
            LeafSize = leafSize;
            Root = new QuadTreeNode(this, 0, 0, width - 1, height - 1, leafSize);
            DrawEnabled = true;
        }

        /// <summary>
        /// Interpolates between the four grid points around (x, z); points off the grid take the
        /// height at its edge.
        /// </summary>
        public float GetHeightAt(float x, float z)
        {
            x = MathHelper.Clamp(x / CellSize, 0, Width - 1);
            z = MathHelper.Clamp(z / CellSize, 0, Depth - 1);
            int col = Math.Min((int)x, Width - 2);
            int row = Math.Min((int)z, Depth - 2);
            return MathHelper.Lerp(MathHelper.Lerp(Heights[row, col], Heights[row, col + 1], x - col),
                MathHelper.Lerp(Heights[row + 1, col], Heights[row + 1, col + 1], x - col), z - row);
        }

        internal Vector3 GetNormalAt(int col, int row)
        {
            float left = Heights[row, Math.Max(col - 1, 0)];
            float right = Heights[row, Math.Min(col + 1, Width - 1)];
            float back = Heights[Math.Max(row - 1, 0), col];
            float front = Heights[Math.Min(row + 1, Depth - 1), col];
            return Vector3.Normalize(new Vector3(left - right, 2 * CellSize, back - front));
        }

        /// <summary>
        /// Creates one enabled world module, at the origin, for each block, and leaves
        /// CurrentWorldModule at the next free number.
        /// </summary>
        public void SetWorldModuleNumbers()
        {
            int count = ((Width - 2) / LeafSize + 1) * ((Depth - 2) / LeafSize + 1);
            for (CurrentWorldModule = StartingWorldModule; CurrentWorldModule < StartingWorldModule + count; CurrentWorldModule++)
                GameSystem.Current3DSystem.CreateWorldModule(CurrentWorldModule, 0, 0, 0, true);
        }

        /// <summary>
        /// The world module of the grid cell under (x, z), or 0 off the terrain.
        /// </summary>
        public int GetWorldModuleNumber(float x, float y, float z)
        {
            if (x < 0 || z < 0 || x >= (Width - 1) * CellSize || z >= (Depth - 1) * CellSize)
                return 0;
            int col = (int)(x / CellSize);
            int row = (int)(z / CellSize);
            return StartingWorldModule + (row / LeafSize) * ((Width - 2) / LeafSize + 1) + col / LeafSize;
        }

        public void Draw(GameTime gameTime)
        {
            if (!DrawEnabled)
                return;
            LANVANIA3DShader_TerrainMultilight shader = GameSystem.Current3DSystem.TerrainMultilightShader;
            shader.diffuseTexture.SetValue(Texture);
            if (DetailTexture != null)
                shader.TerrainDetailTexture.SetValue(DetailTexture);
            Frustum.Matrix = View * Projection;
            foreach (EffectPass pass in shader.Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                Root.Draw(Frustum);
            }
        }

        /// <summary>
        /// Adds a grass billboard standing at (x, y, z): two triangles whose corners all lie at that
        /// point and differ in texture coordinate, which the grass shader spreads into a quad facing
        /// the camera. Each billboard carries its own random value for the shader.
        /// </summary>
        public void AddGrass(float x, float y, float z)
        {
            Vector3 position = new Vector3(x, y, z);
            float r = (float)random.NextDouble();
            Vector2[] corners = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, 1) };
            foreach (Vector2 corner in corners)
                Grass.Add(new TerrainGrassVertex(position, Vector3.Up, corner, r));
        }

        public void BuildStaticGrass()
        {
            GrassVertices = new VertexBuffer(Device, new VertexDeclaration(TerrainGrassVertex.Elements), Grass.Count, BufferUsage.WriteOnly);
            GrassVertices.SetData(Grass.ToArray());
        }

        public void DrawGrass(GameTime gameTime)
        {
            if (!DrawEnabled || GrassVertices == null)
                return;
            Device.SetVertexBuffer(GrassVertices);
            foreach (EffectPass pass in GameSystem.Current3DSystem.TerrainGrassMultilightShader.Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                Device.DrawPrimitives(PrimitiveType.TriangleList, 0, GrassVertices.VertexCount / 3);
            }
        }
    }
}
