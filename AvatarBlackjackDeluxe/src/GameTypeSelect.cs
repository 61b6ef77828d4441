/*
 * Runs the game-type menu (play offline, play online, or return to title) and reports the choice
 * through MenuItemSelected. MenuItemSelected stays -1 while undecided and becomes -2 for back, 2
 * for offline, or 0 once the online path has finished. Update is polled each frame and gives
 * control to one layer at a time: first the trial message box, then the multiplayer menu, then the
 * shared GamePlay.SelectPlayers screen, and only then this menu's own input. Picking offline or
 * online hides this window and opens SelectPlayers. Online then chains into MultiplayerSelectMenu,
 * and a pending invite can also close the menu with result 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using TalviTro;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Avatar_Blackjack_Deluxe
{
    public class GameTypeSelect
    {
        private LANVANIAFrameWindow MainWindow;
        public bool IsOpen;
        private LANVANIAMenu MainMenu;

        /// <summary>
        /// Second stage of the online path, opened from Update after SelectPlayers closes without
        /// cancelling; a non-cancelled close of this menu ends the game-type menu with result 0.
        /// </summary>
        MultiplayerSelectMenu MultiplayerMenu = new MultiplayerSelectMenu();

        /// <summary>
        /// Result for the caller: -1 undecided, -2 back to title, 0 online ready, 2 offline. The
        /// positive value comes from OptionData.
        /// </summary>
        public int MenuItemSelected;

        /// <summary>
        /// Index of the highlighted row, also used to index OptionData, so it must stay within
        /// 0..NumberOfMenuItems-1.
        /// </summary>
        private int SelectedItem;
        /// <summary>
        /// Updates left before the d-pad or stick may move the highlight again; 0 means movement is
        /// accepted.
        /// </summary>
        private int SelectionTimer;

        int NumberOfMenuItems;
        /// <summary>
        /// Action code per menu row, indexed like the menu items: 2 offline, 0 online, 3 back.
        /// Update branches on these codes rather than on row positions.
        /// </summary>
        int[] OptionData = new int[10];

        public PlayerIndex ActiveController;

        /// <summary>
        /// When set, the next Update closes the menu with result 0 before any other check runs;
        /// Open clears it.
        /// </summary>
        bool ForceClose;


        MaxPlayersMenu NumberOfPlayersMenu;

        MessageBox TrialMessageBox;

        public GameTypeSelect()
        {
            IsOpen = false;

            MainWindow = new LANVANIAFrameWindow();
            MainMenu = new LANVANIAMenu(320, 20, 7, 3, 3, false);
            MainMenu.UseMarker("Windows\\Config\\Marker");
            MainMenu.SetMarkerOffset(0, 5);

            NumberOfMenuItems = 0;

            // Each row is added at the current count, its action code is stored at the same index,
            // and then the count is advanced, so row index and OptionData index always match.
            MainMenu.AddTextItem(NumberOfMenuItems, "Play Offline", false);
            OptionData[NumberOfMenuItems] = 2;
            NumberOfMenuItems += 1;

            MainMenu.AddTextItem(NumberOfMenuItems, "Play Online", false);
            OptionData[NumberOfMenuItems] = 0;
            NumberOfMenuItems += 1;


            MainMenu.AddTextItem(NumberOfMenuItems, "Back to Title Screen", false);
            OptionData[NumberOfMenuItems] = 3;
            NumberOfMenuItems += 1;

            MainMenu.HighlightColor = new Color(117, 117, 3);
            MainMenu.HighlightColor2 = new Color(235, 235, 7);
            MainMenu.StrobeSelected = true;
            MainMenu.StrobeAmount = 4.0f;
            MainMenu.DisabledColor = new Color(74, 74, 74);

            int ContinueWidth = 40 + (int)MainMenu.SizeBox.X;
            int ContinueHeight = 40 + (int)MainMenu.SizeBox.Y;


            // Width is fixed at 1280 in place of the menu-derived value, while height keeps the
            // menu box plus 40. On a 1280-wide screen the window's left edge comes out at 0.
            ContinueWidth = 1280;

            int ContinueLeft = (GameSystem.WindowInfo.ScreenWidth - ContinueWidth) / 2;
            int ContinueTop = (GameSystem.WindowInfo.ScreenHeight - ContinueHeight) / 2;
            MainWindow.CreateNoTitle(ContinueLeft, ContinueTop, ContinueWidth, ContinueHeight, "Windows\\PurpleGrid");
            MainWindow.DimBefore = true;
            MainWindow.SetChild(1, MainMenu);


            // Registers the window in slot 3 of CurrentBobSystem. Open does this again, so the
            // slot holds this window each time the menu is shown.
            GameSystem.CurrentBobSystem.SetWindow(3, MainWindow);

            MenuItemSelected = -1;

            NumberOfPlayersMenu = new MaxPlayersMenu();

            TrialMessageBox = new MessageBox(44);
        }

        public void Close()
        {
            IsOpen = false;
            MainWindow.SetVisible(false);

            // Runs on every exit path, so controller state is reset whenever the menu hands
            // control back to its caller.
            GameSystem.CurrentInputSystem.ResetControllers();
        }

        /// <summary>
        /// Prepares the menu for the given controller. Only that pad is read afterwards, the
        /// highlight returns to the first row, and the result goes back to -1.
        /// </summary>
        public void Open(PlayerIndex pi)
        {
            ForceClose = false;

            GameSystem.CurrentBobSystem.SetWindow(3, MainWindow);
            IsOpen = true;
            MainWindow.SetVisible(true);
            SelectedItem = 0;
            MainMenu.SetItemSelected(SelectedItem);

            MenuItemSelected = -1;

            ActiveController = pi;

            SelectionTimer = 0;

            // Presence is set only outside trial mode and only when a gamer is signed in on that
            // controller; SignedInGamers yields null for an empty slot.
            if (Guide.IsTrialMode == false)
            {
                SignedInGamer CurrentGamer;
                CurrentGamer = Gamer.SignedInGamers[pi];
                if (CurrentGamer != null)
                {
                    CurrentGamer.Presence.PresenceMode = (GamerPresenceMode)46;
                }
            }


            GameSystem.CurrentInputSystem.ResetControllers();
        }

        public void Update(float SecondsPassed)
        {
            // While the system Guide is shown nothing is updated, so no input is consumed
            // underneath it.
            if (Guide.IsVisible == true)
            {
                return;
            }

            if (ForceClose == true)
            {
                MenuItemSelected = 0;
                this.Close();
                return;
            }

            // The trial message box is modal: while it is open it gets the update and this menu
            // ignores input.
            if (TrialMessageBox.IsOpen == true)
            {
                TrialMessageBox.Update();
                return;
            }

            if (MultiplayerMenu.IsOpen == true)
            {
                MultiplayerMenu.Update(SecondsPassed);
                // On the frame the multiplayer menu closes, this window reappears. Only a
                // non-cancelled close finishes with result 0; a cancel returns the player to this
                // menu.
                if (MultiplayerMenu.IsOpen == false)
                {
                    MainWindow.SetVisible(true);

                    if (MultiplayerMenu.Cancelled == false)
                    {
                        MenuItemSelected = 0;
                        this.Close();
                    }

                }
                return;
            }

            if (GamePlay.SelectPlayers.IsOpen == true)
            {
                GamePlay.SelectPlayers.Update(SecondsPassed);
                // SelectPlayers serves both paths, so the current row's code decides what its
                // closing means. For offline, the result becomes that code (2) and the menu
                // closes; for online, the multiplayer menu opens next. A cancel in either case
                // just shows this window again.
                if (GamePlay.SelectPlayers.IsOpen == false && OptionData[SelectedItem] != 0)
                {
                    MainWindow.SetVisible(true);
                    if (GamePlay.SelectPlayers.Canceled == false)
                    {
                        MenuItemSelected = OptionData[SelectedItem];
                        this.Close();
                    }
                }
                else if (GamePlay.SelectPlayers.IsOpen == false && OptionData[SelectedItem] == 0)
                {
                    MainWindow.SetVisible(true);
                    if (GamePlay.SelectPlayers.Canceled == false)
                    {
                       MultiplayerMenu.Open(ActiveController);
                    }
                }
                return;
            }

            // An invite is handled once: the flag is cleared before trying to join, and
            // JoinInvited is asked for one local gamer. Any exception leaves the session null, so
            // the menu simply stays open.
            if (MainGame.InviteRequested == true)
            {
                MainGame.InviteRequested = false;
                try
                {
                    MainGame.networkSession = NetworkSession.JoinInvited(1);
                }
                catch
                {
                    MainGame.networkSession = null;
                }


                if (MainGame.networkSession != null)
                {
                    MenuItemSelected = 0;
                    this.Close();
                }
            }

            // Back or B leaves with -2, the same result as the Back to Title Screen row.
            if ((GameSystem.CurrentInputSystem.BackPressed(ActiveController)) || (GameSystem.CurrentInputSystem.BPressed(ActiveController)))
            {
                MenuItemSelected = -2;
                this.Close();
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                return;
            }

            if ((GameSystem.CurrentInputSystem.APressed(ActiveController)) || (GameSystem.CurrentInputSystem.StartPressed(ActiveController)))
            {
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);


                // Code 3 closes with -2 and plays no extra sound beyond the click above.
                if (OptionData[SelectedItem] == 3)
                {
                    this.Close();
                    MenuItemSelected = -2;
                    return;
                }

                if (OptionData[SelectedItem] == 2)
                {
                    MainWindow.SetVisible(false);
                    GamePlay.SelectPlayers.Open(false, true);
                    return;
                }

                if (OptionData[SelectedItem] == 0)
                {
                    // In trial mode the online path stops at a message box, which Update then
                    // keeps modal until it closes.
                    if (Guide.IsTrialMode == true)
                    {
                        TrialMessageBox.Open("Play Online", "Online play is not available in the trial.", "", "Cancel");
                        return;
                    }

                    MainWindow.SetVisible(false);
                    GamePlay.SelectPlayers.Open(true,false);
                    
                    return;
                }




            }

            //Move up and down buttons
            SelectionTimer -= 1;
            // The timer is decremented each update and held at 0. A move sets it to 15, so holding
            // the stick repeats the move once every 15 updates.
            if (SelectionTimer < 0)
            {
                SelectionTimer = 0;
            }

            if (SelectionTimer == 0)
            {
                if ((GameSystem.CurrentInputSystem.IsDPadDownPressed(ActiveController)) || (GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) < 0))
                {
                    // Moving down past the last row is clamped back to it. For example, with 3
                    // rows, row 2 becomes 3 and is set back to 2, and Blip still plays. The loop
                    // then steps over disabled rows.
                    if (SelectedItem < NumberOfMenuItems)
                    {
                        SelectedItem += 1;
                        if (SelectedItem > NumberOfMenuItems - 1)
                        {
                            SelectedItem = NumberOfMenuItems - 1;
                        }
                        while (MainMenu.Items[SelectedItem].Disabled == true)
                        {
                            SelectedItem += 1;
                        }
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 15;
                }
                if ((GameSystem.CurrentInputSystem.IsDPadUpPressed(ActiveController)) || (GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) > 0))
                {
                    // Up moves only when not already on row 0, then steps further up over disabled
                    // rows.
                    if (SelectedItem > 0)
                    {
                        SelectedItem -= 1;
                        if (SelectedItem < 0)
                        {
                            SelectedItem = 0;
                        }
                        while (MainMenu.Items[SelectedItem].Disabled == true)
                        {
                            SelectedItem -= 1;
                        }
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 15;
                }

                // Pushes SelectedItem to the menu on every update where movement is allowed, so
                // the highlight matches the index.
                MainMenu.SetItemSelected(SelectedItem);


            }
        }
    }
}
