/*
 * Runs the blackjack table screen, from the title screen through play. The constructor builds the
 * 2D shapes, the lit 3D room, the table, the card faces and the per-seat window objects, then
 * starts on the title screen. Each frame, Update moves through an ordered chain of checks: save
 * requests, idle animations, storage choice, purchase refresh, the quit prompt, the title screen,
 * scores, voice and presence, network reads, button toggles, the pause and message windows, and
 * invites. Several of these return early, so the table logic at the end (windows, card dealing,
 * the computer pause, ProcessHost and ProcessGame) runs only once nothing ahead of it has claimed
 * the frame. PlayersInfo, MainGame.networkSession and the shared input system are the state read
 * across these steps.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System;
using TalviTro;
using System.Xml.Serialization;

namespace Avatar_Blackjack_Deluxe
{
    public partial class GamePlay : Screen
    {
        /// <summary>
        /// Scans every one of the GR_MaxPlayers seats for a local player whose Controller equals
        /// the profile's PlayerIndex. A remote seat never matches, because IsLocalPlayer is tested
        /// first. Update uses this to decide whose rich presence it sets.
        /// </summary>
        private bool IsSignedInGamerPlaying(SignedInGamer sg)
        {
            for (int i = 0; i < GR_MaxPlayers; i++)
            {
                if ((PlayersInfo[i].IsLocalPlayer) && (PlayersInfo[i].Controller == sg.PlayerIndex))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The steps run in order: windows and fields, 2D shapes, 3D system and lighting, models
        /// and table, camera, menus, per-seat windows, card shapes, table cards and chips, and
        /// finally the title screen. CreateTableCards and CreateTableChips come after the card
        /// shapes are loaded.
        /// </summary>
        public GamePlay(Microsoft.Xna.Framework.Game thegame) : base(thegame)
        {

            SelectMove = new SelectMoveWindow();
            // Each array holds four slots, indexed 0 to 3 by Update's loops. The elements are only
            // filled near the end of the constructor, so nothing before that point may touch them.
            BettingWindows = new BettingWindow[4];
            InsuranceWindows = new InsuranceWindow[4];
            ReturnToGameWindows = new ReturnToGameWindow[4];
            
            AllowComputerVoice = true;
            AllowMusic = true;

            // Holds 25 text-object slots; only the array is allocated here.
            TextObjects = new LANVANIATextObject[25];

            SlottsoTextColor1 = Color.White;
            SlottsoTextColor2 = Color.White;
            
            packetReader = new PacketReader();
            IsWaiting = true;

            // There are 7 seat rows, one for each PlayerNCardModelStart constant, and each row
            // holds 4 chips, 5 hand cards and 5 split cards. The card start ids are 10 apart,
            // which fits 5 hand plus 5 split cards; the chip start ids are 5 apart. The dealer
            // gets 11 card models.
            PlayerChips = new LANVANIA3DObject[7, 4];
            PlayerCards = new LANVANIA3DObject[7, 5];
            PlayerSplitCards = new LANVANIA3DObject[7, 5];
            DealerCardsModels = new LANVANIA3DObject[11];

            // Initialize the camera
            CameraPosition = new Vector3(0, 9, -34);
            // These camera values are temporary: the position and look-at point are replaced
            // further down, before the listener and view matrix are set.
            CameraLookatPosition = new Vector3(0, 10, 0);

            CameraForwardDirection = Vector3.Backward;
            cameraReference = new Vector3(0, 0, 10.0f);

            // State is set here and again after the camera setup. This first assignment is the one
            // in effect during the steps in between.
            State = PlayState.WaitingForCatchUp;

            DealCardDelayTime = 0.05f;
            AllowEmote = true;

            StartDealPosition = Vector3.Zero;
            EndDealPosition = Vector3.Zero;

            projectionMatrix = Matrix.Identity;

            MoveToPosition = Vector3.Zero;
            MoveLookToPosition = Vector3.Zero;

            CameraStartLocation = Vector3.Zero;
            CameraLookatStartLocation = Vector3.Zero;
            CameraEndLocation = Vector3.Zero;
            CameraLookatEndLocation = Vector3.Zero;

            AutoMoveSpeed = 1;

            CaptionMessage = "";
            CaptionLargeFont = true;

            RandomNumbers = new Random();

            // Clears any 2D bobs before the title and window shapes are created. Shapes are later
            // referred to by the numeric ids 2, 4, 6, 8 and 9.
            MainGame.GameSystem.BobSystem.TurnOffAllBobs(true);

            Instructions = new InstructionsWindow();
            Scores = new OnlineScores();
            
            SoundConfig = new MusicSoundConfig();

            TimeWindow = new TimerWindow();

            MessageWindow = new MessageBox(30);
            QuitWindow = new MessageBox(32);

            MainGame.GameSystem.BobSystem.SetBackgroundColor(Color.Black);

            MainGame.GameSystem.BobSystem.CreateShape(2, @"Title Screen\TitleText");
            MainGame.GameSystem.BobSystem.CreateShape(4, @"Title Screen\Copyright");

            MainGame.GameSystem.BobSystem.CreateShape(8, @"Windows\Saving");
            MainGame.GameSystem.BobSystem.CreateShape(9, @"Windows\UI_NamePlate");
            MainGame.GameSystem.BobSystem.CreateShape(6, @"Windows\DealerText");

            // Fade the screen in
            MainGame.GameSystem.BobSystem.BackgroundStartEntireScreenFade(false, 1.0, Color.Black);

            // All Current3DSystem calls in this constructor come after Initialize3D.
            MainGame.GameSystem.Initialize3D(MainGame.graphics, false);
            GameSystem.Current3DSystem.Enable(true);
            GameSystem.Current3DSystem.SetSplitScreen(SplitScreenTypes.None);

            // Both sizes are cast to float so the aspect ratio keeps its fraction. For example,
            // 1280/720 gives about 1.778, while integer division would give 1 and stretch the
            // scene.
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(viewAngle, (float)Program.DrawWidth / (float)Program.DrawHeight, nearClip, farClip);

            GameSystem.Current3DSystem.SetProjection(ref projection);

            GameSystem.Current3DSystem.SetGlobalAmbient(0.35f, 0.35f, 0.35f);

            GameSystem.Display3DAfter2D = false;

            //Picture-In-Picture projection matrix
            PIPProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(viewAngle, 1.0f, nearClip, farClip);

            // The vector (30, 100, -80) has length sqrt(17300), about 131.5, so it normalizes to
            // roughly (0.228, 0.760, -0.608). The light is created through CreateGlobalPointLight
            // and then marked directional by setting IsDirectional to 1.
            Vector3 lightDirection = Vector3.Normalize(new Vector3(30, 100, -80));
            LANVANIA3DLight light = MainGame.GameSystem.Graphics3DSystem.CreateGlobalPointLight(lightDirection, new Vector4(1.0f, 1.0f, 1.0f, 1.0f), 100);
            light.IsDirectional = 1;
            light.Enabled = true;

            // Creates world module 1 and a list of 15 model slots. Model ids 1 to 4 are then
            // loaded as the room, the table, the card and the chip.
            GameSystem.Current3DSystem.CreateWorldModule(1, 0f, 0f, 0f, true);
            GameSystem.Current3DSystem.CreateModelsList(15);

            GameSystem.Current3DSystem.CreateModel(1, @"Models\Rooms\Default\Room", false, false);
            GameSystem.Current3DSystem.CreateModel(2, @"Models\Table\BJTable", false, false);
            GameSystem.Current3DSystem.CreateModel(3, @"Models\Card\Card", true, false);
            GameSystem.Current3DSystem.CreateModel(4, @"Models\Chip\Chip", false, false);
            
            float Tposx = 0.0f;
            float Tposy = 0.0f;
            float Tposz = 0.0f;

            // The table is an object built from model 2 at the origin. It has a wood texture with
            // a bump map on part 0 and the felt artwork on part 1.
            Table = GameSystem.Current3DSystem.CreateObject(1, 2, Tposx, Tposy, Tposz, 2, true, true);
            Table.SetPartTexture(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(@"Models\Table\3DThings_Wood_KingCat"));
            Table.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(@"Models\Table\BlackJackTableBalloons7"));
            Table.SetPartOtherTextureBumpMapped(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>(@"Models\Table\3DThings_Wood_KingCat_nm"));
            Table.SetRotation(0, MathHelper.ToRadians(0), 0);
            Table.AlwaysDraw = true;
            
            MakeRoom(2);

            SetTableTexture(0);
            LoadTexturePool();

            // The culling spheres are built after the room, table and textures exist, so they
            // cover those contents.
            GameSystem.Current3DSystem.BuildWorldModuleCullingSpheres();

            // The final starting camera sits at z = -75 and looks at the origin. The sound
            // listener and view matrix are taken from this position.
            CameraPosition = new Vector3(0, 0, -75);
            CameraLookatPosition = new Vector3(0.0f, 0.0f, 0.0f);

            //listen from the camera
            GameSystem.CurrentSoundSystem.Set3DListenerPosition(ref CameraPosition, ref CameraForwardDirection);

            //Put the camera in it's starting spot
            MainGame.GameSystem.Graphics3DSystem.SetCamera(ref CameraPosition);

            // This local viewMatrix hides the static field of the same name, so the static field
            // is not assigned here.
            Matrix viewMatrix;
            Vector3 upVector = Vector3.Up;
            Matrix.CreateLookAt(ref CameraPosition, ref CameraLookatPosition, ref upVector, out viewMatrix);
            MainGame.GameSystem.Graphics3DSystem.SetView(ref viewMatrix);

            State = PlayState.WaitingForCatchUp;
            
            MainGame.GameSystem.TextSystem.CreateTextObjectCentered(7, 6, " ", 1002, 379);

            MenuAwardScreen = new AwardWindow();

            PauseMenu = new PauseMenuClass();
            TitleStartMenu = new TitleMainMenu();
            // The title menu shares the screen's MessageWindow. Update repeats this pairing
            // whenever it rebuilds the menu after a purchase.
            TitleStartMenu.MessageBoxWindow = MessageWindow;

            SavePlayerInfoWindow = new TimedMessageBox(23);
            LoadPlayerInfoWindow = new MessageBox(24);

            // Starting with the flag cleared means Update's purchase refresh runs only after
            // something sets it again.
            MainGame.GameSystem.GamePurchased = false;

            // A zero elapsed time places both cameras at their starting poses without advancing
            // any motion.
            UpdateCamera(0.0f);

            UpdateCreditsCamera(0.0f);
            
            BettingWindows[0] = new BettingWindow();
            BettingWindows[1] = new BettingWindow();
            BettingWindows[2] = new BettingWindow();
            BettingWindows[3] = new BettingWindow();

            InsuranceWindows[0] = new InsuranceWindow();
            InsuranceWindows[1] = new InsuranceWindow();
            InsuranceWindows[2] = new InsuranceWindow();
            InsuranceWindows[3] = new InsuranceWindow();

            ReturnToGameWindows[0] = new ReturnToGameWindow();
            ReturnToGameWindows[1] = new ReturnToGameWindow();
            ReturnToGameWindows[2] = new ReturnToGameWindow();
            ReturnToGameWindows[3] = new ReturnToGameWindow();

            //load the card faces
            int TextureCounter = 1;
            int SeedCounter = 12;

            for (int i = 100; i < 500; i += 100)
            {
                TextureCounter = 1;

                while (TextureCounter < 14)
                {
                    LoadCardShape(i + TextureCounter, SeedCounter);
                    TextureCounter++;
                    SeedCounter++;
                }
            }

            CreateTableCards();
            CreateTableChips();

            // The screen always opens on the title screen; game play begins later, from the title
            // menu.
            StartTitleScreen(false);
        }

        const float lookAhead = 10;

        private const int Player1CardModelStart = 30;
        private const int Player2CardModelStart = 40;
        private const int Player3CardModelStart = 50;
        private const int Player4CardModelStart = 60;
        private const int Player5CardModelStart = 70;
        private const int Player6CardModelStart = 80;
        private const int Player7CardModelStart = 90;

        private const int Player1ChipsModelStart = 100;
        private const int Player2ChipsModelStart = 105;
        private const int Player3ChipsModelStart = 110;
        private const int Player4ChipsModelStart = 115;
        private const int Player5ChipsModelStart = 120;
        private const int Player6ChipsModelStart = 125;
        private const int Player7ChipsModelStart = 130;

        private const int DealerCardModelStart = 140;

        private SelectMoveWindow SelectMove;
        private int CurrentPlayer;
        private bool AllowComputerVoice;
        private bool AllowMusic;
        
        private Texture2D CardBack;
        private bool WaitForNextGame;

        public byte MyMultiplayerID;
        private int VoiceChatters;

        TableState CurrentTableState;

        int NumberOfPlayers;

        private TimerWindow TimeWindow;

        private TimedPictureBox TrialSplash;
        private OnlineScores Scores;

        private int NumberOfLocalPlayers;

        /// <summary>
        /// While ComputerPauseTimer is above zero, Update counts it down. When it reaches zero,
        /// CurrentTableState becomes ComputerPauseNextState. A value of zero means no pause is
        /// pending.
        /// </summary>
        private float ComputerPauseTimer;
        private TableState ComputerPauseNextState;

        /// <summary>
        /// Update's loops declare their own i, which hides this field inside those loops.
        /// </summary>
        private int i;

        private bool MessageWindowForPurchase;

        private BettingWindow[] BettingWindows;

        private InsuranceWindow[] InsuranceWindows;

        private ReturnToGameWindow[] ReturnToGameWindows;

        private int CurrentLine;
        private int SkipLines;
        private int Copyright1;
        private int Copyright2;
        private int CopyrightY;

        private LANVANIATextObject[] TextObjects;

        private float SlottsoTextTimer;

        Color SlottsoTextColor1;
        Color SlottsoTextColor2;

        private TimedMessageBox SavePlayerInfoWindow;

        private MessageBox LoadPlayerInfoWindow;

        private PacketReader packetReader;

        private bool IsWaiting;
        private TitleMainMenu TitleStartMenu;

        private Vector3 CameraPosition;
        private Vector3 CameraLookatPosition;
        private Vector3 CameraForwardDirection;
        private Vector3 cameraReference;

        private float CameraTimer;

        private CameraLocations CameraLocation;
        private CameraLocations CameraGotoLocation;
        private CameraLocations CameraAtLocation;

        private PlayState State;
        /// <summary>
        /// Static, so every GamePlay instance shares one generator; each constructor replaces it
        /// with a new Random.
        /// </summary>
        private static Random RandomNumbers;
        private float DealCardDelayTime;
        
        private bool RequestSave;

        private MessageTextState MessageState;
        private double MessageTimer;
        private float MessageScale;
        private MessageTextType Message;

        private bool AllowEmote;

        /// <summary>
        /// While this is true, Update runs ProcessCardDeal and then returns. The computer pause
        /// countdown, ProcessHost and ProcessGame all wait until the dealt card lands.
        /// </summary>
        private bool DealingACard;
        private int DealingTo;
        private float DealTimer;
        private Vector3 StartDealPosition;
        private Vector3 EndDealPosition;

        Matrix projectionMatrix;

        private Vector3 MoveToPosition;
        private Vector3 MoveLookToPosition;

        private Vector3 CameraStartLocation;
        private Vector3 CameraLookatStartLocation;

        private Vector3 CameraEndLocation;
        private Vector3 CameraLookatEndLocation;

        private float AutoMoveSpeed;

        int VoiceCount;
        int SaveCounter;

        LANVANIA3DObject[,] PlayerChips;
        LANVANIA3DObject[,] PlayerCards;
        LANVANIA3DObject[,] PlayerSplitCards;

        LANVANIA3DObject[] DealerCardsModels;

        private float StepTimer;

        private int DataNetwork1_Int;
        private int DataNetwork2_Int;
        private int DataNetwork3_Int;
        private int DataNetwork4_Int;
        private ulong DataNetwork3_Long;
        private long DataNetwork4_Long;
        NetworkGamer sender;
        /// <summary>
        /// These are static, so they are shared across instances.
        /// </summary>
        static Matrix viewMatrix;
        static Matrix PIPViewMatrix;
        private int LastCardSeed;
        private int MessageType;
        private bool FinishedGettingData;
        private bool AutoMoveCamera;
        private float AutoMoveAmount;
        private float CreditsCameraAmount;
        private float CaptionTime;

        private string CaptionMessage;
        private bool CaptionLargeFont;

        // Model
        private LANVANIA3DObject DealingCard;

        /// <summary>
        /// Returns GameState.None on every path except a confirmed quit from the title screen,
        /// which returns RequestExitToDashboard. Each early return skips everything after it for
        /// that frame.
        /// </summary>
        public override GameState Update(TimeSpan time, TimeSpan elapsedTime)
        {
            // These skips apply only offline. With a session open, the frame keeps running so the
            // session is still updated and messages are still read while the Guide is up or the
            // window is inactive.
            if (MainGame.networkSession == null && Guide.IsVisible)
                return GameState.None;

            if (MainGame.networkSession == null && !game.IsActive)
                return GameState.None;

            // For each local seat that is playing and has SaveData, copies Money and FavoriteAward
            // across and saves. The flag is cleared afterwards, so one request causes one save
            // pass.
            if (TriggerSavePlayerData)
            {
                for (int j = 0; j < GR_MaxPlayers; j++)
                {
                    if ((PlayersInfo[j].IsPlaying) && (PlayersInfo[j].IsLocalPlayer)
                    && (MainGame.ControllerData[(int)PlayersInfo[j].Controller].SaveData != null))
                    {
                        MainGame.ControllerData[(int)PlayersInfo[j].Controller].SaveData.Money = PlayersInfo[j].Money;
                        MainGame.ControllerData[(int)PlayersInfo[j].Controller].SaveData.FavoriteAward = PlayersInfo[j].FavoriteAward;
                        MainGame.ControllerData[(int)PlayersInfo[j].Controller].Save();
                    }
                }

                TriggerSavePlayerData = false;
            }

            // The avatar and dealer idle animations run before any early return below, so they
            // keep moving under menus and on the title screen.
            for (int j = 0; j < GR_MaxPlayers; j++)
                AvatarIdle(j);

            DealerIdle();

            // Acts on the frame the storage chooser closes. With a signed-in profile, the
            // controller's data takes its gamertag and the chosen storage. Otherwise the name
            // becomes "Player " plus the index (for example "Player One") and storage is null. In
            // both cases the data is reloaded, and any open player-select frames are refreshed.
            if (PlayerStorageSelection.IsOpen)
            {
                PlayerStorageSelection.Update();
                if (!PlayerStorageSelection.IsOpen)
                {
                    if (Gamer.SignedInGamers[PlayerStorageSelection.GameController] != null)
                    {
                        MainGame.ControllerData[(int)PlayerStorageSelection.GameController].Update(Gamer.SignedInGamers[PlayerStorageSelection.GameController].Gamertag);
                        MainGame.ControllerData[(int)PlayerStorageSelection.GameController].Storage = PlayerStorageSelection.Storage;
                        MainGame.ControllerData[(int)PlayerStorageSelection.GameController].Load();

                        if (SelectPlayers.IsOpen)
                        {
                            SelectPlayers.UpdatePlayerFrames();
                        }
                    }
                    else
                    {
                        MainGame.ControllerData[(int)PlayerStorageSelection.GameController].Update("Player " + PlayerStorageSelection.GameController);
                        MainGame.ControllerData[(int)PlayerStorageSelection.GameController].Storage = null;
                        MainGame.ControllerData[(int)PlayerStorageSelection.GameController].Load();

                        if (SelectPlayers.IsOpen)
                        {
                            SelectPlayers.UpdatePlayerFrames();
                        }
                    }
                }
            }

            // After a purchase, the title and pause menus are rebuilt so they reflect the new
            // state. The title menu is reopened if it is showing.
            if (MainGame.GameSystem.GamePurchased)
            {
                MainGame.GameSystem.GamePurchased = false;

                TitleStartMenu = new TitleMainMenu();
                TitleStartMenu.MessageBoxWindow = MessageWindow;

                PauseMenu = new PauseMenuClass();

                if (IsOnTitleScreen)
                    TitleStartMenu.Open();
            }

            if (AutoMoveCamera)
                UpdateAutoMoveCamera(elapsedTime.TotalSeconds);

            // Input is reset every frame while the prompt is open, so its button presses do not
            // reach the game. A confirmed quit exits the game from the title screen, or otherwise
            // ends the session, saves all players and returns to the title. A cancel on the title
            // screen reopens the title menu.
            if (QuitWindow.IsOpen)
            {
                QuitWindow.Update();
                GameSystem.CurrentInputSystem.ResetControllers();

                if (!QuitWindow.IsOpen && (!QuitWindow.Canceled))
                {
                    if (IsOnTitleScreen)
                    {
                        GameSystem.CurrentSoundSystem.StopAllSounds(true);
                        game.Exit();
                        return GameState.RequestExitToDashboard;
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.StopAllSounds(true);

                        // The session is disposed before the reference is cleared. This dispose,
                        // clear, save and return-to-title sequence is repeated on every path that
                        // leaves play.
                        if (MainGame.networkSession != null)
                            MainGame.networkSession.Dispose();
                        MainGame.networkSession = null;

                        SaveAllPlayerData();

                        StartTitleScreen(false);
                        CaptionWindow.Close();
                        CameraTimer = 0;

                        GameSystem.CurrentInputSystem.ResetControllers();
                        
                        return GameState.None; ;
                    }
                }
                else if (IsOnTitleScreen && !QuitWindow.IsOpen)
                    TitleStartMenu.Open();
            }

            // On the title screen, none of the play logic below runs. UpdateTitleScreen is skipped
            // while the quit prompt is up.
            if (IsOnTitleScreen)
            {
                if (!QuitWindow.IsOpen)
                    return UpdateTitleScreen(time, elapsedTime);
                return GameState.None;
            }

            // Reset to true each frame. Any open pause, betting, insurance or return window below
            // clears it, which blocks ProcessEmotes for that frame.
            AllowEmote = true;

            if (CaptionWindow.IsOpen)
                CaptionWindow.Update((float)elapsedTime.TotalSeconds);

            // ScoresVisible is written later in this method from the triggers, so the value read
            // here comes from the previous frame's input.
            if (ScoresVisible)
            {
                if (!Scores.IsOpen)
                    Scores.Open();
            }

            if (Scores.IsOpen)
                Scores.Update();

            // Only the host counts the gamers with voice. It writes the count to session property
            // 1, and only when the count has changed since the last write.
            if (MainGame.networkSession != null && MainGame.networkSession.IsHost)
            {
                VoiceCount = 0;

                foreach (NetworkGamer gamer in MainGame.networkSession.AllGamers)
                {
                    if (gamer.HasVoice)
                        VoiceCount++;
                }

                if (VoiceCount != VoiceChatters)
                {
                    MainGame.networkSession.SessionProperties[1] = VoiceCount;
                    VoiceChatters = VoiceCount;
                }
            }

            // Presence is set for local players only. It shows private slots first, then open
            // seats, and otherwise, including when there is no session, Multiplayer with the
            // player's Money as the value. Any exception from presence is swallowed, so it cannot
            // stop the frame.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (IsSignedInGamerPlaying(gamer))
                {
                    try
                    {
                        if ((MainGame.networkSession != null) && (MainGame.networkSession.PrivateGamerSlots > 0))
                        {
                            gamer.Presence.PresenceMode = GamerPresenceMode.StuckOnAHardBit;
                            gamer.Presence.PresenceValue = 0;
                        }
                        else if ((MainGame.networkSession != null) && (MainGame.networkSession.MaxGamers > MainGame.networkSession.AllGamers.Count))
                        {
                            gamer.Presence.PresenceMode = GamerPresenceMode.BattlingBoss;
                            gamer.Presence.PresenceValue = 0;
                        }
                        else
                        {
                            gamer.Presence.PresenceMode = GamerPresenceMode.Multiplayer;
                            if (MainGame.ControllerData[(int)gamer.PlayerIndex].SaveData != null)
                                gamer.Presence.PresenceValue = (int)MainGame.ControllerData[(int)gamer.PlayerIndex].SaveData.Money;
                        }
                    }
                    catch { }
                }
            }

            // The session is updated before ReadMessages so that packets received this frame can
            // be read.
            if (MainGame.networkSession != null)
            {
                MainGame.networkSession.Update();
                ReadMessages();
            }

            // The left bumper on any controller toggles the "Voices" category between full and
            // zero volume and plays a cue. The right bumper does the same for "Music".
            if (GameSystem.CurrentInputSystem.HasLeftBumperBeenPressedOnAnyController())
            {
                AllowComputerVoice = !AllowComputerVoice;
                if (AllowComputerVoice)
                {
                    GameSystem.CurrentSoundSystem.SetVolume("Voices", 1.0f);
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.VoicesOn);
                }
                else
                {
                    GameSystem.CurrentSoundSystem.SetVolume("Voices", 0.0f);
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.VoicesOff);
                }
            }

            if (GameSystem.CurrentInputSystem.HasRightBumperBeenPressedOnAnyController())
            {
                AllowMusic = !AllowMusic;
                if (AllowMusic)
                {
                    GameSystem.CurrentSoundSystem.SetVolume("Music", 1.0f);
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MusicOn);
                }
                else
                {
                    GameSystem.CurrentSoundSystem.SetVolume("Music", 0.0f);
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MusicOff);
                }
            }

            // Turn this off every frame so it only is on as long as the button is being pressed
            ScoresVisible = false;
            // Any of the four pads holding its right trigger past 0.1 keeps the scores shown.
            // Because the flag is cleared first, releasing every trigger hides the scores again.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (GameSystem.CurrentInputSystem.GetRightTriggerPosition(i) > 0.1f)
                    ScoresVisible = true;
            }

            // A left-trigger press toggles auto-vibration for everyone, then starts it on the pad
            // that pressed.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (GameSystem.CurrentInputSystem.LeftTriggerPressed(i))
                {
                    GameSystem.CurrentInputSystem.DisableAutoVibrate = !GameSystem.CurrentInputSystem.DisableAutoVibrate;
                    GameSystem.CurrentInputSystem.StartAutoVibrate(i);
                }
            }

            // Offline only: if the controller of a local seat that is not standing disconnects,
            // the pause menu opens.
            if (!IsOnTitleScreen && MainGame.networkSession == null)
                if (!PauseMenu.IsOpen)
                    for (int j = 0; j < GR_MaxPlayers; j++)
                    {
                        if ((PlayersInfo[j].IsLocalPlayer) && (!PlayersInfo[j].IsStanding))
                            if (GameSystem.CurrentInputSystem.IsControllerDisconnected(PlayersInfo[j].Controller))
                                PauseMenu.Open();
                    }

            if (SavePlayerInfoWindow.IsOpen)
                SavePlayerInfoWindow.Update((float)elapsedTime.TotalSeconds);

            // Emotes are blocked while the menu is open. Offline, the method returns every frame,
            // which freezes the table. Online, play continues so a shared game does not stall.
            // Menu item 7 leaves play for the title screen.
            if (PauseMenu.IsOpen)
            {
                AllowEmote = false;
                PauseMenu.Update((float)elapsedTime.TotalSeconds);
                GameSystem.CurrentInputSystem.ResetControllers();

                if (!PauseMenu.IsOpen)
                {
                    GameSystem.CurrentInputSystem.ResetControllers();

                    if (PauseMenu.MenuItemSelected == 7)
                    {
                        GameSystem.CurrentSoundSystem.StopAllSounds(true);

                        if (MainGame.networkSession != null)
                            MainGame.networkSession.Dispose();
                        MainGame.networkSession = null;

                        SaveAllPlayerData();

                        StartTitleScreen(false);
                        CaptionWindow.Close();
                        CameraTimer = 0;

                        GameSystem.CurrentInputSystem.ResetControllers();

                        return GameState.None;
                    }
                }

                if (MainGame.networkSession == null)
                    return GameState.None;
            }

            // Once a non-purchase message closes while NetworkSessionValid reports false, play
            // ends and the title screen returns, through the same teardown used by the quit
            // prompt.
            if (MessageWindow.IsOpen)
            {
                MessageWindow.Update();
                GameSystem.CurrentInputSystem.ResetControllers();
                if ((!MessageWindowForPurchase) && (!MessageWindow.IsOpen) && (!NetworkSessionValid()))
                {
                    GameSystem.CurrentSoundSystem.StopAllSounds(true);

                    if (MainGame.networkSession != null)
                        MainGame.networkSession.Dispose();
                    MainGame.networkSession = null;

                    SaveAllPlayerData();

                    StartTitleScreen(false);
                    CaptionWindow.Close();
                    CameraTimer = 0;

                    GameSystem.CurrentInputSystem.ResetControllers();
                }
            }

            // An invite received during play ends the current session, saves all players and goes
            // back to the title screen.
            if ((MainGame.InviteRequested) && (!IsOnTitleScreen))
            {
                GameSystem.CurrentSoundSystem.StopAllSounds(true);

                if (MainGame.networkSession != null)
                    MainGame.networkSession.Dispose();
                MainGame.networkSession = null;

                SaveAllPlayerData();

                StartTitleScreen(false);
                CaptionWindow.Close();
                CameraTimer = 0;

                GameSystem.CurrentInputSystem.ResetControllers();

                if (NetworkSessionValid())
                {
                    try
                    {
                        MainGame.networkSession.Dispose();
                    }
                    catch { }

                    MainGame.networkSession = null;
                }
            }

            // Back opens the quit confirmation for the controller that pressed last, unless the
            // pause menu is up.
            if (GameSystem.CurrentInputSystem.HasBackBeenPressedOnAnyController())
            {
                if (!PauseMenu.IsOpen)
                    QuitWindow.Open(GameSystem.CurrentInputSystem.LastControllerPressed, 0, LocalizedStrings.MessageBoxTitle_QuitToTitle, LocalizedStrings.Message_QuitToTitle, LocalizedStrings.MessageBox_Yes, LocalizedStrings.MessageBox_No);
            }

            // Start saves everyone before opening the pause menu. It is ignored while the pause
            // menu or a message is showing.
            if (GameSystem.CurrentInputSystem.HasStartBeenPressedOnAnyController())
                if ((!PauseMenu.IsOpen) && (!MessageWindow.IsOpen))
                {
                    SaveAllPlayerData();
                    PauseMenu.Open();
                }

            // elapsedTime.Milliseconds is only the millisecond component of the frame time, so a
            // 16.7 ms frame subtracts 16.
            if (ThumbstickTimer > 0)
                ThumbstickTimer -= elapsedTime.Milliseconds;

            // These two flags hold back the windows, dealing and table logic. IsWaiting starts out
            // true in the constructor.
            if (WaitForNextGame)
                return GameState.None;

            if (IsWaiting)
                return GameState.None;

            // The per-seat windows advance only while the pause menu is closed, and any open
            // window blocks emotes for the frame.
            for (int i = 0; i < 4; i++)
                if ((BettingWindows[i].IsOpen) && (!PauseMenu.IsOpen))
                {
                    BettingWindows[i].Update((float)elapsedTime.TotalSeconds);
                    AllowEmote = false;
                }

            for (int i = 0; i < 4; i++)
                if ((ReturnToGameWindows[i].IsOpen) && (!PauseMenu.IsOpen))
                {
                    ReturnToGameWindows[i].Update((float)elapsedTime.TotalSeconds);
                    AllowEmote = false;
                }

            for (int i = 0; i < 4; i++)
                if ((InsuranceWindows[i].IsOpen) && (!PauseMenu.IsOpen))
                {
                    InsuranceWindows[i].Update((float)elapsedTime.TotalSeconds);
                    AllowEmote = false;
                }

            // SelectMove is advanced here only during its fade-out.
            if ((SelectMove.IsOpen) && (SelectMove.FadingOut))
                SelectMove.Update((float)elapsedTime.TotalSeconds);

            if (DealingACard)
            {
                ProcessCardDeal((float)elapsedTime.TotalSeconds);
                if (AllowEmote)
                    ProcessEmotes();

                return GameState.None;
            }

            // For example, with a timer of 0.5 and two frames of 0.3 seconds, the first frame
            // leaves 0.2. The second frame reaches -0.1, which is clamped to 0, and the state
            // changes on that frame. The countdown does not run while a card is being dealt.
            if (ComputerPauseTimer > 0)
            {
                ComputerPauseTimer -= (float)elapsedTime.TotalSeconds;
                if (ComputerPauseTimer <= 0)
                {
                    ComputerPauseTimer = 0;
                    CurrentTableState = ComputerPauseNextState;
                }
            }

            // ProcessHost runs before ProcessGame within the same frame.
            ProcessHost((float)elapsedTime.TotalSeconds);
            ProcessGame((float)elapsedTime.TotalSeconds);

            if (AllowEmote)
                ProcessEmotes();

            return GameState.None;
        }
    }
}
