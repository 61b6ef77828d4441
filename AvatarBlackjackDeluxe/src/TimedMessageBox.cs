/*
 * Shows a full-width, vertically centered popup with a title and a message, keeps it fully visible
 * for a set time, then fades it out and hides it. The constructor builds the frame, attaches the
 * title text and message box as its children, and registers it hidden with the screen system under
 * the given window number. Open resizes the frame to fit the message's line count and resets the
 * countdown and fade. Update must be called every frame with the elapsed time to drive the
 * countdown and fade, and GetBottom reports the bottom edge set by the last Open.
 */
using System;
using TalviTro;
using Microsoft.Xna.Framework;

namespace Avatar_Blackjack_Deluxe
{
    public class TimedMessageBox
    {
        public LANVANIAFrameWindow MainWindow;
        public bool IsOpen;
        LANVANIAWindow_Text TitleWindow;
        LANVANIAWindow_TextBox MessageWindow;
        /// <summary>
        /// Remaining display time before fading starts, in the same units as the TimePassed given
        /// to Update.
        /// </summary>
        protected float Timer;
        public int ForPlayerNumber;
        private bool FadingOut;
        private int WindowBottomY;
        private float WindowAlpha = 1.0f;


        public TimedMessageBox(int WindowNumber)
        {
            this.IsOpen = false;
            MainWindow = new LANVANIAFrameWindow();

            #region SetupWindow
            {
                int WindowLeft = 140;
                int WindowTop = 40;
                int WindowWidth = 1280;
                int WindowHeight = 400;
                WindowLeft = 0;
                // Centers the frame vertically on a 720-pixel-high screen: (720 - 400) / 2 = 160.
                WindowTop = (720 - WindowHeight) / 2;
                MainWindow.CreateNoTitle(WindowLeft, WindowTop, WindowWidth, WindowHeight, "Windows\\PurpleGrid");
            }
            #endregion

            #region Title
            {
                TitleWindow = new LANVANIAWindow_Text();
                TitleWindow.SetUp(640, 0, "Title", 10, Color.White);
                TitleWindow.Centered = LANVANIAWindow_Text.Center.CenterHorizontal;
            }
            #endregion

            #region Message
            {
                MessageWindow = new LANVANIAWindow_TextBox();
                MessageWindow.Setup(5, 65, 0, 0, 640, "Message", 9, Color.White, 5, "");
                MessageWindow.CenterLinesAcross = true;
            }
            #endregion

            #region Mount To Screen
            {
                MainWindow.SetChild(1, TitleWindow);
                MainWindow.SetChild(2, MessageWindow);
                TalviTro.GameSystem.CurrentBobSystem.SetWindow(WindowNumber, MainWindow);
                MainWindow.SetVisible(false);
                MainWindow.DimBefore = false;

            }
            #endregion

            Timer = 0.0f;

        }

        public void Close()
        {
            this.IsOpen = false;
            MainWindow.SetVisible(false);
            GC.Collect();
        }

        public void Open(string Title, string Message, float HowLong)
        {
            this.IsOpen = true;
            MainWindow.SetVisible(true);
            TitleWindow.SetText(Title);


            // With no title, the message moves up to y 0 instead of sitting below the title.
            if (Title != "")
            {
                MessageWindow.Setup(20, 55, 0, 0, 640, Message, 9, Color.White, 5, "");
            }
            else
            {
                MessageWindow.Setup(20, 0, 0, 0, 640, Message, 9, Color.White, 5, "");
            }

            #region Dynamically shift window for text size
            int MessageLines = MessageWindow.GetNumberOfTextLines();

            // Height is a 65-pixel top area, plus one font-9 line height per message line, plus a
            // 25-pixel bottom margin. With 30-pixel lines and 3 lines: 65 + 90 + 25 = 180, so the
            // top is (720 - 180) / 2 = 270.
            int WindowHeight = 65 + (GameSystem.CurrentTextSystem.GetFontHeight(9) * MessageLines) + 25;

            if (Title == "")
                WindowHeight = (GameSystem.CurrentTextSystem.GetFontHeight(9) * MessageLines) + 10;

            int MessageBoxLeft, MessageBoxTop;
            int MessageBoxWidth = 1280;

            MessageBoxLeft = 0;
            MessageBoxTop = (720 - WindowHeight) / 2;

            MainWindow.CreateNoTitle(MessageBoxLeft, MessageBoxTop, MessageBoxWidth, WindowHeight, "Windows\\PurpleGrid");
            // Saved for GetBottom; in the example above the bottom is 270 + 180 = 450.
            WindowBottomY = MessageBoxTop + WindowHeight;
            #endregion

            Timer = HowLong;
            FadingOut = false;
            WindowAlpha = 1.0f;
            MainWindow.SetWindowAlpha(1.0f);
        }

        public void Update(float TimePassed)
        {
            Timer -= TimePassed;

            // The FadingOut check makes the fade start only once, so alpha is not reset to 1 on
            // later frames.
            if(Timer <= 0.0f && !FadingOut)
            {
                FadingOut = true;
                WindowAlpha = 1.0f;
            }

            if(FadingOut)
            {
                // Alpha drops by 2 per unit of elapsed time, so the fade lasts about half a unit.
                // For example, 0.1 per frame takes alpha from 1.0 to 0.8.
                WindowAlpha -= TimePassed * 2.0f;

                if(WindowAlpha <= 0.0f)
                {
                    Close();
                    return;
                }

                this.MainWindow.SetWindowAlpha(WindowAlpha);
            }
        }

        public int GetBottom()
        {
            return WindowBottomY;
        }

    }
}
