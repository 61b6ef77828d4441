/*
 * Draws a framed panel by nine-slicing the top-left 64 by 64 pixels of a grid texture into fixed
 * corners, stretched edges and a stretched centre, with an optional caption on top.
 * CreateWithTitle or CreateNoTitle sets position, size and texture and copies the size into
 * SizeBox, and Resize changes them later. Each Update slides X toward MoveToX by MoveSpeed before
 * the base update runs, and SetWindowAlpha fades the frame through DrawColor. Both Draw overloads
 * draw the background, then the caption, then the base window, adding the parent offset in the
 * nested case.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
 {
    /**
     *
     *  This is a derived class representing a blocked out area with a title, drawn from a stretched background grid
     */

    public class LANVANIAFrameWindow : LANVANIAWindow
     {
        
        /// <summary>
        /// Outer size in pixels. RenderBackground needs both to be at least 32, or the edge and
        /// centre strips get negative sizes.
        /// </summary>
        public int Width;
        public int Height;
        public bool Autosize;
        internal Texture2D BackgroundGrid;
        internal Texture2D TitleGridBackground;
        public LANVANIAWindow_Text Caption;
        /// <summary>
        /// Target X for sliding. The value -1 turns sliding off.
        /// </summary>
        public int MoveToX = -1;
        public int MoveToY = -1;
        public int MoveSpeed = 2;
        private Vector2 v;
        /// <summary>
        /// Tint used for every background slice. SetWindowAlpha sets its alpha.
        /// </summary>
        private Color DrawColor = Color.White;

        public LANVANIAFrameWindow()
        {
            Autosize = false;
            BackgroundGrid = null;
            // The frame starts hidden and with no grid, so nothing of it is drawn until a Create
            // method or SetBackgroundGrid supplies a texture.
            Visible = false;
            Caption = null;
        }


        public override  void Update(float SecondsPassed)
        {
            // X steps by MoveSpeed and is clamped on overshoot. For example, X 10, MoveToX 15 and
            // speed 2 give 12, then 14, then 16 clamped to 15. Once X equals MoveToX, neither
            // branch runs.
            if (MoveToX != -1)
            {
                if (X > MoveToX)
                {
                    X -= MoveSpeed;
                    if (X < MoveToX)
                    {
                        X = MoveToX;
                    }
                }
                else if (X < MoveToX)
                {
                    X += MoveSpeed;
                    if (X > MoveToX)
                    {
                        X = MoveToX;
                    }
                }
            }


                base.Update(SecondsPassed);
        }
        public override void SetWindowAlpha(float Amount)
        {
                        // Amount is treated as a 0 to 1 fraction. For example, 0.5 gives 127,
                        // because the cast truncates 127.5.
                        DrawColor.A = (byte)(255*Amount);
                        base.SetWindowAlpha(Amount);
        }

        internal override void  Draw(SpriteBatch Batch)
        {
                // Without a grid the caption is skipped too, and only the base window is drawn.
                if (BackgroundGrid != null)
               {
                   RenderBackground(Batch, 0, 0);
                    if (Caption != null)
                    {
                        Caption.Draw(Batch, X, Y);
                    }
            }
                    base.Draw(Batch);
        }
        internal override void  Draw(SpriteBatch Batch, int ParentX, int ParentY)
        {
                if (BackgroundGrid != null)
               {
                   RenderBackground(Batch, ParentX, ParentY);
                    if (Caption != null)
                    {
                        // The caption gets the frame's absolute position, so it follows both the
                        // frame and its parent.
                        Caption.Draw(Batch, X+ParentX, Y+ParentY);
                    }
            }
                    base.Draw(Batch, ParentX, ParentY);
        }

        public void  CreateWithTitle(int  Left, int Top, int width, int height, string TitleName, int TitleFontNumber, Color TitleTextColor, int TX, int TY, string GridName)
        { 
                X = Left;
                Y = Top;
                Width = width;
                Height = height;
                // Each call creates a new caption, replacing any earlier one.
                Caption = new LANVANIAWindow_Text();
                Caption.SetUp(TX, TY, TitleName, TitleFontNumber, TitleTextColor);
                BackgroundGrid = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>(GridName);
                SizeBox.X = Width;
                SizeBox.Y = Height;
        }

        public void SetBackgroundGrid(string GridName)
        {
            BackgroundGrid = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>(GridName);
        }
        public void CreateNoTitle(int Left, int Top, int width, int height,  string GridName)
        {
            X = Left;
            Y = Top;
            Width = width;
            Height = height;
            // An empty name leaves the frame with no background, which also stops Draw from
            // showing any caption.
            if (GridName != "")
            {
                BackgroundGrid = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>(GridName);
            }
            else
            {
                BackgroundGrid = null;
            }
                SizeBox.X=Width;
                SizeBox.Y=Height; 
        }

        public void Resize(int Left, int Top, int width, int height)
        {

            X = Left;
            Y = Top;
            Width = width;
            Height = height;
            // Compute runs after the new position and size are set but before SizeBox is updated,
            // so at that point it still sees the old SizeBox.
            Compute();
            SizeBox.X = Width;
            SizeBox.Y = Height;
        }


        internal void RenderBackground(SpriteBatch Batch, int ParentX, int ParentY)
        {
                    // The source columns and rows split at 16 and 48, so the corners stay 16 by 16
                    // while the 32-pixel middle strips stretch. With Width 100, the top strip
                    // spans 68 pixels starting at X+16, and the right-hand corners start at X+84.
                    Batch.Draw(BackgroundGrid, new Vector2(X+ParentX, Y+ParentY), new Rectangle(0, 0, 16, 16), DrawColor);
                    Batch.Draw(BackgroundGrid, new Rectangle(16 + X+ParentX, Y+ParentY, Width - 32, 16), new Rectangle(16 , 0, 32, 16), DrawColor);
                    Batch.Draw(BackgroundGrid, new Vector2(Width - 16 + X+ParentX, Y+ParentY), new Rectangle(48, 0, 16, 16), DrawColor);
                    Batch.Draw(BackgroundGrid, new Rectangle(X+ParentX, 16 + Y+ParentY, 16, Height - 32), new Rectangle(0, 16, 16, 32), DrawColor);
                    Batch.Draw(BackgroundGrid, new Rectangle(16 + X + ParentX, 16 + Y + ParentY, Width - 32, Height - 32), new Rectangle(16, 16, 32, 32), DrawColor);
                    Batch.Draw(BackgroundGrid, new Rectangle(Width - 16 + X+ParentX, 16 + Y+ParentY, 16, Height - 32), new Rectangle(48  , 16 , 16, 32), DrawColor);
                    Batch.Draw(BackgroundGrid, new Vector2(X+ParentX, Height - 16 + Y+ParentY), new Rectangle(0, 48, 16, 16), DrawColor);
                    Batch.Draw(BackgroundGrid, new Rectangle(16 + X+ParentX, Height - 16 + Y+ParentY, Width - 32, 16), new Rectangle(16, 48, 32, 16), DrawColor);
                    Batch.Draw(BackgroundGrid, new Vector2(Width  + X + ParentX - 16, Height - 16 + Y + ParentY), new Rectangle(48, 48, 16, 16), DrawColor);
        }

        
        }
    }
