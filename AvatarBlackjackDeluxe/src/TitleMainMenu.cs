/*
 * Runs the title screen's main menu: a three-by-three grid of image buttons, each mapped to an
 * option code, with a marker drawn beside the highlighted cell. Build creates the images and
 * registers the frame as window 1, and Open must follow it to show the window and reset the
 * selection. Update is meant to be called every frame; it handles game invites, finishes a pending
 * storage request, hands input to whichever sub-window is open, and otherwise reads A/Start and
 * D-pad or stick movement. The chosen option code is left in MenuItemSelected, which is -1 while
 * nothing is chosen, and trial mode decides which cells can be reached.
 */
using TalviTro;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Avatar_Blackjack_Deluxe
{
    public class TitleMainMenu
    {
        //Main window.
        LANVANIAFrameWindow MainWindow;

        //Each menu item has one of the following for its Option
        //so a simple case statement determines what to do when selected.
        int[] OptionData = new int[10]; 

        //Is window open?
        public bool IsOpen;

        //Multiplayer select menu.
        MultiplayerSelectMenu MultiplayerMenu = new MultiplayerSelectMenu();
        GameTypeSelect GameTypeSelectMenu = new GameTypeSelect();
        public MessageBox MessageBoxWindow;

        //Images to display
        LANVANIAPictureWindow[] MenuImage = new LANVANIAPictureWindow[9];

        //Marker that shows current selection.
        LANVANIAPictureWindow MarkerImage = new LANVANIAPictureWindow();
        /// <summary>
        /// Recreated on every Open; shows the trial and sign-in notices for the Awards cell.
        /// </summary>
        public MessageBox AdwardsMessageWindow;

        //Selection.
        public int MenuItemSelected;
        /// <summary>
        /// Grid index of the highlighted cell, row times 3 plus column, so 0-2 is the top row and
        /// 6-8 the bottom; OptionData turns it into the option code that Update acts on.
        /// </summary>
        int SelectedItem;
        /// <summary>
        /// Counts down by one per Update; while above zero the analog sticks are ignored, so one
        /// push does not race across the grid.
        /// </summary>
        int SelectionTimer;
        /// <summary>
        /// Set to 9 by Build; caps the right and down moves.
        /// </summary>
        int NumberOfMenuItems;
        /// <summary>
        /// Set while the storage selection window is open for the Awards cell, so a later Update
        /// can finish the choice once that window closes.
        /// </summary>
        bool GettingPlayerStorage;

        //Marker.
        int MarkerX;

        //Builds window.
        public void Build()
        {
            IsOpen = false;

            //Background.
            MainWindow = new LANVANIAFrameWindow();
            // Left edge of a 920-pixel-wide layout centered on 1280, giving 180, so the marker
            // starts at x 134. This position is provisional: UpdateSelection moves the marker on
            // every Open and Update.
            int LeftX = (1280 - 920) / 2;
            MarkerImage = new LANVANIAPictureWindow();
            // On the first Build NumberOfMenuItems is still 0, so y is 5; on a rebuild it is 9,
            // giving 554.
            MarkerImage.SetUp(LeftX - 10 - 36, 5 + NumberOfMenuItems * 61, "Title Screen\\Menu\\Marker");
            MainWindow.SetChild(2, MarkerImage);

            // Reset before the items are added; each block below stores the code, places the image
            // at its cell, registers it as child 10 plus the index, then advances the count.
            NumberOfMenuItems = 0;
            for (int i = 0; i < 9; i++)
            {
                MenuImage[i] = new LANVANIAPictureWindow();

            }
            //Display menu items.
            OptionData[NumberOfMenuItems] = 0;
            // Row one at y 355 holds PlayGame, Instructions and Controller with codes 0, 1 and 2
            // in columns x 173, 564 and 920; rows two and three follow 70 pixels lower each.
            MenuImage[NumberOfMenuItems].SetUp(173, 355, "Title Screen\\MenuUnselected\\PlayGame", "Title Screen\\MenuSelected\\PlayGame");
            MainWindow.SetChild(10 + NumberOfMenuItems, MenuImage[NumberOfMenuItems]);
            NumberOfMenuItems++;
            OptionData[NumberOfMenuItems] = 1;
            MenuImage[NumberOfMenuItems].SetUp(564, 355, "Title Screen\\MenuUnselected\\Instructions", "Title Screen\\MenuSelected\\Instructions");
            MainWindow.SetChild(10 + NumberOfMenuItems, MenuImage[NumberOfMenuItems]);
            NumberOfMenuItems++;
            OptionData[NumberOfMenuItems] = 2;
            MenuImage[NumberOfMenuItems].SetUp(920, 355, "Title Screen\\MenuUnselected\\Controller", "Title Screen\\MenuSelected\\Controller");
            MainWindow.SetChild(10 + NumberOfMenuItems, MenuImage[NumberOfMenuItems]);
            NumberOfMenuItems++;
            OptionData[NumberOfMenuItems] = 3;
            MenuImage[NumberOfMenuItems].SetUp(173, 425, "Title Screen\\MenuUnselected\\TellFriend", "Title Screen\\MenuSelected\\TellFriend");
            MainWindow.SetChild(10 + NumberOfMenuItems, MenuImage[NumberOfMenuItems]);
            NumberOfMenuItems++;
            OptionData[NumberOfMenuItems] = 4;
            MenuImage[NumberOfMenuItems].SetUp(564, 425, "Title Screen\\MenuUnselected\\Awards", "Title Screen\\MenuSelected\\Awards");
            MainWindow.SetChild(10 + NumberOfMenuItems, MenuImage[NumberOfMenuItems]);
            NumberOfMenuItems++;
            // Index 5 carries code 8, the same code as index 8, so both Exit cells lead to the
            // same exit handling in Update.
            OptionData[NumberOfMenuItems] = 8;
            MenuImage[NumberOfMenuItems].SetUp(920, 425, "Title Screen\\MenuUnselected\\Exit", "Title Screen\\MenuSelected\\Exit");
            MainWindow.SetChild(10 + NumberOfMenuItems, MenuImage[NumberOfMenuItems]);
            NumberOfMenuItems++;
            // Indexes 6 and 7 both use the Unlocks art but carry codes 6 and 7; UpdateSelection
            // always hides 6 and shows 7 only in trial mode, where code 7 opens the purchase
            // screen.
            OptionData[NumberOfMenuItems] = 6;
            MenuImage[NumberOfMenuItems].SetUp(173, 495, "Title Screen\\MenuUnselected\\Unlocks", "Title Screen\\MenuSelected\\Unlocks");
            MainWindow.SetChild(10 + NumberOfMenuItems, MenuImage[NumberOfMenuItems]);
            NumberOfMenuItems++;
            OptionData[NumberOfMenuItems] = 7;
            MenuImage[NumberOfMenuItems].SetUp(564, 495, "Title Screen\\MenuUnselected\\Unlocks", "Title Screen\\MenuSelected\\Unlocks");
            MainWindow.SetChild(10 + NumberOfMenuItems, MenuImage[NumberOfMenuItems]);
            NumberOfMenuItems++;
            OptionData[NumberOfMenuItems] = 8;
            MenuImage[NumberOfMenuItems].SetUp(920, 495, "Title Screen\\MenuUnselected\\Exit", "Title Screen\\MenuSelected\\Exit");
            MainWindow.SetChild(10 + NumberOfMenuItems, MenuImage[NumberOfMenuItems]);
            // After this block NumberOfMenuItems is 9.
            NumberOfMenuItems++;

            MainWindow.DimBefore = false;
            // A rebuild registers the fresh frame under the same window number 1.
            GameSystem.CurrentBobSystem.SetWindow(1, MainWindow);
            // -1 means no choice has been made yet; Update replaces it with an option code.
            MenuItemSelected = -1;
        }

        public TitleMainMenu()
        {
            // Only builds the grid; the menu stays marked closed until Open is called.
            Build();
        }

        //Window operations.
        public void Close()
        {
            //Window is closed.
            IsOpen = false;
            MainWindow.SetVisible(false);
            GameSystem.CurrentInputSystem.ResetControllers();
        }
        public void Open()
        {
            GettingPlayerStorage = false;
            // A new message box is created on every Open.
            AdwardsMessageWindow = new MessageBox(Windows.AwardsMessageBox);

            //Window is open.
            IsOpen = true;
            MainWindow.SetVisible(true);
            SelectedItem = 0;
            MenuItemSelected = -1;
            SelectionTimer = 0;
            // Closing the game type menu here stops Update from forwarding input to it as soon as
            // the title menu reopens.
            GameTypeSelectMenu.Close();
            // Applies highlight and marker at once, so the first frame already shows cell 0
            // selected.
            UpdateSelection();
        }
        private void UpdateSelection()
        {
            //Selection behaviour.

            //Unlock tables button for purchase.
            MenuImage[6].Visible = false;

            // Index 8 is always hidden as well, leaving at most seven visible cells.
            MenuImage[8].Visible = false;

            // In the full version the purchase cell 7 is hidden too, and a selection left on it
            // moves to Awards at index 4, directly above.
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                MenuImage[7].Visible = false;
                if (SelectedItem == 7)
                    SelectedItem = 4;
            }

            // Clears every highlight and then sets only the selected one, so exactly one cell
            // shows its selected image.
            for (int i = 0; i < 9; i++)
            {
                MenuImage[i].ShowSecondImage = false;
            }
            MenuImage[SelectedItem].ShowSecondImage = true;
            // Column is SelectedItem mod 3 and row is SelectedItem divided by 3; for SelectedItem
            // 7 that gives column 1 at x 564 and row 2, so the marker goes to (519, 495), 45
            // pixels left of the item.
            MarkerX = 173;
            if (SelectedItem % 3 == 1)
                MarkerX = 564;
            if (SelectedItem % 3 == 2)
                MarkerX = 920;

            MarkerImage.SetPosition(MarkerX - 45, 355 + (SelectedItem / 3) * 70);
        }

        public void Update(float SecondsPassed)
        {
            // While the system guide overlay is showing, the menu ignores all input.
            if (Guide.IsVisible)
                return;

            // JoinInvited throwing leaves the session null through the catch, so only a successful
            // join takes the first local gamer's controller as active and sets the Play code 0.
            // The menu is not closed here and the rest of Update still runs.
            if (MainGame.InviteRequested)
            {
                MainGame.InviteRequested = false;

                try
                {
                     MainGame.networkSession = Microsoft.Xna.Framework.Net.NetworkSession.JoinInvited(1);
                }
                catch
                {
                     MainGame.networkSession = null;
                }

                if (MainGame.networkSession != null)
                {
                     MainGame.ActiveController = MainGame.networkSession.LocalGamers[0].SignedInGamer.PlayerIndex;
                     MenuItemSelected = 0;
                }
            }


            // Finishes the storage request started by the Awards cell: once the selection window
            // has closed, its storage is stored for the controller it served and the option code
            // is recorded; index 4 then opens the awards window with that controller's save data,
            // and any other index closes the menu.
            if (GettingPlayerStorage && !GamePlay.PlayerStorageSelection.IsOpen)
            {
                MainGame.ControllerData[(int)GamePlay.PlayerStorageSelection.GameController].Storage = GamePlay.PlayerStorageSelection.Storage;

                MenuItemSelected = OptionData[SelectedItem];
                GettingPlayerStorage = false;
                if (SelectedItem == 4)
                    GamePlay.AwardsWindow.Open(MainGame.ActiveController, ref 
                        MainGame.ControllerData[(int)MainGame.ActiveController].SaveData);
                else
                    Close();
                return;
            }


            // Each open sub-window gets this frame's update and the menu returns, so only the
            // first open one in this order sees input and the grid stays frozen underneath.
            if (GamePlay.AwardsWindow.IsOpen)
            {
                GamePlay.AwardsWindow.Update(SecondsPassed);
                return;
            }

            if (AdwardsMessageWindow.IsOpen)
            {
                AdwardsMessageWindow.Update();
                return;
            }

            // When the purchase screen closes: if Exit (code 8) opened it and the game is still a
            // trial, the menu closes with 8 kept; otherwise the choice is cleared, and if the game
            // is now the full version the grid is rebuilt and reopened so the purchase cell
            // disappears.
            if (GamePlay.BuyMeScreen.IsOpen)
            {
                GamePlay.BuyMeScreen.Update(SecondsPassed);
                if (GamePlay.BuyMeScreen.IsOpen == false)
                {
                    if (MenuItemSelected == 8 && Guide.IsTrialMode )
                    {
                        Close();
                        return;
                    }
                    MenuItemSelected = -1;
                    if (!Guide.IsTrialMode)
                    {
                        Build();
                        Open();
                    }
                }
                return;
            }

            if (GamePlay.Instructions.IsOpen)
            {
                GamePlay.Instructions.Update();
                return;
            }

            if (GamePlay.ControllerWindow.IsOpen)
            {
                GamePlay.ControllerWindow.Update();
                return;
            }

            if (GamePlay.TellAFriend.IsOpen)
            {
                GamePlay.TellAFriend.Update();
                return;
            }

            // Results 0 and 2 from the game type menu both leave with the Play code 0; any other
            // result returns to the grid.
            if (GameTypeSelectMenu.IsOpen)
            {
                GameTypeSelectMenu.Update(SecondsPassed);
                if (GameTypeSelectMenu.IsOpen == false)
                {
                    if (GameTypeSelectMenu.MenuItemSelected == 0)
                    {
                        MenuItemSelected = 0;
                        Close();
                    }
                    else if (GameTypeSelectMenu.MenuItemSelected == 2)
                    {
                        MenuItemSelected = 0;
                        Close();
                    }
                }
                return;
            }


            // The multiplayer menu's OK (0) passes on the highlighted cell's code, its Exit (2)
            // passes the Play code 0.
            if (MultiplayerMenu.IsOpen)
            {
                MultiplayerMenu.Update(SecondsPassed);
                if (MultiplayerMenu.IsOpen == false)
                {
                    if (MultiplayerMenu.MenuItemSelected == 0)
                    {
                        //Hit OK.
                        MenuItemSelected = OptionData[SelectedItem];
                        Close();
                    }
                    else if (MultiplayerMenu.MenuItemSelected == 2)
                    {
                        //Hit Exit.
                        MenuItemSelected = 0;
                        Close();
                    }
                }
                return;
            }

            //Controls.
            if (GameSystem.CurrentInputSystem.HasABeenPressedOnAnyController() 
                ||
                GameSystem.CurrentInputSystem.HasStartBeenPressedOnAnyController())
            {
                // A or Start on any controller confirms the highlighted cell; the controller that
                // pressed it becomes the active one for the screen it opens.
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);//Button.Wav

                //Set active controller.
                MainGame.ActiveController = MainGame.GameSystem.InputSystem.LastControllerPressed;

                if (OptionData[SelectedItem] == 0) //Play
                {
                        MainGame.ActiveController = GameSystem.CurrentInputSystem.LastControllerPressed;
                        GameTypeSelectMenu.Open(GameSystem.CurrentInputSystem.LastControllerPressed);
                }
                else if (OptionData[SelectedItem] == 1) //Instructions
                {
                    GamePlay.Instructions.Open();
                }
                else if (OptionData[SelectedItem] == 2) //Options
                {
                    GamePlay.ControllerWindow.Open();
                }
                else if (OptionData[SelectedItem] == 3) //Recommend
                {
                    GamePlay.TellAFriend.Open(GameSystem.CurrentInputSystem.LastControllerPressed);
                }
                else if (OptionData[SelectedItem] == 4) //Awards:
                {
                    // Trial mode and a controller with no signed-in gamer each show a notice
                    // instead of awards.
                    if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    {
                        AdwardsMessageWindow.Open("Awards:", "Awards are only available in the full version of the game.", "", "Cancel");
                        return;
                    }

                    SignedInGamer gamer = Gamer.SignedInGamers[MainGame.ActiveController];
                    if (gamer == null)
                    {
                        AdwardsMessageWindow.Open("Awards:", "You must use a signed in controller to view awards.", "", "Cancel");
                        return;
                    }
                        // With storage already chosen the awards window opens only if save data
                        // exists, otherwise nothing happens; with no storage the storage selection
                        // opens and GettingPlayerStorage lets a later Update finish the job.
                        if (MainGame.ControllerData[(int)MainGame.ActiveController].Storage != null)
                        {
                            if (MainGame.ControllerData[(int)MainGame.ActiveController].SaveData != null)
                            {
                                GamePlay.AwardsWindow.Open(MainGame.ActiveController, ref 
                                    MainGame.ControllerData[(int)MainGame.ActiveController].SaveData);
                            }
                        }
                        else
                        {
                            //Get player storage.
                            GamePlay.PlayerStorageSelection.Open(MainGame.ActiveController, 0, gamer.Gamertag);
                            GettingPlayerStorage = true;
                        }
                }
                else if (OptionData[SelectedItem] == 5)
                {
                    MenuItemSelected = OptionData[SelectedItem];
                    Close();
                }
                else if (OptionData[SelectedItem] == 6)
                {
                    // Code 6 belongs to the always-hidden cell 6 and does nothing.
                    return;
                }
                else if (OptionData[SelectedItem] == 7)
                {
                    // Code 7 stays in MenuItemSelected while the purchase screen runs; the
                    // purchase-screen branch above clears it when the screen closes.
                    MenuItemSelected = OptionData[SelectedItem];
                    GamePlay.BuyMeScreen.Open();
                }
                else if (OptionData[SelectedItem] == 8)
                {
                    // Code 8 is kept so the purchase-screen branch can tell that Exit opened it; a
                    // trial shows the purchase screen first, the full version closes straight
                    // away.
                    MenuItemSelected = OptionData[SelectedItem];

                    if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    {
                        GamePlay.BuyMeScreen.Open();
                        return;
                    }
                    else
                    {
                        Close();
                    }
                }
                // Returning here skips movement and UpdateSelection for this frame.
                return;
            }

            //Update selection.
            SelectionTimer--;
            // The timer never goes below 0. D-pad presses are read whatever its value and set it
            // to 10, which blocks the sticks for the next ten updates.
            if (SelectionTimer < 0)
                SelectionTimer = 0;

            // Left steps back one index; landing on hidden cell 6 (coming from 7) skips on to 5.
            // The clamp at 0 never fires because of the check above.
            if (GameSystem.CurrentInputSystem.HasDPadLeftBeenPressedOnAnyController())
            {
                if (SelectedItem > 0)
                {
                    SelectedItem--;
                    if (SelectedItem < 0)
                        SelectedItem = 0;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    if (SelectedItem == 6)
                        SelectedItem = 5;
                }
                SelectionTimer = 10;
            }
            // Right steps forward unless on the last index. Hidden cells 6 and 8 fold onto 7, and
            // in the full version anything past 5 falls back to 5; so from 5 the selection stays
            // put in the full version, while in trial 5 goes to 7. The blip plays even when the
            // index ends where it began.
            if (GameSystem.CurrentInputSystem.HasDPadRightBeenPressedOnAnyController())
            {
                if (SelectedItem < NumberOfMenuItems - 1)
                {
                    SelectedItem++;
                    if (SelectedItem > NumberOfMenuItems)
                        SelectedItem = NumberOfMenuItems;
                    if(SelectedItem == 6 || SelectedItem == 8)
                        SelectedItem = 7;
                    if (SelectedItem > 5 && !Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    {
                        SelectedItem = 5;
                    }
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                }
                SelectionTimer = 10;
            }
            // Down adds 3 from the top two rows. Landing in the bottom row goes to 7 in trial or 4
            // in the full version; for example 3 becomes 6 and then 7 or 4, while 0 simply becomes
            // 3. The cap at NumberOfMenuItems is never reached, as the largest sum is 8.
            if (GameSystem.CurrentInputSystem.HasDPadDownBeenPressedOnAnyController())
            {
                if (SelectedItem < 6)
                {
                    SelectedItem += 3;
                    if (SelectedItem > NumberOfMenuItems)
                        SelectedItem = NumberOfMenuItems;

                    if (SelectedItem > 5)
                    {
                        //One of the first row items.
                        SelectedItem = 7;
                        if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                            SelectedItem = 4;
                    }

                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                }
                SelectionTimer = 10;
            }
            // Up subtracts 3 from rows two and three, for example 7 becomes 4; the top row does
            // not move.
            if (GameSystem.CurrentInputSystem.HasDPadUpBeenPressedOnAnyController())
            {
                if (SelectedItem > 2)
                {
                    SelectedItem -= 3;
                    if (SelectedItem < 0)
                        SelectedItem = 0;

                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                }
                SelectionTimer = 10;
            }

            //Controller.
            if (SelectionTimer == 0)
            {
                // Stick movement, only once the timer has run out. Each of the four controllers
                // that is connected is checked in turn and both axes are tested, so several
                // sticks, or a diagonal, can each move the selection in the same update; setting
                // the timer does not stop the loop.
                for (int controller = 0; controller < 4; controller++)
                {
                    PlayerIndex C = (PlayerIndex)controller;
                    if (MainGame.GameSystem.InputSystem.IsControllerConnected(C))
                    {
                        // Positive X moves right and negative X left, with the same folding rules
                        // as the D-pad.
                        if (GameSystem.CurrentInputSystem.GetLeftStickXPosition(C) > 0)
                        {
                            if (SelectedItem < NumberOfMenuItems - 1)
                            {
                                SelectedItem++;
                                if (SelectedItem > NumberOfMenuItems)
                                    SelectedItem = NumberOfMenuItems;
                                if(SelectedItem == 6 || SelectedItem == 8)
                                    SelectedItem = 7;
                                if (SelectedItem > 5 && !Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                                {
                                    SelectedItem = 5;
                                }
                                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                            }
                            SelectionTimer = 10;
                        }
                        if (GameSystem.CurrentInputSystem.GetLeftStickXPosition(C) < 0)
                        {
                            if (SelectedItem > 0)
                            {
                                SelectedItem--;
                                if (SelectedItem < 0)
                                    SelectedItem = 0;

                                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                                if (SelectedItem == 6)
                                    SelectedItem = 5;
                            }
                            SelectionTimer = 10;
                        }
                        // Negative Y is treated as down and positive Y as up, matching the D-pad
                        // rules.
                        if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(C) < 0)
                        {
                            if (SelectedItem < 6)
                            {
                                SelectedItem += 3;
                                if (SelectedItem > NumberOfMenuItems)
                                    SelectedItem = NumberOfMenuItems;
                                
                                if (SelectedItem > 5)
                                {
                                    //One of the first row items.
                                    SelectedItem = 7;
                                    if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                                        SelectedItem = 4;
                                }
                                
                                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                            }
                            SelectionTimer = 10;
                        }
                        if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(C) > 0)
                        {
                            if (SelectedItem > 2)
                            {
                                SelectedItem -= 3;
                                if (SelectedItem < 0)
                                    SelectedItem = 0;

                                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                            }
                            SelectionTimer = 10;
                        }
                    }
                }
            }

            // Run every frame that reaches here, this also moves a selection on cell 7 to 4 in the
            // full version and repositions the marker.
            UpdateSelection();
        }
    }
}
