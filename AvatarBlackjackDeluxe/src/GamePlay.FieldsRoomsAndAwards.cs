/*
 * Holds the blackjack screen's shared static state and the helpers that build its 3D room,
 * retexture the table, advance awards and count local players. MakeRoom and SetTableTexture both
 * write into Table, which must already hold an object, and MakeRoom replaces Room with a new
 * object built from model slot 1. UpdateAward takes a seat's PlayerInfo, pushes progress into that
 * player's controller save data, and on completion shows notifications, saves player data and may
 * set and broadcast a favorite award. Almost every field is static, so all GamePlay instances and
 * other classes read and write the same values.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalviTro;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace Avatar_Blackjack_Deluxe
{
    public partial class GamePlay : Screen
    {
        /// <summary>
        /// Camera positions the screen can move to, with a Playing and a WinLose location for each
        /// of seats 1 to 7. Values are implicit, so None is 0 and Player7WinLose is 20; inserting a
        /// member shifts every value after it, which matters anywhere these are stored or compared
        /// as numbers.
        /// </summary>
        public enum CameraLocations
        {
            /// <summary>
            /// TitleScreen below is given this same value 0, so the two names are interchangeable
            /// and a switch cannot list both as separate case labels.
            /// </summary>
            None,
            Standard,
            PayTable,
            Reels,
            DealerTalking,
            DealerDealing,
            DealerPlaying,
            Player1Playing,
            Player1WinLose,
            Player2Playing,
            Player2WinLose,
            Player3Playing,
            Player3WinLose,
            Player4Playing,
            Player4WinLose,
            Player5Playing,
            Player5WinLose,
            Player6Playing,
            Player6WinLose,
            Player7Playing,
            Player7WinLose,
            /// <summary>
            /// Where StartTitleScreen leaves the camera, so the title screen's sweeping camera runs.
            /// </summary>
            TitleScreen = None
        }

        /// <summary>
        /// Camera move requests held in SetCameraControl, which starts as None.
        /// </summary>
        public enum CameraControl
        {
            None,
            ZoomToReelsSpinning,
            ZoomToStandard,
            ZoomToMiniGame
        }

        /// <summary>
        /// Deck and dealer-hand state shared by all of GamePlay. DealerCards has room for 20
        /// entries, and NumberOfDealerCards starts at 0. Any code that uses the count as the next
        /// index into DealerCards must keep it below 20, or the write throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static CardDeck TheCardDeck = new CardDeck();
        public static int NumberOfDealerCards = 0;
        public static int[] DealerCards = new int[20];

        /// <summary>
        /// Created with a capacity of 25 characters. A StringBuilder grows past its capacity on
        /// demand, so this number only sets the first allocation.
        /// </summary>
        private static StringBuilder StringBuild = new StringBuilder(25);

        /// <summary>
        /// Game-rule settings with their defaults: 8 decks, 7 seats, room type 0 and table type 0.
        /// Room type 0 and table type 0 are values that MakeRoom and SetTableTexture accept.
        /// </summary>
        public static int GR_NumberOfDecks = 8;
        public static int GR_DealerType = 1;
        public static int GR_RoomType = 0;
        public static int GR_CardBack = 1;
        public static int GR_TableType = 0;
        public static int GR_MaxPlayers = 7;
        public static int GR_Robots = 1;
        public static bool IsOnline = false;
        public static SelectPlayersWindow SelectPlayers = new SelectPlayersWindow();
        public static bool HideAvatar = false;
        public static CustomizeRoom CustomizeWindow = new CustomizeRoom();
        public static bool ForceTitleScreen = false;
        /// <summary>
        /// SoundConfig, MessageWindow, QuitWindow, DealerAvatar and MenuAwardScreen start as null,
        /// unlike the windows created here when the class loads. Code using them must assign them
        /// first or check for null.
        /// </summary>
        public static MusicSoundConfig SoundConfig = null;
        public static MessageBox MessageWindow = null;
        public static MessageBox QuitWindow = null;
        private static bool ShowDealerFlippedCard = false;
        public static DealerAvatarBuilder AvatarDealers = new DealerAvatarBuilder();
        /// <summary>
        /// Eight slots, one more than the seven seat locations in CameraLocations; every entry
        /// starts null until an avatar object is stored.
        /// </summary>
        public static LANVANIA3DObject[] AvatarPlayers = new LANVANIA3DObject[8];
        public static int InPip = -1;
        public static bool ScoresVisible = false;
        public static LANVANIA3DObject DealerAvatar = null;
        public static BuyMeScreenClass BuyMeScreen = new BuyMeScreenClass();
        public static TimedMessageBox SaveBox = new TimedMessageBox(27);
        public static TimedMessageBox GameStatusBox = new TimedMessageBox(8);
        public static TimedMessageBox NetworkStatusBox = new TimedMessageBox(33);
        public static TimedMessageBox NotEnoughPlayersBox = new TimedMessageBox(27);
        public static AwardWindow AwardsWindow = new AwardWindow();
        public static GetPlayerStorage PlayerStorageSelection = new GetPlayerStorage();
        public static CaptionBox CaptionWindow = new CaptionBox(39);
        public static CameraControl SetCameraControl = CameraControl.None;
        public static string CurrentGamerTag = "Player";
        public static PauseMenuClass PauseMenu = new PauseMenuClass();
        public static TellFriend TellAFriend = new TellFriend();
        public static InstructionsWindow Instructions = new InstructionsWindow();
        public static MusicSoundConfig ConfigScreen = new MusicSoundConfig();
        public static WorldStatsClass RankingData = new WorldStatsClass();
        public static AwardWindow MenuAwardScreen = null;

        /// <summary>
        /// MakeRoom replaces Room on every call. Table must be assigned before MakeRoom or
        /// SetTableTexture runs, because both call its methods without checking for null.
        /// </summary>
        private static LANVANIA3DObject Room = null;
        private static LANVANIA3DObject Table = null;
        private static int NamePlateAtX = 783;     // Where in the window to render player's name
        private static int NamePlateAtY = 486;     // Where in the window to render player's name
        private static int NamePlateFor = 0;       // Which player name is being rendered?

        /// <summary>
        /// Builds the room chosen by Which. 0, 4 and any value outside 0 to 4 reuse the Default
        /// room model with different floor, wall and wood textures; 1 is Temple, 2 Medieval and 3
        /// SciFi. Each branch loads its model into slot 1 and creates Room from it, so later calls
        /// reuse that slot. Each branch also sets Table part 0 to suit the room and leaves part 1
        /// to SetTableTexture. For example, Which = 7 takes the final else and gets floor27 and
        /// wall_29.
        /// </summary>
        public static void MakeRoom(int Which)
        {
            // Medieval: parts 0 to 11 get diffuse textures. Only parts 3, 4, 5, 7, 8, 9 and 11 get
            // bump-mapped textures, and no specular values are set on any part.
            if (Which == 2)
            {
                GameSystem.Current3DSystem.CreateModel(1, "Models\\Rooms\\Medieval\\Room", false, false);
                Room = GameSystem.Current3DSystem.CreateObject(1, 1, 0, 0, -70, 1, true, true);
                Room.SetPartTexture(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\castle_A20"));
                Room.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\castle_A27"));
                Room.SetPartTexture(2, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\beam"));
                Room.SetPartTexture(3, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\castle_A2"));
                Room.SetPartTexture(4, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_greatfire"));
                Room.SetPartTexture(5, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\cupboard"));
                Room.SetPartTexture(6, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_equipment"));
                Room.SetPartTexture(7, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_fire"));
                Room.SetPartTexture(8, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_Floor"));
                Room.SetPartTexture(9, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\halftim_c"));
                Room.SetPartTexture(10, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\halftim_d"));
                Room.SetPartTexture(11, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\halftim_b"));
                Room.SetPartOtherTextureBumpMapped(5, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\cupboard_nm"));
                Room.SetPartOtherTextureBumpMapped(8, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_Floor_nm"));
                Room.SetPartOtherTextureBumpMapped(3, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\castle_A2"));
                Room.SetPartOtherTextureBumpMapped(4, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_greatfire_nm"));
                Room.SetPartOtherTextureBumpMapped(7, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\kitchen_fire_nm"));
                Room.SetPartOtherTextureBumpMapped(9, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\halftim_c_nm"));
                Room.SetPartOtherTextureBumpMapped(11, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\halftim_b_nm"));
                // No specular call is made for Table in this branch, unlike the three branches
                // that use the Default model.
                Table.SetPartTexture(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Medieval\\Table"));

            }
            else if (Which == 3)
            {
                // SciFi: each of parts 0 to 13 gets a diffuse texture, a bump-mapped texture and
                // the same specular pair, 0.4 and 20. Parts 2 and 12 share the cr1_n textures.
                GameSystem.Current3DSystem.CreateModel(1, "Models\\Rooms\\SciFi\\Room", false, false);
                Room = GameSystem.Current3DSystem.CreateObject(1, 1, 0, 0, -70, 1, true, true);
                Room.SetPartTexture(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\vdu"));
                Room.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\vdu2"));
                Room.SetPartTexture(2, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_n"));
                Room.SetPartTexture(3, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_o"));
                Room.SetPartTexture(4, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_d"));
                Room.SetPartTexture(5, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_b"));
                Room.SetPartTexture(6, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_j"));
                Room.SetPartTexture(7, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_a"));
                Room.SetPartTexture(8, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_g"));
                Room.SetPartTexture(9, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_e"));
                Room.SetPartTexture(10, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_c"));
                Room.SetPartTexture(11, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_k"));
                Room.SetPartTexture(12, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_n"));
                Room.SetPartTexture(13, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_i"));
                Room.SetPartOtherTextureBumpMapped(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\vdu_nm"));
                Room.SetPartOtherTextureBumpMapped(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\vdu2_nm"));
                Room.SetPartOtherTextureBumpMapped(2, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_n_nm"));
                Room.SetPartOtherTextureBumpMapped(3, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_o_nm"));
                Room.SetPartOtherTextureBumpMapped(4, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_d_nm"));
                Room.SetPartOtherTextureBumpMapped(5, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_b_nm"));
                Room.SetPartOtherTextureBumpMapped(6, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_j_nm"));
                Room.SetPartOtherTextureBumpMapped(7, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_a_nm"));
                Room.SetPartOtherTextureBumpMapped(8, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_g_nm"));
                Room.SetPartOtherTextureBumpMapped(9, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_e_nm"));
                Room.SetPartOtherTextureBumpMapped(10, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_c_nm"));
                Room.SetPartOtherTextureBumpMapped(11, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_k_nm"));
                Room.SetPartOtherTextureBumpMapped(12, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_n_nm"));
                Room.SetPartOtherTextureBumpMapped(13, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_i_nm"));
                Room.SetPartSpecular(0, 0.4f, 20);
                Room.SetPartSpecular(1, 0.4f, 20);
                Room.SetPartSpecular(2, 0.4f, 20);
                Room.SetPartSpecular(3, 0.4f, 20);
                Room.SetPartSpecular(4, 0.4f, 20);
                Room.SetPartSpecular(5, 0.4f, 20);
                Room.SetPartSpecular(6, 0.4f, 20);
                Room.SetPartSpecular(7, 0.4f, 20);
                Room.SetPartSpecular(8, 0.4f, 20);
                Room.SetPartSpecular(9, 0.4f, 20);
                Room.SetPartSpecular(10, 0.4f, 20);
                Room.SetPartSpecular(11, 0.4f, 20);
                Room.SetPartSpecular(12, 0.4f, 20);
                Room.SetPartSpecular(13, 0.4f, 20);
                // The table's part 0 reuses the room's cr1_n texture instead of the wood texture
                // that the other branches load.
                Table.SetPartTexture(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\SciFi\\cr1_n"));
            }
            else if (Which == 1)
            {
                // Temple: three parts, each with a diffuse and a bump-mapped texture. The table
                // gets the same wood texture as the Default branches, without a specular setting.
                GameSystem.Current3DSystem.CreateModel(1, "Models\\Rooms\\Temple\\Room", false, false);
                Room = GameSystem.Current3DSystem.CreateObject(1, 1, 0, 0, -70, 1, true, true);
                Room.SetPartTexture(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon1"));
                Room.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon2"));
                Room.SetPartTexture(2, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon3"));
                Room.SetPartOtherTextureBumpMapped(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon1_nm"));
                Room.SetPartOtherTextureBumpMapped(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon2_nm"));
                Room.SetPartOtherTextureBumpMapped(2, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Temple\\dungeon3_nm"));
                Table.SetPartTexture(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\3DThings_Wood_KingCat"));
            }
            else if (Which == 0)
            {
                // Default model: this method textures only parts 1 to 3, never part 0. Part 1 gets
                // the stronger specular of 0.6 with 50, as in the final else branch, while branch
                // 4 uses 0.2 and 20 on all three parts.
                GameSystem.Current3DSystem.CreateModel(1, "Models\\Rooms\\Default\\Room", false, false);
                Room = GameSystem.Current3DSystem.CreateObject(1, 1, 0, 0, -70, 1, true, true);
                Room.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor12"));
                Room.SetPartTexture(2, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\Wallfloor02"));
                Room.SetPartTexture(3, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_09"));
                Room.SetPartOtherTextureBumpMapped(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor12_nm"));
                Room.SetPartOtherTextureBumpMapped(2, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\Wallfloor02_nm"));
                Room.SetPartOtherTextureBumpMapped(3, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_09_nm"));
                Table.SetPartTexture(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\3DThings_Wood_KingCat"));
                Table.SetPartSpecular(0, 0.2f, 20);
                Room.SetPartSpecular(1, 0.6f, 50);
                Room.SetPartSpecular(2, 0.2f, 20);
                Room.SetPartSpecular(3, 0.2f, 20);
            }
            else if (Which == 4)
            {
                // Same model and part layout as the Which 0 branch, but with the floor05, brick05
                // and wood_14 textures.
                GameSystem.Current3DSystem.CreateModel(1, "Models\\Rooms\\Default\\Room", false, false);
                Room = GameSystem.Current3DSystem.CreateObject(1, 1, 0, 0, -70, 1, true, true);
                Room.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor05"));
                Room.SetPartTexture(2, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\brick05"));
                Room.SetPartTexture(3, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_14"));
                Room.SetPartOtherTextureBumpMapped(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor05_nm"));
                Room.SetPartOtherTextureBumpMapped(2, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\brick05_nm"));
                Room.SetPartOtherTextureBumpMapped(3, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_14_nm"));
                Table.SetPartTexture(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\3DThings_Wood_KingCat"));
                Table.SetPartSpecular(0, 0.2f, 20);
                Room.SetPartSpecular(1, 0.2f, 20);
                Room.SetPartSpecular(2, 0.2f, 20);
                Room.SetPartSpecular(3, 0.2f, 20);
            }
            else
            {
                // Fallback for every other Which, including negative values, using floor27 and
                // wall_29. Apart from those textures it matches the Which 0 branch.
                GameSystem.Current3DSystem.CreateModel(1, "Models\\Rooms\\Default\\Room", false, false);
                Room = GameSystem.Current3DSystem.CreateObject(1, 1, 0, 0, -70, 1, true, true);
                Room.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor27"));
                Room.SetPartTexture(2, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wall_29"));
                Room.SetPartTexture(3, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_09"));
                Room.SetPartOtherTextureBumpMapped(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\floor27_nm"));
                Room.SetPartOtherTextureBumpMapped(2, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wall_29_nm"));
                Room.SetPartOtherTextureBumpMapped(3, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Rooms\\Default\\wood_09_nm"));
                Table.SetPartTexture(0, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\3DThings_Wood_KingCat"));
                Table.SetPartSpecular(0, 0.2f, 20);
                Room.SetPartSpecular(1, 0.6f, 50);
                Room.SetPartSpecular(2, 0.2f, 20);
                Room.SetPartSpecular(3, 0.2f, 20);
            }

            // Applied to whichever room the branches built, so a new room style only needs its own
            // model and texture calls above. The 180-degree turn goes through the middle argument
            // of SetRotation.
            Room.SetRotation(0, MathHelper.ToRadians(180), 0);
            Room.AlwaysDraw = true;
        }

        /// <summary>
        /// Sets Table part 1 to one of eight textures for Which 0 to 7. Any other value matches no
        /// case and leaves the current texture in place. MakeRoom sets only part 0 of Table, so the
        /// two calls do not overwrite each other's texture.
        /// </summary>
        public static void SetTableTexture(int Which)
        {
            switch (Which)
            {
                case 0:
                    Table.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableGreen7"));
                    break;
                case 1:
                    Table.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableRed7"));
                    break;
                case 2:
                    Table.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableBalloons7"));
                    break;
                case 3:
                    Table.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableBlue7"));
                    break;
                case 4:
                    Table.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableClouds7"));
                    break;
                case 5:
                    Table.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTablePlanets7"));
                    break;
                case 6:
                    Table.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTablePurple7"));
                    break;
                case 7:
                    Table.SetPartTexture(1, MainGame.GameSystem.BobSystem.ShapeContentManager.Load<Texture2D>("Models\\Table\\BlackJackTableBrown7"));
                    break;
            }
        }

        private static bool TriggerSavePlayerData = false;

        /// <summary>
        /// Adds Amount to award Which for the player in seat PlayerNumber and shows progress or
        /// completion. Seats that are remote or not playing are ignored, so only local players
        /// advance awards, in their own controller's save data. An award that is already completed
        /// is left untouched. When SaveData.UpdateAward returns true, the completion path runs;
        /// when it returns false, the periodic progress message is considered instead.
        /// </summary>
        private void UpdateAward(int PlayerNumber, int Which, int Amount)
        {
            if ((PlayersInfo[PlayerNumber].IsLocalPlayer == false) || (PlayersInfo[PlayerNumber].IsPlaying == false))
                return;

            // Display sets how often progress is announced. With Display = 5, progress values 1,
            // 5, 10 and 15 show a notification, while 2, 3 and 4 do not. A Display of 0 would make
            // the modulo below throw DivideByZeroException for any progress other than 1, because
            // only that case short-circuits the test.
            int Display = MainGame.AwardData[Which].Display;

            // Save data is indexed by the seat's controller, so two seats with the same controller
            // value would read and write the same award progress.
            if (MainGame.ControllerData[(int)PlayersInfo[PlayerNumber].Controller].SaveData.IsAwardCompleted(Which) == false)
            {
                if (MainGame.ControllerData[(int)PlayersInfo[PlayerNumber].Controller].SaveData.UpdateAward(Which, Amount) == true)
                {
                    MainGame.AwardNotifications.ShowAward(Which, PlayersInfo[PlayerNumber].Name, MainGame.ControllerData[(int)PlayersInfo[PlayerNumber].Controller].SaveData.GetAwardProgress(Which));
                    // The five room unlocks get the Game Room message. Every other Unlocks value,
                    // whatever it names, gets the table message.
                    if ((MainGame.AwardData[Which].Unlocks == UnlockableContent.Room_Medieval) || (MainGame.AwardData[Which].Unlocks == UnlockableContent.Room_SciFi) ||
                        (MainGame.AwardData[Which].Unlocks == UnlockableContent.Room_Standard2) || (MainGame.AwardData[Which].Unlocks == UnlockableContent.Room_Standard3) || (MainGame.AwardData[Which].Unlocks == UnlockableContent.Room_Temple))
                        MainGame.AwardNotifications.ShowMessage(PlayersInfo[PlayerNumber].GamertagIcon, PlayersInfo[PlayerNumber].Name, "unlocked a new Game Room!");
                    else
                        MainGame.AwardNotifications.ShowMessage(PlayersInfo[PlayerNumber].GamertagIcon, PlayersInfo[PlayerNumber].Name, "unlocked a new Table!");

                    // SaveAllPlayerData runs on each completion, before the favorite award below
                    // is assigned.
                    SaveAllPlayerData();

                    // A FavoriteAward of 0 is taken as no favorite chosen yet, so the first award
                    // completed while it is 0 becomes the favorite. The save data, the seat's
                    // PlayerInfo and its icon are updated together so they agree.
                    if (MainGame.ControllerData[(int)PlayersInfo[PlayerNumber].Controller].SaveData.FavoriteAward == 0)
                    {
                        MainGame.ControllerData[(int)PlayersInfo[PlayerNumber].Controller].SaveData.FavoriteAward = Which;
                        PlayersInfo[PlayerNumber].FavoriteAward = Which;
                        PlayersInfo[PlayerNumber].FavoriteIcon = AwardScreenClass.AwardImages[Which];

                        // When a network session exists, other players are sent a
                        // FavoriteIconChanged packet with the seat and award number; offline play
                        // skips this.
                        if (MainGame.networkSession != null)
                        {
                            SendMessageToAllPlayers(NetworkPacketTypes.FavoriteIconChanged, PlayerNumber, Which);
                        }
                    }
                }
                else if ((MainGame.ControllerData[(int)PlayersInfo[PlayerNumber].Controller].SaveData.GetAwardProgress(Which) == 1) ||
                    ((MainGame.ControllerData[(int)PlayersInfo[PlayerNumber].Controller].SaveData.GetAwardProgress(Which) % Display) == 0))
                {
                    // Reached when the update did not complete the award. Progress is shown on its
                    // first step and on every multiple of Display.
                    MainGame.AwardNotifications.ShowAward(Which, PlayersInfo[PlayerNumber].Name, MainGame.ControllerData[(int)PlayersInfo[PlayerNumber].Controller].SaveData.GetAwardProgress(Which));
                }
            }
        }

        /// <summary>
        /// Phases of play, with implicit values from None = 0 through GameOver = 5.
        /// </summary>
        private enum PlayState
        {
            None,
            WaitingForPlayers,
            WaitingForCatchUp,
            WaitingForPlayerNumber,
            PlayingRound,
            GameOver
        }

        /// <summary>
        /// 0.7853982 radians is pi/4, a 45-degree angle. Together with nearClip 1 and farClip 1000,
        /// it is kept beside PIPProjectionMatrix, which starts as the identity matrix.
        /// </summary>
        private static float viewAngle = 0.7853982f;
        private static float nearClip = 1;
        private static float farClip = 1000;
        private static Matrix PIPProjectionMatrix = Matrix.Identity;
        private static Vector3 VectorUp = Vector3.Up;
        private static Vector3 PIPPostion = Vector3.Zero;
        private static Vector3 PIPLookAt = Vector3.Zero;

        /// <summary>
        /// One PlayerInfo per seat in eight slots. GetNumberOfLocalPlayers reads only indices 0 to
        /// 6.
        /// </summary>
        public static PlayerInfo[] PlayersInfo = new PlayerInfo[8];

        public static Help_ControllerWindow ControllerWindow = new Help_ControllerWindow();

        public static int ThumbstickTimer = 0;

        public static Texture2D MyPaytable = null;

        /// <summary>
        /// A single PacketWriter instance shared by every caller that writes through this field.
        /// </summary>
        public static PacketWriter packetWriter = new PacketWriter();

        /// <summary>
        /// Counts seats 0 to 6 whose IsLocalPlayer is true, whether or not they are playing; the
        /// entry at index 7 is never examined. For example, local players in seats 0 and 3 give a
        /// result of 2.
        /// </summary>
        public static int GetNumberOfLocalPlayers()
        {
            int NumberLocalPlayers = 0;

            for (int i = 0; i < 7; i += 1)
            {
                if (PlayersInfo[i].IsLocalPlayer == true)
                    NumberLocalPlayers += 1;
            }

            return NumberLocalPlayers;
        }

        /// <summary>
        /// Starts true, so code that checks it treats the game as on the title screen until
        /// something sets it to false.
        /// </summary>
        public static bool IsOnTitleScreen = true;

    }
}
