using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
    /// <summary>
    /// A 2D sprite with its own timers for waiting, animation, flashing, movement, fades and
    /// auto-disable. Update advances them and Draw renders the current Shape.
    /// </summary>
    public class Bob
    {        
        int X;                      // X axis location
        int Y;                      // Y axis location
        int Shape;                  // Sprite image in BobInformation to draw
        bool On;                    // Is this item enabled

        public float ScaledX;       // Scale Amount X
        public float ScaledY;       // Scale Amount Y
        public bool Scaled;         // Current Status
        bool IsCentered;            // Center it when drawing

        Rectangle SourceRectangle;
        Rectangle DestinationRectangle;
        public Color BobColor;

        public bool Moving;
        float MovingX;
        float MovingY;
        float MoveAtX;
        float MoveAtY;
        bool MoveXLeft;             // X is moving to the left
        bool MoveYUp;               // Y is moving up

        int MoveToX;
        int MoveToY;
        double MoveRate;

        bool AutoDisable;
        double DisableTimer;

        bool AutoFadeOutDisable = false;
        float AutoFadeOutDisableRate = 0;
        float AutoFadeOutDisableAlpha;
        bool AutoFadeIn = false;
        float AutoFadeInRate = 0;
        float AutoFadeInAlpha;

        public bool Rotate = false;
        public float Rotation = 0;
        public Vector2 RotationOrigin;

        //////////////
        // Special effects
        public bool Flashing = false;
        internal int FlashTimer;
        internal int FlashDuration;
        internal int NextFlashTime;
        internal bool FlashVisible;
        internal int FlashVisibleTime;
        internal bool FlashForever;

        // Animations
        internal bool Animating = false;
        internal int StartAnimation;
        internal int EndAnimation;
        internal double AnimationRate;
        internal double AnimationTimer;
        internal bool AnimateLoop;

        // Special waiting code
        internal bool WaitSet = false;
        internal double WaitTimer;

        // Special drawing stuff
        internal CustomDrawObject CustomDraw = null;

        /// <summary>
        /// Times are counted in Update calls, not seconds, because FlashTimer drops by one per
        /// call. With a duration of 30 and a visible time of 10, the first toggle comes at tick 20.
        /// </summary>
        public void SetToFlashing(int DurationInTicks, int VisibleInTicks)
        {
            // Note DurationInTicks = -1 means FOREVER
            // VisibleInTicks is how long we are visible while flashing
            Flashing = true;
            FlashTimer = DurationInTicks;
            FlashForever = false;
            FlashVisibleTime = VisibleInTicks;
            NextFlashTime = DurationInTicks - FlashVisibleTime;
            // With -1 the countdown starts from the visible time and the toggle point equals that
            // same value.
            if (DurationInTicks == -1)
            {
                FlashTimer = FlashVisibleTime;
                FlashForever = true;
                NextFlashTime = FlashVisibleTime;
            }
            // It starts hidden, so the sprite disappears from the first frame until the first
            // toggle.
            FlashVisible = false;
        }   // End of SetToFlashing

        ////////////////////////////////////////////////////////////////////////////////////////////////////////
        // Here you can wait as long and you need to/want to
        public void SetWait(double HowLong)
        {
            WaitSet = true;
            WaitTimer = HowLong;
        }   // End of SetWait

        ////////////////////////////////////////////////////////////////////////////////////////////////////////
        // Process this guy
        public void Update(ref TimeSpan time, ref TimeSpan elapsedTime)
        {
            // Is this supposed to be active?
            if (!Enabled())
                return;

            // Is this guy waiting?
            if (WaitSet == true)
            {
                // Do the wait
                WaitTimer -= elapsedTime.TotalSeconds;
                // While the wait runs, everything below is held, including movement, fades and
                // auto-disable.
                if (WaitTimer <= 0)
                {
                    WaitTimer = 0;
                    WaitSet = false;
                }
                else
                    return;     // Yes, so exit out
            }   // End of waiting code

            // Is this guy animating?
            if (Animating == true)
            {
                // Do the wait
                AnimationTimer -= elapsedTime.TotalMilliseconds;
                // AnimationTimer and AnimationRate are in milliseconds, unlike the other timers,
                // which use seconds.
                if (AnimationTimer <= 0)
                {
                    // Next frame
                    AnimationTimer = AnimationRate;
                    Shape = Shape + 1;
                    if (AnimateLoop == true)
                    {
                        // Animation has stopped?
                        if (Shape > EndAnimation)
                        {
                            Shape = StartAnimation;
                        }
                    }   // End of if animate looping
                    else
                    {
                        // Without looping, the sequence holds on the end frame and animation stops
                        // there.
                        if (Shape > EndAnimation)
                        {
                            Shape = Shape - 1;
                            Animating = false;
                        }
                    }
                }
            }   // End of animating code

            //////////////
            // Special Effects

            // Are we flashing?
            if (Flashing == true)
            {
                // This counts frames, so the flash speed follows the update rate.
                FlashTimer -= 1;
                if (FlashTimer <= 0)
                {
                    // Should we reset the timer?
                    if (FlashForever == true)
                    {
                        FlashTimer = FlashVisibleTime;
                    }   // End of if we flash forever
                    else
                    {
                        Flashing = false;
                        // When the flash ends for good, the sprite is left visible.
                        FlashVisible = true;
                    }
                }   // End of see if we reached the timer
                // Make us visible or hidden?
                if (Flashing == true)
                {
                    // A toggle happens only when the countdown lands exactly on NextFlashTime, so
                    // the values set in SetToFlashing have to be reachable by counting down in
                    // ones.
                    if (FlashTimer == NextFlashTime)
                    {
                        FlashVisible = !FlashVisible;
                        NextFlashTime = FlashTimer - FlashVisibleTime;
                        // Go back to start
                        if (FlashForever == true)
                        {
                            // For endless flashing the toggle point is the reset value, so each
                            // toggle falls where the timer is reloaded.
                            NextFlashTime = FlashVisibleTime;
                        }
                    }
                }
            }   // End of flashing code

            // Are you moving?
            if (Moving == true)
            {
                // Position is kept in floats and truncated to ints each frame, so partial pixels
                // build up instead of being lost.
                MoveAtX += (float)((MovingX) * elapsedTime.TotalSeconds);
                MoveAtY += (float)((MovingY) * elapsedTime.TotalSeconds);
                X = (int)MoveAtX;
                Y = (int)MoveAtY;

                // Are we down?
                if (MoveXLeft == true)
                {
                    // Check for overshot
                    if (X <= MoveToX)
                    {
                        // Final Location
                        X = MoveToX;
                        // Each axis stops on its own once it reaches or passes its target.
                        // Movement ends only when both speeds are zero.
                        MovingX = 0;
                    }
                }
                else
                {
                    // Are we up?
                    if (X >= MoveToX)
                    {
                        // Final Location
                        X = MoveToX;
                        MovingX = 0;
                    }
                }

                // Are we down?
                if (MoveYUp == true)
                {
                    // Check for overshot
                    if (Y <= MoveToY)
                    {
                        // Final Location
                        Y = MoveToY;
                        MovingY = 0;
                    }
                }
                else
                {
                    // Are we up?
                    if (Y >= MoveToY)
                    {
                        // Final Location
                        Y = MoveToY;
                        MovingY = 0;
                    }
                }

                // Are we done?
                if (MovingY == 0 && MovingX == 0)
                {
                    Moving = false;
                }
            }   // End of if moving

            // Are we fading?
            if (AutoFadeOutDisable == true)
            {
                // The rate is alpha per second. At 2.0 a full fade takes half a second.
                AutoFadeOutDisableAlpha -= (((float)AutoFadeOutDisableRate) * ((float)elapsedTime.TotalSeconds));
                if (AutoFadeOutDisableAlpha <= 0.0f)
                {
                    // Returns at once so the fade-in and auto-disable code do not run on the frame
                    // the sprite turns off.
                    Enable(false);
                    return;
                }

                // Set the alpha
                BobColor = new Color(new Vector4(1, 1, 1, AutoFadeOutDisableAlpha));
            }   // End of auto fading out and disabling us

            // Are we fading in?
            if (AutoFadeIn == true)
            {
                AutoFadeInAlpha += (((float)AutoFadeInRate) * ((float)elapsedTime.TotalSeconds));
                if (AutoFadeInAlpha >= 1.0f)
                {
                    AutoFadeIn = false;
                }

                // Set the alpha
                BobColor = new Color(new Vector4(1, 1, 1, AutoFadeInAlpha));
            }   // End of auto fading stuff

            // Are we disabling?
            if (AutoDisable == true)
            {
                // DisableTimer counts seconds of Update time on an enabled, non-waiting sprite.
                DisableTimer -= elapsedTime.TotalSeconds;
                if (DisableTimer <= 0)
                {
                    AutoDisable = false;
                    Enable(false);
                }
            }
        }   // End of Update
        ////////////////////////////////////////////////////////////////////////////////////////////////////////

        public void MoveTo(double Rate, int ToX, int ToY)
        {
            Moving = true;
            MoveRate = Rate;
            MoveToX = ToX;
            MoveToY = ToY;
            MoveAtX = X;
            MoveAtY = Y;

            // Assume we are going up and to the right
            MoveXLeft = true;
            MoveYUp = true;

            // Going down?
            if (X < MoveToX)
                MoveXLeft = false;

            // Going down?
            if (Y < MoveToY)
                MoveYUp = false;

            // Calculate speed of travel
            MovingX = (MoveToX - X) / (float)Rate;
            MovingY = (MoveToY - Y) / (float)Rate;
        }   // End of MoveTo

        public void AutoFadeOutAndKill(double Rate)
        {
            // Is it on?
            if (On == false)
                return;         // Can't fade

            // This has already been scheduled to fade out and die
            if (AutoFadeOutDisable == true)
                return;

            // Cancels any fade-in so the two fades do not both write BobColor.
            AutoFadeIn = false;
            AutoFadeOutDisable = true;
            AutoFadeOutDisableRate = (float)Rate;
            AutoFadeOutDisableAlpha = 1.0f;
        }   // End of FadeOutAndKill

        public void FadeIn(double Rate)
        {
            // Enable(true) clears both fade flags, so it runs before AutoFadeIn is set.
            Enable(true);
            AutoFadeOutDisable = false;
            AutoFadeIn = true;
            AutoFadeInRate = (float)Rate;
            AutoFadeInAlpha = 0;
            BobColor = new Color(new Vector4(1, 1, 1, AutoFadeInAlpha));
        }   // End of FadeIn

        public void Create(int x, int y, int ShapeNumber)
        {
            X = x;
            Y = y;
            Shape = ShapeNumber;        // This is which Sprite to draw
            Scaled = false;             // Do not Scale
            IsCentered = false;         // Not centered when drawing
            On = true;                  // Start out it's on
            Moving = false;             // Not moving to a location
            AutoDisable = false;
            ScaledX = 1;
            ScaledY = 1;
            AutoFadeOutDisable = false;
            BobColor = Color.White;
            AutoFadeOutDisableAlpha = 1.0f;
            Rotate = false;
            Rotation = 0;
            RotationOrigin = new Vector2(0, 0);
            Animating = false;
            AnimateLoop = false;
            CustomDraw = null;
        }   // End of Create

        /// <summary>
        /// Unlike Create, this leaves the animation state as it was. If a fade-in is already
        /// running, the rate and alpha stay unchanged and BobColor stays white.
        /// </summary>
        public void CreateAndFadeIn(int x, int y, int ShapeNumber, double Rate)
        {
            X = x;
            Y = y;
            Shape = ShapeNumber;        // This is which Sprite to draw
            Scaled = false;             // Do not Scale
            IsCentered = false;         // Not centered when drawing
            On = true;                  // Start out it's on
            Moving = false;             // Not moving to a location
            AutoDisable = false;
            ScaledX = 1;
            ScaledY = 1;
            AutoFadeOutDisable = false;
            BobColor = Color.White;
            AutoFadeOutDisableAlpha = 1.0f;
            Rotate = false;
            Rotation = 0;
            CustomDraw = null;
            // Do the fading code last
            if (AutoFadeIn == false)
            {
                AutoFadeIn = true;
                AutoFadeInRate = (float)Rate;
                AutoFadeInAlpha = 0;
                BobColor = new Color(new Vector4(1, 1, 1, AutoFadeInAlpha));
                RotationOrigin = new Vector2(0, 0);
            }
        }   // End of FadeIn

        public void SetX(int x)
        {
            X = x;
        }   // End of SetX

        public void SetY(int y)
        {
            Y = y;
        }   // End of SetY

        public void SetXY(int x, int y)
        {
            X = x;
            Y = y;
        }   // End of SetXY

        public int GetX()
        {
            return X;
        }   // End of GetX

        public int GetY()
        {
            return Y;
        }   // End of GetY

        public int GetShape()
        {
            return Shape;
        }   // End of GetShape

        /// <summary>
        /// Turning on cancels any pending fade. Turning off leaves the flags, but Update skips
        /// everything while off.
        /// </summary>
        public void Enable(bool Enable)
        {
            On = Enable;
            // Make sure the fades are cleared up if enabled
            if (On)
            {
                AutoFadeOutDisable = false;
                AutoFadeIn = false;
            }
        }   // End of On

        public bool Enabled()
        {
            return (On);
        }   // End of Enabled

        public void Center(bool MakeCentered)
        {
            IsCentered = MakeCentered;
        }   // End of Center

        public bool Centered()
        {
            return (IsCentered);
        }   // End of Centered

        public void SetAutoDisable(double When)
        {
            AutoDisable = true;
            DisableTimer = When;
        }   // End of SetAutoDisable

        /// <summary>
        /// Scaling takes effect only through Scaled, which Create resets to false.
        /// </summary>
        public void Scale(float XAmount, float YAmount)
        {
            Scaled = true;
            ScaledX = XAmount;
            ScaledY = YAmount;
        }   // End of Scale

        public void SetRotationOrigin(float XAmount, float YAmount)
        {
            RotationOrigin = new Vector2(XAmount, YAmount);
        }       // End of RotationOri

        ////////////////////////////////////////////////////////////////////////////////////////////////////////
        public void Draw(SpriteBatch Batch, BobShape Shape)
        {
            // If flashing and not visible, just exit
            if (Flashing == true && FlashVisible == false)
                return;

            // The whole texture is the source. The destination starts at the sprite's unscaled
            // size and position.
            SourceRectangle.X = 0;
            SourceRectangle.Y = 0;
            SourceRectangle.Width = Shape.Width;
            SourceRectangle.Height = Shape.Height;
            DestinationRectangle.X = X;
            DestinationRectangle.Y = Y;
            DestinationRectangle.Width = Shape.Width;
            DestinationRectangle.Height = Shape.Height;

            // If scaled
            if (Scaled == true)
            {
                DestinationRectangle.Width = (int)(DestinationRectangle.Width * ScaledX);
                DestinationRectangle.Height = (int)(DestinationRectangle.Height * ScaledY);
            }

            // If centered
            if (Centered() == true)
            {
                // Centering uses the scaled size, so the sprite stays centered on X and Y.
                DestinationRectangle.X = DestinationRectangle.X - (DestinationRectangle.Width / 2);
                DestinationRectangle.Y = DestinationRectangle.Y - (DestinationRectangle.Height / 2);
            }
            
            // If not rotated
            if (Rotate == false)
            { 
                // Draw the Bob
                if (Shape.CustomShape != null)
                    Batch.Draw(Shape.CustomShape, DestinationRectangle, SourceRectangle, BobColor);
            }
            else
            {
                // Moving this code here because the rectangle really needs an interger position
                DestinationRectangle.X += (int)RotationOrigin.X;
                // SpriteBatch treats the origin as the point placed at the destination and rotated
                // around. Adding it here keeps the unrotated sprite where it would be drawn
                // without rotation.
                DestinationRectangle.Y += (int)RotationOrigin.Y;

                Batch.Draw(Shape.CustomShape, DestinationRectangle, SourceRectangle, BobColor, Rotation, RotationOrigin, SpriteEffects.None, 1.0f);
            }
		}   // End of Draw

        // Update Shape
        public void SetShape(int Which)
        {
            Shape = Which;
        }   // End of SetShape
        
    }   // End of Bob class
}   // End of namespace
