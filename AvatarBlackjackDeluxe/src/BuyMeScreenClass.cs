/*
 * Shows a full-screen purchase prompt in trial mode and turns controller input on it into closing
 * or opening the Xbox LIVE marketplace. The constructor builds and registers the window once. Open
 * and Close only flip IsOpen and the window's visibility. Update, called while open, checks in
 * order: window visibility, the Guide overlay, trial status and a pending message box, then the
 * buttons. The X button checks the pressing player's sign-in, guest status and purchase privilege
 * before showing the marketplace, and reports any failure in a message box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalviTro;


namespace Avatar_Blackjack_Deluxe
{
    public class BuyMeScreenClass
    {
        private TalviTro.LANVANIAFrameWindow MainWindow;
        public bool IsOpen;
        private MessageBox MessageBoxWindow;
        private TalviTro.LANVANIAPictureWindow BackgroundImage = new TalviTro.LANVANIAPictureWindow();

        public BuyMeScreenClass()
        {
            IsOpen = false;
            MainWindow = new TalviTro.LANVANIAFrameWindow();
            BackgroundImage = new TalviTro.LANVANIAPictureWindow();
            BackgroundImage.SetUp(0, 0, "BuyNowScreen");
            MainWindow.CreateNoTitle(0, 0, 1280, 720, "");
            MainWindow.DimBefore = true;
            MainWindow.SetChild(2, BackgroundImage);
            // The window is registered in window slot 34 of the framework's window system, with
            // the background picture as child 2.
            TalviTro.GameSystem.CurrentBobSystem.SetWindow(34, MainWindow);

            MessageBoxWindow = new MessageBox(Windows.BuyMeMessageBox);
        }

        public void Close()
        {
            IsOpen = false;
           MainWindow.SetVisible(false);
        }
        public void Open()
        {
            IsOpen = true;
           MainWindow.SetVisible(true);
            // A message box left open from an earlier visit is closed so the prompt starts with no
            // message showing.
            if (MessageBoxWindow.IsOpen)
            {
                MessageBoxWindow.Close();
            }
        }

        public void Update(float SecondsPassed)
        {
            // If something else hid the window, IsOpen is brought back in line with it.
            if (!MainWindow.Visible)
            {
                Close();
                return;
            }


            // Input is ignored while the system Guide overlay is on screen.
            if (Guide.IsVisible)
            {
                return;
            }

            // Once the game is no longer a trial the screen closes, but the rest of this call
            // still runs.
            if (!Guide.IsTrialMode)
            {
                Close();
            }

            // While a message box is showing it takes all input, and the buy screen closes when
            // the message box is dismissed.
            if (MessageBoxWindow.IsOpen)
            {
                MessageBoxWindow.Update();
                if (MessageBoxWindow.IsOpen == false)
                {
                    Close();
                }
                return;
            }

            if (TalviTro.GameSystem.CurrentInputSystem.HasBackBeenPressedOnAnyController() || TalviTro.GameSystem.CurrentInputSystem.HasBBeenPressedOnAnyController())
            {
                Close();
                TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
            }

            if (TalviTro.GameSystem.CurrentInputSystem.HasABeenPressedOnAnyController())
            {
                Close();
                TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
            }
            // The controller that pressed X becomes the active one, so the sign-in checks and the
            // marketplace use that player.
            if (TalviTro.GameSystem.CurrentInputSystem.HasXBeenPressedOnAnyController())
            {
                MainGame.ActiveController = TalviTro.GameSystem.CurrentInputSystem.LastControllerPressed;
                TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                SignedInGamer Gamer = Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[MainGame.ActiveController];
                if (Gamer == null)
                {
                    MessageBoxWindow.Open(MainGame.ActiveController, "Unlock Game", "You need to be signed into Xbox LIVE to Unlock games.", "", "Cancel");
                    return;
                }
                else
                {
                    if (Gamer.IsGuest)
                    {
                        MessageBoxWindow.Open(MainGame.ActiveController, "Unlock Game", LocalizedStrings.Message_NoPermissionToBuy, "", "Cancel");
                        return;
                    }
                    else
                    {
                        if (!Gamer.Privileges.AllowPurchaseContent)
                        {
                            MessageBoxWindow.Open(MainGame.ActiveController, "Unlock Game", LocalizedStrings.Message_NoPermissionToBuy, "", "Cancel");
                            return;
                        }
                        else
                        {
                            // If showing the marketplace throws, the no-permission message is
                            // shown instead and the screen stays open.
                            try
                            {
                                Guide.ShowMarketplace(MainGame.ActiveController);
                                Close();
                            }
                            catch { MessageBoxWindow.Open(MainGame.ActiveController, "Unlock Game", LocalizedStrings.Message_NoPermissionToBuy, "", "Cancel"); }
                        }
                    }
                }
            }
        }
    }
}
