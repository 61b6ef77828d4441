/*
 * Holds a piece of text with its font, color, size and screen position. Each Update animates it by
 * moving it toward a target, fading it in, or fading it out and then disabling it. Create and
 * SetText measure the text. UpdatePosition turns the integer X and Y into the Position vector,
 * offsetting by half the size when Centered is set. MoveTo, FadeIn and AutoFadeOutAndKill only set
 * up state; the work happens in Update, which does nothing while the object is disabled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalviTro
{
   public class LANVANIATextObject
    {
        public bool Enabled;
        public Color TextColor;
        public Vector2 Position = new Vector2(0, 0);
        public int X;
        public int Y;
        public string Text;
        internal SpriteFont Font;
        public int Width;
        public int Height;
        public bool Centered;
        public int FontNumber;
        internal Texture2D Buffer;

        private bool AutoDisable;
        private double DisableTimer;

        public bool AutoFadeOutDisable;
        public bool AutoFadeIn;
        private float AutoFadeOutDisableRate;
        private float AutoFadeOutDisableAlpha;

        private bool Moving;

        /// <summary>
        /// Velocity in pixels per second on each axis, set to zero once that axis reaches its
        /// target.
        /// </summary>
        private float MovingX;
        private float MovingY;

        /// <summary>
        /// Unrounded position. X and Y are truncated copies of it, so small per-frame steps still
        /// add up.
        /// </summary>
        private float MoveAtX;
        private float MoveAtY;

        /// <summary>
        /// Direction flags choose whether reaching the target means falling to it or rising to it.
        /// </summary>
        private bool MoveXLeft;
        private bool MoveYUp;

        private int MoveToX;
        private int MoveToY;

        private double MoveRate;

        public LANVANIATextObject()
        {
            Enabled = false;
            TextColor=Color.White;
            Centered = false;
            AutoDisable = false;
            AutoFadeOutDisable= false;
            AutoFadeOutDisableAlpha = 1.0f;
            Moving = false;
       }

        public void Update(TimeSpan elapsedTime)
        {
            if (Enabled == false)
                return;

            if (Moving == true)
            {
                // With MovingX 50 and a 0.1 s frame, MoveAtX advances by 5.
                MoveAtX += (float)(MovingX * elapsedTime.TotalSeconds);
                MoveAtY += (float)(MovingY * elapsedTime.TotalSeconds);

                X = (int)MoveAtX;
                Y = (int)MoveAtY;

                // Clamps X to the target once it is reached or passed, which also stops that axis.
                // An axis that starts at its target stops on the first Update.
                if (MoveXLeft == true)
                {
                    if (X <= MoveToX)
                    {
                        X = MoveToX;
                        MovingX = 0.0f;
                    }
                }
                else
                {
                    if (X >= MoveToX)
                    {
                        X = MoveToX;
                        MovingX = 0.0f;
                    }
                }
                if (MoveYUp == true)
                {
                    if (Y <= MoveToY)
                    {
                        Y = MoveToY;
                        MovingY = 0.0f;
                    }
                }
                else
                {
                    if (Y >= MoveToY)
                    {
                        Y = MoveToY;
                        MovingY = 0.0f;
                    }
                }
                UpdatePosition();

                // Movement ends only when both axes have stopped.
                if (MovingY == 0)
                    if (MovingX == 0)
                        Moving = false;
            }

            // Fade-in runs before fade-out. When it completes it returns, so fade-out and
            // auto-disable are skipped that frame.
            if (AutoFadeIn == true)
            {
                AutoFadeOutDisableAlpha += (AutoFadeOutDisableRate * (float)elapsedTime.TotalSeconds);
                if (AutoFadeOutDisableAlpha >= 1.0f)
                {
                    AutoFadeIn = false;
                    // Sets alpha to exactly 1 rather than keeping the accumulated value, which may
                    // have overshot.
                    TextColor = new Color(new Vector4((float)TextColor.R / 255, (float)TextColor.G / 255, (float)TextColor.B / 255, 1.0f));
                    return;
                }
                // During the fade only the alpha byte changes, e.g. alpha 0.5 gives 127 after
                // truncation.
                TextColor.A = (byte)(AutoFadeOutDisableAlpha * 255.0f); 
            }

            if (AutoFadeOutDisable == true)
            {
                AutoFadeOutDisableAlpha -= (AutoFadeOutDisableRate * (float)elapsedTime.TotalSeconds);
                // Once alpha reaches zero the object disables itself, so Update stops running its
                // animations.
                if (AutoFadeOutDisableAlpha <= 0)
                {
                    AutoFadeOutDisable = false;
                    this.Enable(false);
                    return;
                }
                TextColor = new Color(new Vector4((float)TextColor.R / 255, (float)TextColor.G / 255, (float)TextColor.B / 255, AutoFadeOutDisableAlpha));

            }

            if (AutoDisable == true)
            {
                DisableTimer -= elapsedTime.TotalSeconds;
                if (DisableTimer <= 0)
                {
                    AutoDisable = false;
                    this.Enable(false);
                }
            }
        }

        public void SetX(int ToX)
        {
            X = ToX;
            UpdatePosition();
        }

        public void SetY(int ToY)
        {
            Y = ToY;
            UpdatePosition();
        }

        public void SetPosition(int ToX, int ToY)
        {
            X = ToX;
            Y = ToY;
            UpdatePosition();
        }

        public void MoveTo(double Rate, int ToX, int ToY)
        {
            Moving = true;
            MoveRate = Rate;
            MoveToX = ToX;
            MoveToY = ToY;
            MoveAtX = X;
            MoveAtY = Y;
            MoveXLeft = true;
            MoveYUp = true;
            if (X < MoveToX)
                MoveXLeft = false;
            if (Y < MoveToY)
                MoveYUp = false;
            // Velocity is distance over Rate, so the move takes about Rate seconds. For example,
            // going from X 0 to 100 with Rate 2 gives 50 per second.
            MovingX = (float)(MoveToX - X) / (float)Rate;
            MovingY = (float)(MoveToY - Y) / (float)Rate;
        }

        public void AutoFadeOutAndKill(double Rate)
        {
            // Ignored while a fade-out is running, so the fade is not restarted from the current
            // alpha.
            if (AutoFadeOutDisable == true)
                return;
            AutoFadeOutDisable = true;
            AutoFadeOutDisableRate = (float)Rate;
            // The fade starts from the current alpha. With Rate 2, fully opaque text vanishes in
            // half a second.
            AutoFadeOutDisableAlpha = (float)TextColor.ToVector4().W;
        }

        public void FadeIn(double Rate)
        {
            // Cancels any fade-out and starts from alpha 0, rising by Rate per second until it
            // reaches 1. The object is enabled at once.
            AutoFadeOutDisable = false;
            AutoFadeIn = true;
            AutoFadeOutDisableRate = (float)Rate;
            AutoFadeOutDisableAlpha = 0;
            Enabled = true;
        }

        public void Enable(bool SetEnable)
        {
            Enabled = SetEnable;
        }

        public void Create(SpriteFont WhichFont, string Characters, int x, int y)
        {
            Text = Characters;
            X = x;
            Y = y;
            TextColor = Color.White;
            Font = WhichFont;
            Enabled = true;
            Centered = false;
            AutoDisable = false;
            AutoFadeOutDisable = false;
            AutoFadeOutDisableAlpha = 1.0f;
            Moving = false;

            // If measuring throws, for example on a null font or null text, the size falls back to
            // 0 so positioning still works.
            try
            {
                Width = (int)Font.MeasureString(Text).X;
                Height = (int)Font.MeasureString(Text).Y;
            }
            catch
            {
                Width = 0;
                Height = 0;
            }

            UpdatePosition();
        }

        internal void SetText(string Characters)
        {
            Text = Characters;
            try
            {
                Width = (int)Font.MeasureString(Text).X;
                Height = (int)Font.MeasureString(Text).Y;
            }
            catch
            {
                Width = 0;
                Height = 0;
            }
            UpdatePosition();
        }

        public SpriteFont GetFont()
        {
            return Font;
        }

        public int GetWidth()
        {
            return Width;
        }

        public int GetHeight()
        {
            return Height;
        }

        /// <summary>
        /// Must be called after X, Y, the size or Centered changes. Setting Centered directly does
        /// not move Position until this runs.
        /// </summary>
        internal void UpdatePosition()
        {
            if (Centered == false)
            {
                Position.X = X;
                Position.Y = Y;
            }
            else
            {
                // Uses integer division, so a width of 101 shifts X left by 50.
                Position.X = X - (Width / 2);
                Position.Y = Y - (Height / 2);
            }
        }
    }
}
