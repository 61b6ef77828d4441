using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    /// <summary>
    /// A Class that stores Menu Strings and Menu positioning
    /// </summary>
    public class LANVANIAMenu : LANVANIAWindow
    {
        internal int TextFont;
        internal int TotalItems;
        public Color NormalColor;
        public Color HighlightColor;
        public Color HighlightColor2;
        public Color HighlightActualColor;
        public Color DisabledColor;

        /// <summary>
        /// Text or Buffer is drawn; when Buffer is set it takes precedence and Text is ignored for
        /// drawing and sizing.
        /// </summary>
        public struct TextItem
        {
            public int X, Y;
            public String Text;
            public Vector2 Position;
            public bool Disabled;
            public Texture2D Buffer;   // Render to texture
        }

        public TextItem[] Items;
        /// <summary>
        /// Extra vertical pixels added between items, on top of the font height.
        /// </summary>
        internal int Space;
        public int Selected;

        public bool StrobeSelected;
        /// <summary>
        /// 1 while the pulse rises toward HighlightColor2, -1 while it falls back toward
        /// HighlightColor.
        /// </summary>
        public int StrobeDirection;
        /// <summary>
        /// Lerp factor kept in 0..1 by Update; 0 shows HighlightColor and 1 shows HighlightColor2.
        /// </summary>
        public float StrobeAmount;
        public float StrobeSpeed;

        private bool HasMarker = false;
        private Texture2D Marker;

        private Vector4 Color1 = Vector4.Zero;
        private Vector4 Color2 = Vector4.Zero;
        private Vector4 Color3 = Vector4.Zero;
        private Vector2 TempV2;
        private Vector2 MarkerPos = Vector2.Zero;
        private Vector2 MarkerOffset = Vector2.Zero;
        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="Left">Left side of the menu</param>
        /// <param name="Top">Top side of the menu</param>
        /// <param name="TextFontNumber">Font number to use for the text</param>
        /// <param name="NumberOfItems">Number of items in the menu</param>
        /// <param name="SpaceBetween">Spacing in pixels between each item</param>
        /// <param name="DimScreen">Whether to dim the screen</param>
        public LANVANIAMenu(int Left, int Top, int TextFontNumber, int NumberOfItems, int SpaceBetween, bool DimScreen)
        {
            StrobeSelected = false;
            StrobeDirection = 1;
            StrobeAmount = 0;
            StrobeSpeed = 1;
            X = Left; Y = Top;
            TextFont = TextFontNumber;
            NormalColor = Color.White;
            HighlightColor = Color.Blue;
            DisabledColor = Color.Gray;
            // Fixed capacity: items can only be filled in by index 0 to NumberOfItems-1 afterward.
            Items = new TextItem[NumberOfItems];
            TotalItems = NumberOfItems;
            Space = SpaceBetween;
            Selected = 0;
            // Runs before any text is set, so the initial size covers only row positions and the
            // size box stays 0 by 0.
            Compute();
        }

        /// <summary>
        /// Specifies that the menu will use a graphical marker instead of text
        /// </summary>
        /// <param name="MarkerFile">File for the marker</param>
        public void UseMarker(string MarkerFile)
        {
            // A marker that fails to load is ignored and the menu keeps drawing without a marker.
            try
            {
                Marker = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>(MarkerFile);
            }
            catch
            {
                Marker = null;
            }

            if (Marker != null)
            {
                HasMarker = true;
            }
        }

        /// <summary>
        /// Adds a text item to the menu at the specified location
        /// </summary>
        /// <param name="Which">Which item to add it to</param>
        /// <param name="ItemText">The text to display</param>
        /// <param name="Disabled">Whether the item is disabled</param>
        public void AddTextItem(int Which, string ItemText, bool Disabled)
        {
            // Which must be within the item count set in the constructor.
            AddTextItem(Which, 0, ItemText, Disabled);
        }

        /// <summary>
        /// Adds a text item to the menu at the specified location
        /// </summary>
        /// <param name="Which">Which item to add it to</param>
        /// <param name="XOffset">The horizontal offset in pixels</param>
        /// <param name="ItemText">The text to display</param>
        /// <param name="Disabled">Whether the item is disabled</param>
        public void AddTextItem(int Which, int XOffset, string ItemText, bool Disabled)
        {
            Items[Which].Text = ItemText;
            Items[Which].Disabled = Disabled;
            Items[Which].X = XOffset;
            Compute();
        }

        /// <summary>
        /// Recomputes the menu sizes based on text widths
        /// </summary>
        internal override void Compute()
        {
            // Rows are laid out at a fixed pitch of font height plus Space. For example, a 20
            // pixel font with Space 4 puts the rows at y 0, 24, 48 and so on.
            int ypos = 0;
            for (int i = 0; i < TotalItems; i++)
            {
                Items[i].Y = ypos;
                Items[i].Position.X = Items[i].X;
                Items[i].Position.Y = Items[i].Y;
                ypos += Space;
                // The font height here comes from the text system, independent of each item's
                // measured text height.
                ypos += GameSystem.CurrentTextSystem.GetFontHeight(TextFont);
            }

            float sy = 0.0f; //starting x, y
            float sx = 0.0f;

            for (int i = 0; i < TotalItems; i++)
            {
                if (Items[i].Buffer == null)
                {
                    if (Items[i].Text != null)
                    {
                        Vector2 TextSize = GameSystem.CurrentTextSystem.FontGlyphs[TextFont].MeasureString(Items[i].Text);
                        // Empty or zero-width text still counts as 8 pixels, so a blank item keeps
                        // a minimum footprint in the size box.
                        if (TextSize.X < 1) TextSize.X = 8f;
                        if (TextSize.Y < 1) TextSize.Y = 8f;
                        sx = Math.Max(Items[i].X + TextSize.X, sx);
                        sy = Math.Max(Items[i].Y + TextSize.Y, sy);
                    }
                }
                else
                {
                    sx = Math.Max((float)(Items[i].X + Items[i].Buffer.Width), sx);
                    sy = Math.Max((float)(Items[i].Y + Items[i].Buffer.Height), sy);
                }
            }

            // Widens the box by the marker width, because items are drawn shifted right by that
            // width.
            if (HasMarker)
            {
                sx += (float)Marker.Width;
            }

            this.SizeBox.X = sx;
            this.SizeBox.Y = sy;
        }

        internal override void Draw(SpriteBatch Batch)
        {
            Draw(Batch, 0, 0);
        }

        /// <summary>
        /// Sets the marker offset.  Useful for checkbox and markers
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetMarkerOffset(int x, int y)
        {
            MarkerOffset.X = x;
            MarkerOffset.Y = y;
        }

        /// <summary>
        /// Draws the Menu
        /// </summary>
        /// <param name="Batch"></param>
        internal override void Draw(SpriteBatch Batch, int ParentX, int ParentY)
        {
            // Every item with no Buffer goes through DrawString, except an item among the first
            // TotalItems entries whose Text is still unset, which is skipped.
            for (int c = 0; c < TotalItems; c++)
            {
                if (Items[c].Buffer != null)
                {
                    TempV2.X = X + Items[c].Position.X + ParentX;
                    // The text is shifted right by the marker width so that the marker can sit in
                    // the freed space to the left.
                    if (HasMarker)
                    {
                        TempV2.X += Marker.Width;
                    }
                    TempV2.Y = Y + Items[c].Position.Y + ParentY;
                    // Disabled items are never highlighted or marked, even when they are the
                    // Selected index.
                    if (Items[c].Disabled == true)
                    {
                        Batch.Draw(Items[c].Buffer, TempV2, DisabledColor);
                    }
                    else
                    {
                        if (c == Selected)
                        {
                            if (HasMarker)
                            {
                                MarkerPos = TempV2;
                                MarkerPos.X -= Marker.Width;
                                // The offset is applied after the marker is placed flush left of
                                // the item, so (0,0) leaves it touching the item.
                                MarkerPos += MarkerOffset;
                                Batch.Draw(Marker, MarkerPos, Color.White);
                            }
                            HighlightActualColor = HighlightColor;
                            // Blends each RGBA channel, so StrobeAmount 0.5 gives the midpoint of
                            // the two highlight colors.
                            if (StrobeSelected)
                            {
                                Color1 = HighlightColor.ToVector4();
                                Color2 = HighlightColor2.ToVector4();
                                Color3.X = MathHelper.Lerp(Color1.X, Color2.X, StrobeAmount);
                                Color3.Y = MathHelper.Lerp(Color1.Y, Color2.Y, StrobeAmount); ;
                                Color3.Z = MathHelper.Lerp(Color1.Z, Color2.Z, StrobeAmount); ;
                                Color3.W = MathHelper.Lerp(Color1.W, Color2.W, StrobeAmount); ;
                                HighlightActualColor = new Color(Color3);
                            }
                            Batch.Draw(Items[c].Buffer, TempV2, HighlightActualColor);
                        }
                        else
                        {
                            Batch.Draw(Items[c].Buffer, TempV2, NormalColor);
                        }
                    }
                }
                else if (Items[c].Text != null)
                {
                    TempV2.X = X + Items[c].Position.X + ParentX;
                    if (HasMarker)
                    {
                        TempV2.X += Marker.Width;
                    }
                    TempV2.Y = Y + Items[c].Position.Y + ParentY;
                    if (Items[c].Disabled == true)
                    {
                        Batch.DrawString(GameSystem.CurrentTextSystem.FontGlyphs[TextFont], Items[c].Text,
                         TempV2, DisabledColor);
                    }
                    else
                    {
                        if (c == Selected)
                        {
                            if (HasMarker)
                            {
                                MarkerPos = TempV2;
                                MarkerPos.X -= Marker.Width;
                                MarkerPos += MarkerOffset;
                                Batch.Draw(Marker, MarkerPos, Color.White);
                            }
                            HighlightActualColor = HighlightColor;
                            if (StrobeSelected)
                            {
                                Color1 = HighlightColor.ToVector4();
                                Color2 = HighlightColor2.ToVector4();
                                Color3.X = MathHelper.Lerp(Color1.X, Color2.X, StrobeAmount);
                                Color3.Y = MathHelper.Lerp(Color1.Y, Color2.Y, StrobeAmount); ;
                                Color3.Z = MathHelper.Lerp(Color1.Z, Color2.Z, StrobeAmount); ;
                                Color3.W = MathHelper.Lerp(Color1.W, Color2.W, StrobeAmount); ;
                                HighlightActualColor = new Color(Color3);
                            }
                            Batch.DrawString(GameSystem.CurrentTextSystem.FontGlyphs[TextFont], Items[c].Text,
                         TempV2, HighlightActualColor);
                        }
                        else
                        {
                            Batch.DrawString(GameSystem.CurrentTextSystem.FontGlyphs[TextFont], Items[c].Text,
                         TempV2, NormalColor);
                        }
                    }
                }
            }
            // Lets the base window draw after the items, on top of them.
            base.Draw(Batch, ParentX, ParentY);
        }

        private void RenderTextItem(int Which)
        {
        }

        /// <summary>
        /// Sets the item as selected
        /// </summary>
        /// <param name="Which"></param>
        public void SetItemSelected(int Which)
        {
            // Not range-checked; an index with no item simply leaves nothing highlighted.
            Selected = Which;
        }

        /// <summary>
        /// Sets the item as disabled or enabled
        /// </summary>
        /// <param name="Which"></param>
        /// <param name="Disable"></param>
        public void SetItemDisabled(int Which, bool Disable)
        {
            // Does not recompute layout, since the disabled state does not affect the size.
            Items[Which].Disabled = Disable;
        }

        /// <summary>
        /// Changes the text on a menu item
        /// </summary>
        /// <param name="Which">Which item to change</param>
        /// <param name="Text">New text for the item</param>
        public void SetItemText(int Which, string Text)
        {
            Items[Which].Text = Text;
            RenderTextItem(Which);
            Compute();
        }

        /// <summary>
        /// Advances the pulse at StrobeSpeed per second and reverses at each end. With speed 1, one
        /// full cycle from 0 to 1 and back takes two seconds.
        /// </summary>
        public override void Update(float SecondsPassed)
        {
            if (StrobeSelected)
            {
                if (StrobeDirection == 1)
                {
                    StrobeAmount += SecondsPassed * StrobeSpeed;
                    // Clamping at the end discards any overshoot, so the pulse briefly rests at
                    // its limit instead of bouncing back by the excess.
                    if (StrobeAmount > 1.0f)
                    {
                        StrobeAmount = 1.0f;
                        StrobeDirection = -1;
                    }
                }
                else
                {
                    StrobeAmount -= SecondsPassed * StrobeSpeed;
                    if (StrobeAmount < 0.0f)
                    {
                        StrobeAmount = 0.0f;
                        StrobeDirection = 1;
                    }
                }
            }
            base.Update(SecondsPassed);
        }
    }
}
