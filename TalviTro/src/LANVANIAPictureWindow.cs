/*
 * Draws a texture, or an alternate second texture, as a window element that can be scaled, centred
 * on its position and tinted, with an optional text caption on one side. The SetUp and SetPicture
 * overloads load or take the texture, then size SizeBox and the source rectangle to match it. The
 * caption methods place the caption from SizeBox, so they need to run after the picture is set.
 * Each frame, Draw builds a destination rectangle from X, Y, the parent offset, centring and
 * scale, then passes on to the base window.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;


namespace TalviTro
{
    public class LANVANIAPictureWindow : LANVANIAWindow
    {
        /// <summary>
        /// AfterPicture is an alias of Right, so both values place the caption the same way.
        /// </summary>
        public enum CaptionTypes { None=0,Left,Right,Bottom,Top,AfterPicture=Right};
        public enum Center { None=0, UpDown, LeftRight, All};

        internal Texture2D PictureBuffer;
        internal Texture2D PictureBuffer2;
        public Color DrawColor = Color.White;
        internal int DisplayWidth;
        internal int DisplayHeight;
        internal LANVANIAWindow_Text Caption;
        internal CaptionTypes CaptionType;
        public Center Centered;
        public bool ShowSecondImage;
        public float Scale = 1.0f;
        public float ScaleX = 1.0f;
        public float ScaleY = 1.0f;
        /// <summary>
        /// Height used to centre a Left or Right caption vertically; only SetCaptionOverrideSize
        /// sets it, so it stays zero otherwise.
        /// </summary>
        public int OverrideTextHeight;    

        /// <summary>
        /// Set to the whole texture by every SetUp and SetPicture. Draw scales this rectangle
        /// rather than DisplayWidth and DisplayHeight.
        /// </summary>
        private Rectangle SourceRectangle;
        /// <summary>
        /// Working values that Draw rebuilds on every call.
        /// </summary>
        private Rectangle DestinationRectangle;
        private Vector2 v;

 
        public LANVANIAPictureWindow():base()
        {
            CaptionType = CaptionTypes.None;
        }

        /// <summary>
        /// Passes the flag to the caption and to each non-null child, so hiding the picture also
        /// hides its caption.
        /// </summary>
        public override void SetVisible(bool IsVisible)
        {

            Visible = IsVisible;
            if (Caption != null) Caption.SetVisible(Visible);
            if (Children == null) return;
            for (int i=0;i<Children.Count;i++)
            {
                if (Children[i] != null) Children[i].SetVisible(IsVisible);
            }
        }

        /// <summary>
        /// Returns false when there is no caption object, or when its text is null or empty.
        /// </summary>
        public bool HasCaption()
        {
            if (Caption == null) return false;
            if (Caption.Text == null) return false;
            if (Caption.Text == "") return false;
            return true;
        }

        /// <summary>
        /// Caption offsets are relative to the window origin and use the current SizeBox. Top and
        /// Bottom centre the caption horizontally: a 200 wide picture with an 80 wide caption gives
        /// X = (200-80)/2 = 60. Right and Left centre it vertically. Left sets X to minus the
        /// caption width, so the caption ends at the picture's left edge. For Top, Draw also moves
        /// the picture down by the caption height.
        /// </summary>
        public void SetCaption(string CaptionText, CaptionTypes Type, int CaptionFont, Color CaptionColor)
        {
            if (Caption == null) Caption = new LANVANIAWindow_Text();
            CaptionType = Type;
            
            if (Type == CaptionTypes.Top)
            {
                Caption.SetUp(0, 0, CaptionText, CaptionFont, CaptionColor );
                Caption.X = ((int)SizeBox.X - (int)Caption.SizeBox.X) / 2;                
            }
            if (Type == CaptionTypes.Bottom)
            {
                Caption.SetUp(0, (int)SizeBox.Y, CaptionText, CaptionFont, CaptionColor);
                Caption.X = ((int)SizeBox.X - (int)Caption.SizeBox.X) / 2;
            }
            if (Type == CaptionTypes.Right)
            {
                Caption.SetUp((int)SizeBox.X, 0, CaptionText, CaptionFont, CaptionColor);
                Caption.Y = ((int)SizeBox.Y - (int)Caption.SizeBox.Y) / 2;
            }
            if (Type == CaptionTypes.Left)
            {
                Caption.SetUp(0, 0, CaptionText, CaptionFont, CaptionColor);
                Caption.X = -(int)(Caption.SizeBox.X);
                Caption.Y = ((int)SizeBox.Y - (int)Caption.SizeBox.Y) / 2;
            }

        }

        /// <summary>
        /// Places the caption as SetCaption does, except that Left and Right centre on
        /// OverrideHeight when it is non-zero and on the measured caption height otherwise. The
        /// height used is kept in OverrideTextHeight. Example: a 64 high picture with
        /// OverrideHeight 20 gives Y = (64-20)/2 = 22.
        /// </summary>
        public void SetCaptionOverrideSize(string CaptionText, CaptionTypes Type, int CaptionFont, Color CaptionColor, int OverrideHeight)
        {
            if (Caption == null) Caption = new LANVANIAWindow_Text();
            CaptionType = Type;

            if (Type == CaptionTypes.Top)
            {
                Caption.SetUp(0, 0, CaptionText, CaptionFont, CaptionColor);
                Caption.X = ((int)SizeBox.X - (int)Caption.SizeBox.X) / 2;
            }
            if (Type == CaptionTypes.Bottom)
            {
                Caption.SetUp(0, (int)SizeBox.Y, CaptionText, CaptionFont, CaptionColor);
                Caption.X = ((int)SizeBox.X - (int)Caption.SizeBox.X) / 2;
            }
            if (Type == CaptionTypes.Right)
            {
                Caption.SetUp((int)SizeBox.X, 0, CaptionText, CaptionFont, CaptionColor);
                if (OverrideHeight != 0) OverrideTextHeight = OverrideHeight;
                    else OverrideTextHeight = (int)Caption.SizeBox.Y;
                Caption.Y = ((int)SizeBox.Y - OverrideTextHeight) / 2;
            }
            if (Type == CaptionTypes.Left)
            {
                Caption.SetUp(0, 0, CaptionText, CaptionFont, CaptionColor);
                Caption.X = -(int)(Caption.SizeBox.X);
                if (OverrideHeight != 0) OverrideTextHeight = OverrideHeight;
                    else OverrideTextHeight = (int)Caption.SizeBox.Y;
                Caption.Y = ((int)SizeBox.Y - OverrideTextHeight) / 2;                
            }
        }

       public void SetPosition(int Left, int Top)
        {
            X = Left;
            Y = Top;

        }

        /// <summary>
        /// Resets DrawColor to opaque white, so any alpha set earlier by SetWindowAlpha is lost.
        /// The other SetUp and SetPicture overloads do the same.
        /// </summary>
        public void SetUp(int Left, int Top, Texture2D Picture)
        {
            X = Left;
            Y = Top;
            DimBefore = false;
            PictureBuffer = Picture;
            DisplayWidth = PictureBuffer.Width;
            DisplayHeight = PictureBuffer.Height;
            SizeBox.X = DisplayWidth;
            SizeBox.Y = DisplayHeight;
            DrawColor = Color.White;
            SourceRectangle = new Rectangle(0, 0, DisplayWidth,DisplayHeight);
        }

        public void SetUp(int Left, int Top, String Picture)
        {
            X = Left;
            Y = Top;
            DimBefore = false;
            PictureBuffer = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>(Picture);
            DisplayWidth = PictureBuffer.Width;
            DisplayHeight = PictureBuffer.Height;
            SizeBox.X = DisplayWidth;
            SizeBox.Y = DisplayHeight;
            DrawColor = Color.White;
            SourceRectangle = new Rectangle(0, 0, DisplayWidth, DisplayHeight);
        }

        public void SetPicture(Texture2D Picture)
        {
            DimBefore = false;
            PictureBuffer = Picture;
            DisplayWidth = PictureBuffer.Width;
            DisplayHeight = PictureBuffer.Height;
            SizeBox.X = DisplayWidth;
            SizeBox.Y = DisplayHeight;
            DrawColor = Color.White;
            SourceRectangle = new Rectangle(0, 0, DisplayWidth, DisplayHeight);
        }

        /// <summary>
        /// Reloads through SetUp at the current X and Y, so the position is kept while size, source
        /// rectangle and colour are reset.
        /// </summary>
        public void SetPicture(String Picture)
        {
            SetUp(X, Y, Picture);
        }

        /// <summary>
        /// The window and source rectangle are sized from the first texture only. When
        /// ShowSecondImage is true, the second texture is drawn into the same rectangle with the
        /// same source region.
        /// </summary>
        public void SetUp(int Left, int Top, String Picture, String Picture2)
        {
            X = Left;
            Y = Top;
            DimBefore = false;
            PictureBuffer = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>(Picture);
            PictureBuffer2 = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>(Picture2);
            DisplayWidth = PictureBuffer.Width;
            DisplayHeight = PictureBuffer.Height;
            SizeBox.X = DisplayWidth;
            SizeBox.Y = DisplayHeight;
            DrawColor = Color.White;
            SourceRectangle = new Rectangle(0, 0, DisplayWidth, DisplayHeight);
        }

        /// <summary>
        /// Changes only DisplayWidth, DisplayHeight and SizeBox. Later caption placement follows
        /// the new size, but the drawn picture size does not, because Draw uses SourceRectangle.
        /// </summary>
        public void SetDrawSize(int NewWidth, int NewHeight)
        {
            DisplayHeight = NewHeight;
            DisplayWidth = NewWidth;
            SizeBox.X = DisplayWidth;
            SizeBox.Y = DisplayHeight;
        }


    /// <summary>
    /// Draws with a zero parent offset.
    /// </summary>
    internal override void Draw(SpriteBatch Batch)
        {
            Draw(Batch, 0, 0);
            
        }

        internal override void Draw(SpriteBatch Batch, int ParentX, int ParentY)
        {
            // A hidden window returns before base.Draw, so nothing the base class draws appears
            // either.
            if (Visible != true) return;
            // Scale is copied into ScaleX and ScaleY only while both are still 1. With Scale 2,
            // both become 2 on the first Draw. Changing Scale to 3 afterwards has no effect,
            // because ScaleX is no longer 1.
            if (Scale!=1.0f && ScaleX==1.0f && ScaleY==1.0f)
            {
                ScaleX = Scale;
                ScaleY = Scale;
            }
            if (PictureBuffer != null && Visible && ScaleX!=0 && ScaleY!=0)
            {
                v.X = X + ParentX;
                v.Y = Y + ParentY;
                // Centring shifts by half the scaled size: a 100 wide source at ScaleX 1.5 moves
                // left by (int)(150/2.0) = 75.
                if (Centered==Center.LeftRight ||  Centered == Center.All )
                {
                    v.X -= (int)((SourceRectangle.Width*ScaleX) / 2.0);
                }
                if (Centered == Center.UpDown || Centered == Center.All)
                {
                    v.Y -= (int)((SourceRectangle.Height*ScaleY) / 2.0);
                }
                // Moves the picture down to make room for a Top caption above it.
                if (CaptionType == CaptionTypes.Top) v.Y += Caption.SizeBox.Y;
                DestinationRectangle.X = (int)v.X;
                DestinationRectangle.Y = (int)v.Y;
                DestinationRectangle.Width = (int)(SourceRectangle.Width * ScaleX);
                DestinationRectangle.Height = (int)(SourceRectangle.Height * ScaleY);
                if (ShowSecondImage == false)
                {
                    Batch.Draw(PictureBuffer, DestinationRectangle, SourceRectangle, DrawColor);
                }
                else
                {
                    Batch.Draw(PictureBuffer2, DestinationRectangle, SourceRectangle, DrawColor);
                }
                // The caption is drawn from the window origin plus the parent offset, without the
                // centring or Top shift applied to the picture.
                if (Caption != null) Caption.Draw(Batch, ParentX + X, ParentY + Y);
            }
            base.Draw(Batch, ParentX, ParentY);
        }

        public override void SetWindowAlpha(float Amount)
        {

            // Amount maps linearly onto the alpha byte: 0.5 gives (byte)127.5 = 127.
            DrawColor.A = (byte)( 255.0f * Amount);
            base.SetWindowAlpha(Amount);
        }


    }
}
