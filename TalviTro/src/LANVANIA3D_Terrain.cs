/*
 * Base class for terrain types. Subclasses override the empty Initialize, Update and Draw hooks.
 * The view/projection Draw and DrawGrass overloads fall back to the parameterless ones, so a
 * subclass may override either form. A static helper turns a raw 16-bit heightmap file into a
 * float grid.
 */
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    public class LANVANIA3D_Terrain
    {

        #region Attributes
        
        internal Quadtree _quadtree;
        internal QuadTreeNode qNode;
        internal Vector3 _position;
        #endregion

        #region Constructor/Initialize

        public LANVANIA3D_Terrain()
        {
            _quadtree = null;
            qNode = null;
        }

        public virtual void Initialize()
        {
        }

        #endregion

        #region Terrain loading methods
        public static float[,] LoadHeightDataFromRaw(string Name,
            int Width, int Height)
        {
            // The grid is indexed [row, col], so the first dimension is Height; a 512-wide,
            // 256-high map gives float[256, 512].
            float[,] HeightTable = new float[Height, Width];
            // Read in raw height values (16bit)
            using (FileStream fs = new FileStream(Name, FileMode.Open, FileAccess.Read))
            using (BinaryReader br = new BinaryReader(fs, new UTF8Encoding()))
            {
                // Each value is read row by row as an unsigned little-endian 16-bit integer in
                // 0..65535. The file needs at least Width*Height*2 bytes, or ReadUInt16 throws
                // EndOfStreamException; any extra bytes are ignored.
                for (int row = 0; row < Height; row++)
                    for (int col = 0; col < Width; col++)
                        HeightTable[row, col] = br.ReadUInt16();
            }
            return HeightTable;
        }

        #endregion

        #region Terrain Draw/Update Methods

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        public virtual void DrawGrass(GameTime gameTime)
        {
        }

        /// <summary>
        /// The matrices are ignored and the call goes to Draw(gameTime), so a subclass that
        /// overrides only the simple form still draws.
        /// </summary>
        public virtual void Draw(GameTime gameTime, ref Matrix view, ref Matrix projection)
        {
            Draw(gameTime);
        }

        public virtual void DrawGrass(GameTime gameTime, ref Matrix view, ref Matrix projection)
        {
            DrawGrass(gameTime);
        }

        #endregion


        #region Terrain Properties

        public Vector3 Position
        {
            get { return _position; }
            set { _position = value; }
        }
        public Quadtree Quadtree
        {
            get { return _quadtree; }
        }
        #endregion
}
}
