/*
 * Nine-page instructions viewer inside a 1024×569 frame, reacting to input from any controller.
 * Open shows page 1. Update closes on Back or B, and otherwise pages back with up or left and
 * forward with down or right. Pages wrap between 1 and 9, and each turn starts a 20-update
 * cooldown. Every page change loads its image again from "Windows\Instructions\Page" plus the
 * number.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class InstructionsWindow
    {
        public LANVANIAFrameWindow Instructions_Window;
        public bool IsOpen;
        protected LANVANIAPictureWindow Background;
        /// <summary>
        /// Current page, kept between 1 and 9 by the wrap-around checks in Update.
        /// </summary>
        private int PageNumber = 1;
        /// <summary>
        /// Cooldown in Update calls. It holds off page turns so that one held input does not flip
        /// many pages.
        /// </summary>
        protected int Timer;

        public InstructionsWindow()
        {
            IsOpen = false;
            Instructions_Window = new LANVANIAFrameWindow();
            int L = 128;
            int T = 75;
            int Width = 1024;
            int Height = 569;

            Instructions_Window.CreateNoTitle(L, T, Width, Height, "");

            Background = new LANVANIAPictureWindow();
            Background.SetUp(0, 0, "Windows\\Instructions\\Page1");

            Instructions_Window.SetChild(1, Background);

            GameSystem.CurrentBobSystem.SetWindow(20, Instructions_Window);
            Instructions_Window.SetVisible(false);
            Instructions_Window.DimBefore = false;
            Timer = 0;
        }
        public void Close()
        {
           IsOpen = false;
           Instructions_Window.SetVisible(false);
           System.GC.Collect();
        }
        public void Open()
        {
            IsOpen = true;
            Instructions_Window.SetVisible(true);
            PageNumber = 1;
            // Paging swaps the Background image, so Open loads page 1 again as well as resetting
            // the number.
            Background.SetUp(0, 0, "Windows\\Instructions\\Page1");
        }
        public void Update()
        {
            // If other code hid the frame, this closes the viewer and skips input for this update.
            if (Instructions_Window.Visible == false)
            {
                this.Close();
                return;
            }
            // Closing does not return, so the cooldown and paging checks below can still run in
            // the same update.
            if ((GameSystem.CurrentInputSystem.HasBackBeenPressedOnAnyController() == true) ||
                (GameSystem.CurrentInputSystem.HasBBeenPressedOnAnyController() == true))
            {                
               this.Close();
               GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
               GameSystem.CurrentInputSystem.ResetControllers();
            }
            // While the cooldown is above zero, the update only counts it down, so a page turn
            // blocks the next 20 updates.
            if (Timer > 0)
            {
                Timer--;
                return;
            }
            if ((GameSystem.CurrentInputSystem.HasDPadUpBeenPressedOnAnyController() == true) ||
                (GameSystem.CurrentInputSystem.IsLeftJoystickUpBeenPressedOnAnyController() == true) ||
                (GameSystem.CurrentInputSystem.HasDPadLeftBeenPressedOnAnyController() == true) ||
                (GameSystem.CurrentInputSystem.IsLeftJoystickLeftBeenPressedOnAnyController() == true))
            {
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                Timer = 20;
                PageNumber--;
                // Going back from page 1 wraps to page 9.
                if (PageNumber < 1)
                {
                    PageNumber = 9;
                }
                Background.SetUp(0, 0, "Windows\\Instructions\\Page" + PageNumber.ToString());
            }
            // The back and forward checks are independent. If both fire in one update, the page
            // goes back then forward and ends where it started.
            if ((GameSystem.CurrentInputSystem.HasDPadDownBeenPressedOnAnyController() == true) ||
                (GameSystem.CurrentInputSystem.IsLeftJoystickDownBeenPressedOnAnyController() == true) ||
                (GameSystem.CurrentInputSystem.HasDPadRightBeenPressedOnAnyController() == true) ||
                (GameSystem.CurrentInputSystem.IsLeftJoystickRightBeenPressedOnAnyController() == true))
            {
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                PageNumber++;
                // Going forward from page 9 wraps to page 1.
                if (PageNumber > 9)
                {
                    PageNumber = 1;
                }
                Background.SetUp(0, 0, "Windows\\Instructions\\Page" + PageNumber.ToString());
                Timer = 20;
            }
        }
    }
}
