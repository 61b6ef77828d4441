/*
 * Runs the blackjack game's XNA loop. The constructor fills the award table, sets up a fixed
 * 1280x720 full-screen device and hooks the sign-in, sign-out and invite events. LoadContent
 * starts the TalviTro GameSystem and registers its sounds and fonts, and BeginRun opens the title
 * screen. Each Update advances the GameSystem, then runs a small state machine held in the static
 * gameState: storage-device prompts, a one-time art preload on the title screen, a short
 * please-wait pause and the hand-off to a GamePlay screen. Every write to gameState happens in
 * ChangeState, and the current Screen's own Update returns the state it wants next.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Globalization;

using TalviTro;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;  
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Avatar_Blackjack_Deluxe
{
    /// <summary>
    /// Nearly all state here is static, so other classes reach the content manager, GameSystem,
    /// settings and award table through MainGame without holding an instance. ChangeState and the
    /// storage callbacks are instance members.
    /// </summary>
    public class MainGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Indexed by (int)PlayerIndex in the sign-in and sign-out handlers, so slots 0 to 3 follow
        /// the four pads. The constructor fills all five slots with new ControllerInfo objects
        /// before those handlers are attached.
        /// </summary>
        public static ControllerInfo[] ControllerData = new ControllerInfo[5];

        /// <summary>
        /// Set true only by InviteAcceptedEventHandler; this class never clears it.
        /// </summary>
        public static bool InviteRequested = false; // We received an invite via Xbox Live Messages
        /// <summary>
        /// Indexed by award number. CreateAwardData fills entries 1 to 12, so entry 0 and entries
        /// 13 to 20 keep their default values.
        /// </summary>
        public static AwardDataStruct[] AwardData = new AwardDataStruct[21];
        public static bool FavoriteAwardChanged = false;
        public static NetworkSession networkSession = null;

        /// <summary>
        /// PlayerMatch is the XNA session type for matchmade online play; readonly so it stays
        /// fixed at run time.
        /// </summary>
        public static readonly NetworkSessionType SessionType = NetworkSessionType.PlayerMatch;

        public const int CurrentVersion = 1;
        /// <summary>
        /// Current state of the top-level state machine. It is written only inside ChangeState,
        /// read by Update and Draw, and exposed read-only through the GameState property.
        /// </summary>
        private static GameState gameState = GameState.None;
        public static bool XboxLiveRequested = false; // We requested the user open an Xbox Live Session
        public static int TitleScreenMenuOption = 0;

        /// <summary>
        /// Starts as the blank instance made in the constructor, whose SaveFileExists call later
        /// decides whether FinishedSetStorageDevice replaces it with what SoundConfigData.Load
        /// returns.
        /// </summary>
        public static SoundConfigData ConfigData = null;

        /// <summary>
        /// Static so other classes can reach the device manager. It is created in the constructor,
        /// before any of the engine's graphics setup that receives it.
        /// </summary>
        public static GraphicsDeviceManager graphics;
        /// <summary>
        /// Created in LoadContent, once GraphicsDevice exists.
        /// </summary>
        private SpriteBatch spriteBatch;

        /// <summary>
        /// Built during the title-screen art preload, so it stays null until the first title-screen
        /// frame with no background fade.
        /// </summary>
        public static AwardScreenClass AwardNotifications; // New Award Popup System

        /// <summary>
        /// Drawing window for the no-storage prompt. While it is open, Update feeds it and then
        /// returns before any other state logic or the current Screen runs.
        /// </summary>
        private MessageBox MessageWindow;
        /// <summary>
        /// Frames spent in ShowPleaseWait. Update compares it against 2.
        /// </summary>
        private int PleaseWaitCounter;
        /// <summary>
        /// Set once the title-screen preload has run, so the long list of Load calls happens only
        /// once per run.
        /// </summary>
        private Boolean ArtPreloaded;

        /// <summary>
        /// Both volumes start at 1. They are replaced by the saved values when a settings file is
        /// found on the chosen storage device.
        /// </summary>
        public static float MusicVolume = 1f;
        public static float SoundVolume = 1f;
        /// <summary>
        /// Null until the player picks a device in the storage selector. It stays null if the
        /// player backs out or chooses Don't Save.
        /// </summary>
        public static StorageDevice SettingsDevice = null;

        /// <summary>
        /// The one engine instance, created in the constructor, set up in LoadContent and exposed
        /// through the GameSystem property.
        /// </summary>
        private static TalviTro.GameSystem TheGameSystem;

        #region time accumulators
        /// <summary>
        /// Copied from GameTime at the top of each Update. elapsedTime drives the storage
        /// countdowns, and both elapsedTime and time are passed to the current Screen's Update.
        /// </summary>
        TimeSpan elapsedTime;
        TimeSpan time;
        /// <summary>
        /// The same frame interval as a float number of seconds, e.g. about 0.0167 at 60 frames per
        /// second.
        /// </summary>
        float elapsed;
        #endregion

        private static int currentGame = 0;  // NONE

        /// <summary>
        /// Stays null until ChangeState reaches GameRunning and builds a GamePlay. A return to the
        /// title shuts that screen down and sets this back to null.
        /// </summary>
        private static Screen currentScreen;  // The current screen

        // Set by the menu
        private static int MainMenuSelection = 0;
        /// <summary>
        /// Public wrapper over MainMenuSelection with no range check, so any int can be stored.
        /// </summary>
        public static int MainMenuSelect
        {
            get { return MainMenuSelection; }
            set { MainMenuSelection = value; }
        }

        /// <summary>
        /// Starts at PlayerIndex.One and is changed through ActiveController.
        /// </summary>
        private static PlayerIndex pi = PlayerIndex.One;

        /// <summary>
        /// Set in the constructor to the Game's own Content manager, the one whose RootDirectory
        /// becomes "Content", so static code can load assets through the ContentManager property.
        /// </summary>
        private static ContentManager TheCM;
        public static ContentManager ContentManager
        {
            get { return TheCM; }
        }

        /// <summary>
        /// Read-only, so moving to another state has to go through ChangeState.
        /// </summary>
        public static GameState GameState
        {
            get { return gameState; }
        }

        /// <summary>
        /// No range check; 0 is the starting value.
        /// </summary>
        public static int CurrentGame
        {
            get { return currentGame; }
            set { currentGame = value; }
        }

        /// <summary>
        /// Any class can set it, and the setter does not check that the pad is connected.
        /// </summary>
        public static PlayerIndex ActiveController
        {
            get { return pi; }
            set { pi = value; }
        }

        public static GameSystem GameSystem
        {
            get { return TheGameSystem; }
        }

        #region --- Initialization Code ---------------------------------------------
        /// <summary>
        /// Fills each award with a name, two description texts, the count needed (Required), a
        /// Display value and the content it unlocks. It is called from the constructor before
        /// anything else reads AwardData. Required counts events: Fiver needs 5 won hands, while
        /// one-off awards such as Blackjack! need 1. Description2 is empty for those one-off awards
        /// and holds a counting label, such as "hands won", for the others.
        /// </summary>
        private static void CreateAwardData()
        {
            AwardData[ 1].Name = "Fiver";
            AwardData[ 1].Description = "Win 5 Hands. Unlocks the red table.";
            AwardData[ 1].Description2 = "hands won";
            AwardData[ 1].Required = 5;
            AwardData[ 1].Display = 1;
            AwardData[ 1].Unlocks = UnlockableContent.Table_Red;

            AwardData[ 2].Name = "In the Green";
            AwardData[ 2].Description = "Win a hand with at least one In the Green Card in it. Unlocks the brown table.";
            AwardData[ 2].Description2 = "";
            AwardData[ 2].Required = 1;
            AwardData[ 2].Display = 1;
            AwardData[ 2].Unlocks = UnlockableContent.Table_Brown;

            AwardData[ 3].Name = "Hey Charlie!";
            AwardData[ 3].Description = "Get a Five Card Charlie. Unlocks the blue table.";
            AwardData[ 3].Description2 = "";
            AwardData[ 3].Required = 1;
            AwardData[ 3].Display = 1;
            AwardData[ 3].Unlocks = UnlockableContent.Table_Blue;

            AwardData[ 4].Name = "Charlie's Best Friend";
            AwardData[ 4].Description = "Get 250 Five Card Charlies. Unlocks a new room.";
            AwardData[ 4].Description2 = "Five Card Charlies.";
            AwardData[ 4].Required = 250;
            AwardData[ 4].Display = 5;
            AwardData[ 4].Unlocks = UnlockableContent.Room_SciFi;

            AwardData[ 5].Name = "Blackjack!";
            AwardData[ 5].Description = "Get a Blackjack. Unlocks a new room.";
            AwardData[ 5].Description2 = "";
            AwardData[ 5].Required = 1;
            AwardData[ 5].Display = 1;
            AwardData[ 5].Unlocks = UnlockableContent.Room_Standard2;

            AwardData[ 6].Name = "Such a Loser";
            AwardData[ 6].Description = "Lose 500 hands. You must lose and not bust! Unlocks a new room.";
            AwardData[ 6].Description2 = "losses.";
            AwardData[ 6].Required = 500;
            AwardData[ 6].Display = 10;
            AwardData[ 6].Unlocks = UnlockableContent.Room_Standard3;

            AwardData[ 7].Name = "King of the Blackjack";
            AwardData[ 7].Description = "Get 150 Blackjacks. Unlocks a new room";
            AwardData[ 7].Description2 = "Blackjacks.";
            AwardData[ 7].Required = 150; 
            AwardData[ 7].Display = 5;
            AwardData[ 7].Unlocks = UnlockableContent.Room_Medieval;

            AwardData[ 8].Name = "Double Down 21";
            AwardData[ 8].Description = "Get a 21 on a double down. Unlocks the clouds table.";
            AwardData[ 8].Description2 = "";
            AwardData[ 8].Required = 1;
            AwardData[ 8].Display = 1;
            AwardData[ 8].Unlocks = UnlockableContent.Table_Clouds;

            AwardData[ 9].Name = "Double or Nothing";
            AwardData[ 9].Description = "Win 100 Hands on Double Down. Unlocks a new room";
            AwardData[ 9].Description2 = "double down wins.";
            AwardData[ 9].Required = 100 ;
            AwardData[ 9].Display = 10;
            AwardData[ 9].Unlocks = UnlockableContent.Room_Temple;

            AwardData[10].Name = "Splitting Up";
            AwardData[10].Description = "Win both hands on a split. Unlocks the balloons table.";
            AwardData[10].Description2 = "";
            AwardData[10].Required = 1;
            AwardData[10].Display = 1;
            AwardData[10].Unlocks = UnlockableContent.Table_Balloons;

            AwardData[11].Name = "Big Money";
            AwardData[11].Description = "Win with two In the Green Cards in one hand five times. Unlocks the green table.";
            AwardData[11].Description2 = "wins with two In the Green Cards.";
            AwardData[11].Required = 5;
            AwardData[11].Display = 1;
            AwardData[11].Unlocks = UnlockableContent.Table_Purple;

            AwardData[12].Name = "Charlie's Twin";
            AwardData[12].Description = "Get a five card Charlie on both split hands. Unlocks the planets table.";
            AwardData[12].Description2 = "";
            AwardData[12].Required = 1;
            AwardData[12].Display = 1;
            AwardData[12].Unlocks = UnlockableContent.Table_Planets;
        }

        /// <summary>
        /// The logical drawing size handed to TheGameSystem.SetScreenSize in the constructor.
        /// </summary>
        private int FixedDrawingWidth = 1280;     // We will draw everythig as if these are the screen
        private int FixedDrawingHeight = 720;   // dimensions. EVERYTHING IS SCALED TO FIT THIS SETUP.

        private int preferredWindowWidth = 1280;    // NOTE: Width and Height only matter in windowed mode.
        private int preferredWindowHeight = 720;    // ALSO NOTE: THE ORDER OF THESE COMMANDS (esp Initialize below) MATTERS A LOT.

        /// <summary>
        /// Constructor. Sets up all values for the main system.
        /// </summary>
        public MainGame()
        {
            // Set first, so later LocalizedStrings look-ups, such as the storage prompt texts in
            // FinishedSetStorageDevice, use the console's current culture.
            LocalizedStrings.Culture = CultureInfo.CurrentCulture;
            CreateAwardData();
            // XNA expects the GraphicsDeviceManager to be created in the Game constructor. It
            // registers itself with the game so the device can be created during startup.
            graphics = new GraphicsDeviceManager(this);

            // Content is the Game's built-in manager. Storing it in the static TheCM makes it
            // reachable without an instance.
            TheCM = base.Content;
            base.Content.RootDirectory = "Content";

            // Sets this class's static GameScreenSize. GameSystem.GameScreenSize is chosen
            // separately below from the draw size.
            GameScreenSize = GameScreenSizes.Screen16x9;
            // Program.DrawWidth and DrawHeight feed both the back-buffer size just below and the
            // aspect checks after the engine is created.
            Program.DrawHeight = 720;
            Program.DrawWidth = 1280;

            graphics.PreferredBackBufferWidth = Program.DrawWidth;
            graphics.PreferredBackBufferHeight = Program.DrawHeight;
            // Asks for multisampling. The sample count itself is chosen in
            // PreparingDeviceSettings, which is attached a few lines below.
            graphics.PreferMultiSampling = true;

            graphics.IsFullScreen = true; // Xbox Only supports Full Screen mode
            graphics.SynchronizeWithVerticalRetrace = true;
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(PreparingDeviceSettings);
            // Commits the back-buffer size, multisampling, vertical-sync and full-screen requests
            // set above.
            graphics.ApplyChanges();

            // Created before the screen-size calls below, which all go through TheGameSystem.
            TheGameSystem = new GameSystem();
            // --- set our drawing resolution here
            if (Program.DrawHeight == 480 && Program.DrawWidth == 640)
            {
                GameSystem.GameScreenSize = GameScreenSizes.Screen4x3;
            }
            else
            {
                GameSystem.GameScreenSize = GameScreenSizes.Screen16x10;
            }

            // Picture Files are 16:9
            if (((float)Program.DrawHeight / (float)Program.DrawWidth) == (9f / 16f))
            {
                // With 1280x720, the 640x480 test above fails, so Screen16x10 is set first. This
                // ratio test then replaces it: 720/1280 = 0.5625, which equals 9f/16f exactly in
                // float, so the final value is Screen16x9.
                GameSystem.GameScreenSize = GameScreenSizes.Screen16x9;
            }

            // Uses the fixed 1280x720 drawing size rather than Program.DrawWidth and DrawHeight;
            // the two agree here.
            TheGameSystem.SetScreenSize(FixedDrawingWidth, FixedDrawingHeight);

            // --- set the startup size of the window
            TheGameSystem.SetWindowSize(preferredWindowWidth, preferredWindowHeight);

            // IsFullScreen was set true above, so this passes false.
            TheGameSystem.SetWindowed(!graphics.IsFullScreen);
            TheGameSystem.SetGraphicsDeviceManager(graphics);

            ConfigData = new SoundConfigData();

            // One ControllerInfo per slot, created before the sign-in handlers are attached below,
            // so those handlers always find an object at the pad's index.
            for (int i = 0; i < 5; i++)
            {
                ControllerData[i] = new ControllerInfo();
            }
 
            // Controller & Signin/Signout Code
            Components.Add(new GamerServicesComponent(this));
            // InviteAccepted is a static event, so the handler is attached without any session
            // existing. All it does is raise InviteRequested.
            NetworkSession.InviteAccepted += InviteAcceptedEventHandler;
            // The sign-in and sign-out handlers update ControllerData's gamertags before the
            // current Screen hears of the change.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);
        }

        /// <summary>
        /// Clears the stored gamertag for the pad that signed out by passing an empty string, then
        /// forwards the event to the current Screen if there is one. On the title screen
        /// currentScreen is null, so only the table changes.
        /// </summary>
        void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            ControllerData[(int)e.Gamer.PlayerIndex].Update("");

            if (currentScreen != null)
            {
                currentScreen.GamerSignedOut(sender, e);
            }
        }

        /// <summary>
        /// Stores the new gamertag under the pad's index, e.g. a sign-in on PlayerIndex.Two updates
        /// ControllerData[1], then forwards the event to the current Screen if there is one.
        /// </summary>
        void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            ControllerData[(int)e.Gamer.PlayerIndex].Update(e.Gamer.Gamertag);

            if (currentScreen != null)
            {
                currentScreen.GamerSignedIn(sender, e);
            }
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // In XNA, base.Initialize initializes the added GamerServicesComponent and calls
            // LoadContent, so the engine setup there has finished before BeginRun.
            base.Initialize();

 
        }

        #endregion

        #region --- Overriden XNA Methods -------------------------------------------

        /// <summary>
        /// LoadContent is called once, and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Comes before every SoundSystem, BobSystem and TextSystem call below, all of which go
            // through this engine.
            TheGameSystem.Initialize(this, Content, false);
            // Passes false again, matching the constructor's full-screen setting.
            TheGameSystem.SetWindowed(!graphics.IsFullScreen);
            TheGameSystem.BobSystem.NoAntiAlias = false;
           
            // ----------------------------------
            // THE FOLLOWING ARE SOUND ENGINE CALLS
            // ---------------------------------------

            TheGameSystem.SoundSystem.SetSoundSystemStartValues(58, "Content\\Audio\\BlackjackAudio", 50);

            // ---------------------------------------
            // THE FOLLOWING ARE BOBGAME SYSTEM CALLS
            // A "Bob" is a displayable object
            // ---------------------------------------
            TheGameSystem.BobSystem.SetBobSystemStartValues(64, 18);
            // Clearing stays off during setup. BeginRun and the title state turn it on, and
            // GameRunning turns it off again.
            TheGameSystem.BobSystem.AllowClear = false;
            TheGameSystem.BobSystem.SetBackgroundColor(Color.Black);
            TheGameSystem.BobSystem.OnCreateDevice();
            // ---------------------------------------

            // ----------------------------------
            // THE FOLLOWING ARE SOUNDS REGISTRATIONS
            // ---------------------------------------

            // Background Music
            TheGameSystem.SoundSystem.RegisterSound(54, "TitleStart");
            // Each number is the id the playing code passes to PlaySound or PlayBackgroundMusic,
            // for example (int)GameSounds.ButtonClick, so that value has to equal the id
            // registered for the sound. The ids registered here run from 0 to 57.
            TheGameSystem.SoundSystem.RegisterSound(55, "TitleLoop");
            TheGameSystem.SoundSystem.RegisterSound(6, "Credits");
            TheGameSystem.SoundSystem.RegisterSound(56, "TitleStop");

            // Sound Effects
            TheGameSystem.SoundSystem.RegisterSound(1, "ButtonClick");
            TheGameSystem.SoundSystem.RegisterSound(2, "FlipCard");

            TheGameSystem.SoundSystem.RegisterSound(3, "Blip");
            TheGameSystem.SoundSystem.RegisterSound(0, "MenuBadSelect");
            TheGameSystem.SoundSystem.RegisterSound(4, "AwardGot");
            TheGameSystem.SoundSystem.RegisterSound(5, "AwardProgress");
            TheGameSystem.SoundSystem.RegisterSound(10, "MessageTextAppear");

            TheGameSystem.SoundSystem.RegisterSound(7, "Push");
            TheGameSystem.SoundSystem.RegisterSound(8, "Insurance");
            TheGameSystem.SoundSystem.RegisterSound(9, "ShuffleCards");

            // Game Sounds 
            TheGameSystem.SoundSystem.RegisterSound(14, "Voice_F_Bust");
            // Female and male voice lines sit on adjacent ids. The F version takes the even id and
            // the M version the next odd one, e.g. Bust is 14 and 15, and DealerBlackjack is 46
            // and 47.
            TheGameSystem.SoundSystem.RegisterSound(16, "Voice_F_BuyInsurance");
            TheGameSystem.SoundSystem.RegisterSound(18, "Voice_F_DealerNoBlackjack");
            TheGameSystem.SoundSystem.RegisterSound(20, "Voice_F_5CardCharlie");
            TheGameSystem.SoundSystem.RegisterSound(22, "Voice_F_PlaceBets");
            TheGameSystem.SoundSystem.RegisterSound(24, "Voice_F_PlayerBlackjack");
            TheGameSystem.SoundSystem.RegisterSound(26, "Voice_F_PlayerDoubles");
            TheGameSystem.SoundSystem.RegisterSound(28, "Voice_F_PlayerLoses");
            TheGameSystem.SoundSystem.RegisterSound(30, "Voice_F_PlayerSplits");
            TheGameSystem.SoundSystem.RegisterSound(32, "Voice_F_PlayerStands");
            TheGameSystem.SoundSystem.RegisterSound(34, "Voice_F_PlayerWins");
            TheGameSystem.SoundSystem.RegisterSound(36, "Voice_F_Saving");
            TheGameSystem.SoundSystem.RegisterSound(38, "Voice_F_Shuffling");
            TheGameSystem.SoundSystem.RegisterSound(40, "Voice_F_GRBonus");
            TheGameSystem.SoundSystem.RegisterSound(42, "Voice_F_GRBonusx2");

            TheGameSystem.SoundSystem.RegisterSound(15, "Voice_M_Bust");
            TheGameSystem.SoundSystem.RegisterSound(17, "Voice_M_BuyInsurance");
            TheGameSystem.SoundSystem.RegisterSound(19, "Voice_M_DealerNoBlackjack");
            TheGameSystem.SoundSystem.RegisterSound(21, "Voice_M_5CardCharlie");
            TheGameSystem.SoundSystem.RegisterSound(23, "Voice_M_PlaceBets");
            TheGameSystem.SoundSystem.RegisterSound(25, "Voice_M_PlayerBlackjack");
            TheGameSystem.SoundSystem.RegisterSound(27, "Voice_M_PlayerDoubles");
            TheGameSystem.SoundSystem.RegisterSound(29, "Voice_M_PlayerLoses");
            TheGameSystem.SoundSystem.RegisterSound(31, "Voice_M_PlayerSplits");
            TheGameSystem.SoundSystem.RegisterSound(33, "Voice_M_PlayerStands");
            TheGameSystem.SoundSystem.RegisterSound(35, "Voice_M_PlayerWins");
            TheGameSystem.SoundSystem.RegisterSound(37, "Voice_M_Saving");
            TheGameSystem.SoundSystem.RegisterSound(39, "Voice_M_Shuffling");
            TheGameSystem.SoundSystem.RegisterSound(41, "Voice_M_GRBonus");
            TheGameSystem.SoundSystem.RegisterSound(43, "Voice_M_GRBonusx2");

            TheGameSystem.SoundSystem.RegisterSound(44, "Voice_F_Insurance");
            TheGameSystem.SoundSystem.RegisterSound(45, "Voice_M_Insurance");
            TheGameSystem.SoundSystem.RegisterSound(46, "Voice_F_DealerBlackjack");
            TheGameSystem.SoundSystem.RegisterSound(47, "Voice_M_DealerBlackjack");
            TheGameSystem.SoundSystem.RegisterSound(48, "Voice_F_Player21");
            TheGameSystem.SoundSystem.RegisterSound(49, "Voice_M_Player21");
            TheGameSystem.SoundSystem.RegisterSound(12, "Win");
            TheGameSystem.SoundSystem.RegisterSound(13, "Lose");

            TheGameSystem.SoundSystem.RegisterSound(50, "VoicesOn");
            TheGameSystem.SoundSystem.RegisterSound(51, "VoicesOff");

            TheGameSystem.SoundSystem.RegisterSound(52, "MusicOn");
            TheGameSystem.SoundSystem.RegisterSound(53, "MusicOff");

            // room background is default, can be changed.
            TheGameSystem.SoundSystem.RegisterSound(11, "RoomBackground");

            // Title Screen Intro
            TheGameSystem.SoundSystem.RegisterSound(57, "BlackjackSting");

            // ----------------------------------
            // THE FOLLOWING ARE FONT CREATION CALLS
            // ---------------------------------------
            TheGameSystem.TextSystem.CreateFont(1, "Fonts\\LANVANIAArial8", 1);
            // Font ids 0 to 11 are the handles that text drawing uses. Ids 9 and 10 load the same
            // asset.
            TheGameSystem.TextSystem.CreateFont(0, "Fonts\\LANVANIADefault12", 4);
            TheGameSystem.TextSystem.CreateFont(2, "Fonts\\Credits36_International", 0);
            TheGameSystem.TextSystem.CreateFont(3, "Fonts\\Nameplate22", 0);
            TheGameSystem.TextSystem.CreateFont(7, "Fonts\\Pericles36", 2);
            TheGameSystem.TextSystem.CreateFont(6, "Fonts\\GRBJ24", 2);
            TheGameSystem.TextSystem.CreateFont(5, "Fonts\\Pericles16Outlined", 2);

            TheGameSystem.TextSystem.CreateFont(8, "Fonts\\Boulder_20_International", 0);

            TheGameSystem.TextSystem.CreateFont(9, "Fonts\\GRBJCredits36", 0);
            TheGameSystem.TextSystem.CreateFont(10, "Fonts\\GRBJCredits36", 0);

            TheGameSystem.TextSystem.CreateFont(11, "Fonts\\Rosewood_26", 0);

            // Applies the starting volumes, both 1 at this point. FinishedSetStorageDevice applies
            // them again once any saved values are loaded.
            TheGameSystem.SoundSystem.SetVolume("Music", MusicVolume);
            TheGameSystem.SoundSystem.SetVolume("Default", SoundVolume);

            // Update reads MessageWindow.IsOpen from its first frame on, so the window has to
            // exist before the first Update.
            MessageWindow = new MessageBox(1);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Get a reference to all elapsed and total gameTime properties in the Update call hierarchy.
            elapsedTime = gameTime.ElapsedGameTime;
            time = gameTime.TotalGameTime;
            elapsed = (float)elapsedTime.TotalSeconds;

            // The gamer services component sets the controllers first, so the input read below and any
            // ResetControllers later in this update see the same pad state.
            base.Update(gameTime);

            // Runs every frame, ahead of the early returns below, so the engine keeps updating
            // even while the message window or the Guide holds the rest of Update back.
            TheGameSystem.Update(gameTime);

            //--------------------------------------
            // STORAGE SELECTION
            if (MessageWindow.IsOpen == true)
            {
                // While the window is open, the return below skips all state logic and the current
                // Screen's Update.
                MessageWindow.Update();
                if (MessageWindow.IsOpen == false) // We may have closed this window.
                {
                    if (MessageWindow.Canceled == true)
                    {
                        // Resets the pads and plays a click before returning to the title, the
                        // same steps FinishedStorageMessageBox takes for Don't Save.
                        GameSystem.CurrentInputSystem.ResetControllers();
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick); // Click
                        ChangeState(GameState.LANVANIAShowingTitleScreen); // Try Again
                    }
                    else
                    {
                        // The same one-second delay that FinishedStorageMessageBox uses before the
                        // selector is shown again.
                        StorageTimer = 1.0;
                        ChangeState(GameState.ReshowStorageSelection);
                    }
                }
                return;
            }

            // Counting down to ReshowStorageSelection again
            if (gameState == GameState.ReshowStorageSelection && StorageTimer > 0)
            {
                // While the Guide is visible, the rest of Update, including the current Screen, is
                // skipped and the timer stays frozen.
                if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible == true)
                {
                    return;
                }
                // At 60 frames per second, the 1.0 second timer takes about 60 frames to reach 0.
                StorageTimer -= elapsedTime.TotalSeconds;
                if (StorageTimer <= 0)
                {
                    StorageTimer = 0;
                    // ChangeState does not keep SetStorageDevice as a state; it sends it on to
                    // LANVANIAShowingTitleScreen.
                    ChangeState(GameState.SetStorageDevice);
                }
            }
            // Counting down to a second call to ShowingNoSaveBox
            if (gameState == GameState.ShowingNoSaveBox && StorageTimer > 0)
            {
                if (Microsoft.Xna.Framework.GamerServices.Guide.IsVisible == true)
                {
                    return;
                }
                StorageTimer = StorageTimer - elapsedTime.TotalSeconds;
                // When the timer runs out, the Guide message box goes to the first connected pad,
                // checked from One to Four. Its result arrives in FinishedStorageMessageBox.
                if (StorageTimer <= 0)
                {
                    StorageTimer = 0;
                    string Text = "You did not select a storage device. Your music and sound settings will not be saved. You will also be unable to save unlocked new backgrounds and card decks.";

                    if (GameSystem.InputSystem.IsControllerConnected(PlayerIndex.One) == true)
                    {
                        // Button 0 is Select Storage and button 1 is Don't Save. The 1 after the
                        // button list makes Don't Save the focused button. The callback never
                        // reads the "A" state object.
                        Guide.BeginShowMessageBox(PlayerIndex.One,
                            "Are you sure?", Text + " ( Use Controller One )",
                            new string[] { "Select Storage", "Don't Save" },
                            1, MessageBoxIcon.Alert, new AsyncCallback(FinishedStorageMessageBox), "A");
                    }
                    else if (GameSystem.InputSystem.IsControllerConnected(PlayerIndex.Two) == true)
                    {
                        Guide.BeginShowMessageBox(PlayerIndex.Two,
                            "Are you sure?", Text + " ( Use Controller Two )",
                            new string[] { "Select Storage", "Don't Save" },
                            1, MessageBoxIcon.Alert, new AsyncCallback(FinishedStorageMessageBox), "A");
                    }
                    else if (GameSystem.InputSystem.IsControllerConnected(PlayerIndex.Three) == true)
                    {
                        Guide.BeginShowMessageBox(PlayerIndex.Three,
                            "Are you sure?", Text + " ( Use Controller Three )",
                            new string[] { "Select Storage", "Don't Save" },
                            1, MessageBoxIcon.Alert, new AsyncCallback(FinishedStorageMessageBox), "A");
                    }
                    else if (GameSystem.InputSystem.IsControllerConnected(PlayerIndex.Four) == true)
                    {
                        Guide.BeginShowMessageBox(PlayerIndex.Four,
                            "Are you sure?", Text + " ( Use Controller Four )",
                            new string[] { "Select Storage", "Don't Save" },
                            1, MessageBoxIcon.Alert, new AsyncCallback(FinishedStorageMessageBox), "A");
                    }
                    else  // Only thing we can really do here
                    {
                        // With no pad connected, nobody can answer the box, so play starts without
                        // storage.
                        ChangeState(GameState.GameRunning);
                    }
                }
            }
            // To keep other things from showing up on screen, we have a please wait.
            if (gameState == GameState.ShowPleaseWait)
            {
                // Starting from 0, the counter passes 2 on the third frame in this state, and the
                // game then starts.
                PleaseWaitCounter++;
                if (PleaseWaitCounter > 2)
                {
                    ChangeState(GameState.GameRunning);
                }
            }

            // Preload some art
            if (gameState == GameState.LANVANIAShowingTitleScreen)
            {
                if (ArtPreloaded == false)
                {
                    // Each Load caches the asset in ShapeContentManager under its name. Later
                    // loads of the same name, including the repeats in this list, return the
                    // cached object instead of reading it again.
                    if (TheGameSystem.BobSystem.BackgroundIsFading() == false) // The background does not fade while loading.
                    {
                        // Create something to draw Award Popups
                        AwardNotifications = new AwardScreenClass(this, GameSystem.BobSystem.GameContentManager);

                        // Load the title screen art.
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuSelected\\Awards");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuSelected\\Controller");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuSelected\\Credits");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuSelected\\Exit");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuSelected\\Instructions");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuSelected\\MoreLANVANIA");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuSelected\\PlayGame");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuSelected\\TellFriend");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuSelected\\Unlocks");

                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuUnselected\\Awards");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuUnselected\\Controller");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuUnselected\\Credits");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuUnselected\\Exit");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuUnselected\\Instructions");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuUnselected\\MoreLANVANIA");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuUnselected\\PlayGame");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuUnselected\\TellFriend");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Title Screen\\MenuUnselected\\Unlocks");

                        // This is the texture that ChangeState turns into shape 1 when entering
                        // ShowPleaseWait.
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\PleaseWait");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\Instructions\\Page1");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\Config\\ConfigWindow");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\Config\\Marker");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\Config\\MusicSoundBar");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\PurpleGrid");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\Button32A");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\Button32B");

                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\Awards\\AwardsWindow");
                        // A second load of Config\Marker, which returns the texture already loaded
                        // a few lines above.
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\Config\\Marker");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\Awards\\AwardChecked");

                        // One texture for each award number from 1 to 12, the same range that
                        // CreateAwardData fills.
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award1");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award2");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award3");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award4");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award5");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award6");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award7");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award8");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award9");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award10");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award11");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Awards\\Award12");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Windows\\ControllerHelp");

                        // Room Art
                        // Medieval
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\castle_A20");
                        // Room textures come in pairs with an _nm variant of the same name.
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\castle_A27");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\beam");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\castle_A2");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_greatfire");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\cupboard");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_equipment");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_fire");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_Floor");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\halftim_c");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\halftim_d");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\halftim_b");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\cupboard_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_Floor_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\castle_A2");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_greatfire_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_fire_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\halftim_c_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\halftim_b_nm");

                        // SciFi
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\vdu");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\vdu2");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_n");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_o");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_d");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_b");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_j");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_a");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_g");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_e");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_c");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_k");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_n");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_i");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\vdu_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\vdu2_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_n_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_o_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_d_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_b_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_j_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_a_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_g_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_e_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_c_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_k_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_n_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_i_nm");


                        // Temple
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon1");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon2");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon3");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon1_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon2_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon3_nm");

                        // Default
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor12");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\Wallfloor02");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_09");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor12_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\Wallfloor02_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_09_nm");

                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor05");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\brick05");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_14");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor05_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\brick05_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_14_nm");

                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor27");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wall_29");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_09");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor27_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wall_29_nm");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_09_nm");

                        // Table Art
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableGreen7");
                        // Eight table textures: green plus the seven colors that the awards
                        // unlock.
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableRed7");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableBalloons7");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableBlue7");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableClouds7");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTablePlanets7");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTablePurple7");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableBrown7");

                        // Special title text with light effect
                        GameSystem.BobSystem.CreateShape(2, "Title Screen\\TitleText");

                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Windows\\PIPBorder");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Windows\\UI_Controls");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Windows\\UI_Controls_Scores");
                        GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Windows\\UI_NamePlate");

                        // The room models load last. ArtPreloaded is set only after the final Load
                        // returns, so a Load that throws leaves it false.
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Model>("Models\\Rooms\\Medieval\\Room");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Model>("Models\\Rooms\\Default\\Room");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Model>("Models\\Rooms\\SciFi\\Room");
                        TalviTro.GameSystem.CurrentBobSystem.ShapeContentManager.Load<Model>("Models\\Rooms\\Temple\\Room");

                        ArtPreloaded = true;
                    }
                }

                // Once the engine reports that its title display has finished, both branches clear
                // GamePurchased and move to ShowPleaseWait, whether or not a storage device was
                // chosen.
                if (TheGameSystem.ShowingLANVANIATitle == false && SettingsDevice != null)
                {
                    //Storage are all set, load up
                    TheGameSystem.GamePurchased = false;
                    ChangeState(GameState.ShowPleaseWait);
                }
                else if (TheGameSystem.ShowingLANVANIATitle == false)
                {
                    TheGameSystem.GamePurchased = false;
                    ChangeState(GameState.ShowPleaseWait);
                }
            }

            if (gameState == GameState.TrySetStorageDevice)
            {
                // ChangeState turns TrySetStorageDevice into LANVANIAShowingTitleScreen, so this
                // sends control to the title.
                ChangeState(GameState.TrySetStorageDevice);
            }

            if (currentScreen != null)
            {
                // The Screen reports the state it wants next; GameState.None means stay in the
                // current one.
                GameState next = currentScreen.Update(time, elapsedTime);

                if (next != GameState.None)
                {
                    if (next == GameState.ReturnToDashboard)
                    {
                        // Exit asks XNA to end the game loop. ChangeState is still called with
                        // ReturnToDashboard, but none of its branches match that value, so
                        // gameState is left unchanged.
                        this.Exit();
                    }
                    ChangeState(next);
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // In SetStorageDevice only a black clear is drawn. In every other state the engine
            // renders the frame.
            if (gameState != GameState.SetStorageDevice)
            {
                TheGameSystem.Render(gameTime);
            }
            else
            {
                graphics.GraphicsDevice.Clear(Color.Black);
            }

            // The current Screen draws after the engine in each frame.
            if (currentScreen != null)
                currentScreen.Render();

            base.Draw(gameTime);
        }

        /// <summary>
        /// XNA calls BeginRun once, after Initialize and LoadContent and before the first Update,
        /// so the engine and MessageWindow already exist when ChangeState starts the title screen
        /// and its music. TrySetStorageDevice is rerouted by ChangeState, so play opens on
        /// LANVANIAShowingTitleScreen.
        /// </summary>
        protected override void BeginRun()
        {
            TheGameSystem.BobSystem.AllowClear = true;
            TheGameSystem.BobSystem.BackgroundColor = Color.Black;
            ChangeState(GameState.TrySetStorageDevice);
            base.BeginRun();
        }

        /// <summary>
        /// Completion callback for the storage device selector. A null device means the player
        /// backed out: StorageTimer is set to 1 second, the message window opens with Select Again
        /// and Don't Save responses, and the state becomes ShowingNoSaveMessageBox. With a device,
        /// saved volumes replace the defaults when a settings file exists, both volumes are pushed
        /// to the sound system either way, and the title screen starts.
        /// </summary>
        public void FinishedSetStorageDevice(System.IAsyncResult result)
        {
            SettingsDevice = Guide.EndShowStorageDeviceSelector(result);
            if (SettingsDevice == null)
            {
                StorageTimer = 1.0;
                MessageWindow.Open(LocalizedStrings.MessageBoxTitle_Storage + ":", LocalizedStrings.Message_NoStorage, LocalizedStrings.MessageResponse_SelectAgain, LocalizedStrings.MessageResponse_DontSave);
                ChangeState(GameState.ShowingNoSaveMessageBox); // We let the user decide
            }
            else
            {
                //We had selected a storage device
                if (ConfigData.SaveFileExists())
                {
                    // ConfigData is replaced by whatever Load returns, and the two volumes are
                    // then copied out of it into the static fields.
                    ConfigData = SoundConfigData.Load();
                    MusicVolume = ConfigData.MusicVolume;
                    SoundVolume = ConfigData.SoundVolume;
                }
                TheGameSystem.SoundSystem.SetVolume("Music", MusicVolume);
                TheGameSystem.SoundSystem.SetVolume("Default", SoundVolume);
                ChangeState(GameState.LANVANIAShowingTitleScreen);
            }
        }
        /// <summary>
        /// Completion callback for the Guide message box shown when the ShowingNoSaveBox countdown
        /// ends. EndShowMessageBox returns the index of the pressed button, or null when the box is
        /// dismissed without a choice.
        /// </summary>
        public void FinishedStorageMessageBox(System.IAsyncResult result)
        {
            int? RetVal = Guide.EndShowMessageBox(result);

            // Only index 1, Don't Save, goes on to the title screen without storage. Index 0 and
            // null both fail the comparison and show the selector again after one second.
            if (RetVal == 1 && RetVal != null) // Buttons 0 is Select again, Button 1 is Don't Save
            {
                GameSystem.CurrentInputSystem.ResetControllers();
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick); // Click
                ChangeState(GameState.LANVANIAShowingTitleScreen); // We proceed without saving.
            }
            else
            {
                StorageTimer = 1.0; // One Second Delay before storage menu again.
                ChangeState(GameState.ReshowStorageSelection);
            }
        }

        /// <summary>
        /// Seconds left on the storage countdowns. It is set to 1.0 before each wait and lowered by
        /// the frame time in Update, but only while the Guide is hidden.
        /// </summary>
        private double StorageTimer;

        /// <summary>
        /// Sets the state of the game. Performs enter/exit operations as needed
        /// </summary>
        /// <param name="NextState"></param>
        internal void ChangeState(GameState NextState)
        {

            // Special messages from game itself
            if (NextState == GameState.ReshowStorageSelection)
            {
                // The checks are separate ifs rather than else-if, but each compares NextState
                // with a different value, so only one branch acts on a given call. A value with no
                // branch, such as None or ReturnToDashboard, changes nothing.
                gameState = GameState.ReshowStorageSelection;
            }

            if (NextState == GameState.ShowingNoSaveMessageBox)
            {
                gameState = GameState.ShowingNoSaveMessageBox;
            }

            // We show this because parts still have to load before we go to the title menu.
            if (NextState == GameState.ShowPleaseWait)
            {
                gameState = GameState.ShowPleaseWait;
                // Builds shape 1 from the PleaseWait texture preloaded on the title screen and
                // shows it as the background until GamePlay is created.
                GameSystem.BobSystem.CreateShape(1, "Windows\\PleaseWait");
                GameSystem.BobSystem.SetBackgroundShape(1);
            }

            if (NextState == GameState.ShowingNoSaveBox)
            {
                gameState = GameState.ShowingNoSaveBox;
            }

            // TrySetStorageDevice and SetStorageDevice are never stored as the current state. Both
            // are rerouted straight to the title screen by a recursive call, so asking for either
            // one always lands in LANVANIAShowingTitleScreen.
            if (NextState == GameState.TrySetStorageDevice)
            {
                ChangeState(GameState.LANVANIAShowingTitleScreen);
            }

            if (NextState == GameState.SetStorageDevice)
            {
                ChangeState(GameState.LANVANIAShowingTitleScreen);
            }

            if (NextState == GameState.LANVANIAShowingTitleScreen)
            {
                // Clearing is turned on, and any old Screen is shut down and cleared. The Bob
                // system is then reset with the same 64 and 18 start values that LoadContent used
                // before the title display and music start.
                TheGameSystem.BobSystem.AllowClear = true;
                TheGameSystem.BobSystem.BackgroundColor = Color.Black;
                if (currentScreen != null)
                    currentScreen.Shutdown();
                currentScreen = null;
                TheGameSystem.BobSystem.ResetBobSystemStartValues(64, 18);
                // TitleLoop is handed to the title display, while TitleStart is played as
                // background music right away.
                TheGameSystem.ShowLANVANIATitle((int)GameSounds.TitleLoop, 0, false);
                GameSystem.CurrentSoundSystem.PlayBackgroundMusic((int)GameSounds.TitleStart); // Title Screen Music
                gameState = GameState.LANVANIAShowingTitleScreen;
            }

            if (NextState == GameState.GameRunning)
            {
                // Turns clearing off for play, the reverse of the title state.
                TheGameSystem.BobSystem.AllowClear = false;
                TheGameSystem.BobSystem.BackgroundColor = Color.Black;

                if (currentScreen != null)
                        currentScreen.Shutdown();

                TheGameSystem.BobSystem.ResetBobSystemStartValues(64, 18);

                // A fresh GamePlay is built on every entry, after the previous Screen has been
                // shut down and the Bob system reset.
                currentScreen = new GamePlay(this);
                
                gameState = GameState.GameRunning;
            }
        }
        #endregion

        #region FineXboxAnitAlias
        //this code results in X360 antialisasing the best we could possibly find
        private void PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            // Sample counts are tried from 4, the most the console's adapter offers, down to 0. Walking
            // down takes the highest count the adapter supports and then stops.
            GraphicsAdapter adapter = e.GraphicsDeviceInformation.Adapter;
            // QueryRenderTargetFormat needs these out slots. Only the tested index is applied; the
            // formats and count it returns are dropped.
            SurfaceFormat selectedFormat;
            DepthFormat selectedDepthFormat;
            int selectedCount;

            //loops through multisample type values in decending order, since the last one that passes will 
            //give the highest possible multisample quality, then terminating the loop
            for (int index = 4; index >= 0; index--)
            {
                // If no count passes the check, the presentation parameters keep whatever settings
                // the device was already going to use.
                if (adapter.QueryRenderTargetFormat(e.GraphicsDeviceInformation.GraphicsProfile,
                    adapter.CurrentDisplayMode.Format, e.GraphicsDeviceInformation.PresentationParameters.DepthStencilFormat,
                    index, out selectedFormat, out selectedDepthFormat, out selectedCount))
                {
                    e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = index;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns every value of enum T by reading its public static fields through reflection,
        /// which for an enum are its named members. For an enum with members A, B and C, the result
        /// is a three-element array holding those values. Returns null when T is not an enum.
        /// </summary>
        private T[] GetEnumValues<T>()
        {
            if (typeof(T).IsEnum == true)
            {
                System.Reflection.FieldInfo[] fieldInfos = typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                T[] newArray = new T[fieldInfos.Length];

                for (int i = 0; i < fieldInfos.Length; ++i)
                {
                    // GetValue takes null because these fields are static.
                    newArray[i] = (T)fieldInfos[i].GetValue(null);
                }

                return newArray;
            }
            else
            {
                return null;
            }
        }
        #endregion
        #region XboxLiveInviteResponse

        /// <summary>
        /// This class's own screen-size setting, separate from GameSystem.GameScreenSize. It starts
        /// at Screen4x3, and the constructor sets it to Screen16x9.
        /// </summary>
        public static GameScreenSizes GameScreenSize = GameScreenSizes.Screen4x3;

        /// <summary>
        /// Only sets InviteRequested; it does not touch networkSession.
        /// </summary>
        private void InviteAcceptedEventHandler(object sender, InviteAcceptedEventArgs e)
        {
            InviteRequested = true;
        }
        #endregion
    }
}
