/*
 * Shows a single controller-help picture in a frame registered as Bob slot 37. Open makes it
 * visible and registers it again. While IsOpen is true, the caller runs Update each frame, and
 * Update closes the window when Back or B is pressed on any controller or when the frame has been
 * hidden by other code.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using TalviTro;


namespace Avatar_Blackjack_Deluxe
{
    public class Help_ControllerWindow
    {
        public LANVANIAFrameWindow Instructions_Window;
        public bool IsOpen;
        protected LANVANIAPictureWindow Background;

        protected int Timer;

        private int PageNumber = 1;

        /// <summary>
        /// Builds the frame and picture once and registers them hidden, so Open only has to show
        /// the window.
        /// </summary>
        public Help_ControllerWindow()
        {
            IsOpen = false;
            Instructions_Window = new LANVANIAFrameWindow();
            Instructions_Window.CreateNoTitle(328, 63, 623, 594, "");


            Background = new LANVANIAPictureWindow();
            Background.SetUp(0, 0, "Windows\\ControllerHelp");
            
            
            Instructions_Window.SetChild(1, Background);
            GameSystem.CurrentBobSystem.SetWindow(37, Instructions_Window);
            Instructions_Window.SetVisible(false);

            Instructions_Window.DimBefore = false;
            Timer = 0;
        }

        public void Close()
        {
            IsOpen = false;
            Instructions_Window.SetVisible(false);
        }

        public void Open()
        {
            IsOpen = true;
            Instructions_Window.SetVisible(true);
            GameSystem.CurrentBobSystem.SetWindow(37, Instructions_Window);
        }

        public void Update()
        {
            // If the frame was hidden elsewhere, this brings IsOpen back in line with it.
            if (Instructions_Window.Visible == false)
            {
                Close();
                return;
            }
            // Any controller can dismiss the help, not only the one that opened it.
            if (GameSystem.CurrentInputSystem.HasBackBeenPressedOnAnyController() == true ||
                GameSystem.CurrentInputSystem.HasBBeenPressedOnAnyController() == true)
            {
                Close();
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);

            }

        }
    

    }
}
