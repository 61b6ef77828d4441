using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    /// <summary>
    /// Keeps numbered fonts and numbered text objects. Indices are chosen by the caller and the
    /// lists grow to fit. Objects can be plain (drawn with DrawString each frame) or buffered
    /// (drawn once into a texture and then drawn as an image).
    /// </summary>
    public class LANVANIATextSystem
    {
        #region Vars
        /// <summary>
        /// Static, so every instance shares the last game and content manager passed to a
        /// constructor.
        /// </summary>
        private static Game TheGame;
        public static ContentManager GameContentManager;
        /// <summary>
        /// Must be assigned before any buffered text is created or refreshed, since
        /// RenderTextToATexture draws through it.
        /// </summary>
        internal GraphicsDevice gDevice;
        public List<SpriteFont> FontGlyphs = new List<SpriteFont>();
        public List<LANVANIATextObject> TextObjects = new List<LANVANIATextObject>();
        #endregion

        #region Main
        /// <summary>
        /// Needs to be called when starting the game
        /// </summary>
        /// <param name="game"></param>
        /// <param name="contentManager"></param>
        public LANVANIATextSystem(Game game, ContentManager contentManager)
        {
            TheGame = game;
            GameContentManager = contentManager;
        }
        #endregion

        #region Update

        /// <summary>
        /// Needs to be called once a frame to update anything that can move or change on its own
        /// </summary>
        /// <param name="time"></param>
        /// <param name="elapsedTime"></param>
        public void Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // Only enabled, non-null objects advance. TimeSpan time is not used; objects move and
            // fade by elapsedTime alone.
            for (int a = 0; a < TextObjects.Count; a++)
            {
                if(TextObjects[a]!=null&&TextObjects[a].Enabled)
                    TextObjects[a].Update(elapsedTime);
            }
        }
        #endregion
        #region Support
        /// <summary>
        /// Returns true if a text object exists at that index
        /// </summary>
        /// <param name="Which"></param>
        /// <returns></returns>
        public bool IsTextObjectValid(int Which)
        {
            // Only the upper bound is checked, so Which must not be negative.
            if (Which < TextObjects.Count && TextObjects[Which] != null)
                return true;
            return false;
        }

        /// <summary>
        /// Turns off all text in the game
        /// </summary>
        public void TurnOffAllText()
        {
            for (int a = 0; a < TextObjects.Count; a++)
            {
                if (TextObjects[a] != null)
                    TextObjects[a].Enable(false);
            }
        }

        /// <summary>
        /// Turns off a single piece of text
        /// </summary>
        /// <param name="Which"></param>
        public void TurnOffText(int Which)
        {
            if (Which < TextObjects.Count && TextObjects[Which] != null)
                TextObjects[Which].Enable(false);
        }

        /// <summary>
        /// Creates a new font
        /// </summary>
        /// <param name="Which">The index in the game to store it at</param>
        /// <param name="FileName">The name of the font file</param>
        /// <param name="Spacing">Higher number = more kerning, lowers the spacing between characters</param>
        public void CreateFont(int Which, string FileName, int Spacing)
        {
            // Pads with nulls so any index can be used. Gaps stay null until a font is created
            // there.
            while (Which >= FontGlyphs.Count)
                FontGlyphs.Add(null);

            FontGlyphs[Which] = GameContentManager.Load<SpriteFont>(FileName);
            // Characters missing from the font are drawn as a space instead of causing
            // MeasureString or DrawString to throw.
            FontGlyphs[Which].DefaultCharacter = ' ';
            // Subtracts from the font's current spacing. The font is a cached content asset, so
            // every user of the same file sees the change, and calling this twice for one file
            // subtracts twice.
            FontGlyphs[Which].Spacing -= Spacing;
        }
        #endregion

        #region Creation
        /// <summary>
        /// Create a new text object using the given font, caching in it in video ram
        /// </summary>
        /// <param name="Which">The index in the text list to store it in</param>
        /// <param name="WhichFont">The index to the font to use when drawing the text</param>
        /// <param name="Characters">The characters to render</param>
        /// <param name="X">The screen position</param>
        /// <param name="Y">The screen position</param>
        #region CreateBufferedTextObject
        public void CreateBufferedTextObject(int Which, int WhichFont, string Characters, int X, int Y)
        {
            // Grows the list with fresh objects up to Which. An existing slot is reused and
            // overwritten by Create.
            while (Which >= TextObjects.Count)
                TextObjects.Add(new LANVANIATextObject());

            TextObjects[Which].Create(FontGlyphs[WhichFont], Characters, X, Y);
            TextObjects[Which].Centered = false;
            TextObjects[Which].FontNumber = WhichFont;

            // Renders right away, using the object's current colour. A later colour change does
            // not re-render; Draw tints the finished texture with the new colour instead.
            RenderTextToATexture(Which);
        }
        /// <summary>
        /// Create a new text object using the given font
        /// </summary>
        /// <param name="Which">The index in the text list to store it in</param>
        /// <param name="WhichFont">The index to the font to use when drawing the text</param>
        /// <param name="Characters">The characters to render</param>
        /// <param name="X">The screen position</param>
        /// <param name="Y">The screen position</param>
        #endregion        
        public void CreateTextObject(int Which, int WhichFont, string Characters, int X, int Y)
        {
            while (Which >= TextObjects.Count)
                TextObjects.Add(new LANVANIATextObject());

            // Clearing Buffer switches the slot back to per-frame DrawString, even if it was
            // buffered before.
            TextObjects[Which].Buffer = null;
            TextObjects[Which].Create(FontGlyphs[WhichFont], Characters, X, Y);
            TextObjects[Which].Centered = false;
            TextObjects[Which].FontNumber = WhichFont;
        }
        #region CreateTextObjectAndFadeIn
        /// <summary>
        /// Create a new text object using the given font (see below)
        /// BUT WITH a rate that is automatically faded in to 255 (generally you should pass this rate in from config.gui
        /// Rate = the speed that the alpha value for this item should change
        /// To make this text fade-in)
        /// </summary>
        /// <param name="Which">The index in the text list to store it in</param>
        /// <param name="WhichFont">The index to the font to use when drawing the text</param>
        /// <param name="Characters">The characters to render</param>
        /// <param name="X">The screen position</param>
        /// <param name="Y">The screen position</param>
        public void CreateTextObjectAndFadeIn(int Which, int WhichFont, string Characters, int X, int Y, float Rate)
        {
            while (Which >= TextObjects.Count)
                TextObjects.Add(new LANVANIATextObject());

            TextObjects[Which].Buffer = null;
            TextObjects[Which].Create(FontGlyphs[WhichFont], Characters, X, Y);
            TextObjects[Which].Centered = false;
            TextObjects[Which].FontNumber = WhichFont;
            // Fade starts after Create, so it applies to the new text rather than the old contents
            // of the slot.
            TextObjects[Which].FadeIn(Rate);
        }
        #endregion

        #region MoveTextObject
        /// <summary>
        /// Move this text object to the specified location at a rate of rate
        /// The text object will stop at the location, if you want the text object to both move
        /// and fade out before destroying itself you need to call this function when the item is still visible
        /// to move it, then after say 1 second, when you think it is likely to have finished moving,
        /// call FadeOutTextObject - this will fade out the text and remove it when it has finished moving
        /// </summary>
        /// <param name="Which">Which text object to move</param>
        /// <param name="Rate">The rate to move it</param>
        /// <param name="ToX">The location to move it to</param>
        /// <param name="ToY">The location to move it to</param>
        public void MoveTextObject(int Which, double Rate, int ToX, int ToY)
        {
            if (Which >= TextObjects.Count)
                return;

            if (TextObjects[Which] == null)
                return;

            TextObjects[Which].MoveTo(Rate, ToX, ToY);
        }
        #endregion
        #region Create centered text
        /// <summary>
        /// Create a new text object using the given font and center it
        /// </summary>
        /// <param name="Which">The index in the text list to store it in</param>
        /// <param name="WhichFont">The index to the font to use when drawing the text</param>
        /// <param name="Characters">The characters to render</param>
        /// <param name="X">The screen position</param>
        /// <param name="Y">The screen position</param>
        public void CreateTextObjectCentered(int Which, int WhichFont, string Characters, int X, int Y)
        {
            while (Which >= TextObjects.Count)
                TextObjects.Add(new LANVANIATextObject());

            TextObjects[Which].Buffer = null;
            TextObjects[Which].Create(FontGlyphs[WhichFont], Characters, X, Y);
            TextObjects[Which].Centered = true;
            TextObjects[Which].FontNumber = WhichFont;
            // Centring needs Centered set first, so this call must come after the flag is set.
            TextObjects[Which].UpdatePosition();
        }


        #region CreateTextObjectCenteredAndFadeIn
        /// <summary>
        /// Create a new text object using the given font and center it
        /// BUT WITH a rate that is automatically faded in to 255 (generally you should pass this rate in from config.gui
        /// Rate = the speed that the alpha value for this item should change
        /// To make this text fade-in)
        /// </summary>
        /// <param name="Which">The index in the text list to store it in</param>
        /// <param name="WhichFont">The index to the font to use when drawing the text</param>
        /// <param name="Characters">The characters to render</param>
        /// <param name="X">The screen position</param>
        /// <param name="Y">The screen position</param>
        public void CreateTextObjectCenteredAndFadeIn(int Which, int WhichFont, string Characters, int X, int Y, float Rate)
        {
            while (Which >= TextObjects.Count)
                TextObjects.Add(new LANVANIATextObject());

            TextObjects[Which].Buffer = null;
            TextObjects[Which].Create(FontGlyphs[WhichFont], Characters, X, Y);
            TextObjects[Which].Centered = true;
            TextObjects[Which].FontNumber = WhichFont;
            TextObjects[Which].UpdatePosition();
            TextObjects[Which].FadeIn(Rate);
        }
        #endregion

        #endregion
        /// <summary>
        /// Create a new text object using the given font
        /// </summary>
        /// <param name="Which">The index in the text list to store it in</param>
        /// <param name="WhichFont">The index to the font to use when drawing the text</param>
        /// <param name="Amount">The number to render, i.e. 1000, 25000, 10 million</param>
        /// <param name="X">The screen position</param>
        /// <param name="Y">The screen position</param>
        public void CreateTextObject(int Which, int WhichFont, int Amount, int X, int Y)
        {
            while (Which >= TextObjects.Count)
                TextObjects.Add(new LANVANIATextObject());

            TextObjects[Which].Buffer = null;
            TextObjects[Which].Create(FontGlyphs[WhichFont], Amount.ToString(), X, Y);
            TextObjects[Which].Centered = false;
            TextObjects[Which].FontNumber = WhichFont;
        }
        /// <summary>
        /// Create a new text object using the given font and center it
        /// </summary>
        /// <param name="Which">The index in the text list to store it in</param>
        /// <param name="WhichFont">The index to the font to use when drawing the text</param>
        /// <param name="Amount">The number to render, i.e. 1000, 25000, 10 million</param>
        /// <param name="X">The screen position</param>
        /// <param name="Y">The screen position</param>
        public void CreateTextObjectCentered(int Which, int WhichFont, int Amount, int X, int Y)
        {
            while (Which >= TextObjects.Count)
                TextObjects.Add(new LANVANIATextObject());

            TextObjects[Which].Buffer = null;
            TextObjects[Which].Create(FontGlyphs[WhichFont], Amount.ToString(), X, Y);
            TextObjects[Which].Centered = true;
            TextObjects[Which].FontNumber = WhichFont;
            TextObjects[Which].UpdatePosition();
        }
        #endregion

        #region Measure text
        /// <summary>
        /// Gets the y height of a given font
        /// </summary>
        /// <param name="WhichFont">The font to check</param>
        /// <returns></returns>
        public int GetFontHeight(int WhichFont)
        {
            // LineSpacing is the full line height in pixels, including the space between lines.
            return FontGlyphs[WhichFont].LineSpacing;
        }


        /// <summary>
        /// Returns the length of the given text if rendered in the given font
        /// </summary>
        /// <param name="WhichFont"></param>
        /// <param name="Text"></param>
        /// <returns></returns>
        public int GetTextLenght(int WhichFont, string Text)
        {
            // Truncates the float width; for example, 37.8 becomes 37.
            return (int)FontGlyphs[WhichFont].MeasureString(Text).X;
        }
        #endregion

        #region TextObject Modification

        /// <summary>
        /// Sets the text of the given text object
        /// </summary>
        /// <param name="Which">The text object</param>
        /// <param name="Characters">The text to use</param>
        public void SetText(int Which, string Characters)
        {
            // A buffered object is re-rendered so its texture matches the new text. Plain objects
            // pick the change up on their next draw.
            TextObjects[Which].SetText(Characters);
            if (TextObjects[Which].Buffer != null)
            {
                RenderTextToATexture(Which);
            }
        }

        /// <summary>
        /// Enables or disables the rendering of a given text
        /// </summary>
        /// <param name="Which">The text object</param>
        /// <param name="Enable">True if the text should be enabled</param>
        public void EnableText(int Which, bool Enable)
        {
            TextObjects[Which].Enable(Enable);
        }

        /// <summary>
        /// Set the text of a text object to a number
        /// </summary>
        /// <param name="Which">The text object</param>
        /// <param name="Amount">The amount to display, i.e. 10000, 1000 million, whatever</param>
        public void SetText(int Which, int Amount)
        {
            SetText(Which, Amount.ToString());
        }

        #endregion

        #region TextObject Update/Draw

        /// <summary>
        /// Draws the given text object
        /// </summary>
        /// <param name="Which">The text object</param>
        /// <param name="Batch">The sprite batch to use</param>
        public void Draw(int Which, SpriteBatch Batch)
        {
            // Which must be within the list and non-negative. Only a null slot is skipped.
            if (TextObjects[Which] == null)
                return;

            if (TextObjects[Which].Buffer != null)
            {
                // A failed draw is ignored, so nothing is drawn for this object this frame and the
                // rest of the frame carries on.
                try
                {
                    // The cached texture is drawn at the object's current position, tinted by
                    // TextColor. Text already drawn in colour is therefore tinted a second time.
                    Batch.Draw(TextObjects[Which].Buffer, TextObjects[Which].Position, TextObjects[Which].TextColor);
                }
                catch { }
                return;
            }
            try
            {
                Batch.DrawString(FontGlyphs[TextObjects[Which].FontNumber], TextObjects[Which].Text, TextObjects[Which].Position, TextObjects[Which].TextColor);
            }
            catch { }
        }

        /// <summary>
        /// Sets the color of a given text object
        /// </summary>
        /// <param name="Which">Which text object</param>
        /// <param name="c">Color(r,g,b)</param>
        public void SetTextObjectColor(int Which, Color c)
        {
            TextObjects[Which].TextColor = c;
        }

        /// <summary>
        /// Fades out and kills a text object, assuming it has not already been cached
        /// </summary>
        /// <param name="Which">Which text object to fade out</param>
        /// <param name="Rate">Rate of alpha change</param>
        public void FadeOutTextObject(int Which, float Rate)
        {
            if (Which >= TextObjects.Count)
                return;

            if (TextObjects[Which] == null)
                return;

            TextObjects[Which].AutoFadeOutAndKill(Rate);
        }
        #endregion

        #region Rendertexttoatexture
        /// <summary>
        /// Renders a text object to a texture in video ram so that it executes faster on the PC, at the loss of precision
        /// </summary>
        /// <param name="Which"></param>
        public void RenderTextToATexture(int Which)
        {
            // The texture size is the measured text size. Empty text measures zero, so a minimum
            // of 8 pixels is used, because a render target needs a non-zero size.
            Vector2 Size = FontGlyphs[TextObjects[Which].FontNumber].MeasureString(TextObjects[Which].Text);

            if (Size.X < 1)
                Size.X = 8;

            if (Size.Y < 1)
                Size.Y = 8;

            // A new target is created on every call and matches the back buffer format, so the
            // image blends like normal text.
            RenderTarget2D Target = new RenderTarget2D(gDevice, (int)Size.X, (int)Size.Y, false, gDevice.PresentationParameters.BackBufferFormat,
                DepthFormat.None, gDevice.PresentationParameters.MultiSampleCount, RenderTargetUsage.PreserveContents);
            gDevice.SetRenderTarget(Target);
            // Cleared to fully transparent so only the glyphs show when the texture is drawn.
            gDevice.Clear(ClearOptions.Target, new Color(0, 0, 0, 0), 1.0f, 0);

            SpriteBatch Batch = new SpriteBatch(gDevice);
            Batch.Begin();

            Batch.DrawString(FontGlyphs[TextObjects[Which].FontNumber], TextObjects[Which].Text, Vector2.Zero, TextObjects[Which].TextColor);
            Batch.End();

            // The back buffer must be restored before the target is used as a texture, or the
            // target would still be bound and the next draws would go into it.
            gDevice.SetRenderTarget(null);

            TextObjects[Which].Buffer = Target;
        }
        #endregion
    }
}
