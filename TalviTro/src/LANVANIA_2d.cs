/*
 * Supplies 2D drawing pieces built on XNA-style SpriteBatch, Effect and Matrix types: a tile grid
 * drawn from a sprite sheet, two small matrix holders, a screen-space textured quad drawn through
 * a custom effect, and a tree of windows. Windows form a tree through child lists, and each call
 * to update, show, fade or draw starts at a parent and recurses into its children. Drawing passes
 * the accumulated parent position down, so each child is placed relative to its parent. The text
 * box wraps its text once at setup and then scrolls by moving a start index, while the single text
 * item measures its string on each draw. Both text classes read fonts through
 * GameSystem.CurrentTextSystem, and the text box also measures text and loads textures through
 * GameSystem.CurrentBobSystem, so those must exist before setup.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TalviTro
{
    /// <summary>
    /// Holds a Width x Height grid of tile numbers and per-tile tint colors in flat row-major
    /// arrays indexed y * Width + x, and draws them from one sprite-sheet texture. The constructor
    /// only builds a 1x1 grid and loads no texture, so Create must run before Draw can hand
    /// SpriteBatch a texture.
    /// </summary>
    public class LANVANIATileMap
    {
        private Int32[] Tiles;
        private Color[] TileColor;
        private Texture2D TileImages;

        /// <summary>
        /// These defaults give the constructor a single-tile grid; Create overwrites all four
        /// sizes.
        /// </summary>
        private Int32 Width = 1;
        private Int32 Height = 1;
        private Int32 TileWidth = 8;
        private Int32 TileHeight = 8;
        public Boolean Enabled;
        public Int32 DisplayAfterBob;

        /// <summary>
        /// Pixel offset added to every tile's destination; SetScreenOffset writes both at once.
        /// </summary>
        public Int32 OffsetX;
        public Int32 OffsetY;

        public LANVANIATileMap()
        {
            Tiles = new Int32[Width * Height];
            TileColor = new Color[Width * Height];

            for (Int32 c = 0; c < Width * Height; c++)
            {
                Tiles[c] = 0;
                TileColor[c] = Color.White;
            }
        }

        // rendering
        public void Draw(SpriteBatch Batch)
        {
            if (Enabled == false)
            {
                return;
            }

            Int32 Num;
            Int32 NumY;
            Int32 NumX;
            Rectangle TileSrc;
            Rectangle TileDest;

            for (Int32 y = 0; y < Height; y++)
            {
                for (Int32 x = 0; x < Width; x++)
                {
                    Num = Tiles[(y * Width) + x]; // 0-9 or 10-19 or 20-29 or So On...
                    NumY = Num / 10; // 0=0-9 1=10-19, 2=20-29 etc..
                    NumX = Num % 10; // 0-9
                    // The sheet is read as ten tiles per row: tile number 23 gives NumX 3 and NumY
                    // 2, so the source rectangle starts at (3 * TileWidth, 2 * TileHeight). The
                    // tile lands at (x * TileWidth + OffsetX, y * TileHeight + OffsetY) and is
                    // tinted by its own entry in TileColor.
                    TileSrc = new Rectangle(NumX * TileWidth, NumY * TileHeight, TileWidth, TileHeight);
                    TileDest = new Rectangle(x * TileWidth + OffsetX, y * TileHeight + OffsetY, TileWidth, TileHeight);
                    Batch.Draw(TileImages, TileDest, TileSrc, TileColor[(y * Width) + x]);
                }
            }
        }

        /// <summary>
        /// Resizes the grid and resets every tile to 0 and every tint to white, dropping earlier
        /// contents, then loads the sheet named by Shapes through the given ContentManager. tWidth
        /// and tHeight serve both as the cell size in the sheet and as the on-screen step between
        /// tiles, because Draw uses them for both.
        /// </summary>
        public void Create(ContentManager CM, Int32 w, Int32 h, String Shapes, Int32 tWidth, Int32 tHeight, Int32 AfterBob)
        {
            Int32 a;

            Width = w;
            Height = h;
            DisplayAfterBob = AfterBob;
            String StringRef = Shapes;
            TileWidth = tWidth;
            TileHeight = tHeight;

            Tiles = null;
            TileColor = null;

            Tiles = new Int32[Width * Height];
            TileColor = new Color[Width * Height];

            for (a = 0; a < Width * Height; a++)
            {
                Tiles[a] = 0;
                TileColor[a] = Color.White;
            }

            TileImages = CM.Load<Texture2D>(StringRef);
        }

        /// <summary>
        /// No bounds check here: x and y must lie inside the grid or the array access throws. The
        /// tint is reset to white; SetTileWithColor sets a tint instead.
        /// </summary>
        public void SetTile(Int32 x, Int32 y, Int32 Number)
        {
            Tiles[(y * Width) + x] = Number;
            TileColor[(y * Width) + x] = Color.White;
        }

        public void SetTileWithColor(Int32 x, Int32 y, Int32 Number, Color color)
        {
            Tiles[(y * Width) + x] = Number;
            TileColor[(y * Width) + x] = color;
        }

        public Int32 GetTile(Int32 x, Int32 y)
        {
            // The test is on the flattened index; -1 is returned when y * Width + x falls outside
            // 0 to Width * Height - 1.
            if (y * Width + x < 0)
            {
                return -1;
            }

            if (y * Width + x >= Width * Height) // if called get void remember to clear it to something
            {
                return -1;
            }
            return Tiles[(y * Width) + x];
        }

        /// <summary>
        /// Same result as ClearToTile(0): tile 0 with a white tint everywhere.
        /// </summary>
        public void Clear()
        {
            for (Int32 c = 0; c < Width * Height; c++)
            {
                Tiles[c] = 0;
                TileColor[c] = Color.White;
            }
        }

        public void ClearToTile(Int32 Tile, Color pTileColor)
        {
            for (Int32 c = 0; c < Width * Height; c++)
            {
                Tiles[c] = Tile;
                TileColor[c] = pTileColor;
            }
        }

        public void ClearToTile(Int32 Tile)
        {
            ClearToTile(Tile, Color.White);
        }

        public void SetScreenOffset(Int32 x, Int32 y)
        {
            OffsetX = x;
            OffsetY = y;
        }
    }

    /// <summary>
    /// Stores a 3x3 float array; baseRow(i) copies columns 0, 1 and 2 of row i into X, Y and Z. i
    /// must be 0 to 2, or the array access throws IndexOutOfRangeException.
    /// </summary>
    public class LANVANIACollisionMatrix
    {
        public float[,] m = new float[3, 3];

        public LANVANIACollisionMatrix()
        {
        }

        public Vector3 baseRow(int i)
        {
            Vector3 row = Vector3.Zero;

            row.X = m[i, 0];
            row.Y = m[i, 1];
            row.Z = m[i, 2];

            return row;
        }
    }

    /// <summary>
    /// Wraps an XNA Matrix; the parameterless constructor starts it as identity.
    /// </summary>
    public class LANVANIACollisionMatrix3D
    {
        public Matrix m;

        public LANVANIACollisionMatrix3D()
        {
            m = Matrix.Identity;
        }

        /// <summary>
        /// Argument fRC goes to MRC, row R and column C, so f41 to f43 land in the row XNA uses for
        /// translation.
        /// </summary>
        public LANVANIACollisionMatrix3D(float f11, float f12, float f13, float f14, float f21, float f22, float f23, float f24, float f31, float f32, float f33, float f34, float f41, float f42, float f43, float f44)
        {
            m.M11 = f11;
            m.M12 = f12;
            m.M13 = f13;
            m.M14 = f14;

            m.M21 = f21;
            m.M22 = f22;
            m.M23 = f23;
            m.M24 = f24;

            m.M31 = f31;
            m.M32 = f32;
            m.M33 = f33;
            m.M34 = f34;

            m.M41 = f41;
            m.M42 = f42;
            m.M43 = f43;
            m.M44 = f44;
        }

        public void MakeIdentity()
        {
            m = Matrix.Identity;
        }

        /// <summary>
        /// Returns a new inverted Matrix; m itself is left unchanged.
        /// </summary>
        public Matrix Inverse()
        {
            return Matrix.Invert(m);
        }
    }

    /// <summary>
    /// Draws one textured rectangle through a custom effect whose technique is "ScreenMap". The
    /// quad is built once in the constructor from the viewport size at that moment.
    /// </summary>
    public class VScreenMap
    {

        private GraphicsDevice graphicsDevice;
        private VertexBuffer screenVB;
        private Effect screenMapFx;

        public VScreenMap(GraphicsDeviceManager graphics, Effect screenFx, int x, int y, int width, int height)
        {
            graphicsDevice = graphics.GraphicsDevice;

            // calculate projection and viewport matrix
            Viewport viewport = graphics.GraphicsDevice.Viewport;
            // The projection maps pixel 0 to the bottom and viewport.Height to the top, so y grows
            // upward. Each corner is transformed to clip space here, once, so the effect needs no
            // matrix: with an 800x600 viewport, x 0, y 0, width 800 and height 600 map to (-1, -1)
            // through (1, 1) and fill the screen. Texture V is 1 at the bottom corners and 0 at
            // the top, so the image appears upright.
            Matrix projection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, 0, viewport.Height, -1, 1);

            // calculate vertex positions
            VertexPositionColorTexture[] vertices =
            {
                // bottom left
                new VertexPositionColorTexture(
                    Vector3.Transform(new Vector3(x, y, 0), projection),
                    Color.White, new Vector2(0, 1)),

                // bottom right
                new VertexPositionColorTexture(
                    Vector3.Transform(new Vector3(x + width, y, 0), projection),
                    Color.White, new Vector2(1, 1)),

                // top left
                new VertexPositionColorTexture(
                    Vector3.Transform(new Vector3(x, y + height, 0), projection),
                    Color.White, new Vector2(0, 0)),

                // top right
                new VertexPositionColorTexture(
                    Vector3.Transform(new Vector3(x + width, y + height, 0), projection),
                    Color.White, new Vector2(1, 0)),
            };

            // put attributes into vertex buffer
            screenVB = new VertexBuffer(graphicsDevice, typeof(VertexPositionColorTexture), vertices.Length, BufferUsage.None);
            screenVB.SetData(vertices);

            screenMapFx = screenFx;
            // The effect passed in must contain a technique with this exact name.
            screenMapFx.CurrentTechnique = screenMapFx.Techniques["ScreenMap"];
        }

        /// <summary>
        /// Turns culling and depth testing off and leaves them off afterward. Non-premultiplied
        /// blending is switched on only when alpha is below 1 and set back to Opaque at the end; at
        /// alpha 1 or above, whatever blend state is current is used. The effect must expose
        /// ScreenTexture, Channel, DivFactor and Alpha, and renderMode is passed as its integer
        /// value.
        /// </summary>
        public void Render(Texture2D texture, ScreenMapRenderMode renderMode, float alpha, float divFactor)
        {
            // machine state
            graphicsDevice.RasterizerState = RasterizerState.CullNone;
            graphicsDevice.DepthStencilState = DepthStencilState.None;

            // vertex setup
            graphicsDevice.SetVertexBuffer(screenVB);

            if (alpha < 1.0f)
            {
                // turn on alpha blending
                graphicsDevice.BlendState = BlendState.NonPremultiplied;
            }

            // effect parameters
            screenMapFx.Parameters["ScreenTexture"].SetValue(texture);
            screenMapFx.Parameters["Channel"].SetValue((int)renderMode);
            screenMapFx.Parameters["DivFactor"].SetValue(divFactor);
            screenMapFx.Parameters["Alpha"].SetValue(alpha);

            // draw calls
            foreach (EffectPass pass in screenMapFx.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Four vertices in strip order (bottom left, bottom right, top left, top right)
                // make two triangles.
                graphicsDevice.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            }

            if (alpha < 1.0f)
            {
                // reset machine state
                graphicsDevice.BlendState = BlendState.Opaque;
            }
        }
    }

    /// <summary>
    /// Base node of the window tree: it holds a position relative to its parent, a visibility flag
    /// and a child list, and on its own draws nothing, only forwarding each call to its non-null
    /// children. The subclasses draw their own content and then call the base versions so their
    /// children follow.
    /// </summary>
    public class LANVANIAWindow
    {
        internal Int32 X;
        internal Int32 Y;
        public Boolean Visible;
        public Boolean DimBefore; // dims any rendering before it 50%
        /// <summary>
        /// Stays null until the first SetChild, which is why every traversal checks it.
        /// </summary>
        internal List<LANVANIAWindow> Children;
        public Boolean IsTopmost;  // when topmost its the top window, only 1 at a time... this may have changed if more than 1 set...
        
        /// <summary>
        /// On-screen size, filled by a subclass's Setup or Compute; the base class leaves it zero.
        /// </summary>
        public Vector2 SizeBox = Vector2.Zero;

        public LANVANIAWindow()
        {
            X = 0;
            Y = 0;
            DimBefore = false;
        }

        // mimic member funtions
        virtual public void SetWindowAlpha(Single Amount)
        {
            // The base class has no color of its own and only passes Amount to each non-null
            // child, so fading a parent fades its whole subtree.
            if (Children != null)
            {
                for (Int32 c = 0; c < Children.Count; c++)
                {
                    if (Children[c] != null)
                    {
                        Children[c].SetWindowAlpha(Amount);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the flag on this window and every descendant, so showing a parent also shows
        /// children that were hidden before.
        /// </summary>
        virtual public void SetVisible(Boolean IsVisible)
        {
            Visible = IsVisible;

            if (Children == null)
            {
                return;
            }

            for (Int32 c = 0; c < Children.Count; c++)
            {
                if (Children[c] != null)
                {
                    Children[c].SetVisible(IsVisible);
                }
            }
        }

        /// <summary>
        /// The base class has no per-frame work; it recurses only into visible children, so a
        /// hidden child's whole subtree skips its update. This window's own Visible flag is not
        /// checked here.
        /// </summary>
        virtual public void Update(Single SecondsPassed)
        {
            if (Children == null)
            {
                return;
            }

            for (Int32 c = 0; c < Children.Count; c++)
            {
                if (Children[c] != null)
                {
                    if (Children[c].Visible == false)
                    {
                        continue;
                    }
                    Children[c].Update(SecondsPassed);
                }
            }
        }

        /// <summary>
        /// Entry point for a root window: passes this window's own X and Y as the parent offset, so
        /// children are placed relative to it.
        /// </summary>
        virtual internal void Draw(SpriteBatch Batch)
        {
            if (Children != null)
            {
                for (Int32 c = 0; c < Children.Count; c++)
                {
                    if (Children[c] != null)
                    {
                        Children[c].Draw(Batch, X, Y);
                    }
                }
            }
        }

        /// <summary>
        /// Each level adds its own X and Y. A window at (10, 20) drawn with parent offset (100, 0)
        /// hands its children the offset (110, 20), so a child at (5, 5) is drawn at (115, 25) and
        /// passes (115, 25) on to its own children.
        /// </summary>
        virtual internal void Draw(SpriteBatch Batch, Int32 ParentX, Int32 ParentY)
        {
            if (Children != null)
            {
                for (Int32 c = 0; c < Children.Count; c++)
                {
                    if (Children[c] != null)
                    {
                        Children[c].Draw(Batch, X + ParentX, Y + ParentY);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing in the base class; the text item overrides it to fill SizeBox from its
        /// measured size.
        /// </summary>
        virtual internal void Compute() // compute actual size onscreen if onscreen sizing is different that sizex and sizey (buffer differences)
        {
        }

        // call to set a child to a slot making as many as needed, slot =0:? always ?+1 is the next creatable
        public void SetChild(Int32 Which, LANVANIAWindow Window)
        {
            // Slots fill in order: any gap below Which is padded with plain LANVANIAWindow
            // placeholders that draw nothing, then slot Which is replaced. On an empty list,
            // SetChild(3, w) adds four placeholders and puts w at index 3. Window may be null,
            // since traversals skip null entries, but a negative Which makes the list indexer
            // throw.
            if (Children == null)
            {
                Children = new List<LANVANIAWindow>(10);
            }

            while (Which >= Children.Count)
            {
                Children.Add(new LANVANIAWindow());
            }

            Children[Which] = Window;
        }

        public void SetXY(Int32 NewX, Int32 NewY)
        {
            X = NewX;
            Y = NewY;
        }
    }

    /// <summary>
    /// Wraps Text into lines that fit TextWidth and shows LinesToDisplay of them starting at
    /// FirstLineToDisplay, with an optional nine-slice background. The scroll methods only move
    /// that start index; the wrapped lines stay as Setup built them.
    /// </summary>
    public class LANVANIAWindow_TextBox : LANVANIAWindow
    {
        public String Text;

        /// <summary>
        /// Built once by BreakTextIntoLines during Setup, so changing Text later does not rewrap
        /// it.
        /// </summary>
        private List<String> TextLines;
        private Int32 TotalLines;
        private Int32 LinesToDisplay;
        /// <summary>
        /// Index of the top visible line; the scroll methods never move it below 0.
        /// </summary>
        private Int32 FirstLineToDisplay;

        private Int32 TextFont;
        private Color TextColor;
        internal Texture2D BackgroundGrid;

        private List<LANVANIAWindow_Text> TextLinesDisplayed;

        private Int32 TextWidth;
        private Int32 Width;
        private Int32 Height;

        private Int32 TextOffsetX;
        private Int32 TextOffsetY;

        public Boolean CenterLinesAcross;

        public LANVANIAWindow_TextBox()
        {
        }

        /// <summary>
        /// The order of steps matters: Text, TextFont and TextWidth must be set before
        /// BreakTextIntoLines, which measures with them. TextWidth is MaxWidth less TX on both
        /// sides, so MaxWidth 200 and TX 8 leave 184 pixels for text. Height is the shown lines
        /// times the font height plus TY at top and bottom, so 4 lines of 16 pixels with TY 8 give
        /// 80. TextLines is rebuilt on each call.
        /// </summary>
        public void Setup(Int32 Left, Int32 Top, Int32 TX, Int32 TY, Int32 MaxWidth, String Message, Int32 MessageFont, Color MessageColor, Int32 LinesToShow, String BackgroundTexture)
        {
            Int32 c;

            FirstLineToDisplay = 0;

            X = Left;
            Y = Top;

            Text = Message;

            TextFont = MessageFont;
            TextColor = MessageColor;

            LinesToDisplay = LinesToShow;
            TextWidth = MaxWidth - (TX * 2);
            TextOffsetX = TX;
            TextOffsetY = TY;

            TextLinesDisplayed = new List<LANVANIAWindow_Text>(LinesToDisplay);

            for (c = 0; c < LinesToDisplay; c++)
            {
                TextLinesDisplayed.Add(new LANVANIAWindow_Text());
            }

            TextLines = new List<String>(1);
            BreakTextIntoLines();

            UpdateDisplayedLines();

            if (BackgroundTexture != "")
            {
                BackgroundGrid = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>(BackgroundTexture);
            }

            Width = MaxWidth;
            Height = (LinesToDisplay * GameSystem.CurrentTextSystem.GetFontHeight(TextFont)) + (TY * 2);

            SizeBox.X = Width;
            SizeBox.Y = Height;
        }

        public override void SetWindowAlpha(Single Amount)
        {
            // Amount is expected from 0 to 1; the cast truncates, so 0.5 gives 127. Only the text
            // fades: the background is drawn with Color.White.
            TextColor.A = (Byte)(255 * Amount);

            base.SetWindowAlpha(Amount);
        }

        private void UpdateDisplayedLines()
        {
            Int32 c;

            for (c = 0; c < LinesToDisplay && FirstLineToDisplay + c < TextLines.Count; c++)
            {
            }
        }

        public Int32 GetNumberOfTextLines()
        {
            return TextLines.Count;
        }

        /// <summary>
        /// Greedy word wrap. Carriage returns become spaces and the text is split on spaces and
        /// newlines, so a newline does not force a break. Words are added while the measured line,
        /// trailing space included, stays narrower than TextWidth. A word containing '^' ends its
        /// line and the '^' turns into a space. Consecutive separators produce empty words, which
        /// only add spaces that are collapsed later.
        /// </summary>
        private void BreakTextIntoLines()
        {
            String ThisLine;
            String[] TotalLine;

            String TempLine;
            String PrintLine;

            Boolean LineDone;
            Boolean DoneDone;

            Int32 WordCount;

            DoneDone = false;

            Text = Text.Replace("\r", " ");

            TotalLine = Text.Split(new Char[] { ' ', '\n' });

            TempLine = "";
            PrintLine = "";
            LineDone = false;

            WordCount = 0;

            while (DoneDone == false)
            {
                LineDone = false;
                ThisLine = "";
                TempLine = "";

                while (LineDone == false)
                {
                    // With TextWidth 100, if "the quick " measures 90 and "the quick brown "
                    // measures 130, the line keeps "the quick " and "brown" starts the next line.
                    ThisLine = ThisLine + TotalLine[WordCount] + " ";

                    if (GameSystem.CurrentBobSystem.GetTextWidth(TextFont, ThisLine) < TextWidth)
                    {
                        TempLine = TempLine + TotalLine[WordCount] + " ";
                        WordCount++;
                        if (WordCount >= TotalLine.Length)
                        {
                            LineDone = true;
                        }

                        if (TempLine.Contains("^"))
                        {
                            LineDone = true;
                            TempLine = TempLine.Replace('^', ' ');
                        }
                    }
                    else
                    {
                        LineDone = true;

                        // No word fitted at all, so this word is wider than the box. It is placed
                        // alone on its own line, so that WordCount still moves forward and the
                        // loop ends.
                        if (TempLine == "")
                        {
                            TempLine = TotalLine[WordCount] + " ";
                            WordCount++;
                        }

                        if (TempLine.Contains("^"))
                        {
                            TempLine = TempLine.Replace('^', ' ');
                        }
                    }
                }

                // Each pass halves the runs of spaces left by empty words and replaced '^' marks;
                // Trim then strips the ends.
                TempLine = TempLine.Replace("  ", " ");
                TempLine = TempLine.Replace("  ", " ");
                TempLine = TempLine.Replace("  ", " ");

                PrintLine = String.Format("{0}", TempLine);
                PrintLine = PrintLine.Trim();

                TextLines.Add(PrintLine);

                // The loop stops once every word is consumed, and each pass adds a line, so at
                // least one line, possibly empty, is always produced.
                if (WordCount >= TotalLine.Length)
                {
                    DoneDone = true;
                }
            }
        }

        internal override void Draw(SpriteBatch Batch)
        {
            Draw(Batch, 0, 0);
        }

        /// <summary>
        /// The background goes first so the text draws over it. Line c is placed c font heights
        /// below TextOffsetY. Visible is not checked here.
        /// </summary>
        internal override void Draw(SpriteBatch Batch, Int32 ParentX, Int32 ParentY)
        {
            // draw background box first
            if (BackgroundGrid != null)
            {
                RenderBackground(Batch, ParentX, ParentY);
            }

            Int32 c;

            for (c = 0; c < LinesToDisplay && FirstLineToDisplay + c < TextLines.Count; c++)
            {
                if (CenterLinesAcross == false)
                {
                    Batch.DrawString(GameSystem.CurrentTextSystem.FontGlyphs[TextFont], TextLines[FirstLineToDisplay + c], new Vector2(TextOffsetX + X + ParentX, ParentY + Y + TextOffsetY + (c * GameSystem.CurrentTextSystem.GetFontHeight(TextFont))), TextColor);
                }
                else
                {
                    Int32 XOffset;
                    // Integer centering inside the text area: with TextWidth 184 and a line
                    // measuring 100, XOffset is 42, added after TextOffsetX.
                    XOffset = (TextWidth - (Int32)GameSystem.CurrentTextSystem.FontGlyphs[TextFont].MeasureString((TextLines[(FirstLineToDisplay + c)])).X) / 2;

                    Batch.DrawString(GameSystem.CurrentTextSystem.FontGlyphs[TextFont], TextLines[FirstLineToDisplay + c], new Vector2(TextOffsetX + X + ParentX + XOffset, ParentY + Y + TextOffsetY + (c * GameSystem.CurrentTextSystem.GetFontHeight(TextFont))), TextColor);
                }
            }

            base.Draw(Batch, ParentX, ParentY);
        }

        /// <summary>
        /// Nine-slice from a grid of 16-pixel cells that needs at least 64x64 pixels. The corners
        /// come from cells in column and row 0 and 3 and are drawn at 16x16. The edges and centre
        /// use the 32-pixel middle band of cells 1 and 2, stretched to Width - 32 or Height - 32.
        /// With Width 100, the top edge starts 16 pixels in and spans 68, and the right corner sits
        /// at X + 84. Width and Height should be at least 32.
        /// </summary>
        internal void RenderBackground(SpriteBatch Batch, Int32 ParentX, Int32 ParentY)
        {
            Batch.Draw(BackgroundGrid, new Vector2(X + ParentX, Y + ParentY), new Rectangle(0 * 16, 0 * 16, 16, 16), Color.White);
            Batch.Draw(BackgroundGrid, new Rectangle(16 + X + ParentX, Y + ParentY, Width - 32, 16), new Rectangle(1 * 16, 0 * 16, 16 * 2, 16), Color.White);
            Batch.Draw(BackgroundGrid, new Vector2(Width - 16 + X + ParentX, Y + ParentY), new Rectangle(3 * 16, 0 * 16, 16, 16), Color.White);

            Batch.Draw(BackgroundGrid, new Rectangle(X + ParentX, 16 + Y + ParentY, 16, Height - 32), new Rectangle(0 * 16, 1 * 16, 16, 16 * 2), Color.White);
            Batch.Draw(BackgroundGrid, new Rectangle(16 + X + ParentX, 16 + Y + ParentY, Width - 32, Height - 32), new Rectangle(1 * 16, 1 * 16, 16 * 2, 16 * 2), Color.White);
            Batch.Draw(BackgroundGrid, new Rectangle(Width - 16 + X + ParentX, 16 + Y + ParentY, 16, Height - 32), new Rectangle(3 * 16, 1 * 16, 16, 16 * 2), Color.White);

            Batch.Draw(BackgroundGrid, new Vector2(X + ParentX, Height - 16 + Y + ParentY), new Rectangle(0 * 16, 3 * 16, 16, 16), Color.White);
            Batch.Draw(BackgroundGrid, new Rectangle(16 + X + ParentX, Height - 16 + Y + ParentY, Width - 32, 16), new Rectangle(1 * 16, 3 * 16, 16 * 2, 16), Color.White);
            Batch.Draw(BackgroundGrid, new Vector2(Width + X + ParentX - 16, Height - 16 + Y + ParentY), new Rectangle(3 * 16, 3 * 16, 16, 16), Color.White);          
        }

        /// <summary>
        /// Moves up one line; returns false at the top.
        /// </summary>
        public Boolean ScrollUp()
        {
            if (FirstLineToDisplay == 0)
            {
                return (false);
            }

            FirstLineToDisplay--;

            UpdateDisplayedLines();

            return (true);
        }

        /// <summary>
        /// Stops when the last line is already shown. With 10 lines and 3 shown, the highest start
        /// is 7; at 7, 7 + 3 + 1 &gt; 10, so it returns false.
        /// </summary>
        public Boolean ScrollDown()
        {
            if (FirstLineToDisplay + LinesToDisplay + 1 > TextLines.Count)
            {
                return (false);
            }

            FirstLineToDisplay++;

            UpdateDisplayedLines();

            return (true);
        }

        /// <summary>
        /// Steps back one page and snaps to a multiple of LinesToDisplay: starting at 7 with 3
        /// lines shown gives 4, then 3. Within the first page it jumps to 0. LinesToDisplay must be
        /// positive because it is a divisor.
        /// </summary>
        public bool PageUp()
        {
            if (FirstLineToDisplay == 0)
            {
                return (false);
            }

            if (FirstLineToDisplay < LinesToDisplay)
            {
                FirstLineToDisplay = 0;

                UpdateDisplayedLines();

                return (true);
            }

            FirstLineToDisplay -= LinesToDisplay;
            FirstLineToDisplay = FirstLineToDisplay / LinesToDisplay * LinesToDisplay;
            if (FirstLineToDisplay < 0)
            {
                FirstLineToDisplay = 0;
            }

            UpdateDisplayedLines();

            return (true);
        }

        public void GoToTop()
        {
            FirstLineToDisplay = 0;
            UpdateDisplayedLines();
        }

        /// <summary>
        /// Steps forward one page, snaps to a multiple of LinesToDisplay, then clamps so the last
        /// page is full. With 10 lines and 3 shown, 3 goes to 6, and 6 goes to 9, clamped to 7.
        /// When the text is shorter than a page, Count - LinesToDisplay is negative, so it returns
        /// false.
        /// </summary>
        public Boolean PageDown()
        {
            if (FirstLineToDisplay >= TextLines.Count - LinesToDisplay)
            {
                return (false);
            }

            FirstLineToDisplay += LinesToDisplay;
            FirstLineToDisplay = FirstLineToDisplay / LinesToDisplay * LinesToDisplay;
            if (FirstLineToDisplay > TextLines.Count - LinesToDisplay)
            {
                FirstLineToDisplay = TextLines.Count - LinesToDisplay;
            }
            UpdateDisplayedLines();

            return (true);
        }
    }

    /// <summary>
    /// A single string at X, Y. It draws from a prerendered Buffer texture when one is set,
    /// otherwise as SpriteFont text, and Centered and Justification shift the drawing origin.
    /// </summary>
    public sealed class LANVANIAWindow_Text : LANVANIAWindow
    {
        public enum Justify
        {
            None,
            Left,
            Right,
        };

        /// <summary>
        /// Horizontal, CenterX, Left_Right, X_CENTER and CenterHorizontal share LeftRight's value,
        /// so the checks against LeftRight cover them too.
        /// </summary>
        public enum Center
        {
            None,
            UpDown,
            LeftRight,
            All,
            Horizontal = LeftRight,
            CenterX = LeftRight,
            Left_Right = LeftRight,
            X_CENTER = LeftRight,
            CenterHorizontal = LeftRight,
        };

        public String Text = "";
        internal Int32 TextFont;
        public Color NormalColor;

        /// <summary>
        /// When not null, this is drawn instead of Text, and its size is used for SizeBox.
        /// </summary>
        public Texture2D Buffer;

        public Justify Justification;
        public Center Centered;

        private Vector2 TempV2;
       
        private Vector4 Color1  = Vector4.Zero;

        public LANVANIAWindow_Text()
        {
        }

        /// <summary>
        /// TextFont indexes GameSystem.CurrentTextSystem.FontGlyphs; Compute then measures Text to
        /// fill SizeBox.
        /// </summary>
        public void SetUp(Int32 Left, Int32 Top, String Caption, Int32 CaptionFont, Color DisplayColor)
        {
            X = Left;
            Y = Top;
            Text = Caption;
            TextFont = CaptionFont;
            NormalColor = DisplayColor;

            Color1 = NormalColor.ToVector4();

            RenderTextItem();
            Compute();
        }

        public override void SetWindowAlpha(Single Amount)
        {
            // Truncating cast: Amount 0.5 gives alpha 127. Amount is expected from 0 to 1.
            NormalColor.A = (Byte)(255 * Amount);

            base.SetWindowAlpha(Amount);
        }

        public void SetText(String NewCaption)
        {
            Text = NewCaption;
            RenderTextItem();

            Compute();
        }

        private void RenderTextItem()
        {
        }

        /// <summary>
        /// Root form: X and Y are used as absolute positions. With Center.All and a measured size
        /// of 60x20 at (100, 50), the text draws at (70, 40). Right justification subtracts the
        /// full width on top of any centering. A measured dimension below 1 becomes 8 before the
        /// shifts. The base call then hands X and Y to the children.
        /// </summary>
        internal override void Draw(SpriteBatch Batch)
        {
            if (Visible == false)
            {
                return;
            }

            if (Buffer != null)
            {
                TempV2.X = X;
                TempV2.Y = Y;

                if (Centered == Center.LeftRight || Centered == Center.All)
                {
                    TempV2.X -= (Buffer.Width / 2);
                }

                if (Centered == Center.UpDown || Centered == Center.All)
                {
                    TempV2.Y -= (Buffer.Height / 2);
                }

                if (Justification == Justify.Right)
                {
                    TempV2.X -= Buffer.Width;
                }

                Batch.Draw(Buffer, TempV2, NormalColor);
            }
            else
            {
                TempV2.X = X;
                TempV2.Y = Y;
                Vector2 Measurement = GameSystem.CurrentTextSystem.FontGlyphs[TextFont].MeasureString(Text);

                if (Measurement.X < 1)
                {
                    Measurement.X = 8;
                }
                if (Measurement.Y < 1)
                {
                    Measurement.Y = 8;
                }

                if (Centered == Center.LeftRight || Centered == Center.All)
                {
                    TempV2.X -= (Measurement.X / 2);
                }

                if (Centered == Center.UpDown || Centered == Center.All)
                {
                    TempV2.Y -= (Measurement.Y / 2);
                }

                if (Justification == Justify.Right)
                {
                    TempV2.X -= Measurement.X;
                }

                Batch.DrawString(GameSystem.CurrentTextSystem.FontGlyphs[TextFont], Text, TempV2, NormalColor);
            }

            base.Draw(Batch);
        }

        /// <summary>
        /// Same placement rules as the root form, but starting from X + ParentX and Y + ParentY,
        /// which also become the children's offset through the base call.
        /// </summary>
        internal override void Draw(SpriteBatch Batch, Int32 ParentX, Int32 ParentY)
        {
            if (Visible == false)
            {
                return;
            }

            if (Buffer != null)
            {
                TempV2.X = X + ParentX;
                TempV2.Y = Y + ParentY;

                if (Centered == Center.LeftRight || Centered == Center.All)
                {
                    TempV2.X -= (Buffer.Width / 2);
                }

                if (Centered == Center.UpDown || Centered == Center.All)
                {
                    TempV2.Y -= (Buffer.Height / 2);
                }

                if (Justification == Justify.Right)
                {
                    TempV2.X -= Buffer.Width;
                }

                Batch.Draw(Buffer, TempV2, NormalColor);
            }
            else
            {
                TempV2.X = X + ParentX;
                TempV2.Y = Y + ParentY;

                Vector2 Measurement = GameSystem.CurrentTextSystem.FontGlyphs[TextFont].MeasureString(Text);

                if (Measurement.X < 1)
                {
                    Measurement.X = 8;
                }
                if (Measurement.Y < 1)
                {
                    Measurement.Y = 8;
                }

                if (Centered == Center.LeftRight || Centered == Center.All)
                {
                    TempV2.X -= (Measurement.X / 2);
                }

                if (Centered == Center.UpDown || Centered == Center.All)
                {
                    TempV2.Y -= (Measurement.Y / 2);
                }

                if (Justification == Justify.Right)
                {
                    TempV2.X -= Measurement.X;
                }

                Batch.DrawString(GameSystem.CurrentTextSystem.FontGlyphs[TextFont], Text, TempV2, NormalColor);
            }

            base.Draw(Batch, ParentX, ParentY);
        }

        /// <summary>
        /// Sets SizeBox from the Buffer's size when one is set; otherwise from the measured string,
        /// with any dimension below 1 raised to 8, matching the size Draw positions with.
        /// </summary>
        internal override void Compute()
        {
            if (Buffer != null)
            {
                SizeBox.X = Buffer.Width;
                SizeBox.Y = Buffer.Height;
                return;
            }

            Vector2 Measurement = GameSystem.CurrentTextSystem.FontGlyphs[TextFont].MeasureString(Text);

            if (Measurement.X < 1)
            {
                Measurement.X = 8;
            }
            if (Measurement.Y < 1)
            {
                Measurement.Y = 8;
            }

            SizeBox = Measurement;
        }
    }

}
