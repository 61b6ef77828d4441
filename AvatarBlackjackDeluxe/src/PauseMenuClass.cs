/*
 * Drives the in-game pause menu and the sub-windows reached from it. Build recreates the menu,
 * leaving out Customize Room for a network client that is not host and adding Unlock Game in trial
 * mode, and records in OptionData the action code of each row so a selection is dispatched by code
 * rather than position; it then sizes, centers and registers the window in slot 15. Open rebuilds
 * and selects the last row, Resume Game. Update, called each frame with elapsed seconds, forwards
 * control to whichever sub-window or message box is open and otherwise handles Back, A/Start and
 * up/down navigation; owners read MenuItemSelected, which becomes 7 once the player confirms
 * leaving the table.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class PauseMenuClass
    {
        LANVANIAFrameWindow MainWindow;

        public bool IsOpen = false;

        LANVANIAMenu MainMenu;
        /// <summary>
        /// Stays -1 until the leave-table box is confirmed, when Update sets it to 7; Open and the
        /// constructor reset it.
        /// </summary>
        public int MenuItemSelected = -1;
        int SelectedItem;
        int SelectionTimer;
        int NumberOfMenuItems;
        /// <summary>
        /// Action code per visible row: 0 Instructions, 3 Controller, 1 Customize Room, 2 My
        /// Awards, 4 Tell a Friend, 5 Unlock Game, 7 Exit to Title, 8 Resume Game; at most eight
        /// rows are filled, within the ten slots.
        /// </summary>
        int[] OptionData = new int [10];

        PlayerIndex ActiveController;

        MessageBox ResetMessageBox = new MessageBox(Windows.ResetMessageBox);
        MessageBox LeaveTableMessageBox = new MessageBox(Windows.LeaveMessageBox);

        public PauseMenuClass()
        {
            IsOpen = false;
            MainWindow = new LANVANIAFrameWindow();
            Build();
            MenuItemSelected = -1;
        }

        private void Build()
        {
            // Row count as LANVANIAMenu needs it: trial adds Unlock Game, and a non-host client loses
            // Customize Room.
            int length = 7;
            // E.g. trial mode offline gives 7 + 1 = 8 rows, and a non-host client outside trial
            // gives 7 - 1 = 6, matching the items added below.
            if (Guide.IsTrialMode == true)
                length += 1;
            if ((MainGame.networkSession != null) && (MainGame.networkSession.IsHost == false))
                length -= 1;
            MainMenu = new LANVANIAMenu(420, 20, 7, length, 3, false);
            MainMenu.UseMarker("Windows\\Config\\Marker");
            MainMenu.SetMarkerOffset(0, 5);

            // Build creates a new menu each call and restarts numbering, so rows and OptionData
            // are rewritten from index 0.
            NumberOfMenuItems = 0;

            MainMenu.AddTextItem(NumberOfMenuItems, "Instructions", false);
            OptionData[NumberOfMenuItems] = 0;
            NumberOfMenuItems++;

            MainMenu.AddTextItem(NumberOfMenuItems, "Controller", false);
            OptionData[NumberOfMenuItems] = 3;
            NumberOfMenuItems++;

            if (MainGame.networkSession != null)
            {
                if (MainGame.networkSession.IsHost == true)
                {
                    MainMenu.AddTextItem(NumberOfMenuItems, "Customize Room", false);
                    OptionData[NumberOfMenuItems] = 1;
                    NumberOfMenuItems++;
                }
            }
            else
            {
                MainMenu.AddTextItem(NumberOfMenuItems, "Customize Room", false);
                OptionData[NumberOfMenuItems] = 1;
                NumberOfMenuItems++;
            }

            MainMenu.AddTextItem(NumberOfMenuItems, "My Awards", false);
            OptionData[NumberOfMenuItems] = 2;
            NumberOfMenuItems++;

            MainMenu.AddTextItem(NumberOfMenuItems, "Tell a Friend", false);
            OptionData[NumberOfMenuItems] = 4;
            NumberOfMenuItems++;

            if (Guide.IsTrialMode == true)
            {
                MainMenu.AddTextItem(NumberOfMenuItems, "Unlock Game", false);
                OptionData[NumberOfMenuItems] = 5;
                NumberOfMenuItems++;
            }

            MainMenu.AddTextItem(NumberOfMenuItems, "Exit to Title", false);
            OptionData[NumberOfMenuItems] = 7;
            NumberOfMenuItems++;

            // Resume Game is always the last row added, which Open relies on when it selects
            // NumberOfMenuItems - 1.
            MainMenu.AddTextItem(NumberOfMenuItems, "Resume Game", false);
            OptionData[NumberOfMenuItems] = 8;
            NumberOfMenuItems++;

            MainMenu.HighlightColor = new Color(117, 117, 3);
            MainMenu.HighlightColor2 = new Color(235, 235, 7);
            MainMenu.StrobeSelected = true;
            MainMenu.StrobeAmount = 4;
            MainMenu.DisabledColor = new Color(74, 74, 74);

            int width = 40 + (int)MainMenu.SizeBox.X;
            int height = 40 + (int)MainMenu.SizeBox.Y;
            // The width is fixed at 1280 whatever the menu measures, while height is the menu
            // height plus 40; both are centered, e.g. a 1280x720 screen with a 400-high window
            // gives X 0 and Y 160.
            width = 1280; 

            int X = (TalviTro.GameSystem.WindowInfo.ScreenWidth - width) / 2;
            int Y = (TalviTro.GameSystem.WindowInfo.ScreenHeight - height) / 2;
            MainWindow.CreateNoTitle(X, Y, width, height, "Windows\\PurpleGrid");

            MainWindow.DimBefore = true;

            MainWindow.SetChild(1, MainMenu);
            TalviTro.GameSystem.CurrentBobSystem.SetWindow(15, MainWindow);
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
            // Rebuilding on each Open picks up changes in trial mode or host status since the menu
            // was last shown.
            Build();
            SelectedItem = NumberOfMenuItems - 1;
            MainMenu.SetItemSelected(SelectedItem);
            MenuItemSelected = -1;
            SelectionTimer = 0;
            MainGame.GameSystem.InputSystem.ResetControllers();
        }

        public void Update(float SecondsPassed)
        {
            // Whichever controller pressed a button most recently drives the menu this frame.
            ActiveController = MainGame.GameSystem.InputSystem.LastControllerPressed;

            // If something else hid the window, IsOpen is brought back in line and nothing else
            // runs.
            if (MainWindow.Visible == false)
            {
                Close();
                return;
            }

            if (Guide.IsVisible)
                return;

            // Only the first open item in this chain receives Update, and the menu ignores its own
            // input while any of them is open.
            if (ResetMessageBox.IsOpen == true)
            {
                ResetMessageBox.Update();
                return;
            }

            if (GamePlay.ControllerWindow.IsOpen == true)
            {
                GamePlay.ControllerWindow.Update();
                return;
            }

            if (LeaveTableMessageBox.IsOpen == true)
            {
                LeaveTableMessageBox.Update();
                // A box that closed without being canceled means Yes: the menu flags 7 for the
                // owner, closes and saves all player data.
                if ((LeaveTableMessageBox.IsOpen == false) && (LeaveTableMessageBox.Canceled == false))
                {
                    MenuItemSelected = 7;
                    Close();
                    GamePlay.SaveAllPlayerData();
                }
                return;
            }

            if (GamePlay.Instructions.IsOpen == true)
            {
                GamePlay.Instructions.Update();
                return;
            }

            if (GamePlay.CustomizeWindow.IsOpen == true)
            {
                GamePlay.CustomizeWindow.Update(SecondsPassed);
                return;
            }

            if (GamePlay.AwardsWindow.IsOpen == true)
            {
                GamePlay.AwardsWindow.Update(SecondsPassed);
                return;
            }

            if (GamePlay.TellAFriend.IsOpen == true)
            {
                GamePlay.TellAFriend.Update();
                return;
            }

            if (GamePlay.BuyMeScreen.IsOpen == true)
            {
                GamePlay.BuyMeScreen.Update(SecondsPassed);
                // Once the purchase screen closes and the game is no longer a trial, the menu is
                // rebuilt so the Unlock Game row disappears; Open calls Build again as well.
                if ((GamePlay.BuyMeScreen.IsOpen == false) && (Guide.IsTrialMode == false))
                {
                    Build();
                    Open();
                }

                return;
            }

            // Update carries on after this Close, so A/Start and navigation are still read in the
            // same call.
            if ((TalviTro.GameSystem.CurrentInputSystem.BackPressed(ActiveController)) || (TalviTro.GameSystem.CurrentInputSystem.BPressed(ActiveController)))
            {
                Close();
                TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
            }

            if ((TalviTro.GameSystem.CurrentInputSystem.APressed(ActiveController)) || (TalviTro.GameSystem.CurrentInputSystem.StartPressed(ActiveController)))
            {
                TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                // Dispatch goes by OptionData code, since the row holding a given action shifts
                // with trial and host state.
                if (OptionData[SelectedItem] == 0)
                {
                    GamePlay.Instructions.Open();
                    return;
                }
                if (OptionData[SelectedItem] == 3)
                {
                    GamePlay.ControllerWindow.Open();
                    return;
                }
                if (OptionData[SelectedItem] == 1)
                {
                    // The window receives the active controller's SaveData by ref, so its changes
                    // go straight into MainGame.ControllerData.
                    GamePlay.CustomizeWindow.Open(ActiveController, ref MainGame.ControllerData[(int)ActiveController].SaveData);
                    return;
                }
                if (OptionData[SelectedItem] == 2)
                {
                    GamePlay.AwardsWindow.Open(ActiveController, ref MainGame.ControllerData[(int)ActiveController].SaveData);
                    return;
                }
                if (OptionData[SelectedItem] == 4)
                {
                    GamePlay.TellAFriend.Open(ActiveController);
                    return;
                }
                if (OptionData[SelectedItem] == 5)
                {
                    GamePlay.BuyMeScreen.Open();
                    return;
                }
                if (OptionData[SelectedItem] == 6)
                {
                    ResetMessageBox.Open("Reset +/-", "Are you sure you want to reset the +/-?", "Yes", "No");
                    return;
                }
                if (OptionData[SelectedItem] == 7)
                {
                    LeaveTableMessageBox.Open("Exit to Title", "Are you sure you want to leave the table and return to the title screen?", "Yes", "No");
                    return;
                }
                if (OptionData[SelectedItem] == 8)
                {
                    Close();
                    return;
                }
            }

            // Movement sets SelectionTimer to 15, so a held direction repeats every 15 updates;
            // the timer is floored at 0.
            SelectionTimer--;

            if (SelectionTimer < 0)
                SelectionTimer = 0;

            //If timer is 0, process user input
            if (SelectionTimer == 0)
            {
                // Any stick reading below zero counts as down; on the last row the index is
                // clamped back but the blip still plays.
                if (TalviTro.GameSystem.CurrentInputSystem.IsDPadDownPressed(ActiveController) || (TalviTro.GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) < 0f))
                {
                    if (SelectedItem < NumberOfMenuItems)
                    {
                        SelectedItem = SelectedItem + 1;
                        if (SelectedItem > (NumberOfMenuItems - 1))
                            SelectedItem = (NumberOfMenuItems - 1);
                        TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 15;
                }

                if (TalviTro.GameSystem.CurrentInputSystem.IsDPadUpPressed(ActiveController) || (TalviTro.GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) > 0f))
                {
                    // On the first row nothing moves and no blip plays, but the timer is still
                    // set.
                    if (SelectedItem > 0)
                    {
                        SelectedItem = SelectedItem - 1;
                        if (SelectedItem < 0)
                            SelectedItem = 0;
                        TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 15;

                }
                // The highlight is refreshed in every call where the timer has run out, whether or
                // not the selection moved.
                MainMenu.SetItemSelected(SelectedItem);
            }
        }

    }
}
