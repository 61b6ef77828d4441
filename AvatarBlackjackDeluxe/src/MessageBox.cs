/*
 * Modal message dialog with a title, a wrapped message and optional A and B buttons, created in a
 * numbered window slot. Each Open overload sets the text, resizes the frame height to fit the
 * wrapped lines, centres it vertically and picks whether input comes from one controller or any.
 * Update ignores the first call after opening, then closes on A with Canceled false or on Back or
 * B with Canceled true. Each of those works only when its button has a caption. Other code reads
 * IsOpen and Canceled to learn the result.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class MessageBox
    {
        public LANVANIAFrameWindow MessageBox_Window;
        public bool IsOpen;
        /// <summary>
        /// Set by Open so that the next Update only clears controller state. The press that opened
        /// the box therefore cannot also answer it.
        /// </summary>
        private bool JustOpened;
        protected LANVANIAPictureWindow Background;        
        private LANVANIAWindow_Text TitleWindow;
        private LANVANIAWindow_TextBox MessageWindow;
        private int MyWindowNumber;
        private LANVANIAPictureWindow AButton;
        private LANVANIAPictureWindow BButton;
        /// <summary>
        /// Set only by the Open overload that takes a player number. Nothing in this class reads
        /// it.
        /// </summary>
        public int ForPlayerNumber;
        private PlayerIndex MessageFor;
        /// <summary>
        /// Open resets it to false. Only a Back or B close sets it to true.
        /// </summary>
        public bool Canceled;
        protected int Timer;
        /// <summary>
        /// True selects the any-controller checks in Update. False limits input to MessageFor.
        /// </summary>
        private bool UseAnyController;

        /// <summary>
        /// Builds the default layout and registers it in the given slot. L and T are overwritten
        /// below, so the frame is 1280 wide at x 0 and vertically centred: T = (720 - 400) / 2 =
        /// 160.
        /// </summary>
        public MessageBox(int WindowNumber)
        {
            IsOpen = false;
            MessageBox_Window = new LANVANIAFrameWindow();
            int L = 140;
            int T = 40;
            int Width = 1280;
            int Height = 400;

            L = 0;
            T = (720 - Height) / 2;

            MessageBox_Window.CreateNoTitle(L, T, Width, Height, "Windows\\PurpleGrid");

            TitleWindow = new LANVANIAWindow_Text();
            TitleWindow.SetUp(Width/2, 0, "Title", 7, new Color(251,242,136));
            TitleWindow.Centered = LANVANIAWindow_Text.Center.Horizontal;

            MessageWindow = new LANVANIAWindow_TextBox();
            MessageWindow.Setup(5, 65, 0, 0, 460, "Message", 6, Color.White, 5, "");
            MessageWindow.CenterLinesAcross = true;

            AButton = new LANVANIAPictureWindow();
            AButton.SetUp(20, Height - 45, "Windows\\Button32A");
            AButton.SetCaption("OK",LANVANIAPictureWindow.CaptionTypes.AfterPicture,6,Color.White);

            BButton = new LANVANIAPictureWindow();
            BButton.SetUp(20, Height - 45, "Windows\\Button32B");
            BButton.SetCaption("Cancel", LANVANIAPictureWindow.CaptionTypes.AfterPicture, 6, Color.White);

            MyWindowNumber = WindowNumber;

            MessageBox_Window.SetChild(1, TitleWindow);
            MessageBox_Window.SetChild(2, MessageWindow);
            MessageBox_Window.SetChild(3, AButton);
            MessageBox_Window.SetChild(4, BButton);

            GameSystem.CurrentBobSystem.SetWindow(WindowNumber, MessageBox_Window);
            MessageBox_Window.SetVisible(false);
            MessageBox_Window.DimBefore = true;
            Timer = 0;
        }
        
        /// <summary>
        /// Same layout as the integer constructor, taking the slot from the Windows enum and also
        /// marking the frame topmost.
        /// </summary>
        public MessageBox(Windows Number)
        {
            int WindowNumber = (int)Number;

            MyWindowNumber = WindowNumber;

            IsOpen = false;
            MessageBox_Window = new LANVANIAFrameWindow();
            int L = 140;
            int T = 40;
            int Width = 1280;
            int Height = 400;

            L = 0;
            T = (720 - Height) / 2;

            MessageBox_Window.CreateNoTitle(L, T, Width, Height, "Windows\\PurpleGrid");

            TitleWindow = new LANVANIAWindow_Text();
            TitleWindow.SetUp(Width / 2, 0, "Title", 7, new Color(251, 242, 136));
            TitleWindow.Centered = LANVANIAWindow_Text.Center.Horizontal;

            MessageWindow = new LANVANIAWindow_TextBox();
            MessageWindow.Setup(5, 65, 0, 0, 460, "Message", 6, Color.White, 5, "");
            MessageWindow.CenterLinesAcross = true;

            AButton = new LANVANIAPictureWindow();
            AButton.SetUp(20, Height - 45, "Windows\\Button32A");
            AButton.SetCaption("OK", LANVANIAPictureWindow.CaptionTypes.AfterPicture, 6, Color.White);

            BButton = new LANVANIAPictureWindow();
            BButton.SetUp(20, Height - 45, "Windows\\Button32B");
            BButton.SetCaption("Cancel", LANVANIAPictureWindow.CaptionTypes.AfterPicture, 6, Color.White);

            MessageBox_Window.SetChild(1, TitleWindow);
            MessageBox_Window.SetChild(2, MessageWindow);
            MessageBox_Window.SetChild(3, AButton);
            MessageBox_Window.SetChild(4, BButton);

            GameSystem.CurrentBobSystem.SetWindow(WindowNumber, MessageBox_Window);
            MessageBox_Window.SetVisible(false);
            MessageBox_Window.DimBefore = true;
            MessageBox_Window.IsTopmost = true;
            Timer = 0;
        }

        public void Close()
        {
            IsOpen = false;
            MessageBox_Window.SetVisible(false);
            System.GC.Collect();
        }

        public void Open(PlayerIndex For, int Number, string Title, string Message, string ButtonAText, string ButtonBText)
        {
            // The four-argument Open sets UseAnyController to true, so it must run first for the
            // false assigned here to stick.
            Open(Title, Message, ButtonAText, ButtonBText);
            ForPlayerNumber = Number;
            MessageFor = For;
            UseAnyController = false;
        }

        /// <summary>
        /// Also runs the base Open first, then limits input to one controller. The reset and
        /// JustOpened repeat what the base Open already did.
        /// </summary>
        public void Open(PlayerIndex For, string Title, string Message, string ButtonAText, string ButtonBText)
        {
            Open(Title, Message, ButtonAText, ButtonBText);
            UseAnyController = false;
            MessageFor = For;
            GameSystem.CurrentInputSystem.ResetControllers();
            JustOpened = true;
        }

        public void Open(string Title, string Message, string ButtonAText, string ButtonBText)
        {
            // Registers the frame in its slot again on every open.
            GameSystem.CurrentBobSystem.SetWindow(MyWindowNumber, MessageBox_Window);
            UseAnyController = true;
            IsOpen = true;
            MessageBox_Window.SetVisible(true);
            Canceled = false;
            TitleWindow.SetText(Title);
            TitleWindow.Centered = LANVANIAWindow_Text.Center.Horizontal;
            // The message wraps in a 1080-pixel column starting 100 pixels from the left, and its
            // line count sets the frame height below.
            MessageWindow.Setup(100, 55, 0, 0, 1280 - 200, Message, 6, Color.White, 5, "");

            AButton.SetCaption(ButtonAText,LANVANIAPictureWindow.CaptionTypes.AfterPicture,6,Color.White);
            BButton.SetUp(MessageBox_Window.Width -20- GameSystem.CurrentTextSystem.GetTextLenght(6, ButtonBText) - 20 - 5,
                MessageBox_Window.Height - 45, "Windows\\Button32B");
            BButton.SetCaption(ButtonBText, LANVANIAPictureWindow.CaptionTypes.AfterPicture, 6, Color.White);
            // Height is 65 + font height × line count + 20, plus 45 for the button row when either
            // button has a caption. If font 6 were 30 pixels high with 3 lines: 65 + 90 + 20 + 45
            // = 220, so T = (720 - 220) / 2 = 250.
            int Height = 65 + (GameSystem.CurrentTextSystem.GetFontHeight(6) * MessageWindow.GetNumberOfTextLines()) + 20;
            if ((AButton.HasCaption() == true) || (BButton.HasCaption() == true))
            {
                Height = Height + 45;
            }

            int L = 140;
            int T = 40;
            int Width = 1280;
            L = 0;
            T = (720 - Height) / 2;

            MessageBox_Window.CreateNoTitle(L, T, Width, Height, "Windows\\PurpleGrid");

            // A sits 220 pixels from the left. B is placed 220 pixels in from the right, minus its
            // caption width and 25 more, so its caption ends near that margin. B's earlier
            // placement used the frame size from before the resize, so this line places it again.
            AButton.SetUp(220, Height - 45, "Windows\\Button32A");
            AButton.SetCaption(ButtonAText, LANVANIAPictureWindow.CaptionTypes.AfterPicture, 6, Color.White);
            BButton.SetUp(MessageBox_Window.Width - 220 - GameSystem.CurrentTextSystem.GetTextLenght(6, ButtonBText) - 20 - 5,
                MessageBox_Window.Height - 45, "Windows\\Button32B");
            BButton.SetCaption(ButtonBText, LANVANIAPictureWindow.CaptionTypes.AfterPicture, 6, Color.White);

            // A button with an empty caption is hidden, and Update also ignores its key.
            if (AButton.HasCaption() == false)
            {
                AButton.SetVisible(false);
            }
            if (BButton.HasCaption() == false)
            {
                BButton.SetVisible(false);
            }
            GameSystem.CurrentInputSystem.ResetControllers();
            JustOpened = true;
        }

        public void Update()
        {
            // Skips the first update after Open, only clearing controller state.
            if (JustOpened == true)
            {
                GameSystem.CurrentInputSystem.ResetControllers();
                JustOpened = false;
                return;
            }
            // If other code hid the frame, this closes the box and skips input.
            if (MessageBox_Window.Visible == false)
            {
                this.Close();
                return;
            }
            if (UseAnyController == false)
            {
                // Back or B counts only when the B button has a caption, so a box without a cancel
                // label cannot be dismissed this way.
                if ((GameSystem.CurrentInputSystem.BackPressed(MessageFor) == true) || (GameSystem.CurrentInputSystem.BPressed(MessageFor) == true))
                {
                    if (BButton.HasCaption() == true)
                    {
                        this.Close();
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                        Canceled = true;
                        GameSystem.CurrentInputSystem.ResetControllers();
                    }
                }
                // In single-controller mode an A close returns at once. The B close above does not
                // return, but A is then checked with the controllers already reset.
                if (AButton.HasCaption() == true)
                {
                    if (GameSystem.CurrentInputSystem.APressed(MessageFor) == true)
                    {
                        this.Close();
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                        Canceled = false;
                        GameSystem.CurrentInputSystem.ResetControllers();
                        return;
                    }
                }
            }
            else
            {
                // Same rules as the branch above, but any controller may answer and neither close
                // returns early.
                if ((GameSystem.CurrentInputSystem.HasBackBeenPressedOnAnyController() == true) 
                    || (GameSystem.CurrentInputSystem.HasBBeenPressedOnAnyController() == true))
                {
                    if (BButton.HasCaption() == true)
                    {
                        this.Close();
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                        Canceled = true;
                        GameSystem.CurrentInputSystem.ResetControllers();
                    }
                }
                if (AButton.HasCaption() == true)
                {
                    if (GameSystem.CurrentInputSystem.HasABeenPressedOnAnyController() == true)
                    {
                        this.Close();
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                        Canceled = false;
                        GameSystem.CurrentInputSystem.ResetControllers();
                    }
                }
            }
        }

    }
}
