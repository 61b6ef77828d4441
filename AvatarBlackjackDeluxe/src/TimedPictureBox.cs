using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics; // Needed for color

//LANVANIA library.
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    //Displays a picture window within the screen for an amount of time.
    public class TimedPictureBox
    {
        //Main window.
        public LANVANIAFrameWindow MainWindow;

        //Is window open?
        public bool IsOpen;

        //Background picture.
        protected LANVANIAPictureWindow Background;

        //How long to display picture window.
        protected float Timer;
        /// <summary>
        /// A picture overlay that fades in for one second, stays shown for the given time, fades
        /// out for one second and then closes.
        /// </summary>
        bool FadingIn;
        bool FadingOut;
        float FadeInTimer;
        float FadeOutTimer;

        //Constructor.
        public TimedPictureBox(int WindowNumber, string ImageName)
        {
            IsOpen = false;
            MainWindow = new LANVANIAFrameWindow();

            Background = new LANVANIAPictureWindow();
            Background.SetUp(0, 0, ImageName);

            //Window size.
            int WindowPositionX = 140;
            int WindowPositionY = 40;
            int WindowSizeX = (int)Background.SizeBox.X;
            int WindowSizeY = (int)Background.SizeBox.Y;

            //Center window.
            WindowPositionX = (1280 - WindowSizeX) / 2;
            // Centred on a 1280 x 720 screen; for example an 800 x 400 image sits at 240, 160.
            WindowPositionY = (720 - WindowSizeY) / 2;

            MainWindow.CreateNoTitle(WindowPositionX, WindowPositionY, WindowSizeX, WindowSizeY, "");

            //Create child (background).
            MainWindow.SetChild(1, Background);

            //Register the window with the display system.
            GameSystem.CurrentBobSystem.SetWindow(WindowNumber, MainWindow);

            MainWindow.SetVisible(false);
            MainWindow.DimBefore = false;
            Timer = 0;
        }

        //Window operations.
        public void Close()
        {
            //Window is closed.
            this.IsOpen = false;
            MainWindow.SetVisible(false);

            //Garbage colllect when we close the window.
            System.GC.Collect();
        }
        public void Open(float HowLong)
        {
            //Clear background color.
                Background.DrawColor = Color.White;
                // Starts fully transparent so the first frame does not flash the image before
                // fading in.
                Background.DrawColor.A = (byte)0;
  
            //Window is open.
            this.IsOpen = true;
            MainWindow.SetVisible(true);
            Timer = HowLong;
            FadingIn = true;
            FadingOut = false;
            // Fade timers run in seconds; Open sets 1 to give a one-second fade in.
            FadeInTimer = 1f;
            FadeOutTimer = 0f;
        }

        public void Update(float TimePassed)
        {
            //Fade in.
            if (FadingIn)
            {
                FadeInTimer -= TimePassed;
                if (FadeInTimer <= 0)
                {
                    FadeInTimer = 0;
                    FadingIn = false;
                }

                //Clear background color.
                Background.DrawColor = Color.White;
                // Alpha rises as the timer falls: 0.5 seconds left gives an alpha of about 127.
                Background.DrawColor.A = (byte)MathHelper.Lerp(0, 255, (1f-FadeInTimer));
                // The display time only starts counting down after the fade in is done.
                return;
            }

            //Fade out.
            if (FadingOut)
            {
                FadeOutTimer -= TimePassed;
                if (FadeOutTimer <= 0)
                {
                    FadeOutTimer = 0;
                    FadingOut = false;
                    // Close runs when the fade finishes, but alpha is still set to 0 after it in
                    // this frame.
                    Close();
                }

                //Clear background color.
                Background.DrawColor = Color.White;
                Background.DrawColor.A = (byte)MathHelper.Lerp(0, 255, (FadeOutTimer));
                return;
            }

            Timer -= TimePassed;
            if (Timer <= 0)
            {
                // When the display time runs out, a one-second fade out starts next frame.
                FadeOutTimer = 1;
                FadingOut = true;
            }
        }
    }
}
