/*
 * Sets up the blackjack table when a game starts, brings back the title screen when a game ends,
 * and moves the 3D camera between preset views. StartGame resets the table state, fills the seven
 * seats from local controllers, robots or network settings, and creates the dealer. It then calls
 * MoveCameraToLocation, which picks a camera and look-at target for a named view.
 * StartMovingCameraToPosition records where the camera is now and where it should end, and
 * UpdateAutoMoveCamera then eases between the two each time it is called. StartTitleScreen closes
 * the in-game windows, puts random avatars in the seats and reopens the title menu.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalviTro;
using Microsoft.Xna.Framework.Net;

namespace Avatar_Blackjack_Deluxe
{
    public partial class GamePlay : Screen
    {
        /// <summary>
        /// Resets the per-hand flags and timers, fills every seat's PlayersInfo entry, builds the
        /// name plate text and the dealer, then sends the camera to the dealing view. A host or
        /// single-player game seats the signed-in local players first and fills the rest with
        /// robots. A network client instead copies the table settings from the session and marks
        /// itself as waiting for the next hand.
        /// </summary>
        private void StartGame()
        {
            LastCardSeed = RandomNumbers.Next();

            // The title menu must close before the table is set up. StartTitleScreen reopens it
            // when the game returns to the title.
            TitleStartMenu.Close();
            SaveCounter = 0;
            VoiceChatters = 0;
            ComputerPauseTimer = 0;
            ComputerPauseNextState = TableState.None;
            DealingACard = false;
            ScoresVisible = false;
            CameraLocation = CameraLocations.None;
            // The goto location is cleared here so that the MoveCameraToLocation call at the end
            // of this method does not return early. That early return happens when the goto
            // location already equals the requested view.
            CameraGotoLocation = CameraLocations.None;
            GameSystem.CurrentSoundSystem.StopBackgroundMusic();
            GameSystem.CurrentSoundSystem.PlayBackgroundMusic((int)GameSounds.TitleStop);
            MainGame.GameSystem.BobSystem.ClearBackgroundShape();
            MainGame.GameSystem.BobSystem.TurnOffAllBobs(true);
            // Bob slot 16 is given the award notification object so that award pop-ups draw over
            // the table once the other bobs are switched off.
            MainGame.GameSystem.BobSystem.SetBobCustomDrawObject(16, MainGame.AwardNotifications);
            LastCardSeed = RandomNumbers.Next();
            // In trial mode the shared generator is replaced with one built from a constant seed.
            // Every later draw from RandomNumbers, such as deals and robot choices, then repeats
            // the same sequence in each trial game.
            if (Guide.IsTrialMode == true)
            {
                // fix certain cards for trial game
                RandomNumbers = new Random(0xDE52);
            }
            State = PlayState.WaitingForCatchUp;
            CurrentTableState = TableState.None;
            StepTimer = 0.0f;
            // The name plate background uses bob 9. It is created disabled and only shown once
            // ShowNamePlate is called for a seat.
            GameSystem.CurrentBobSystem.CreateBob(9, NamePlateAtX, NamePlateAtY, 9);
            GameSystem.CurrentBobSystem.SetBobEnabled(9, false);
            WaitForNextGame = false;
            // 4) establish sessions
            if (MainGame.networkSession != null)
            {
                // Only a joining client reads the settings. Its own GR_ values are replaced by the
                // session properties at indices 2 to 6, and its seat count by the session's
                // MaxGamers, so that its table matches the session.
                if (MainGame.networkSession.IsHost == false)
                {
                    // Mark all Players in the console as waiting till next deal
                    // fetch game options from network game session
                    GR_DealerType = MainGame.networkSession.SessionProperties[4].Value;
                    GR_Robots = MainGame.networkSession.SessionProperties[6].Value;
                    GR_RoomType = MainGame.networkSession.SessionProperties[3].Value;
                    GR_TableType = MainGame.networkSession.SessionProperties[2].Value;
                    GR_NumberOfDecks = MainGame.networkSession.SessionProperties[5].Value;
                    GR_MaxPlayers = MainGame.networkSession.MaxGamers;
                    // A client does not play the hand already under way. WaitForNextGame and the
                    // caption keep it out until the next deal, and FinishedGettingData shows that
                    // the table data has not yet arrived.
                    WaitForNextGame = true;
                    CaptionWindow.Open("Please wait for next hand.", 60.0f, false);

                    FinishedGettingData = false;

                }
            }

            if (MainGame.networkSession != null)
            {
                // Both handlers are added on every call to StartGame, for host and client alike,
                // so that seats can change as gamers join or leave during play.
                MainGame.networkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(networkSession_GamerJoined);
                MainGame.networkSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(networkSession_GamerLeft);
            }


            // set avatars

            // disable all avatars incase we are in a multiplayer game
            for (int i = 0; i < 7; i++)
            {
                // There are always seven seats, indices 0 to 6. Every avatar is hidden and every
                // seat emptied first so that only seats filled below (GR_MaxPlayers of them) play.
                AvatarPlayers[i].Enable(false);
                // IsPlaying is cleared for all seven seats here. Any seat not filled by the loops
                // below stays empty, including seats beyond GR_MaxPlayers.
                PlayersInfo[i].IsPlaying = false;
            }
            // setup other players (if any)

            if ((MainGame.networkSession == null) || (MainGame.networkSession.IsHost == true))
            {
                // if host

                // or normal player (single)
                // local players first
                int NoOfPlayers = 0;
                // Local players are packed into the lowest seats in controller order. For example,
                // if controllers 1 and 3 are playing, they take seats 0 and 1, NoOfPlayers ends at
                // 2, and robots start at seat 2.
                NumberOfLocalPlayers = 0;
                for (int j = 0; j < 4; j++)
                {
                    if (SelectPlayers.IsPlaying[j] == true)
                    {
                        // j is 0 to 3 and the helper is passed j + 1. The same index j also
                        // selects that controller's entry in MainGame.ControllerData.
                        SignedInGamer gamer = Gamer.SignedInGamers[GetPlayerIndexFromInt(j + 1)];
                        if (gamer != null)
                        {
                            PlayersInfo[NoOfPlayers].Name = gamer.Gamertag;
                            GamerProfile p = gamer.GetProfile();
                            PlayersInfo[NoOfPlayers].GamertagIcon = p.GamerPicture;
                            PlayersInfo[NoOfPlayers].Avatar = gamer.Avatar;
                            // A profile's favourite award selects both the icon, from
                            // AwardScreenClass.AwardImages, and the stored award number. Without
                            // save data, both are left empty.
                            if (MainGame.ControllerData[j].SaveData != null)
                            {
                                PlayersInfo[NoOfPlayers].FavoriteIcon = AwardScreenClass.AwardImages[MainGame.ControllerData[j].SaveData.FavoriteAward];
                                PlayersInfo[NoOfPlayers].FavoriteAward = MainGame.ControllerData[j].SaveData.FavoriteAward;
                            }
                            else
                            {
                                PlayersInfo[NoOfPlayers].FavoriteIcon = null;
                                PlayersInfo[NoOfPlayers].FavoriteAward = 0;
                            }
                        }
                        else
                        {
                            // A controller marked as playing with no signed-in gamer gets a
                            // numbered guest name and a random avatar, named after its controller
                            // and not its seat.
                            PlayersInfo[NoOfPlayers].Name = "Player #" + (j + 1).ToString();
                            PlayersInfo[NoOfPlayers].GamertagIcon = null;
                            PlayersInfo[NoOfPlayers].FavoriteIcon = null;
                            PlayersInfo[NoOfPlayers].FavoriteAward = 0;
                            PlayersInfo[NoOfPlayers].Avatar = AvatarDescription.CreateRandom();
                        }
                        // Money comes from the controller's save data. The 100-credit default is
                        // used only when that data is null.
                        if (MainGame.ControllerData[j].SaveData != null)
                        {
                            PlayersInfo[NoOfPlayers].Money = MainGame.ControllerData[j].SaveData.Money;
                        }
                        else
                        {
                            // if somehow a save scree is missing in trial
                            // or trial corrupt
                            // give the player 100 credits
                            PlayersInfo[NoOfPlayers].Money = 100;
                        }
                        PlayersInfo[NoOfPlayers].IsLocalPlayer = true;
                        PlayersInfo[NoOfPlayers].IsPlaying = true;
                        PlayersInfo[NoOfPlayers].IsStanding = false;
                        PlayersInfo[NoOfPlayers].IsWaiting = false;
                        // MultiplayerID stays 0 unless a network session exists and one of its
                        // local gamers uses this seat's controller.
                        PlayersInfo[NoOfPlayers].MultiplayerID = 0;
                        PlayersInfo[NoOfPlayers].PlayerNumber = NoOfPlayers;
                        PlayersInfo[NoOfPlayers].Controller = GetPlayerIndexFromInt(j + 1);
                        PlayersInfo[NoOfPlayers].LocalPlayerUIPosition = NoOfPlayers;

                        PlayersInfo[NoOfPlayers].IsComputerPlayer = false;
                        PlayersInfo[NoOfPlayers].Cards = new int[5];
                        PlayersInfo[NoOfPlayers].SplitCards = new int[5];

                         // get the id
                        if (MainGame.networkSession != null)
                        {
                            
                            // The loop finds the session gamer on the same PlayerIndex as this
                            // seat's controller and copies its network Id. The break keeps the
                            // first match.
                            for (int k = 0; k < MainGame.networkSession.LocalGamers.Count; k++)
                            {
                                
                                if (MainGame.networkSession.LocalGamers[k].SignedInGamer.PlayerIndex
                                    == PlayersInfo[NoOfPlayers].Controller)
                                {
                                    PlayersInfo[NoOfPlayers].MultiplayerID = MainGame.networkSession.LocalGamers[k].Id;
                                    break;
                                }
                            }
                        }

                        // change players avatar
                        AvatarPlayers[NoOfPlayers].ChangeAvatar(PlayersInfo[NoOfPlayers].Avatar);
                        // reappear
                        AvatarPlayers[NoOfPlayers].Enable(true);
                        // Every seat starts with a previous bet of 10, which later hands can reuse
                        // as their starting wager.
                        PlayersInfo[NoOfPlayers].PreviousBet = 10;
                        NoOfPlayers++;
                        NumberOfLocalPlayers++;
                    }
                }


                // now reamining players
                for (int i = NoOfPlayers; i < GR_MaxPlayers; i++)
                {
                    // NoOfPlayers and i rise together, so both give the seat being filled. The
                    // robot name uses the seat number plus one: with 2 local players and
                    // GR_MaxPlayers of 7, seats 2 to 6 become Robot #3 to Robot #7.
                    PlayersInfo[NoOfPlayers].Name = "Robot #" + (i + 1).ToString();
                    PlayersInfo[NoOfPlayers].GamertagIcon = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Icons\\\\Robot");
                    PlayersInfo[NoOfPlayers].FavoriteIcon = null;
                    PlayersInfo[NoOfPlayers].FavoriteAward = 0;
                    PlayersInfo[NoOfPlayers].Avatar = AvatarDescription.CreateRandom();
                    PlayersInfo[NoOfPlayers].Money = 100;
                    PlayersInfo[NoOfPlayers].IsLocalPlayer = false;
                    // Robots sit and play only when GR_Robots is 1. Any other value leaves the
                    // seat filled with data but not playing, and its avatar hidden.
                    if (GR_Robots == 1)
                    {
                        PlayersInfo[NoOfPlayers].IsPlaying = true;
                        PlayersInfo[NoOfPlayers].IsComputerPlayer = true;
                        AvatarPlayers[NoOfPlayers].ChangeAvatar(PlayersInfo[NoOfPlayers].Avatar);
                        // reappear
                        AvatarPlayers[NoOfPlayers].Enable(true);
                    }
                    else
                    {
                        PlayersInfo[NoOfPlayers].IsPlaying = false;
                        PlayersInfo[NoOfPlayers].IsComputerPlayer = false;
                        AvatarPlayers[NoOfPlayers].Enable(false);
                    }
                    PlayersInfo[NoOfPlayers].IsStanding = false;
                    PlayersInfo[NoOfPlayers].MultiplayerID = 0;
                    PlayersInfo[NoOfPlayers].PlayerNumber = NoOfPlayers;
                    // Robot seats get a controller from the seat number plus one, not a real pad.
                    // LocalPlayerUIPosition 0 marks them as having no local UI slot.
                    PlayersInfo[NoOfPlayers].Controller = GetPlayerIndexFromInt(i + 1);
                    PlayersInfo[NoOfPlayers].LocalPlayerUIPosition = 0;
                    PlayersInfo[NoOfPlayers].PreviousBet = 10;
                    PlayersInfo[NoOfPlayers].Cards = new int[5];
                    PlayersInfo[NoOfPlayers].SplitCards = new int[5];
                    NoOfPlayers++;

                }
            }
            else
            {

                // multiplayer as client
                int NoOfPlayers = 0;
                // A client seats no local players here. Every seat up to GR_MaxPlayers gets a
                // robot entry, using the robot setting read from the session above.
                NumberOfLocalPlayers = 0;

                for (int i = NoOfPlayers; i < GR_MaxPlayers; i++)
                {
                    PlayersInfo[NoOfPlayers].Name = "Robot #" + (i + 1).ToString();
                    PlayersInfo[NoOfPlayers].GamertagIcon = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Icons\\\\Robot");
                    PlayersInfo[NoOfPlayers].FavoriteIcon = null;
                    PlayersInfo[NoOfPlayers].FavoriteAward = 0;
                    PlayersInfo[NoOfPlayers].Avatar = AvatarDescription.CreateRandom();
                    PlayersInfo[NoOfPlayers].Money = 100;
                    PlayersInfo[NoOfPlayers].IsLocalPlayer = false;
                    if (GR_Robots == 1)
                    {
                        PlayersInfo[NoOfPlayers].IsPlaying = true;
                        PlayersInfo[NoOfPlayers].IsComputerPlayer = true;
                        AvatarPlayers[NoOfPlayers].ChangeAvatar(PlayersInfo[NoOfPlayers].Avatar);
                        // reappear
                        AvatarPlayers[NoOfPlayers].Enable(true);
                    }
                    else
                    {
                        PlayersInfo[NoOfPlayers].IsPlaying = false;
                        PlayersInfo[NoOfPlayers].IsComputerPlayer = false;
                        AvatarPlayers[NoOfPlayers].Enable(false);
                    }
                    PlayersInfo[NoOfPlayers].IsStanding = false;
                    PlayersInfo[NoOfPlayers].MultiplayerID = 0;
                    PlayersInfo[NoOfPlayers].PlayerNumber = NoOfPlayers;
                    PlayersInfo[NoOfPlayers].Controller = GetPlayerIndexFromInt(i + 1);
                    PlayersInfo[NoOfPlayers].LocalPlayerUIPosition = 0;
                    PlayersInfo[NoOfPlayers].PreviousBet = 10;
                    PlayersInfo[NoOfPlayers].Cards = new int[5];
                    PlayersInfo[NoOfPlayers].SplitCards = new int[5];
                    NoOfPlayers++;
                }
            }
            // The name plate text uses text objects 10 (gamertag), 12 (credits), 14 (bet) and 13
            // (last win). These are placed at offsets from NamePlateAtX and NamePlateAtY so that
            // they line up with bob 9.
            MainGame.GameSystem.TextSystem.CreateTextObject(10, 8,
                CurrentGamerTag, NamePlateAtX + 90 + 2, NamePlateAtY + 6);
            MainGame.GameSystem.TextSystem.CreateTextObject(12, 8,
                "Credits: " + 0, NamePlateAtX + 90 + 2, NamePlateAtY + 14 + 17);
            MainGame.GameSystem.TextSystem.CreateTextObject(14, 8,
                "Bet: 1", NamePlateAtX + 90 + 2, NamePlateAtY + 14 + 34 + 8);
            MainGame.GameSystem.TextSystem.CreateTextObject(13, 8,
                "Last Win: 0", NamePlateAtX + 280, NamePlateAtY + 14 + 34 + 8);
            MainGame.GameSystem.TextSystem.SetTextObjectColor(13, Color.Yellow);
            MainGame.GameSystem.TextSystem.SetTextObjectColor(14, Color.LightBlue);
            GameSystem.CurrentBobSystem.CreateBob(11, NamePlateAtX + 20, NamePlateAtY + 16, 9);
            // The in-game dealer is built from GR_DealerType. For a client, that value was just
            // read from the session, so every machine shows the same dealer.
            DealerAvatar = GameSystem.Current3DSystem.CreateAvatar(1, 5, 0.0f, 5.0f,
                55.0f, AvatarDealers.GetDealerAvatarDescription(GamePlay.GR_DealerType), true, false);
            DealerAvatar.SetScale(50, 50, 50);
            DealerAvatar.PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand0);
            // Room and table texture follow the game settings here, whereas StartTitleScreen
            // always resets both to 0.
            MakeRoom(GR_RoomType);
            SetTableTexture(GR_TableType);
            IsOnTitleScreen = false;
            // Bob 3 is the one StartTitleScreen creates, centred near the bottom of the screen. It
            // fades out and is removed over 2.0 rather than vanishing at once.
            MainGame.GameSystem.BobSystem.SetBobFadeandKill(3, 2.0);
            CurrentTableState = TableState.None;
            IsOnline = false;
            IsWaiting = false;
            CameraTimer = 0;
            // The dealing view is chosen last, after DealerAvatar exists, because
            // MoveCameraToLocation reads the dealer's position for its look-at target.
            MoveCameraToLocation(CameraLocations.DealerDealing);
            HideNamePlate();
        }

        /// <summary>
        /// Starts a move back to the stored MoveToPosition and MoveLookToPosition, which hold
        /// whatever the last MoveCameraToLocation call set. CameraGotoLocation is left unchanged,
        /// so when the move ends, UpdateAutoMoveCamera copies the previous goto location into
        /// CameraAtLocation.
        /// </summary>
        private void MoveCameraToGameStandardPosition()
        {
            HideAvatar = false;
            CameraLocation = CameraLocations.Standard;
            StartMovingCameraToPosition(MoveToPosition, MoveLookToPosition, 0.75f);
        }


        /// <summary>
        /// Sets the picture-in-picture camera to one of two fixed overhead views. Which only
        /// matters when it is -1, which gives a lower camera above a nearer point. Any other value
        /// gives the higher view aimed further along Z.
        /// </summary>
        private static void SetPIPCameraStandardPosition(int Which)
        {
            if (Which == -1)
            {
                PIPPostion.X = 7.0f;
                PIPPostion.Y = 60.0f;
                PIPPostion.Z = 25.0f;
                PIPLookAt.X = 7.0f;
                PIPLookAt.Y = 0.0f;
                PIPLookAt.Z = 26.0f;
            }
            else
            {
                PIPPostion.X = 7.0f;
                PIPPostion.Y = 70.0f;
                PIPPostion.Z = 5.0f;
                PIPLookAt.X = 7.0f;
                PIPLookAt.Y = 0.0f;
                PIPLookAt.Z = 60.0f;
            }
        }


        /// <summary>
        /// Places the picture-in-picture camera at the same height as its target and 95 units back
        /// along Z, for a level view of the model being customised.
        /// </summary>
        private static void SetPIPCameraCustomizePosition()
        {

            PIPPostion.X = 5.0f;
            PIPPostion.Y = 50.0f;
            PIPPostion.Z = -35.0f;
            PIPLookAt.X = 0.0f;
            PIPLookAt.Y = 50.0f;
            PIPLookAt.Z = 60.0f;
        }

        /// <summary>
        /// Picks a fixed camera spot and look-at point for the named view, shows or hides the name
        /// plate, and starts a 0.75-speed move there. A request is ignored if that view is already
        /// the move target, or if the camera is already resting at it.
        /// </summary>
        private void MoveCameraToLocation(CameraLocations NewLocation)
        {
            if (CameraGotoLocation == NewLocation)
            {
                return;
            }
            if ((CameraAtLocation == NewLocation) && (AutoMoveCamera == false))
            {
                return;
            }
            CameraGotoLocation = NewLocation;

            switch (NewLocation)
            {
                // The dealing view sits high and behind the dealer's line. Its look-at point takes
                // the dealer's X and Z, lowers Y to 30, and pushes Z forward by lookAhead.
                case CameraLocations.DealerDealing:
                    MoveToPosition = Vector3.Zero;
                    MoveToPosition.Y = 180.0f;
                    MoveToPosition.Z = -100.0f;
                    DealerAvatar.GetPosition(out MoveLookToPosition);
                    MoveLookToPosition.Y = 30.0f;
                    MoveLookToPosition.Z += lookAhead;
                    HideNamePlate();
                    break;

                // The playing and talking views use the same camera spot and aim at the dealer at
                // height 40.
                case CameraLocations.DealerPlaying:

                    MoveToPosition = Vector3.Zero;
                    MoveToPosition.Y = 110.0f;
                    MoveToPosition.Z = -70.0f;
                    DealerAvatar.GetPosition(out MoveLookToPosition);
                    MoveLookToPosition.Y = 40.0f;
                    HideNamePlate();
                    break;

                case CameraLocations.DealerTalking:

                    MoveToPosition = Vector3.Zero;
                    MoveToPosition.Y = 110.0f;
                    MoveToPosition.Z = -70.0f;
                    DealerAvatar.GetPosition(out MoveLookToPosition);
                    MoveLookToPosition.Y = 40.0f;
                    HideNamePlate();
                    break;

                // Each PlayerNPlaying case sets all three camera components at height 80, aimed at
                // height 40 near that seat, and shows name plate N - 1. Seats are mirrored across
                // X = 0: Player1 at X -84.6 pairs with Player7 at X 84.6, and Player4 sits near
                // the centre.
                case CameraLocations.Player1Playing:
                    MoveToPosition.Y = 80.0f;
                    MoveToPosition.X = -84.6f;
                    MoveToPosition.Z = 59.6f;

                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.X = -83.8f;
                    MoveLookToPosition.Z = -15.7f;
                    ShowNamePlate(0);
                    break;

                // The WinLose views rise to height 110 and look across the table from nearer the
                // centre line. For example, Player1 is viewed from X -25.2, looking out to X
                // -125.6.
                case CameraLocations.Player1WinLose:

                    MoveToPosition.X = -25.2f;
                    MoveToPosition.Y = 110.0f;
                    MoveToPosition.Z = 43.5f;
                    MoveLookToPosition.X = -125.6f;
                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.Z = -8.5f;
                    ShowNamePlate(0);
                    break;
                case CameraLocations.Player2Playing:
                    MoveToPosition.Y = 80.0f;
                    MoveToPosition.X = -52.7f;
                    MoveToPosition.Z = 50.9f;

                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.X = -62.4f;
                    MoveLookToPosition.Z = -34.9f;
                    ShowNamePlate(1);
                    break;

                case CameraLocations.Player2WinLose:
                    MoveToPosition.X = -24.6f;
                    MoveToPosition.Y = 110.0f;
                    MoveToPosition.Z = 34.9f;
                    MoveLookToPosition.X = -71.4f;
                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.Z = -43.7f;
                    ShowNamePlate(1);
                    break;
                case CameraLocations.Player3Playing:
                    MoveToPosition.Y = 80.0f;
                    MoveToPosition.X = -29.5f;
                    MoveToPosition.Z = 49.6f;

                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.X = -36.3f;
                    MoveLookToPosition.Z = -47.6f;
                    ShowNamePlate(2);
                    break;

                case CameraLocations.Player3WinLose:

                    MoveToPosition.X = -24.5f;
                    MoveToPosition.Y = 110.0f;
                    MoveToPosition.Z = 48.2f;
                    MoveLookToPosition.X = -37.6f;
                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.Z = -60.0f;
                    ShowNamePlate(2);
                    break;

                case CameraLocations.Player4Playing:
                    MoveToPosition.Y = 80.0f;
                    MoveToPosition.X = 2.0f;
                    MoveToPosition.Z = 44.4f;

                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.X = 1.8f;
                    MoveLookToPosition.Z = -41.7f;
                    ShowNamePlate(3);
                    break;

                case CameraLocations.Player4WinLose:
                    MoveToPosition.X = 0.8f;
                    MoveToPosition.Y = 110.0f;
                    MoveToPosition.Z = 57.1f;
                    MoveLookToPosition.X = 1.58f;
                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.Z = -71.9f;
                    ShowNamePlate(3);
                    break;

                case CameraLocations.Player5Playing:
                    MoveToPosition.Y = 80.0f;
                    MoveToPosition.X = 29.5f;
                    MoveToPosition.Z = 49.6f;

                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.X = 36.3f;
                    MoveLookToPosition.Z = -47.6f;
                    ShowNamePlate(4);
                    break;

                case CameraLocations.Player5WinLose:

                    MoveToPosition.X = 24.5f;
                    MoveToPosition.Y = 110.0f;
                    MoveToPosition.Z = 48.2f;
                    MoveLookToPosition.X = 37.6f;
                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.Z = -60.0f;
                    ShowNamePlate(4);
                    break;

                case CameraLocations.Player6Playing:
                    MoveToPosition.Y = 80.0f;
                    MoveToPosition.X = 52.7f;
                    MoveToPosition.Z = 60.9f;

                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.X = 62.4f;
                    MoveLookToPosition.Z = -34.9f;
                    ShowNamePlate(5);
                    break;

                case CameraLocations.Player6WinLose:
                    MoveToPosition.X = 24.6f;
                    MoveToPosition.Y = 110.0f;
                    MoveToPosition.Z = 34.9f;
                    MoveLookToPosition.X = 71.4f;
                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.Z = -43.7f;
                    ShowNamePlate(5);
                    break;
                case CameraLocations.Player7Playing:
                    MoveToPosition.Y = 80.0f;
                    MoveToPosition.X = 84.6f;
                    MoveToPosition.Z = 59.6f;

                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.X = 83.8f;
                    MoveLookToPosition.Z = -15.7f;
                    ShowNamePlate(6);
                    break;

                case CameraLocations.Player7WinLose:

                    MoveToPosition.X = 25.2f;
                    MoveToPosition.Y = 110.0f;
                    MoveToPosition.Z = 43.5f;
                    MoveLookToPosition.X = 125.6f;
                    MoveLookToPosition.Y = 40.0f;
                    MoveLookToPosition.Z = -8.5f;
                    ShowNamePlate(6);
                    break;

            }
            // Any view with no case, such as Standard or None, keeps the previous targets but
            // still starts a new move.
            StartMovingCameraToPosition(MoveToPosition, MoveLookToPosition, 0.75f);
        }

        /// <summary>
        /// Captures the camera's current position and look-at point as the start of the move. A
        /// move can therefore begin mid-flight without a jump. Speed is the share of the move done
        /// per second, so 0.75 finishes in about 1.33 seconds.
        /// </summary>
        private void StartMovingCameraToPosition(Vector3 EndCamera, Vector3 EndLookAt, float Speed)
        {
            CameraStartLocation = CameraPosition;
            CameraLookatStartLocation = CameraLookatPosition;
            CameraEndLocation = EndCamera;
            CameraLookatEndLocation = EndLookAt;
            AutoMoveCamera = true;
            AutoMoveAmount = 0.0f;
            AutoMoveSpeed = Speed;
        }

        /// <summary>
        /// Unlike the overload above, this one does not set AutoMoveSpeed. The move keeps whatever
        /// speed the last move used.
        /// </summary>
        private void StartMovingCameraToPosition(float EndCameraX, float EndCameraY, float EndCameraZ, float EndLookAtX,
            float EndLookAtY, float EndLookAtZ)
        {
            CameraStartLocation = CameraPosition;
            CameraLookatStartLocation = CameraLookatPosition;
            CameraEndLocation.X = EndCameraX;
            CameraEndLocation.Y = EndCameraY;
            CameraEndLocation.Z = EndCameraZ;
            CameraLookatEndLocation.X = EndLookAtX;
            CameraLookatEndLocation.Y = EndLookAtY;
            CameraLookatEndLocation.Z = EndLookAtZ;
            AutoMoveCamera = true;
            AutoMoveAmount = 0.0f;
        }


        /// <summary>
        /// Advances progress by elapsed time times speed and clamps it at 1. It then places the
        /// camera and its target with SmoothStep, which eases in and out. For example, at progress
        /// 0.25 SmoothStep gives 3(0.25)² - 2(0.25)³ = 0.15625, so a move from Y 180 to Y 80 is at
        /// 164.375.
        /// </summary>
        private void UpdateAutoMoveCamera(double SecondsPassed)
        {
            AutoMoveAmount += (float)SecondsPassed * AutoMoveSpeed;
            // Reaching 1 ends the move: AutoMoveCamera is cleared, and the goto location becomes
            // the location the camera is at. That lets MoveCameraToLocation ignore repeated
            // requests for it.
            if (AutoMoveAmount >= 1.0f)
            {
                AutoMoveAmount = 1.0f;
                AutoMoveCamera = false;
                CameraAtLocation = CameraGotoLocation;
                // The avatar is hidden only when CameraLocation, not the goto location, is Reels
                // or PayTable when the move ends.
                if ((CameraLocation == CameraLocations.Reels) || (CameraLocation == CameraLocations.PayTable))
                {
                    HideAvatar = true;
                }
                else
                {
                    HideAvatar = false;
                }
            }
            CameraPosition.X = MathHelper.SmoothStep(CameraStartLocation.X, CameraEndLocation.X, AutoMoveAmount);
            CameraPosition.Y = MathHelper.SmoothStep(CameraStartLocation.Y, CameraEndLocation.Y, AutoMoveAmount);
            CameraPosition.Z = MathHelper.SmoothStep(CameraStartLocation.Z, CameraEndLocation.Z, AutoMoveAmount);
            CameraLookatPosition.X = MathHelper.SmoothStep(CameraLookatStartLocation.X, CameraLookatEndLocation.X,
                AutoMoveAmount);
            CameraLookatPosition.Y = MathHelper.SmoothStep(CameraLookatStartLocation.Y, CameraLookatEndLocation.Y,
                AutoMoveAmount);
            CameraLookatPosition.Z = MathHelper.SmoothStep(CameraLookatStartLocation.Z, CameraLookatEndLocation.Z,
                AutoMoveAmount);
            // The camera and view matrix are pushed on every call, including the final clamped
            // one, so the camera rests exactly on the end point.
            MainGame.GameSystem.Graphics3DSystem.SetCamera(ref CameraPosition);
            Matrix.CreateLookAt(ref CameraPosition, ref CameraLookatPosition,
                ref VectorUp, out viewMatrix);
            MainGame.GameSystem.Graphics3DSystem.SetView(ref viewMatrix);
        }

        /// <summary>
        /// Creates the title-screen avatar for a seat as 3D object 10 + Which, so seats 0 to 6 use
        /// objects 10 to 16. It picks a male or female body with equal odds (Next(100) below 50),
        /// scales it like the dealer, plays one of eight stand animations, and turns it about Y by
        /// the given angle in degrees.
        /// </summary>
        private void CreateRandomAvatarPlayer(int Which, float x, float y, float z, float rotation)
        {
            // enable and create
            if (RandomNumbers.Next(100) < 50)
            {
                AvatarPlayers[Which] = GameSystem.Current3DSystem.CreateAvatar(
                    1,
                    10 + Which, x, y, z,
                    AvatarDescription.CreateRandom(AvatarBodyType.Male),
                    true, false);
            }
            else
            {
                AvatarPlayers[Which] = GameSystem.Current3DSystem.CreateAvatar(
                    1,
                    10 + Which, x, y, z,
                    AvatarDescription.CreateRandom(AvatarBodyType.Female),
                    true, false);
            }
            AvatarPlayers[Which].SetScale(50, 50, 50);
            // Next(8) returns 0 to 7, and each value maps to the matching Stand preset, so every
            // case is covered.
            int Animation = RandomNumbers.Next(8);
            switch (Animation)
            {
                case 0:

                    AvatarPlayers[Which].PlayPresetAvatarAnimation(
                        AvatarAnimationPreset.Stand0);
                    break;
                case 1:

                    AvatarPlayers[Which].PlayPresetAvatarAnimation(
                        AvatarAnimationPreset.Stand1);
                    break;
                case 2:

                    AvatarPlayers[Which].PlayPresetAvatarAnimation(
                        AvatarAnimationPreset.Stand2);
                    break;
                case 3:

                    AvatarPlayers[Which].PlayPresetAvatarAnimation(
                        AvatarAnimationPreset.Stand3);
                    break;
                case 4:

                    AvatarPlayers[Which].PlayPresetAvatarAnimation(
                        AvatarAnimationPreset.Stand4);
                    break;
                case 5:

                    AvatarPlayers[Which].PlayPresetAvatarAnimation(
                        AvatarAnimationPreset.Stand5);
                    break;
                case 6:

                    AvatarPlayers[Which].PlayPresetAvatarAnimation(
                        AvatarAnimationPreset.Stand6);
                    break;
                case 7:

                    AvatarPlayers[Which].PlayPresetAvatarAnimation(
                        AvatarAnimationPreset.Stand7);
                    break;
            }

            AvatarPlayers[Which].SetRotation(0, MathHelper.ToRadians(rotation), 0);
        }

        public void StartTitleScreen(bool FromCredits)
        {
            ForceTitleScreen = false;
            GameSystem.CurrentBobSystem.CloseAllWindows();
            CustomizeWindow.Close();
            SelectPlayers.Close();
            // DealingCard is checked for null because it may not exist yet if no hand has been
            // dealt.
            if (DealingCard != null)
            {
                DealingCard.Enable(false);
            }
            DealingACard = false;
            TimeWindow.Close();
            SelectMove.Shut();
            ClosePIPWindow();
            BettingWindows[0].Shut();
            BettingWindows[1].Shut();
            BettingWindows[2].Shut();
            BettingWindows[3].Shut();
            InsuranceWindows[0].Shut();
            InsuranceWindows[1].Shut();
            InsuranceWindows[2].Shut();
            InsuranceWindows[3].Shut();

            ReturnToGameWindows[0].Shut();
            ReturnToGameWindows[1].Shut();
            ReturnToGameWindows[2].Shut();
            ReturnToGameWindows[3].Shut();
            MakeRoom(0);
            SetTableTexture(0);
            // Cards and chips are redrawn after the room reset so that no leftover table objects
            // carry over to the title scene.
            UpdatePlayerCards();
            UpdateTableChips();
            MainGame.GameSystem.BobSystem.TurnOffAllBobs(true);
            Copyright1 = 200;
            Copyright2 = Copyright1 + MainGame.GameSystem.BobSystem.GetBobShapeWidth(4) + 60;
            CopyrightY = 648 - MainGame.GameSystem.BobSystem.GetBobShapeHeight(4) + 32;
            MainGame.GameSystem.BobSystem.CreateBobAndFadeIn(1, 0, 0, 2, 2.0f);
            // Bob 3 is centred on a 1280-wide screen. For example, if shape 4 is 400 wide, it
            // starts at x 440. StartGame later fades this bob out.
            MainGame.GameSystem.BobSystem.CreateBobAndFadeIn(3, (1280 -
                MainGame.GameSystem.BobSystem.GetBobShapeWidth(4)) / 2, CopyrightY, 4, 2.0f);
            PlayerSaveData data = new PlayerSaveData();
            CaptionWindow.Close();
            CameraAtLocation = CameraLocations.None;
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                // Every signed-in gamer's presence is set to the same numeric mode, cast straight
                // to GamerPresenceMode.
                gamer.Presence.PresenceMode = (GamerPresenceMode)46;
            }
            // Coming back from the credits keeps the dealer and seat avatars already in the scene,
            // so this rebuild only runs otherwise.
            if (FromCredits == false)
            {
                // random dealer avatar
                if (RandomNumbers.Next(100) < 50)
                {
                    // Half the time the title dealer type is 0 to 2, otherwise 7 to 9.
                    // GR_DealerType is a shared static, so this also changes the setting a later
                    // game starts with unless something resets it.
                    GR_DealerType = RandomNumbers.Next(3);
                }
                else
                {
                    GR_DealerType = 7 + RandomNumbers.Next(3);
                }
                DealerAvatar = GameSystem.Current3DSystem.CreateAvatar(1, 5, 0.0f,
                    0.0f, 60.0f, AvatarDealers.GetDealerAvatarDescription(GamePlay.GR_DealerType), true, false);
                DealerAvatar.SetScale(50, 50, 50);
                DealerAvatar.PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand0);
                // random players
                CreateRandomAvatarPlayer(0, -123.0f, 0.0f, -18.0f, 240.0f);
                CreateRandomAvatarPlayer(1, -85.0f, 0.0f, -51.0f, 210.0f);
                CreateRandomAvatarPlayer(2, -35.0f, 0.0f, -59.0f, 180.0f);
                CreateRandomAvatarPlayer(3, 0.0f, 0.0f, -59.0f, 180.0f);
                CreateRandomAvatarPlayer(4, 35.0f, 0.0f, -59.0f, 180.0f);
                CreateRandomAvatarPlayer(5, 85.0f, 0.0f, -51.0f, 150.0f);
                CreateRandomAvatarPlayer(6, 123.0f, 0.0f, -18.0f, 120.0f);
            }
            IsOnTitleScreen = true;
            // State returns to WaitingForCatchUp, the same state StartGame sets, with
            // IsOnTitleScreen now telling the two phases apart.
            State = PlayState.WaitingForCatchUp;
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = (GamerPresenceMode)46;
            }
            TitleStartMenu.Open();
            GameSystem.CurrentSoundSystem.StopBackgroundMusic();
            // The title loop starts after any current track is stopped, and the room background
            // sound plays alongside it.
            GameSystem.CurrentSoundSystem.PlayBackgroundMusic((int)GameSounds.TitleStart);
            GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.RoomBackground);
        }
    }
}
