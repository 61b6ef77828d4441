/*
 * Shows a small panel over one player's seat with that player's name, and waits for that player's
 * controller to press A so the player can rejoin play. Open records the controller, player and
 * seat, places the panel above that seat and registers it in display slot 10 plus the seat number.
 * Update must run every frame: it fades the panel in, reads A only while no fade-out is running,
 * and then fades it out. Pressing A clears the player's standing flag, sets the waiting flag and
 * tells other players when a network session exists. Close only starts the fade; Shut hides the
 * panel at once.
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
    public class ReturnToGameWindow
    {
        public LANVANIAFrameWindow MainWindow;
        public bool IsOpen;

        protected LANVANIAPictureWindow Top;

        private LANVANIAWindow_Text NameText;

        protected PlayerIndex Controller;

        private int PlayerNumber;

        private int ScreenPosition;


        private bool FadingIn;            // True when fading in.
        private bool FadingOut;

        private float FadeInTimer;
        private float FadeOutTimer;

        /// <summary>
        /// Builds the nested window: the picture is a child of the frame and the name text is a
        /// child of the picture. The panel starts hidden and fully transparent, so the first
        /// fade-in starts from alpha 0.
        /// </summary>
        public ReturnToGameWindow()
        {
            IsOpen = false;
            MainWindow = new LANVANIAFrameWindow();

            Top = new LANVANIAPictureWindow();
            Top.SetUp(0, 0, "Windows\\ReturnToGame");

            NameText = new LANVANIAWindow_Text();
            NameText.SetUp(128, 6, "Title", (int)Fonts.Menu16, Color.White);
            NameText.Centered = LANVANIAWindow_Text.Center.Left_Right;

            int X = 114;
            int Y = 60;
            int W = 175;
            int H = 85;


            MainWindow.CreateNoTitle(X, Y, W, H, "");
            MainWindow.SetChild(1, Top);
            Top.SetChild(1, NameText);
            MainWindow.SetVisible(false);
            MainWindow.DimBefore = false;

            MainWindow.SetWindowAlpha(0);
        }

        /// <summary>
        /// Does nothing when the panel is not open. Setting the timer to 1 lets Update bring alpha
        /// from 1 down to 0 and then call Shut.
        /// </summary>
        public void Close()
        {
            if (IsOpen==false) return;

            FadeOutTimer = 1.0f;
            FadingOut = true;    
            
        }

        /// <summary>
        /// Hides the panel at once with no fade; Update calls this when a fade-out ends.
        /// </summary>
        public void Shut()
        {
            IsOpen = false;
            MainWindow.SetVisible(false);
        }

        /// <summary>
        /// Input state is reset before the panel becomes active. Both fade timers and flags are
        /// reset, so reopening during a fade always starts a fresh fade-in.
        /// </summary>
        public void Open(PlayerIndex WhichController, int WhichPlayerNumber, int WhichPosition)
        {
            GameSystem.CurrentInputSystem.ResetControllers();
            Controller = WhichController;
            PlayerNumber = WhichPlayerNumber;
            ScreenPosition = WhichPosition;
            IsOpen = true;
            MainWindow.SetVisible(true);
            FadingIn = true;
            FadingOut = false;
            FadeInTimer = 0;
            FadeOutTimer = 0;

            NameText.SetText(GamePlay.PlayersInfo[PlayerNumber].Name);
            // Seats are 256 pixels apart; for example, seat 2 gives X = 128 + 512 = 640, and Y is
            // always 367.
            MainWindow.SetXY(128 + 256*ScreenPosition, 367);
            GameSystem.CurrentBobSystem.SetWindow(10+ScreenPosition,MainWindow);
        }

        public void Update(float TimePassed)
        {
            if (FadingIn)
            {
                // The factor 2 makes a full fade take half a second; at 0.016 s per frame the
                // timer grows by 0.032. It is clamped at 1 so alpha never goes past fully opaque.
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
                // Counts down from 1 at the same rate, so the fade-out also lasts half a second.
                FadeOutTimer -= TimePassed * 2;

                if (FadeOutTimer <= 0.0f)
                {
                    FadeOutTimer = 0f;
                    FadingOut = false;
                    Shut();
                }

                MainWindow.SetWindowAlpha(MathHelper.Lerp(0.0f, 1.0f, FadeOutTimer));
                // Returning here skips input handling, so one A press cannot be handled twice
                // while the panel fades out.
                return;
            }

            // Reads only the controller passed to Open; other controllers cannot act for this
            // player.
            if (GameSystem.CurrentInputSystem.APressed(Controller))
            {

                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                GamePlay.PlayersInfo[PlayerNumber].IsStanding = false;
                GamePlay.PlayersInfo[PlayerNumber].IsWaiting = true;

                if (MainGame.networkSession != null)
                {
                    GamePlay.SendMessageToAllPlayers(NetworkPacketTypes.Send_ReturnToGame, PlayerNumber, 0);
                }
                Close();
            }
        }
    }
}
