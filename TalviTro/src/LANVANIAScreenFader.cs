using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace TalviTro
{  // Class for holding basic information about the screen faders.
public class LANVANIAScreenFader
    {
        public enum FadingType
        {
            None = 0,
            FadeIn = 1,
            FadeOut = 2,
            CrossFade = 3,
            FadeScreenOut = 4,
            FadeScreenIn = 5,
            FadeComplete = 6
        }
        /// <summary>
        /// The fader starts in FadeComplete, so FadeComplete() is true until a fade begins.
        /// </summary>
        FadingType CurrentFade = FadingType.FadeComplete;
        double FadeValueA;
        double FadeValueB;
        double FadeRate;
        int ImageBNumber;
        Color FadeColor = Color.Black;
        GameBobSystem BobSystem;
        // **** MAIN FUNCTIONS ****
        // Constructor
        public LANVANIAScreenFader(GameBobSystem bs)
        {
            BobSystem = bs;
        }
        public void Reset()
        {
            FadeValueA = 0;
            FadeValueB = 0;
            FadeRate = 0;
            ImageBNumber = 0;
            CurrentFade = FadingType.FadeComplete;
            FadeColor = Color.Black;
        }
        // Sets up a fade in or out with the specified speed.
        public void BeginFadeInOut(FadingType Type, double Speed)
        {
            CurrentFade = Type;
            // Speed is the fade length in seconds; FadeRate is fade units per second over the 0 to
            // 255 range, so Speed 0.5 gives 510 per second.
            FadeRate = 255 / Speed;
            if (Type == FadingType.FadeIn)
            {
                FadeValueA = 0;
            } // fade in
            else
            {
                FadeValueA = 255;
            } // fade out
            BobSystem.BackgroundFadeValue = FadeValueA;
        }
        // Sets up a crossfade with the specified speed.
        public void BeginCrossFade(double Speed, int ImageB)
        {
            CurrentFade = FadingType.CrossFade;
            FadeRate = 255 / Speed;
            FadeValueA = 255;
            FadeValueB = 0;
            BobSystem.BackgroundFadeValue = 255;
            ImageBNumber = ImageB;
        }
        // Sets up a screen fade to blcak with the specified speed and fade color if specified.
        public void BeginEntireScreenFade(bool FadeToColor, double Speed, Color FadeColor)
        {
            this.FadeColor = FadeColor;
            FadeRate = 255 / Speed;
            // Passing false starts a reveal from full colour, and passing true starts a cover to
            // colour; either way the background itself stays at full opacity.
            CurrentFade = FadingType.FadeScreenIn;
            FadeValueA = 255;
            if (FadeToColor)
            {
                CurrentFade = FadingType.FadeScreenOut;
                FadeValueA = 0;
            }
            BobSystem.BackgroundFadeValue = 255;
        }
        // Processes the current fading animation
        public void Update(ref TimeSpan elapsedTime)
        {
            // Setting fade value for crossfade
            if (CurrentFade == FadingType.CrossFade)
            {
                // FadeValueA counts 255 down to 0 while FadeValueB mirrors it, so the old
                // background fades out as image B fades in; with Speed 2, FadeRate is 127.5 per
                // second and the swap takes two seconds.
                FadeValueA -= FadeRate * elapsedTime.TotalSeconds;
                FadeValueB = 255 - FadeValueA;
                if (FadeValueA <= 0)
                {
                    // The old background is put back at full opacity only after its shape is
                    // replaced by image B, so the new image shows at full strength with no
                    // flicker.
                    FadeValueA = 255;
                    CurrentFade = FadingType.FadeComplete;
                    BobSystem.SetBackgroundShape(ImageBNumber);
                }
                BobSystem.BackgroundFadeValue = FadeValueA;
            }
            // Setting fade value for entire screen fade out
            if (CurrentFade == FadingType.FadeScreenOut)
            {
                FadeValueA += FadeRate * elapsedTime.TotalSeconds;
                if (FadeValueA >= 255)
                {
                    FadeValueA = 255;
                    CurrentFade = FadingType.FadeComplete;
                    // Once the screen is fully covered, the background is cleared with shape -1
                    // and all bobs are turned off, so the next scene starts from an empty screen.
                    BobSystem.SetBackgroundShape(-1);
                    BobSystem.TurnOffAllBobs(true);
                }
            }
            // Setting fade value for entire screen fade in
            if (CurrentFade == FadingType.FadeScreenIn)
            {
                FadeValueA -= FadeRate * elapsedTime.TotalSeconds;
                if (FadeValueA <= 0)
                {
                    FadeValueA = 0;
                    CurrentFade = FadingType.FadeComplete;
                }
            }
            // Setting fade value for fade to color
            if (CurrentFade == FadingType.FadeIn)
            {
                FadeValueA += FadeRate * elapsedTime.TotalSeconds;
                if (FadeValueA >= 255)
                {
                    FadeValueA = 255;
                    CurrentFade = FadingType.FadeComplete;
                }
                BobSystem.BackgroundFadeValue = FadeValueA;
            }
            // Setting fade value for fade from color
            if (CurrentFade == FadingType.FadeOut)
            {
                FadeValueA -= FadeRate * elapsedTime.TotalSeconds;
                if (FadeValueA <= 0)
                {
                    FadeValueA = 0;
                    CurrentFade = FadingType.FadeComplete;
                }
                BobSystem.BackgroundFadeValue = FadeValueA;
            }
        }
        // Renders the proper fader.
        public void Render(SpriteBatch Batch, GraphicsDevice device)
        {
            // Rendering Crossfade
            if (CurrentFade == FadingType.CrossFade)
            { // *** MAIN BACKGROUND ***
                Batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                device.DepthStencilState = DepthStencilState.DepthRead;
                // The alpha must lie in 0 to 255, which is why every path clamps FadeValueA into 0
                // to 255 before drawing.
                Batch.Draw(BobSystem.GetBobShape(ImageBNumber).CustomShape, Vector2.Zero, null, new Color(255, 255, 255, (int)FadeValueB));
                Batch.End();
            }
            // Rendering fade to color
            else if (CurrentFade == FadingType.FadeScreenIn || CurrentFade == FadingType.FadeScreenOut)
            { // *** MAIN BACKGROUND ***
                // Depth writes are turned off while the overlay is drawn and turned back on
                // afterwards, so the overlay does not write depth that later drawing would be
                // tested against.
                device.DepthStencilState = DepthStencilState.DepthRead;
                Batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                // The overlay alpha is FadeValueA: FadeScreenOut raises it from 0 to 255 to cover
                // the screen in FadeColor, and FadeScreenIn lowers it from 255 to 0 to reveal the
                // screen.
                Batch.Draw(BobSystem.GameContentManager.Load<Texture2D>("White"), new Rectangle(0, 0, BobSystem.ScreenWidth, BobSystem.ScreenHeight),new Color(FadeColor.R,FadeColor.G,FadeColor.B,(byte)FadeValueA));
                Batch.End();
                device.DepthStencilState = DepthStencilState.Default;
            }
        }
        // Returns current fading state
        public FadingType GetFadingType()
        {
            return CurrentFade;
        }
        // Returns wether or not the fade is complete.
        public bool FadeComplete()
        {
            if (CurrentFade == FadingType.FadeComplete)
                return true;
            return false;
        }
    } // Class LANVANIAScreenFader
} // Namespace TalviTro
