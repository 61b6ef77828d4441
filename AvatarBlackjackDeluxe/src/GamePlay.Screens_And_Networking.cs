#region File Description
//-----------------------------------------------------------------------------
// GamePlay.cs
//
// The main game play screen. This screen also acts as the parent for most
// all of the different advanced windows in the game.
//-----------------------------------------------------------------------------
#endregion

#region Using Statements

using System;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using TalviTro;

#endregion

namespace Avatar_Blackjack_Deluxe
{
    public partial class GamePlay : Screen
    {
        #region Signing in/out event methods

        /// <summary>
        /// When a gamer signs out.
        /// </summary>
        public override void GamerSignedOut(Object sender, SignedOutEventArgs e)
        {
            // Handles a local profile signing in or out, saves player data and settings, and
            // builds the network messages used to sync players between host and clients. A
            // sign-out or sign-in either edits the player-select window, turns the affected seats
            // into robots or empty seats, or drops the network session and returns to the title
            // screen. A joining network gamer gets its seat, the deck seed and every local player
            // from the host, ending with FinishedSendingStartData; a client only sends its own
            // players. Every packet shares the static packetWriter and is laid out as an Int16
            // type followed by 64-bit fields, sent InOrder so the receiver sees them in the order
            // written.
            MainGame.ControllerData[(int)e.Gamer.PlayerIndex].Save();

            // If we are in the player selection window
            if ((SelectPlayers.IsOpen) && (!CustomizeWindow.IsOpen))
            {
                #region Update player select windows settings

                // Only pads One to Four map to the four select-window seats, so PlayerIndex.One
                // clears IsPlaying[0] and PlayerIndex.Four clears IsPlaying[3]; the frames are
                // redrawn afterwards so the change shows.
                if (e.Gamer.PlayerIndex == PlayerIndex.One)
                {
                    SelectPlayers.IsPlaying[0] = false;
                }
                if (e.Gamer.PlayerIndex == PlayerIndex.Two)
                {
                    SelectPlayers.IsPlaying[1] = false;
                }
                if (e.Gamer.PlayerIndex == PlayerIndex.Three)
                {
                    SelectPlayers.IsPlaying[2] = false;
                }
                if (e.Gamer.PlayerIndex == PlayerIndex.Four)
                {
                    SelectPlayers.IsPlaying[3] = false;
                }
                SelectPlayers.UpdatePlayerFrames(); 

                #endregion
            }
            else
            {
                // During a game, with no customize window open, the signed-out pad loses only the
                // seats it controls; on the title screen or with the customize window open the
                // whole session is dropped in the else branch below.
                if ((!IsOnTitleScreen) && (!CustomizeWindow.IsOpen))
                {
                    // Scans seats 0 to 6 and handles every seat whose Controller is the signed-out
                    // pad, so a pad that controls more than one seat releases all of them.
                    for (int PlayerLoop = 0; PlayerLoop < 7; PlayerLoop++)
                    {
                        if (e.Gamer.PlayerIndex == PlayersInfo[PlayerLoop].Controller)
                        {
                            PlayersInfo[PlayerLoop].IsLocalPlayer = false;

                            #region Reset player data/robot creation

                            // With robots enabled the seat is refilled as a computer player with a
                            // random avatar and 100 money, named from its one-based seat, so seat
                            // 2 becomes "Robot #3"; without robots the seat is emptied and its
                            // avatar hidden.
                            if (GR_Robots == 1)
                            {
                                PlayersInfo[PlayerLoop].Name = "Robot #" + (PlayerLoop + 1);
                                PlayersInfo[PlayerLoop].GamertagIcon = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Icons\\\\Robot");
                                PlayersInfo[PlayerLoop].FavoriteIcon = null;
                                PlayersInfo[PlayerLoop].FavoriteAward = 0;
                                PlayersInfo[PlayerLoop].Avatar = AvatarDescription.CreateRandom();
                                PlayersInfo[PlayerLoop].Money = 100;
                                PlayersInfo[PlayerLoop].IsLocalPlayer = false;
                                if (GR_Robots == 1)
                                {
                                    PlayersInfo[PlayerLoop].IsPlaying = true;
                                    PlayersInfo[PlayerLoop].IsComputerPlayer = true;
                                    AvatarPlayers[PlayerLoop].ChangeAvatar(PlayersInfo[PlayerLoop].Avatar);
                                }
                                else
                                {
                                    PlayersInfo[PlayerLoop].IsPlaying = false;
                                    PlayersInfo[PlayerLoop].IsComputerPlayer = false;
                                    AvatarPlayers[PlayerLoop].Enable(false);
                                }
                                PlayersInfo[PlayerLoop].IsStanding = false;
                                PlayersInfo[PlayerLoop].MultiplayerID = 0;
                                PlayersInfo[PlayerLoop].PlayerNumber = PlayerLoop;
                                // The robot's controller is set from its one-based seat number and
                                // its card arrays are replaced with new five-slot arrays, so
                                // nothing from the departed player's hand carries over.
                                PlayersInfo[PlayerLoop].Controller = GetPlayerIndexFromInt(PlayerLoop + 1);
                                PlayersInfo[PlayerLoop].LocalPlayerUIPosition = 0;
                                PlayersInfo[PlayerLoop].PreviousBet = 10;
                                PlayersInfo[PlayerLoop].Cards = new int[5];
                                PlayersInfo[PlayerLoop].SplitCards = new int[5];
                            }
                            else
                            {
                                PlayersInfo[PlayerLoop].IsPlaying = false;
                                PlayersInfo[PlayerLoop].IsComputerPlayer = false;
                                AvatarPlayers[PlayerLoop].Enable(false);
                            } 
                            #endregion

                            #region Clean up multiplayer stuff/end the game

                            // When the last local player has gone there is no one left to play on
                            // this machine, so sounds stop, any network session is disposed and
                            // nulled, and the title screen starts with the camera timer reset.
                            if (GetNumberOfLocalPlayers() < 1)
                            {
                                GameSystem.CurrentSoundSystem.StopAllSounds(true);
                                if (MainGame.networkSession != null)
                                {
                                    MainGame.networkSession.Dispose();
                                }
                                MainGame.networkSession = null;
                                StartTitleScreen(false);
                                CameraTimer = 0;
                            } 
                            #endregion

                            // Controller state is reset after each matching seat is processed,
                            // whether or not the game ended.
                            GameSystem.CurrentInputSystem.ResetControllers();
                        }
                    }
                }
                else
                {
                    // On the title screen or in the customize window a sign-out goes straight back
                    // to the title screen, disposing the network session first when one exists.
                    GameSystem.CurrentSoundSystem.StopAllSounds(true);
                    if (MainGame.networkSession != null)
                    {
                        MainGame.networkSession.Dispose();
                    }
                    MainGame.networkSession = null;
                    StartTitleScreen(false);
                    CameraTimer = 0;
                }
            }
        }

        /// <summary>
        /// When a gamer signs in
        /// </summary>
        public override void GamerSignedIn(Object sender, SignedInEventArgs e)
        {
            // If we are in the player selection window
            if ((SelectPlayers.IsOpen) && (!CustomizeWindow.IsOpen))
            {
                #region Update player select windows settings

                // Same mapping as on sign-out: the newly signed-in pad's select-window seat is
                // cleared and the frames redrawn.
                if (e.Gamer.PlayerIndex == PlayerIndex.One)
                {
                    SelectPlayers.IsPlaying[0] = false;
                }
                if (e.Gamer.PlayerIndex == PlayerIndex.Two)
                {
                    SelectPlayers.IsPlaying[1] = false;
                }
                if (e.Gamer.PlayerIndex == PlayerIndex.Three)
                {
                    SelectPlayers.IsPlaying[2] = false;
                }
                if (e.Gamer.PlayerIndex == PlayerIndex.Four)
                {
                    SelectPlayers.IsPlaying[3] = false;
                }
                SelectPlayers.UpdatePlayerFrames(); 

                #endregion
            }
            else
            {
                // With the customize window open any sign-in ends the session: data is saved
                // before StartTitleScreen, and the caption window is closed and controllers reset.
                if (CustomizeWindow.IsOpen)
                {
                    GameSystem.CurrentSoundSystem.StopAllSounds(true);
                    if (MainGame.networkSession != null)
                    {
                        MainGame.networkSession.Dispose();
                    }
                    MainGame.networkSession = null;
                    SaveAllPlayerData();
                    StartTitleScreen(false);
                    CaptionWindow.Close();
                    CameraTimer = 0;
                    GameSystem.CurrentInputSystem.ResetControllers();
                }

                // During a game, or still in the customize window, a sign-in on a pad that already
                // controls a seat also ends the session; sign-ins on other pads leave the game
                // running.
                if ((!IsOnTitleScreen) || (CustomizeWindow.IsOpen))
                {
                    for (int PlayerLoop = 0; PlayerLoop < 7; PlayerLoop++)
                    {
                        if (e.Gamer.PlayerIndex == PlayersInfo[PlayerLoop].Controller)
                        {
                            // This teardown runs once per matching seat; the null check before
                            // Dispose lets a second pass run after the session was already nulled.
                            GameSystem.CurrentSoundSystem.StopAllSounds(true);
                            if (MainGame.networkSession != null)
                            {
                                MainGame.networkSession.Dispose();
                            }
                            MainGame.networkSession = null;
                            SaveAllPlayerData();
                            StartTitleScreen(false);
                            CaptionWindow.Close();
                            CameraTimer = 0;
                            GameSystem.CurrentInputSystem.ResetControllers();
                        }
                    }
                }
            }
        }
        #endregion

        #region Saving/loading mehods

        /// <summary>
        /// Saves the game settings
        /// </summary>
        public static void SaveSettings()
        {
            // Trial mode never writes settings.
            if (Guide.IsTrialMode)
            {
                return;
            }

            // The config is saved before the icon is shown, so the icon appears only after Save
            // has returned.
            MainGame.ConfigData.Save();

            // The save icon, object 15, is shown only when a settings storage device is set; it
            // waits 4 seconds, then fades over 2 seconds and is removed.
            if (MainGame.SettingsDevice != null)
            {
                MainGame.GameSystem.BobSystem.CreateBob(15, 582, 582, 8);
                MainGame.GameSystem.BobSystem.SetBobWait(15, 4);//Wait 4 seconds.
                MainGame.GameSystem.BobSystem.SetBobFadeandKill(15, 2);//Fade for 2 seconds.
            }
        }

        /// <summary>
        /// Saves all player data.
        /// </summary>
        public static void SaveAllPlayerData()
        {
            // Trial mode never saves, and NeedSave stops the save icon from showing when no local
            // player has save data to write.
            if (Guide.IsTrialMode)
            {
                return;
            }

            if (!NeedSave())
            {
                return;
            }

            // The icon's vertical position depends on the screen: 582 on the title screen and 506
            // in the main game, with the same x of 582.
            if (IsOnTitleScreen)
            {
                MainGame.GameSystem.BobSystem.CreateBob(15, 582, 582, 8);//Title screen save icon
            }
            else
            {
                MainGame.GameSystem.BobSystem.CreateBob(15, 582, 506, 8);//Main game save icon
            }

            MainGame.GameSystem.BobSystem.SetBobWait(15, 4);//Wait 4 seconds.
            MainGame.GameSystem.BobSystem.SetBobFadeandKill(15, 2);//Fade for 2 seconds.

            // No data is written in this method; it only raises TriggerSavePlayerData.
            TriggerSavePlayerData = true;
        }

        /// <summary>
        /// Checks if save is needed or not.
        /// </summary>
        /// <returns></returns>
        public static bool NeedSave()
        {
            // Returns true on the first seat below GR_MaxPlayers that is playing, is local and
            // whose controller's SaveData is not null; robots and remote gamers never count, so a
            // table of only those returns false.
            for (int PlayerLoop = 0; PlayerLoop < GR_MaxPlayers; PlayerLoop++)
            {
                if ((PlayersInfo[PlayerLoop].IsPlaying) && (PlayersInfo[PlayerLoop].IsLocalPlayer) &&
                    (MainGame.ControllerData[(int)PlayersInfo[PlayerLoop].Controller].SaveData != null))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Gets the local gamer index for a player number.
        /// </summary>
        private int GetLocalNumberFromPlayerNumber(int PlayerNumber)
        {
            // Maps a seat to the index of the local gamer whose Id equals the seat's
            // MultiplayerID; needs a live networkSession, and returns 0 when no local gamer
            // matches, so an unmatched seat is sent as the first local gamer.
            for (int i = 0; i < MainGame.networkSession.LocalGamers.Count; i++)
            {
                if (MainGame.networkSession.LocalGamers[i].Id == PlayersInfo[PlayerNumber].MultiplayerID)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// When any new gamer joins the multiplayer session, add them into the game.
        /// </summary>
        void networkSession_GamerJoined(object sender, GamerJoinedEventArgs gje)
        {
            #region Make sure gamer is not already in game

            // The GamerJoined event is also raised for this machine's own local gamers; those are
            // skipped so they are never added as remote players.
            for (int LocalGamerLoop = 0; LocalGamerLoop < MainGame.networkSession.LocalGamers.Count; LocalGamerLoop++)
            {
                if (gje.Gamer.Id == MainGame.networkSession.LocalGamers[LocalGamerLoop].Id)
                {
                    return;
                }
            } 
            #endregion

            // A client only introduces its own local players to the newcomer; seat assignment and
            // deck state come from the host alone.
            if (!MainGame.networkSession.IsHost)
            {
                #region Network clients

                for (int LocalPlayerLoop = 0; LocalPlayerLoop < 7; LocalPlayerLoop++)
                {//Find the players that are playing on this client and send them to the person.
                    if (PlayersInfo[LocalPlayerLoop].IsLocalPlayer)
                    {
                        // ReturnType packs two flags: standing adds 1 and waiting adds 2, so a
                        // standing and waiting player sends 3 and one that is neither sends 0.
                        int ReturnType = 0;
                        if (PlayersInfo[LocalPlayerLoop].IsStanding)
                        {
                            ReturnType += 1;
                        }
                        if (PlayersInfo[LocalPlayerLoop].IsWaiting)
                        {
                            ReturnType += 2;
                        }
                        // Each AddMe is sent from the local gamer that owns the seat, found by
                        // GetLocalNumberFromPlayerNumber, and carries the seat number, favourite
                        // award, money, flags and avatar.
                        SendMessageToPlayer(GetLocalNumberFromPlayerNumber(LocalPlayerLoop), NetworkPacketTypes.AddMe, gje.Gamer,
                                            LocalPlayerLoop, PlayersInfo[LocalPlayerLoop].FavoriteAward,
                                            PlayersInfo[LocalPlayerLoop].Money, ReturnType, PlayersInfo[LocalPlayerLoop].Avatar);
                    }
                } 
                #endregion
            }
            else
            {
                #region Host player

                //find next available player on this machine
                int NewPlayerSlot;
                // The host picks the first seat that is either unused or held by a robot, so a
                // joining human takes over a computer player's seat before the later empty seats.
                for (NewPlayerSlot = 0; NewPlayerSlot < 8; NewPlayerSlot++)
                {
                    if (!PlayersInfo[NewPlayerSlot].IsPlaying)
                    {
                        break;
                    }

                    if (PlayersInfo[NewPlayerSlot].IsComputerPlayer)
                    {
                        break;
                    }
                }

                AvatarDescription NewAvatar = AvatarDescription.CreateRandom();
                //try to get a true avatar
                try
                {
                    NewAvatar = Gamer.SignedInGamers[MainGame.ActiveController].Avatar;
                }
                catch
                {
                    NewAvatar = AvatarDescription.CreateRandom();
                }
                
                //send the random player slot the gamer is
                SendMessageToPlayer(NetworkPacketTypes.FromHost_PlayerNumber, gje.Gamer, NewPlayerSlot, 0);
                //send the card deck information
                SendMessageToPlayer(NetworkPacketTypes.FromHost_CardDeck, gje.Gamer, LastCardSeed,
                    TheCardDeck.CurrentCard);

                // The seat becomes a remote human: not local, waiting, with zero bets, zero money
                // and no cards, and its MultiplayerID set to the joining gamer's Id so later
                // packets and GamerLeft can find it.
                PlayersInfo[NewPlayerSlot].IsComputerPlayer = false;
                PlayersInfo[NewPlayerSlot].Bet = 0;
                PlayersInfo[NewPlayerSlot].InsuranceBet = 0;
                PlayersInfo[NewPlayerSlot].IsLocalPlayer = false;
                PlayersInfo[NewPlayerSlot].IsPlaying = true;
                PlayersInfo[NewPlayerSlot].IsStanding = false;
                PlayersInfo[NewPlayerSlot].IsWaiting = true;
                PlayersInfo[NewPlayerSlot].Money = 0;
                PlayersInfo[NewPlayerSlot].MultiplayerID = gje.Gamer.Id;
                PlayersInfo[NewPlayerSlot].NumberOfMainCards = 0;
                PlayersInfo[NewPlayerSlot].NumberOfSplitCards = 0;
                PlayersInfo[NewPlayerSlot].PlayerNumber = NewPlayerSlot;
                PlayersInfo[NewPlayerSlot].PlayingSplit = false;
                PlayersInfo[NewPlayerSlot].SplitBet = 0;
                // Like a client, the host then sends each of its own local players to the newcomer
                // with the same flag packing.
                for (int LocalPlayerLoop = 0; LocalPlayerLoop < 7; LocalPlayerLoop++)
                {//Find the players that are playing on this host and send them to the network client.
                    if (PlayersInfo[LocalPlayerLoop].IsLocalPlayer)
                    {
                        int ReturnType = 0;
                        if (PlayersInfo[LocalPlayerLoop].IsStanding)
                        {
                            ReturnType += 1;
                        }
                        if (PlayersInfo[LocalPlayerLoop].IsWaiting)
                        {
                            ReturnType += 2;
                        }
                        SendMessageToPlayer(GetLocalNumberFromPlayerNumber(LocalPlayerLoop), NetworkPacketTypes.AddMe, gje.Gamer,
                                            LocalPlayerLoop, PlayersInfo[LocalPlayerLoop].FavoriteAward,
                                            PlayersInfo[LocalPlayerLoop].Money, ReturnType, PlayersInfo[LocalPlayerLoop].Avatar);
                    }
                }

                //let client know we are done sending data
                SendMessageToPlayer(NetworkPacketTypes.FinishedSendingStartData, gje.Gamer, 0, 0); 
                #endregion
            }
        }

        /// <summary>
        /// When network gamer leaves the multiplayer session, remove them from the game.
        /// </summary>
        void networkSession_GamerLeft(object sender, GamerLeftEventArgs gje)
        {
            // The leaving gamer's seat is found by MultiplayerID among seats 0 to 6, and only the
            // first match is handled because of the break.
            for (int PlayerLoop = 0; PlayerLoop < 7; PlayerLoop++)
            {
                if (PlayersInfo[PlayerLoop].MultiplayerID == gje.Gamer.Id)
                {
                    // The leave notice is shown before the seat is cleared, so it still uses the
                    // departing player's icon and name.
                    MainGame.AwardNotifications.ShowMessage(PlayersInfo[PlayerLoop].GamertagIcon, PlayersInfo[PlayerLoop].Name, "has left the game!");

                    PlayersInfo[PlayerLoop].Name = "";
                    PlayersInfo[PlayerLoop].IsPlaying = false;
                    PlayersInfo[PlayerLoop].MultiplayerID = 0;
                    AvatarPlayers[PlayerLoop].Enable(false);

                    // With robots enabled the emptied seat is refilled at once as a waiting
                    // computer player with 100 money and a one-based name, so seat 0 becomes
                    // "Robot #1", and its avatar is shown again.
                    if (GR_Robots == 1)
                    {
                        PlayersInfo[PlayerLoop].Name = "Robot #" + (PlayerLoop + 1);
                        PlayersInfo[PlayerLoop].Bet = 0;
                        PlayersInfo[PlayerLoop].InsuranceBet = 0;
                        PlayersInfo[PlayerLoop].IsComputerPlayer = true;
                        PlayersInfo[PlayerLoop].IsLocalPlayer = false;
                        PlayersInfo[PlayerLoop].IsPlaying = true;
                        PlayersInfo[PlayerLoop].IsStanding = false;
                        PlayersInfo[PlayerLoop].IsWaiting = true;
                        PlayersInfo[PlayerLoop].Money = 100;
                        PlayersInfo[PlayerLoop].MultiplayerID = 0;
                        PlayersInfo[PlayerLoop].NumberOfMainCards = 0;
                        PlayersInfo[PlayerLoop].NumberOfSplitCards = 0;
                        PlayersInfo[PlayerLoop].PlayerNumber = PlayerLoop;
                        PlayersInfo[PlayerLoop].PlayingSplit = false;
                        PlayersInfo[PlayerLoop].SplitBet = 0;
                        PlayersInfo[PlayerLoop].GamertagIcon = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Icons\\\\Robot");
                        AvatarPlayers[PlayerLoop].Enable(true);
                    }
                    break;
                }
            }
        }

        #region Network sending methods

        /// <summary>
        /// Sends a custom message to all other gamers.
        /// </summary>
        public static void SendMessageToAllPlayers(NetworkPacketTypes Type, int Data1, int Data2)
        {
            // Returns early without writing anything when NetworkSessionValid reports false.
            if (!NetworkSessionValid())
            {
                return;
            }

            // Layout is an Int16 type followed by two Int64 values, 18 bytes in all; the ints are
            // widened so every field has the same 8-byte size.
            packetWriter.Write((Int16)Type);
            packetWriter.Write((Int64)Data1);
            packetWriter.Write((Int64)Data2);

            // Sent from the first local gamer to every other gamer in the session.
            MainGame.networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.InOrder);//Send the message to all players.
        }

        /// <summary>
        /// Sends a custom message to all other gamers.
        /// </summary>
        public static void SendMessageToAllPlayers(NetworkPacketTypes Type, int Data1, int Data2, long Data3, long Data4)
        {
            if (!NetworkSessionValid())
            {
                return;
            }

            // Same layout with two more Int64 fields, 34 bytes in all.
            packetWriter.Write((Int16)Type);
            packetWriter.Write((Int64)Data1);
            packetWriter.Write((Int64)Data2);
            packetWriter.Write((Int64)Data3);
            packetWriter.Write((Int64)Data4);

            MainGame.networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.InOrder);//Send the message to all players.
        }

        /// <summary>
        /// Sends a custom message to all other gamers.
        /// </summary>
        public static void SendMessageToAllPlayers(NetworkPacketTypes Type, int Data1, int Data2, ulong Data3, ulong Data4)
        {
            if (!NetworkSessionValid())
            {
                return;
            }

            packetWriter.Write((Int16)Type);
            packetWriter.Write((Int64)Data1);
            packetWriter.Write((Int64)Data2);
            // The ulong fields are written as unsigned 8-byte values, so the reader must read them
            // back as ulong rather than Int64.
            packetWriter.Write(Data3);
            packetWriter.Write(Data4);

            MainGame.networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.InOrder);//Send the message to all players.
        }

        /// <summary>
        /// Sends a custom message to all other gamers.
        /// </summary>
        private void SendMessageToAllPlayers(NetworkPacketTypes Type, int Data1, int Data2,
                                             ulong Data3, long Data4,
                                             AvatarDescription avatarDescription)
        {
            if (!NetworkSessionValid())
            {
                return;
            }

            // The avatar form appends an Int64 byte count and then the raw description bytes, so a
            // reader can read the count first and then exactly that many bytes.
            packetWriter.Write((Int16)Type);
            packetWriter.Write((Int64)Data1);
            packetWriter.Write((Int64)Data2);
            packetWriter.Write(Data3);
            packetWriter.Write((Int64)Data4);
            packetWriter.Write((Int64)avatarDescription.Description.GetLongLength(0));
            packetWriter.Write(avatarDescription.Description);

            MainGame.networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.InOrder);//Send the message to all players.
        }

        /// <summary>
        /// Sends a custom message to another gamer.
        /// </summary>
        private void SendMessageToPlayer(NetworkPacketTypes Type, NetworkGamer ToWhom,
            int Data1, int Data2)
        {
            if (!NetworkSessionValid())
            {
                return;
            }

            // Same 18-byte layout as the two-value broadcast, but SendData is given a single
            // recipient.
            packetWriter.Write((Int16)Type);
            packetWriter.Write((Int64)Data1);
            packetWriter.Write((Int64)Data2);

            MainGame.networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.InOrder, ToWhom);//Send the message to this player.
        }

        /// <summary>
        /// Sends a custom message to another gamer.
        /// </summary>
        private void SendMessageToPlayer(NetworkPacketTypes Type, NetworkGamer ToWhom,
            int Data1, int Data2, long Data3, long Data4)
        {
            if (!NetworkSessionValid())
            {
                return;
            }

            // Four 64-bit fields after the type, sent only to ToWhom.
            packetWriter.Write((Int16)Type);
            packetWriter.Write((Int64)Data1);
            packetWriter.Write((Int64)Data2);
            packetWriter.Write((Int64)Data3);
            packetWriter.Write((Int64)Data4);

            MainGame.networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.InOrder, ToWhom);//Send the message to this player.
        }

        /// <summary>
        /// Sends a custom message to another gamer.
        /// </summary>
        private void SendMessageToPlayer(NetworkPacketTypes Type, NetworkGamer ToWhom,
            int Data1, int Data2, ulong Data3, long Data4,
            AvatarDescription avatarDescription)
        {
            if (!NetworkSessionValid())
            {
                return;
            }

            // Unlike the broadcast avatar form, Data3 is cast to Int64 here; the 8 bytes are the
            // same, and the description is again prefixed by its Int64 length.
            packetWriter.Write((Int16)Type);
            packetWriter.Write((Int64)Data1);
            packetWriter.Write((Int64)Data2);
            packetWriter.Write((Int64)Data3);
            packetWriter.Write((Int64)Data4);
            packetWriter.Write((Int64)avatarDescription.Description.GetLongLength(0));
            packetWriter.Write(avatarDescription.Description);

            MainGame.networkSession.LocalGamers[0].SendData(packetWriter, SendDataOptions.InOrder, ToWhom);//Send the message to this player.
        }

        /// <summary>
        /// Sends a custom message to another gamer.
        /// </summary>
        private void SendMessageToPlayer(int From, NetworkPacketTypes Type, NetworkGamer ToWhom,
            int Data1, int Data2, ulong Data3, long Data4,
            AvatarDescription avatarDescription)
        {
            if (!NetworkSessionValid())
            {
                return;
            }

            // Same layout as the avatar message above; the only difference is the sender.
            packetWriter.Write((Int16)Type);
            packetWriter.Write((Int64)Data1);
            packetWriter.Write((Int64)Data2);
            packetWriter.Write((Int64)Data3);
            packetWriter.Write((Int64)Data4);
            packetWriter.Write((Int64)avatarDescription.Description.GetLongLength(0));
            packetWriter.Write(avatarDescription.Description);

            // From picks which local gamer sends, so the packet comes from the gamer who owns the
            // seat rather than always the first local gamer.
            MainGame.networkSession.LocalGamers[From].SendData(packetWriter, SendDataOptions.InOrder, ToWhom);//Send the message to this player.
        }

        #endregion
    }
}
