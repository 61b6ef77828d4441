/*
 * Shows a countdown panel at a fixed spot in display slot 9: Open(seconds) fades it in and starts
 * the count. Update must run every frame. It fades in over half a second and subtracts elapsed
 * time from the count, showing the whole seconds left. When the count reaches zero it fades out
 * over half a second and then closes. FadingOut is public, so callers can tell when the countdown
 * has ended but the panel is still visible.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class TimerWindow
    {
        public LANVANIAFrameWindow MainWindow;
        public bool IsOpen;

        protected LANVANIAPictureWindow Background;
        
        private LANVANIAWindow_Text MessageWindow;

        protected float Timer;


        private bool FadingIn;
        public bool FadingOut;

        private float FadeInTimer;
        private float FadeOutTimer;

        public TimerWindow()
        {
            IsOpen = false;
            MainWindow = new LANVANIAFrameWindow();

            Background = new LANVANIAPictureWindow();
            Background.SetUp(0, 0, "Windows\\Timer");

            MessageWindow = new LANVANIAWindow_Text();
            MessageWindow.SetUp(90, 12, "Title", (int)Fonts.Menu36, Color.White);

            int X = 914;
            int Y = 60;
            int W = 175;
            int H = 85;


            MainWindow.CreateNoTitle(X,Y,W,H,"");
            MainWindow.SetChild(1,Background);
            MainWindow.SetChild(2,MessageWindow);
            GameSystem.CurrentBobSystem.SetWindow(9,MainWindow);
            MainWindow.SetVisible(false);
            MainWindow.DimBefore = false;

            Timer = 0;
        }

        public void Close()
        {
            IsOpen = false;
            MainWindow.SetVisible(false);
        }

        /// <summary>
        /// Resets both fades and starts from full transparency, so reopening during a fade-out
        /// starts the countdown over cleanly.
        /// </summary>
        public void Open(float HowLong)
        {
            IsOpen = true;
            MainWindow.SetVisible(true);
            Timer = HowLong;
            FadingIn = true;
            FadingOut = false;
            FadeInTimer = 0;
            FadeOutTimer = 0;

            MainWindow.SetWindowAlpha(0);
        }

        public void Update(float TimePassed)
        {
            if (FadingIn)
            {
                // The factor 2 makes the fade-in take half a second. The countdown below keeps
                // running during the fade-in.
                FadeInTimer += TimePassed * 2;
                if (FadeInTimer >= 1.0f)
                {
                    FadeInTimer = 1.0f;
                    FadingIn = false;
                }

                MainWindow.SetWindowAlpha(MathHelper.Lerp(0.0f, 1.0f, FadeInTimer));
            }


            if (FadingOut)
            {
                // Fades from 1 down to 0 over half a second, then Close hides the panel.
                FadeOutTimer -= TimePassed * 2;

                if (FadeOutTimer <= 0.0f)
                {
                    FadeOutTimer = 0f;
                    FadingOut = false;
                    Close();
                }

                MainWindow.SetWindowAlpha(MathHelper.Lerp(0.0f, 1.0f, FadeOutTimer));
                // Returning here stops the countdown while fading out, so the zero check below
                // cannot restart the fade on later frames.
                return;
            }

            Timer -= TimePassed;

            if (Timer >= 0)
            {
                // Casting truncates, so 9.7 seconds left shows "9", and any value between 0 and 1
                // shows "0". A negative remainder leaves the last shown text in place.
                MessageWindow.SetText(((int)Timer).ToString());
            }
            // An exact 0 both shows "0" and starts the fade-out. Opening with 0 or less starts the
            // fade-out after the first Update.
            if (Timer <= 0)
            {
                FadeOutTimer = 1.0f;
                FadingOut = true;
            }
        }
    }
}
