/*
 * Runs the settings screen where one controller picks the dealer, the player limit (4 or 7), the
 * robot option, the room and the table. Open binds the controller and save data, draws the lock
 * and check overlays and raises the customize PIP window. Update then runs each frame until Back,
 * Start or an outside hide of the window leads to Close. A marker moves over three option rows and
 * two grids, rooms three wide and tables four wide; the hovered room or table is previewed live,
 * while A commits it to the shared GamePlay.GR_ settings if Data has it unlocked. Close reapplies
 * the committed room and table, restores any earlier PIP window and, on a network host, publishes
 * table, room and dealer to the session.
 */
using Microsoft.Xna.Framework;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    /// <summary>
    /// Keeps the marker cell between openings, since Open resets the timer and flags but not
    /// MarkerLocationX or MarkerLocationY.
    /// </summary>
    public class CustomizeRoom
    {
        /// <summary>
        /// Registered as bob-system window 43 both in the constructor and again in Open; if
        /// something else hides it, the next Update closes the screen.
        /// </summary>
        private LANVANIAFrameWindow MainWindow;
        /// <summary>
        /// Set true by Open and false by Close; nothing in this class reads it.
        /// </summary>
        public bool IsOpen;
        /// <summary>
        /// Only this pad's buttons and stick are read while the screen is open.
        /// </summary>
        private PlayerIndex ActiveController;
        /// <summary>
        /// Counts Update calls, not seconds, until the left stick may move the marker again; at 0
        /// the stick is read.
        /// </summary>
        private int SelectionTimer;
        private LANVANIAPictureWindow Background;
        private LANVANIAPictureWindow Marker;
        private LANVANIAPictureWindow PlayersChecked;
        private LANVANIAPictureWindow RobotsChecked;
        /// <summary>
        /// Fourteen overlays, one per grid cell (six rooms and eight tables); Build hands them out
        /// in order and each cell takes at most one, so fourteen always suffice.
        /// </summary>
        private LANVANIAPictureWindow[] Locked = new LANVANIAPictureWindow[14];
        /// <summary>
        /// Save data queried for unlocks; Open replaces a null one with a new PlayerSaveData.
        /// </summary>
        private PlayerSaveData Data;
        /// <summary>
        /// True when Back closed the screen, false for Start; either way, choices already made with
        /// A stay in GamePlay.
        /// </summary>
        public bool Cancelled;

        /// <summary>
        /// Marker cell: Y is the row, X the column inside a room or table row; X is held at 0 on
        /// the option rows.
        /// </summary>
        private int MarkerLocationX, MarkerLocationY;
        /// <summary>
        /// Whether a PIP window was up before Open raised the customize one, so Close knows whether
        /// to reopen a regular one.
        /// </summary>
        private bool PIPWasActive;
        /// <summary>
        /// Movement requests for the current Update, cleared and rebuilt on every call.
        /// </summary>
        private bool Left, Right, Up, Down;

        /// <summary>
        /// Builds the window tree once: frame, background picture, marker, the two two-image option
        /// indicators and fourteen overlays, each hung on the background under a CUstomizeChildren
        /// slot; Build later positions and shows the overlays.
        /// </summary>
        public CustomizeRoom()
        {
            MainWindow = new LANVANIAFrameWindow();
            MainWindow.CreateNoTitle(0, 75, 840, 569, "");
            MainWindow.DimBefore = false;

            Background = new LANVANIAPictureWindow();
            Background.SetUp(0, 0, "Windows\\Customize\\Window");

            Marker = new LANVANIAPictureWindow();
            Marker.SetUp(0, 0, "Windows\\Customize\\Marker");
            Background.SetChild((int)CUstomizeChildren.Marker, Marker);
            PlayersChecked = new LANVANIAPictureWindow();
            // The second image (Max7) shows when GR_MaxPlayers is 7; UpdateMarker switches it.
            PlayersChecked.SetUp(291, 80, "Windows\\Customize\\Max4", "Windows\\Customize\\Max7");
            Background.SetChild((int)CUstomizeChildren.Max7, PlayersChecked);
            RobotsChecked = new LANVANIAPictureWindow();
            // The second image (RobotYes) shows when GR_Robots is 1.
            RobotsChecked.SetUp(291, 122, "Windows\\Customize\\RobotNo", "Windows\\Customize\\RobotYes");
            Background.SetChild((int)CUstomizeChildren.Robots, RobotsChecked);

            for (int x = 0; x < 14; x++)
            {
                Locked[x] = new LANVANIAPictureWindow();
                Locked[x].SetUp(271, 531, "Windows\\Customize\\Locked");
                // Child slots run on from CUstomizeChildren.Checked, one per overlay: Checked+0
                // through Checked+13.
                Background.SetChild((int)CUstomizeChildren.Checked + x, Locked[x]);
            }

            MainWindow.SetChild((int)CUstomizeChildren.Default, Background);
            GameSystem.CurrentBobSystem.SetWindow(43, MainWindow);
        }
        /// <summary>
        /// Redraws the grid overlays from Data and the committed GR_RoomType and GR_TableType: a
        /// locked cell gets the Locked picture, the committed unlocked cell gets the Checked
        /// picture, and other cells get none. Overlays are taken in order through x1, so which
        /// array slot marks which cell can change between calls.
        /// </summary>
        private void Build()
        {
            // Hide every overlay first so ones placed by an earlier call do not linger on cells
            // that no longer need them.
            for (int x = 0; x < 14; x++)
            {
                Locked[x].SetVisible(false);
            }

            int x1 = 0;
            // Room 0 has no unlock check, so it can only ever carry the check mark.
            if (GamePlay.GR_RoomType == 0)
            {
                Locked[x1].SetXY(340, 185);
                Locked[x1].SetPicture("Windows\\Customize\\Checked");
                Locked[x1++].SetVisible(true);

            }
            // Room cells are tested in screen order, not by room number; e.g. the lower-left cell
            // at (340, 287) is room 3, gated by Dealer_Any.
            if (Data.IsContentUnlocked((int)UnlockableContent.Dealer_Any) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(340, 287);
                Locked[x1++].SetVisible(true);
            }
            else
                if (GamePlay.GR_RoomType == 3)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(340, 287);
                    Locked[x1++].SetVisible(true);
                }
            if (Data.IsContentUnlocked((int)UnlockableContent.Dealer3) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(515, 185);
                Locked[x1++].SetVisible(true);
            }
            else
                if (GamePlay.GR_RoomType == 1)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(515, 185);
                    Locked[x1++].SetVisible(true);
                }

            if (Data.IsContentUnlocked((int)UnlockableContent.Dealer2) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(688, 185);
                Locked[x1++].SetVisible(true);
            }
            else
                if (GamePlay.GR_RoomType == 2)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(688, 185);
                    Locked[x1++].SetVisible(true);
                }

            if (Data.IsContentUnlocked((int)UnlockableContent.Dealer4) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(515, 287);
                Locked[x1++].SetVisible(true);
            }
            else
                if (GamePlay.GR_RoomType == 4)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(515, 287);
                    Locked[x1++].SetVisible(true);
                }
            if (Data.IsContentUnlocked((int)UnlockableContent.Dealer5) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(688, 287);
                Locked[x1++].SetVisible(true);
            }
            else
                if (GamePlay.GR_RoomType == 5)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(688, 287);
                    Locked[x1++].SetVisible(true);
                }

            // Table cells follow, tested by grid position; their column order does not follow the
            // table numbers, and table 0 is never locked.
            if (GamePlay.GR_TableType == 0)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Checked");
                Locked[x1].SetXY(342, 385);
                Locked[x1++].SetVisible(true);
            }

            // Bottom row, third column: table 2, gated by Table3.
            if (Data.IsContentUnlocked((int)UnlockableContent.Table3) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(686, 477);
                Locked[x1++].SetVisible(true);
            }
            else
                if (GamePlay.GR_TableType == 2)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(686, 477);
                    Locked[x1++].SetVisible(true);
                }

            if (Data.IsContentUnlocked((int)UnlockableContent.Table6) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(686, 385);
                Locked[x1++].SetVisible(true);
            }
            else
                if (GamePlay.GR_TableType == 3)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(686, 385);
                    Locked[x1++].SetVisible(true);
                }

            if (Data.IsContentUnlocked((int)UnlockableContent.Table4) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(860, 385);
                Locked[x1++].SetVisible(true);
            }
            else
                if (GamePlay.GR_TableType == 7)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(860, 385);
                    Locked[x1++].SetVisible(true);
                }

            if (Data.IsContentUnlocked((int)UnlockableContent.Table9) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(860, 477);
                Locked[x1++].SetVisible(true);
            }
            else
                if (GamePlay.GR_TableType == 4)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(860, 477);
                    Locked[x1++].SetVisible(true);
                }

            if (Data.IsContentUnlocked((int)UnlockableContent.Table8) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(516, 477);
                Locked[x1++].SetVisible(true);
            }
            else
                if (GamePlay.GR_TableType == 5)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(516, 477);
                    Locked[x1++].SetVisible(true);
                }

            if (Data.IsContentUnlocked((int)UnlockableContent.Table5) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(342, 477);
                Locked[x1++].SetVisible(true);
            }
            else
                if (GamePlay.GR_TableType == 6)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(342, 477);
                    Locked[x1++].SetVisible(true);
                }

            // Top row, second column: table 1, gated by Table2; this is the last of the fourteen
            // cells, so x1 ends at 14 or below.
            if (Data.IsContentUnlocked((int)UnlockableContent.Table2) == false)
            {
                Locked[x1].SetPicture("Windows\\Customize\\Locked");
                Locked[x1].SetXY(516, 385);
                Locked[x1++].SetVisible(true);

            }
            else
                if (GamePlay.GR_TableType == 1)
                {
                    Locked[x1].SetPicture("Windows\\Customize\\Checked");
                    Locked[x1].SetXY(516, 385);
                    Locked[x1++].SetVisible(true);
                }
        }
        /// <summary>
        /// Syncs the two option indicators with GR_MaxPlayers and GR_Robots and moves the marker to
        /// the current cell; any GR_MaxPlayers other than 7 and any GR_Robots other than 1 show the
        /// first image.
        /// </summary>
        private void UpdateMarker()
        {
            PlayersChecked.ShowSecondImage = false;
            RobotsChecked.ShowSecondImage = false;

            if (GamePlay.GR_Robots == 1)
            {
                RobotsChecked.ShowSecondImage = true;
            }
            if (GamePlay.GR_MaxPlayers == 7)
            {
                PlayersChecked.ShowSecondImage = true;
            }
            // Stays at (0, 0) if MarkerLocationY matches none of the rows tested below.
            int XPos = 0, YPos = 0;
            if (MarkerLocationY == (int)MarkerLocations.Dealer)
            {
                XPos = 252;
                YPos = 33;
            }
            if (MarkerLocationY == (int)MarkerLocations.Player)
            {
                XPos = 252;
                YPos = 78;
            }
            if (MarkerLocationY == (int)MarkerLocations.Robot)
            {
                XPos = 252;
                YPos = 119;
            }
            // Grid rows share one column step: X = 280 + column * 174, so column 2 sits at 628 and
            // column 3 at 802.
            if (MarkerLocationY > 2)
            {
                if (MarkerLocationY == (int)MarkerLocations.Room_10)
                {
                    YPos = 196;
                    XPos = 280 + (MarkerLocationX * 174);
                }
                if (MarkerLocationY == (int)MarkerLocations.Room_20)
                {
                    YPos = 300;
                    XPos = 280 + (MarkerLocationX * 174);
                }
                if (MarkerLocationY == (int)MarkerLocations.Table_10)
                {
                    YPos = 401;
                    XPos = 280 + (MarkerLocationX * 174);
                }
                if (MarkerLocationY == (int)MarkerLocations.Table_20)
                {
                    YPos = 496;
                    XPos = 280 + (MarkerLocationX * 174);
                }
            }
            Marker.SetXY(XPos, YPos);
        }

        /// <summary>
        /// Ends the screen for both Back and Start and undoes nothing, so GR_ values set with A
        /// stand either way.
        /// </summary>
        public void Close()
        {
            IsOpen = false;
            MainWindow.SetVisible(false);
            // The chosen room and table replace whatever cell the marker was previewing.
            GamePlay.MakeRoom(GamePlay.GR_RoomType);
            GamePlay.SetTableTexture(GamePlay.GR_TableType);
            // The customize PIP window's top-most flag and window go first; a regular PIP window
            // returns only if one was up when Open ran.
            GameSystem.PIPTopMost = false;
            GamePlay.ClosePIPWindow();
            if (PIPWasActive == true)
            {
                GamePlay.OpenPIPWindow(-1,PIPTypes.None);
            }
            // Only the host writes the choices into session properties 2, 3 and 4 and sends them
            // to every player; with no session, or on a client, the choices stay local.
            if (MainGame.networkSession != null)
            {
                if (MainGame.networkSession.IsHost)
                {
                    MainGame.networkSession.SessionProperties[2] = GamePlay.GR_TableType;
                    GamePlay.SendMessageToAllPlayers(NetworkPacketTypes.FromHost_Table, GamePlay.GR_TableType, 0);
                    MainGame.networkSession.SessionProperties[3] = GamePlay.GR_RoomType;
                    GamePlay.SendMessageToAllPlayers(NetworkPacketTypes.FromHost_Room, GamePlay.GR_RoomType, 0);
                    MainGame.networkSession.SessionProperties[4] = GamePlay.GR_DealerType;
                    GamePlay.SendMessageToAllPlayers(NetworkPacketTypes.FromHost_Dealer, GamePlay.GR_DealerType, 0);
                }
            }
        }

        /// <summary>
        /// Prepares the screen for pad pi and the given save data and must run before the first
        /// Update; SelectionTimer 0 lets the stick act on the first frame.
        /// </summary>
        public void Open(PlayerIndex pi, ref PlayerSaveData SaveData)
        {
            // Recorded before the customize PIP window opens below, so Close knows whether to
            // reopen a regular one.
            PIPWasActive = GameSystem.PIPActive;
            ActiveController = pi;
            IsOpen = true;
            MainWindow.SetVisible(true);
            SelectionTimer = 0;
            Data = SaveData;
            // A null save gets a fresh PlayerSaveData, so the unlock queries in Build and
            // SelectRoomItem always have an object.
            if (Data == null)
            {
                Data = new PlayerSaveData();
            }
            
            UpdateMarker();
            GameSystem.CurrentBobSystem.SetWindow(43, MainWindow);
            Cancelled = false;
            // Build must follow the Data assignment above, because every unlock query reads it.
            Build();
            GameSystem.PIPTopMost = true;
            GamePlay.OpenCustomizePIPWindow();
          
            GameSystem.CurrentInputSystem.ResetControllers();
        }

        /// <summary>
        /// Handles one frame in a fixed order: close checks, the A action, movement flags, edge
        /// blocking, the move itself, clamping, then redrawing the marker and the preview.
        /// SecondsPassed is not used; all timing counts calls.
        /// </summary>
        public void Update(float SecondsPassed)
        {
            // An outside hide still goes through Close, so the PIP and network steps run.
            if (MainWindow.Visible == false)
            {
                Close();
                return;
            }

            // Counts down by one per call and stops at 0.
            SelectionTimer--;
            if (SelectionTimer < 0)
            {
                SelectionTimer = 0;
            }

            // Back and Start differ only in Cancelled; each returns at once, so nothing else is
            // handled this frame.
            if (GameSystem.CurrentInputSystem.BackPressed(ActiveController) == true)
            {
                GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                Cancelled = true;
                Close();
                return;
            }
            if (GameSystem.CurrentInputSystem.StartPressed(ActiveController) == true)
            {
                GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                Cancelled = false;
                Close();
                return;
            }
            if (GameSystem.CurrentInputSystem.APressed(ActiveController) == true)
            {
                // Dealer row: A steps GR_DealerType through 0 to DealerAvatarBuilder.Total - 1
                // with no unlock check and wraps past the last; e.g. with Total 5, type 4 goes to
                // 0. The dealer avatar is rebuilt at once.
                if (MarkerLocationY == (int)MarkerLocations.Dealer)
                {
                    GamePlay.GR_DealerType++;
                    if (GamePlay.GR_DealerType > (DealerAvatarBuilder.Total - 1))
                    {
                        GamePlay.GR_DealerType = 0;
                    }
                    GamePlay.DealerAvatar.ChangeAvatar(GamePlay.AvatarDealers.GetDealerAvatarDescription(GamePlay.GR_DealerType));
                }
                else
                    if (MarkerLocationY == (int)MarkerLocations.Player)
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                        // Toggle: 4 becomes 7, and any other value becomes 4.
                        if (GamePlay.GR_MaxPlayers == 4)
                        {
                            GamePlay.GR_MaxPlayers = 7;
                        }
                        else
                        {
                            GamePlay.GR_MaxPlayers = 4;
                        }
                    }
                    else
                        if (MarkerLocationY == (int)MarkerLocations.Robot)
                        {
                            GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                            // Toggle: 0 becomes 1, and any other value becomes 0.
                            if (GamePlay.GR_Robots == 0)
                            {
                                GamePlay.GR_Robots = 1;
                            }
                            else
                            {
                                GamePlay.GR_Robots = 0;
                            }
                        }
                        else
                        {
                            // Any other row is a room or table row, which SelectRoomItem handles.
                            SelectRoomItem();
                        }
            }


            Left = false;
            Right = false;
            Up = false;
            Down = false;

            // A D-pad press moves the marker at once, whatever SelectionTimer holds, and sets the
            // timer to 15 so the stick waits.
            if (GameSystem.CurrentInputSystem.DPadDownPressed(ActiveController) == true)
            {
                Down = true;
                SelectionTimer = 15;
            }
            if (GameSystem.CurrentInputSystem.DPadUpPressed(ActiveController) == true)
            {
                Up = true;
                SelectionTimer = 15;
            }
            if (GameSystem.CurrentInputSystem.DPadLeftPressed(ActiveController) == true)
            {
                Left = true;
                SelectionTimer = 15;
            }
            if (GameSystem.CurrentInputSystem.DPadRightPressed(ActiveController) == true)
            {
                Right = true;
                SelectionTimer = 15;
            }

            // The stick moves only after the timer runs out, giving one step per 15 calls while
            // held: set to 15 at call n, counted down to 0 at call n + 15, then read again.
            // Negative Y means down and positive Y means up.
            if (SelectionTimer == 0)
            {
                if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) < 0)
                {
                    SelectionTimer = 15;
                    Down = true;
                }
                if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) > 0)
                {
                    SelectionTimer = 15;
                    Up = true;
                }
                if (GameSystem.CurrentInputSystem.GetLeftStickXPosition(ActiveController) < 0)
                {
                    SelectionTimer = 15;
                    Left = true;
                }
                if (GameSystem.CurrentInputSystem.GetLeftStickXPosition(ActiveController) > 0)
                {
                    Right = true;
                    SelectionTimer = 15;
                }
            }

            // Blocks moves off the edges: no Up from the Dealer row, no sideways move on the
            // option rows, no Down from Table_20.
            if (MarkerLocationY == (int)MarkerLocations.Dealer)
            {
                Up = false;
            }
            if (MarkerLocationY < 3)
            {
                Left = false;
                Right = false;
            }
            if (MarkerLocationY == (int)MarkerLocations.Table_20)
            {
                Down = false;
            }

            if (Up == true)
            {
                GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Move);
                // Rows above Room_10 have no columns, so X returns to 0 on landing there.
                MarkerLocationY--;
                if (MarkerLocationY < (int)MarkerLocations.Room_10)
                {
                    MarkerLocationX = 0;
                }
            }
            if (Down == true)
            {
                GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Move);
                MarkerLocationY++;
                if (MarkerLocationY < (int)MarkerLocations.Room_10)
                {
                    MarkerLocationX = 0;
                }
            }
            if ((Left == true) && (MarkerLocationX > 0))
            {
                GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Move);
                MarkerLocationX--;
            }


            if (Right == true)
            {

                // Room rows have three columns (0 to 2) and table rows four (0 to 3); Right at the
                // last column does nothing and plays no sound. The row has already changed if Up
                // or Down acted this frame.
                if ((MarkerLocationY == (int)MarkerLocations.Room_10) || (MarkerLocationY == (int)MarkerLocations.Room_20))
                {
                    if (MarkerLocationX < 2)
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Move);
                        MarkerLocationX++;
                    }
                }
                else
                {
                    if (MarkerLocationX < 3)
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Move);
                        MarkerLocationX++;
                    }
                }
            }


            // Clamp after a vertical move: going Up from table column 3 to Room_20 leaves X at 3,
            // and this sets it to 2.
            if ((MarkerLocationY == (int)MarkerLocations.Room_10) || (MarkerLocationY == (int)MarkerLocations.Room_20))
            {
                if (MarkerLocationX > 2)
                {
                    MarkerLocationX = 2;
                }
            }
            if ((MarkerLocationY == (int)MarkerLocations.Table_10) || (MarkerLocationY == (int)MarkerLocations.Table_20))
            {
                if (MarkerLocationX > 3)
                {
                    MarkerLocationX = 3;
                }
            }
            // Both run on every call, so the marker and the previewed room or table follow the
            // latest cell.
            UpdateMarker();
            UpdateRoom();


        }
        /// <summary>
        /// Previews the cell under the marker. It first puts back the committed room and table,
        /// then on a room or table row replaces one of them with the hovered choice, locked or not;
        /// leaving the grid shows the committed ones again.
        /// </summary>
        private void UpdateRoom()
        {
            GamePlay.MakeRoom(GamePlay.GR_RoomType);
            GamePlay.SetTableTexture(GamePlay.GR_TableType);
            if ((MarkerLocationY == (int)MarkerLocations.Room_10) || (MarkerLocationY == (int)MarkerLocations.Room_20))
            {
                // Room cells count left to right, top row first: Room_10 gives rooms 0 to 2 and
                // Room_20 gives rooms 3 to 5.
                if ((MarkerLocationY == (int)MarkerLocations.Room_10) && (MarkerLocationX == 0))
                {
                    GamePlay.MakeRoom(0);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Room_10) && (MarkerLocationX == 1))
                {
                    GamePlay.MakeRoom(1);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Room_10) && (MarkerLocationX == 2))
                {
                    GamePlay.MakeRoom(2);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Room_20) && (MarkerLocationX == 0))
                {
                    GamePlay.MakeRoom(3);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Room_20) && (MarkerLocationX == 1))
                {
                    GamePlay.MakeRoom(4);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Room_20) && (MarkerLocationX == 2))
                {
                    GamePlay.MakeRoom(5);
                }
            }
            // Column to table: top row 0, 1, 3, 7 and bottom row 6, 5, 2, 4; Build and
            // SelectRoomItem use the same mapping, so all three must change together.
            if ((MarkerLocationY == (int)MarkerLocations.Table_10) || (MarkerLocationY == (int)MarkerLocations.Table_20))
            {
                if ((MarkerLocationY == (int)MarkerLocations.Table_10) && (MarkerLocationX == 0))
                {
                    GamePlay.SetTableTexture(0);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_10) && (MarkerLocationX == 1))
                {
                    GamePlay.SetTableTexture(1);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_10) && (MarkerLocationX == 2))
                {
                    GamePlay.SetTableTexture(3);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_10) && (MarkerLocationX == 3))
                {
                    GamePlay.SetTableTexture(7);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_20) && (MarkerLocationX == 0))
                {
                    GamePlay.SetTableTexture(6);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_20) && (MarkerLocationX == 1))
                {
                    GamePlay.SetTableTexture(5);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_20) && (MarkerLocationX == 2))
                {
                    GamePlay.SetTableTexture(2);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_20) && (MarkerLocationX == 3))
                {
                    GamePlay.SetTableTexture(4);
                }
            }
        }
        /// <summary>
        /// Commits the hovered cell to GR_RoomType or GR_TableType on A. Room 0 and table 0 need
        /// nothing; every other cell needs its UnlockableContent in Data, and a locked cell plays
        /// Cancel and leaves the setting as it was. Unlock names do not follow room or table
        /// numbers (room 1 needs Dealer3, table 7 needs Table4), so check each pairing against
        /// Build.
        /// </summary>
        private void SelectRoomItem()
        {
            if ((MarkerLocationY == (int)MarkerLocations.Room_10) || (MarkerLocationY == (int)MarkerLocations.Room_20))
            {
                if ((MarkerLocationY == (int)MarkerLocations.Room_10) && (MarkerLocationX == 0))
                {
                    GamePlay.GR_RoomType = 0;
                    GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Room_10) && (MarkerLocationX == 1))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Dealer3) == true)
                    {
                        GamePlay.GR_RoomType = 1;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
                if ((MarkerLocationY == (int)MarkerLocations.Room_10) && (MarkerLocationX == 2))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Dealer2) == true)
                    {
                        GamePlay.GR_RoomType = 2;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
                if ((MarkerLocationY == (int)MarkerLocations.Room_20) && (MarkerLocationX == 0))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Dealer_Any) == true)
                    {
                        GamePlay.GR_RoomType = 3;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
                if ((MarkerLocationY == (int)MarkerLocations.Room_20) && (MarkerLocationX == 1))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Dealer4) == true)
                    {
                        GamePlay.GR_RoomType = 4;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
                if ((MarkerLocationY == (int)MarkerLocations.Room_20) && (MarkerLocationX == 2))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Dealer5) == true)
                    {
                        GamePlay.GR_RoomType = 5;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
            }
            if ((MarkerLocationY == (int)MarkerLocations.Table_10) || (MarkerLocationY == (int)MarkerLocations.Table_20))
            {
                if ((MarkerLocationY == (int)MarkerLocations.Table_10) && (MarkerLocationX == 0))
                {
                    GamePlay.GR_TableType = 0;
                    GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_10) && (MarkerLocationX == 1))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Table2) == true)
                    {
                        GamePlay.GR_TableType = 1;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_10) && (MarkerLocationX == 2))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Table6) == true)
                    {
                        GamePlay.GR_TableType = 3;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_10) && (MarkerLocationX == 3))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Table4) == true)
                    {
                        GamePlay.GR_TableType = 7;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_20) && (MarkerLocationX == 0))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Table5) == true)
                    {
                        GamePlay.GR_TableType = 6;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_20) && (MarkerLocationX == 1))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Table8) == true)
                    {
                        GamePlay.GR_TableType = 5;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_20) && (MarkerLocationX == 2))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Table3) == true)
                    {
                        GamePlay.GR_TableType = 2;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
                if ((MarkerLocationY == (int)MarkerLocations.Table_20) && (MarkerLocationX == 3))
                {
                    if (Data.IsContentUnlocked((int)UnlockableContent.Table9) == true)
                    {
                        GamePlay.GR_TableType = 4;
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Chosen);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)SoundEffects.Cancel);
                    }
                }
            }
            // Reapply the committed room and table, then redraw the overlays so the check mark
            // moves to the new choice; this also runs after a Cancel.
            GamePlay.MakeRoom(GamePlay.GR_RoomType);
            GamePlay.SetTableTexture(GamePlay.GR_TableType);
            Build();
        }
    }
}
