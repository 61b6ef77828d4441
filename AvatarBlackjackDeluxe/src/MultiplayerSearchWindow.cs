/*
 * Shows a framed window that searches for joinable network sessions, lists them four at a time and
 * joins the one the player picks. Open starts an asynchronous find, and FinishedSearch is the
 * callback that stores the found collection, sets the status message and fills the four wells
 * through FillWells and CreateWell. Update runs each frame while the window is open. It previews
 * the highlighted session's room, table and dealer, closes on Back or B, restarts the search on Y,
 * joins on A, and moves the selection with the d-pad or left stick. TopSelection plus
 * CurrentSelection indexes the session list, and Searching keeps Y, A and navigation idle until a
 * result has arrived.
 */
using System;
using Microsoft.Xna.Framework;

using TalviTro;

using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Avatar_Blackjack_Deluxe
{
    public class MultiplayerSearchWindow
    {
        /// <summary>
        /// Root frame of the window; the constructor registers it in window slot 4 of the bob
        /// system.
        /// </summary>
        public LANVANIAFrameWindow MainWindow;

        private LANVANIAPictureWindow Background;

        /// <summary>
        /// Highlight drawn beside the selected row. It is hidden while a search runs and
        /// repositioned by Update from CurrentSelection.
        /// </summary>
        private LANVANIAPictureWindow Marker;

        /// <summary>
        /// Arrows shown when sessions exist above or below the four visible rows.
        /// </summary>
        private LANVANIAPictureWindow MoreUp, MoreDown;
        /// <summary>
        /// Four row panels, each the parent of one name, players, version and robot-status text.
        /// </summary>
        private LANVANIAPictureWindow Well1, Well2, Well3, Well4;
        private LANVANIAWindow_Text Name1, Name2, Name3, Name4;
        private LANVANIAWindow_Text Version1, Version2, Version3, Version4;
        private LANVANIAWindow_Text Players1, Players2, Players3, Players4;
        /// <summary>
        /// Despite the name, these texts show whether a session has robot players, read from
        /// session property 6.
        /// </summary>
        private LANVANIAWindow_Text VoicePlayers1, VoicePlayers2, VoicePlayers3, VoicePlayers4;

        private LANVANIAWindow_Text Message;

        /// <summary>
        /// Result of the last find. It is null before any result, after EndFind throws, or after Y
        /// disposes it.
        /// </summary>
        private AvailableNetworkSessionCollection availableSessions;

        /// <summary>
        /// Starts true, so Y, A and navigation do nothing until FinishedSearch clears it.
        /// </summary>
        private bool Searching = true;

        public bool IsOpen;

        /// <summary>
        /// Frames left before navigation input is read again; each move sets it to 10.
        /// </summary>
        private int Timer = 0;
        /// <summary>
        /// Row of the highlighted well, 0 to 3, relative to TopSelection.
        /// </summary>
        private int CurrentSelection;
        /// <summary>
        /// Index in availableSessions of the session shown in the top well.
        /// </summary>
        private int TopSelection;
        /// <summary>
        /// Dealer index last applied to the dealer avatar. Starting at -1 makes the first preview
        /// differ from any real dealer index.
        /// </summary>
        private int LastDealer = -1;

        /// <summary>
        /// Builds the window tree once and leaves it hidden. The text values set here are
        /// placeholders that CreateWell overwrites before a well is shown.
        /// </summary>
        public MultiplayerSearchWindow()
        {
            IsOpen = false;
            MainWindow = new LANVANIAFrameWindow();

            // Untitled frame at screen position 128,110, 740 by 500 pixels.
            MainWindow.CreateNoTitle(128,110, 740, 500, "");
            Background = new LANVANIAPictureWindow();
            Background.SetUp(0, 0, @"Windows\OnlineSearch");
            MainWindow.SetChild(1, Background);

            Marker = new LANVANIAPictureWindow();
            Marker.SetUp(13, 89, @"Windows\Config\Marker");
            MainWindow.SetChild(2, Marker);

            Well1 = new LANVANIAPictureWindow();
            Well2 = new LANVANIAPictureWindow();
            Well3 = new LANVANIAPictureWindow();
            Well4 = new LANVANIAPictureWindow();

            // Wells are stacked 90 pixels apart (y = 71, 161, 251, 341), the same spacing Update
            // uses to place the marker.
            Well1.SetUp(44, 71, @"Windows\OnlineJoin\SearchWell");
            Well2.SetUp(44, 161, @"Windows\OnlineJoin\SearchWell");
            Well3.SetUp(44, 251, @"Windows\OnlineJoin\SearchWell");
            Well4.SetUp(44, 341, @"Windows\OnlineJoin\SearchWell");

            Players1 = new LANVANIAWindow_Text();
            Players2 = new LANVANIAWindow_Text();
            Players3 = new LANVANIAWindow_Text();
            Players4 = new LANVANIAWindow_Text();

            Version1 = new LANVANIAWindow_Text();
            Version2 = new LANVANIAWindow_Text();
            Version3 = new LANVANIAWindow_Text();
            Version4 = new LANVANIAWindow_Text();

            Players1.SetUp(435, 6, "Players: 20/20", 8, Color.Yellow);
            Version1.SetUp(435, 41, "Host Version 1.0", 8, Color.White);

            Players2.SetUp(435, 6, "Players: 20/20", 8, Color.Yellow);
            Version2.SetUp(435, 41, "Host Version 1.0", 8, Color.White);

            Players3.SetUp(435, 6, "Players: 20/20", 8, Color.Yellow);
            Version3.SetUp(435, 41, "Host Version 1.0", 8, Color.White);

            Players4.SetUp(435, 6, "Players: 20/20", 8, Color.Yellow);
            Version4.SetUp(435, 41, "Host Version 1.0", 8, Color.White);

            Name1 = new LANVANIAWindow_Text();
            Name1.SetUp(18, 5, "Name", 8, Color.White);

            Name2 = new LANVANIAWindow_Text();
            Name2.SetUp(18, 5, "Name", 8, Color.White);

            Name3 = new LANVANIAWindow_Text();
            Name3.SetUp(18, 5, "Name", 8, Color.White);

            Name4 = new LANVANIAWindow_Text();
            Name4.SetUp(18, 5, "Name", 8, Color.White);

            VoicePlayers1 = new LANVANIAWindow_Text();
            VoicePlayers1.SetUp(18, 40, "Round", 8, Color.White);

            VoicePlayers2 = new LANVANIAWindow_Text();
            VoicePlayers2.SetUp(18, 40, "Round", 8, Color.White);

            VoicePlayers3 = new LANVANIAWindow_Text();
            VoicePlayers3.SetUp(18, 40, "Round", 8, Color.White);

            VoicePlayers4 = new LANVANIAWindow_Text();
            VoicePlayers4.SetUp(18, 40, "Round", 8, Color.White);


            // Child slots 3 to 6 of each well hold its texts, positioned relative to the well.
            Well1.SetChild(3, Name1);
            Well1.SetChild(4, Players1);
            Well1.SetChild(5, Version1);
            Well1.SetChild(6, VoicePlayers1);

            Well2.SetChild(3, Name2);
            Well2.SetChild(4, Players2);
            Well2.SetChild(5, Version2);
            Well2.SetChild(6, VoicePlayers2);

            Well3.SetChild(3, Name3);
            Well3.SetChild(4, Players3);
            Well3.SetChild(5, Version3);
            Well3.SetChild(6, VoicePlayers3);

            Well4.SetChild(3, Name4);
            Well4.SetChild(4, Players4);
            Well4.SetChild(5, Version4);
            Well4.SetChild(6, VoicePlayers4);

            // Wells occupy main-window slots 10 to 13. Slots 1 to 5 hold the background, marker,
            // arrows and message.
            MainWindow.SetChild(10, Well1);
            MainWindow.SetChild(11, Well2);
            MainWindow.SetChild(12, Well3);
            MainWindow.SetChild(13, Well4);

            MoreUp = new LANVANIAPictureWindow();

            MoreUp.SetUp(55, 39, @"Windows\OnlineJoin\SearchUp");
            MainWindow.SetChild(3, MoreUp);

            MoreDown = new LANVANIAPictureWindow();

            MoreDown.SetUp(55, 433, @"Windows\OnlineJoin\SearchDown");
            MainWindow.SetChild(4, MoreDown);

            Message = new LANVANIAWindow_Text();
            Message.SetUp(40, 10, "Searching...", 8, Color.Yellow);
            MainWindow.SetChild(5, Message);

            // Registered hidden; Open makes it visible. DimBefore is turned off for this window.
            GameSystem.CurrentBobSystem.SetWindow(4, MainWindow);
            MainWindow.SetVisible(false);
            MainWindow.DimBefore = false;

            Timer = 0;
        }

        /// <summary>
        /// Hides the window and undoes the PIP state Open set up, then forces a garbage collection.
        /// </summary>
        public void Close()
        {
            IsOpen = false;
            MainWindow.SetVisible(false);
            GameSystem.PIPTopMost = false;
            GamePlay.ClosePIPWindow();

            System.GC.Collect();
        }

        /// <summary>
        /// Callback passed to BeginFind; it runs once the find completes.
        /// </summary>
        public void FinishedSearch(IAsyncResult result)
        {
            // If the window was closed before the find finished, the result is left unread and the
            // screen untouched.
            if (!IsOpen) {
                return;
            }

            // Clearing this enables Y, A and navigation in Update.
            Searching = false;

            try
            {
                // Any exception from EndFind leaves the collection null, which the rest of the
                // method treats the same as finding no games.
                availableSessions = NetworkSession.EndFind(result);
            }

            catch
            {
                availableSessions = null;
            }


            // The "no games" text is set first and is kept when the collection is null or empty.
            Message.SetText(LocalizedStrings.SearchBox_NoGamesFound);

            try
            {
                if (availableSessions != null)
                {
                    if (availableSessions.Count > 0)
                    {
                        // With 3 sessions this reads "<Found> 3. <YourVersion>: 1.0".
                        Message.SetText(LocalizedStrings.SearchBox_Found + " " + availableSessions.Count + ". " +
                                        LocalizedStrings.SearchBox_YourVersion + ": 1.0");
                    }
                }
            }

            catch
            {
                Message.SetText(LocalizedStrings.SearchBox_NoGamesFound);
            }

            // A fresh result always starts with the first session in the top row selected.
            TopSelection = 0;
            CurrentSelection = 0;

            Marker.SetVisible(true);

            FillWells();

        }

        /// <summary>
        /// Hides every well and both arrows, then shows one well per session from TopSelection
        /// onward, up to four.
        /// </summary>
        private void FillWells()
        {
            Well1.SetVisible(false);
            Well2.SetVisible(false);
            Well3.SetVisible(false);
            Well4.SetVisible(false);

            MoreDown.SetVisible(false);
            MoreUp.SetVisible(false);

            if (availableSessions == null)
                return;

            if (availableSessions.Count == 0)
                return;

            // Example: 6 sessions with TopSelection 2 shows the up arrow. 2 + 4 < 6 is false, so
            // the down arrow stays hidden and the wells show sessions 2 to 5.
            if (TopSelection > 0)
            {
                MoreUp.SetVisible(true);
            }
                        
            if (TopSelection + 4 < availableSessions.Count)
            {
                MoreDown.SetVisible(true);
            }

            // The first well needs no count check: the list is non-empty here, and navigation only
            // raises TopSelection while four more sessions remain below it.
            CreateWell(availableSessions[TopSelection], Well1, Name1, Players1, Version1, VoicePlayers1);

            if (availableSessions.Count > TopSelection + 1)
            {
                CreateWell(availableSessions[TopSelection + 1], Well2, Name2, Players2, Version2, VoicePlayers2);
            }

            if (availableSessions.Count > TopSelection + 2)
            {
                CreateWell(availableSessions[TopSelection + 2], Well3, Name3, Players3, Version3, VoicePlayers3);
            }

            if (availableSessions.Count > TopSelection + 3)
            {
                CreateWell(availableSessions[TopSelection + 3], Well4, Name4, Players4, Version4, VoicePlayers4);
            }
        }

        /// <summary>
        /// Copies one session's host gamertag, player count, version status and robot status into a
        /// well's texts, then shows that well.
        /// </summary>
        private void CreateWell(AvailableNetworkSession Session, LANVANIAPictureWindow Well, LANVANIAWindow_Text Name,
                                LANVANIAWindow_Text Players, LANVANIAWindow_Text VersionWin, LANVANIAWindow_Text Voice)
        {
            // Total capacity is the current gamers plus both kinds of open slot. For example, 3 +
            // 2 + 1 gives "3 of 6".
            int Num = Session.CurrentGamerCount + Session.OpenPublicGamerSlots + Session.OpenPrivateGamerSlots;

            Name.SetText(Session.HostGamertag);
            Players.SetText(LocalizedStrings.SearchBox_Players + ": " + Session.CurrentGamerCount + " of " + Num);


            // Property 0 carries the host's version. The value 1 matches what Open searches for
            // and is shown as 1.0; any other value shows the update-game text.
            int? Version = Session.SessionProperties[0];

            if (Version.Value == 1)
            {
                VersionWin.SetText(LocalizedStrings.SearchBox_HostVersion + ": 1.0");
            }

            else
            {
                VersionWin.SetText(LocalizedStrings.SearchBox_UpdateGame);
            }


            // Property 6 being zero means no robot players; any other value means the session has
            // them.
            if (Session.SessionProperties[6].Value==0)
            {
                Voice.SetText("No Robot Players");
            }

            else
            {
                Voice.SetText("Has Robot Players");
            }

            Well.SetVisible(true);
        }

        /// <summary>
        /// Resets the window to its searching state, starts an asynchronous find, and brings the
        /// picture-in-picture window to the front.
        /// </summary>
        public void Open()
        {
            Message.SetUp(20, 10, LocalizedStrings.Searchbox_Searching + "...", 8, Color.White);

            Searching = true;
            IsOpen = true;
            MainWindow.SetVisible(true);

            Marker.SetVisible(false);

            Well1.SetVisible(false);
            Well2.SetVisible(false);
            Well3.SetVisible(false);
            Well4.SetVisible(false);

            MoreDown.SetVisible(false);
            MoreUp.SetVisible(false);

            TopSelection = 0;
            CurrentSelection = 0;

            try
            {
                // In an XNA search, a non-null property must match the session's value and a null
                // property matches anything. Only property 0 = 1 filters the results.
                NetworkSessionProperties searchProperties = new NetworkSessionProperties();

                searchProperties[0] = 1;
                searchProperties[1] = null;
                searchProperties[5] = null;
                searchProperties[4] = null;
                searchProperties[6] = null;
                searchProperties[3] = null;
                searchProperties[2] = null;

                // The array is sized by the number of players. The loop fills it in slot order
                // with the signed-in gamer of each playing controller among the four.
                SignedInGamer[] Gamers = new SignedInGamer[GamePlay.SelectPlayers.GetNumberOfPlayers()];

                int Count = 0;

                for (int i = 0; i < 4; i++)
                {
                    if (GamePlay.SelectPlayers.IsPlaying[i])
                    {
                        Gamers[Count++] = Gamer.SignedInGamers[(PlayerIndex)i];
                    }
                }

                // Returns at once; FinishedSearch receives the outcome later.
                NetworkSession.BeginFind(MainGame.SessionType, Gamers, searchProperties, FinishedSearch, null);
            }

            catch
            {
                // Searching stays true in this case, so Update continues to ignore Y, A and
                // navigation until another search completes.
                Message.SetText(LocalizedStrings.SearchBox_SearchFailed);
            }

            // Close resets this flag and closes the PIP window opened here.
            GameSystem.PIPTopMost = true;
            GamePlay.OpenCustomizePIPWindow();

        }

        /// <summary>
        /// Per-frame handler. It runs the preview, the close, retry and join buttons, and
        /// navigation, in that order.
        /// </summary>
        public void Update()
        {
            // Hidden first; it is shown again only on the navigation path below, when results
            // exist and no search is running.
            Marker.SetVisible(false);

            // Previews the highlighted session: property 3 goes to MakeRoom, property 2 picks the
            // table texture, and property 4 picks the dealer. Any exception, such as reading Value
            // of a null property, is swallowed, and the preview is skipped for this frame.
            if (availableSessions != null && availableSessions.Count > 0)
            {
                try
                {
                    if (availableSessions[TopSelection + CurrentSelection] != null)
                    {
                        int? PlayTable = availableSessions[TopSelection + CurrentSelection].SessionProperties[3];

                        GamePlay.MakeRoom(PlayTable.Value);

                        int? Table = availableSessions[TopSelection + CurrentSelection].SessionProperties[2];

                        GamePlay.SetTableTexture(Table.Value);


                        // The dealer avatar is rebuilt only when the index differs from
                        // LastDealer, so a held selection does not reload it every frame.
                        if (LastDealer != availableSessions[TopSelection + CurrentSelection].SessionProperties[4])
                        {
                            GamePlay.DealerAvatar.ChangeAvatar(GamePlay.AvatarDealers.GetDealerAvatarDescription(availableSessions[TopSelection + CurrentSelection].SessionProperties[4].Value));
                            LastDealer = availableSessions[TopSelection + CurrentSelection].SessionProperties[4].Value;
                        }

                    }
                }

                catch
                {
                }


            }

            // Back or B closes the window even while a search is still running.
            if (GameSystem.CurrentInputSystem.HasBackBeenPressedOnAnyController() || GameSystem.CurrentInputSystem.HasBBeenPressedOnAnyController())
            {
                GameSystem.CurrentInputSystem.ResetControllers();

                Close();

                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
            }

            // Y retries once a result is in. It disposes the old collection and repeats Open's
            // search steps, without reopening the PIP window.
            if (GameSystem.CurrentInputSystem.HasYBeenPressedOnAnyController() && !Searching)
            {

                if (availableSessions != null)
                {
                    availableSessions.Dispose();
                    availableSessions = null;
                }


                Message.SetUp(20, 10, LocalizedStrings.Searchbox_Searching + "...", 8, Color.White);

                Searching = true;
                IsOpen = true;
                MainWindow.SetVisible(true);

                Marker.SetVisible(false);

                Well1.SetVisible(false);
                Well2.SetVisible(false);
                Well3.SetVisible(false);
                Well4.SetVisible(false);

                MoreDown.SetVisible(false);
                MoreUp.SetVisible(false);

                TopSelection = 0;
                CurrentSelection = 0;

                try
                {
                    NetworkSessionProperties searchProperties = new NetworkSessionProperties();

                    searchProperties[0] = 1;
                    searchProperties[1] = null;
                    searchProperties[5] = null;
                    searchProperties[4] = null;
                    searchProperties[6] = null;
                    searchProperties[3] = null;
                    searchProperties[2] = null;

                    SignedInGamer[] Gamers = new SignedInGamer[GamePlay.SelectPlayers.GetNumberOfPlayers()];

                    int Count = 0;

                    for (int i = 0; i < 4; i++)
                    {
                        if (GamePlay.SelectPlayers.IsPlaying[i])
                        {
                            Gamers[Count++] = Gamer.SignedInGamers[(PlayerIndex)i];
                        }
                    }

                    NetworkSession.BeginFind(MainGame.SessionType, Gamers, searchProperties, FinishedSearch, null);
                }

                catch
                {
                    Message.SetText(LocalizedStrings.SearchBox_SearchFailed);
                }

            }

            // A joins the highlighted session with a synchronous Join. With no collection, A
            // simply closes the window.
            if (GameSystem.CurrentInputSystem.HasABeenPressedOnAnyController() && !Searching)
            {
                GameSystem.CurrentInputSystem.ResetControllers();

                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);



                if (availableSessions != null)
                {
                    if (availableSessions.Count > 0)
                    {
                        try
                        {
                            MainGame.networkSession =
                                NetworkSession.Join(availableSessions[TopSelection + CurrentSelection]);

                        }

                        catch
                        {
                            // A throwing Join is treated the same as one that returns null.
                            MainGame.networkSession = null;
                        }

                        if (MainGame.networkSession == null)
                        {
                            // After a failed join the window stays open and starts a new find.
                            // This find sets only property 0, so every other property stays unset.
                            Message.SetText(LocalizedStrings.SearchBox_CouldNotJoin);

                            try
                            {
                                NetworkSessionProperties searchProperties = new NetworkSessionProperties();

                                searchProperties[0] = 1;

                                SignedInGamer[] Gamers = new SignedInGamer[GamePlay.SelectPlayers.GetNumberOfPlayers()];

                                int Count = 0;

                                for (int i = 0; i < 4; i++)
                                {
                                    if (GamePlay.SelectPlayers.IsPlaying[i])
                                    {
                                        Gamers[Count++] = Gamer.SignedInGamers[(PlayerIndex)i];
                                    }
                                }

                                NetworkSession.BeginFind(MainGame.SessionType, Gamers, searchProperties, FinishedSearch, null);
                            }

                            catch
                            {
                                Message.SetText(LocalizedStrings.SearchBox_SearchFailed);
                            }
                        }

                        else
                        {
                            // Joined; MainGame.networkSession now holds the session, and the
                            // search window closes.
                            Close();
                        }
                    }
                }

                else
                {
                    Close();
                }
            }


            // Navigation runs only when a finished search produced at least one session.
            if (!Searching && availableSessions != null)
            {
                if (availableSessions.Count > 0)
                {
                    // While Timer is above zero it counts down one per frame and input is not
                    // read. After a move, the next 10 frames ignore directions.
                    if (Timer > 0)
                    {
                        Timer--;
                        if (Timer < 0)
                            Timer = 0;
                    }

                    else
                    {
                        if (GameSystem.CurrentInputSystem.HasDPadUpBeenPressedOnAnyController() ||
                            GameSystem.CurrentInputSystem.IsLeftJoystickUpBeenPressedOnAnyController())
                        {
                            // Up on the top row scrolls the list up by one instead of moving the
                            // marker. At the very top it does nothing. The early return skips the
                            // repositioning below, but the row is still 0, so the marker stays in
                            // place.
                            if (CurrentSelection == 0)
                            {
                                if (TopSelection != 0)
                                {
                                    TopSelection--;
                                    FillWells();
                                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                                    Timer = 10;
                                }
                                Marker.SetVisible(true);
                                return;
                            }
                            
                               
                            CurrentSelection--;

                            GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                            Timer = 10;

                        }

                        if (GameSystem.CurrentInputSystem.HasDPadDownBeenPressedOnAnyController() ||
                            GameSystem.CurrentInputSystem.IsLeftJoystickDownBeenPressedOnAnyController())
                        {
                            // Down on the bottom row scrolls only while more than four sessions
                            // remain from TopSelection. The early return works as it does for Up.
                            if (CurrentSelection == 3)
                            {
                                if (TopSelection + 4 < availableSessions.Count)
                                {
                                    TopSelection++;
                                    FillWells();
                                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                                    Timer = 10;
                                }
                                Marker.SetVisible(true);
                                return;
                            }

                            else
                            {
                                CurrentSelection++;

                                // A step past the last session is undone. Example: 2 sessions,
                                // TopSelection 0, row 1 moves to 2, and 0 + 2 >= 2 puts it back to
                                // 1 with no sound.
                                if (TopSelection + CurrentSelection >= availableSessions.Count)
                                {
                                    CurrentSelection--;
                                }

                                else
                                {
                                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                                    Timer = 10;
                                }

                                // The delay is set whether or not the step stood.
                                Timer = 10;
                                
                            }
                        }

                    }

                    Marker.SetVisible(true);
                    // The marker's y is 89 + row × 90, matching the 90-pixel well spacing; row 2
                    // gives 269.
                    Marker.SetXY(6, 89 + (CurrentSelection * 90));
                }
            }
        }
    }
}
