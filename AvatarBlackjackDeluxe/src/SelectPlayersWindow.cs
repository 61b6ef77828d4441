/*
 * Runs the full-screen lobby where up to four local controllers join a game before it starts. Each
 * of the four slots is tied to the matching PlayerIndex: it shows either a connect-controller
 * prompt, or the player's name, chip count, gamer picture and a join prompt. Update passes
 * control, in order, to the system guide, an open message box or an open customize window, and
 * only then reads per-controller input. A joins a slot, with sign-in and online-privilege checks
 * when the game is online, and B leaves it. Start closes the lobby or opens customization. Callers
 * read IsOpen, Canceled and IsPlaying after the window closes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class SelectPlayersWindow
    {
        public bool IsOpen;
        private LANVANIAFrameWindow MainWindow;

        private PlayerIndex ActiveController;

        LANVANIAPictureWindow Background;

        private LANVANIAPictureWindow PressStart;

        private LANVANIAWindow_Text[] NameText = new LANVANIAWindow_Text[4];
        private LANVANIAWindow_Text[] ChipsText = new LANVANIAWindow_Text[4];
        private LANVANIAPictureWindow[] PlayerIconWells = new LANVANIAPictureWindow[4];
        private LANVANIAPictureWindow[] PlayerIcons = new LANVANIAPictureWindow[4];
        private LANVANIAPictureWindow[] PlayerJoin = new LANVANIAPictureWindow[4];
        private LANVANIAPictureWindow[] PlayerConnect = new LANVANIAPictureWindow[4];

        private int[] PlayerFrameX = new int[4];
        private int[] PlayerFrameY = new int[4];

        public bool[] IsPlaying = new bool[4];

        public bool Canceled;

        private MessageBox Message;

        public bool Online;
        public bool NeedsCustomize;
        private PlayerIndex CheckIndex;

        public SelectPlayersWindow()
        {
            // The slots form a 2x2 grid: 0 top-left (150,84), 1 top-right (685,84), 2 bottom-left
            // (150,340), 3 bottom-right (685,340).
            PlayerFrameX[0] = 150;PlayerFrameX[1] = 685; PlayerFrameX[2] = PlayerFrameX[0]; PlayerFrameX[3] = PlayerFrameX[1];
            PlayerFrameY[0] = 84; PlayerFrameY[1] = PlayerFrameY[0]; PlayerFrameY[2] = 340; PlayerFrameY[3] = PlayerFrameY[2];
            IsOpen = false;
            MainWindow = new LANVANIAFrameWindow();
            MainWindow.CreateNoTitle(0, 72, 1280, 576, ""); //Displacement to 1280x720

            // If true the window below this window will be dimmed. Used to make the dialog box standout but others are dimmerd.
            MainWindow.DimBefore = false;


            Background = new LANVANIAPictureWindow();
            Background.SetUp(0, 0, "Windows\\SelectPlayers\\SelectPlayersBackground");

            PressStart = new LANVANIAPictureWindow();
            PressStart.SetUp(445, 518, "Windows\\SelectPlayers\\PressStart");

            Background.SetChild(1, PressStart);

            for (int I = 0; I < 4; I++)
            {
                PlayerIconWells[I] = new LANVANIAPictureWindow();
                PlayerIconWells[I].SetUp(PlayerFrameX[I], PlayerFrameY[I] + 34, "Windows\\SelectPlayers\\IconWell");
                Background.SetChild(2 + I * 10, PlayerIconWells[I]);

                NameText[I] = new LANVANIAWindow_Text();
                // The starting text is replaced when UpdatePlayerFrames runs from Open.
                NameText[I].SetUp(PlayerFrameX[I]-10, PlayerFrameY[I] - 5, "WWWWWWWWWWWWWWW", (int)Fonts.Boulder20, Color.White);
                Background.SetChild(3 + I * 10, NameText[I]);

                ChipsText[I] = new LANVANIAWindow_Text();
                ChipsText[I].SetUp(PlayerFrameX[I] + 85, PlayerFrameY[I] + 30, "Chips: 55,000,000",(int)Fonts.Boulder20,Color.White);
                Background.SetChild(4 + I * 10, ChipsText[I]);

                PlayerIcons[I] = new LANVANIAPictureWindow();
                PlayerIcons[I].SetUp(PlayerFrameX[I] + 4, PlayerFrameY[I] + 38, "Awards\\Award1");
                Background.SetChild(6 + I * 10, PlayerIcons[I]);

                PlayerJoin[I] = new LANVANIAPictureWindow();
                PlayerJoin[I].SetUp(PlayerFrameX[I] + 19, PlayerFrameY[I] + 109, "Windows\\SelectPlayers\\PressAToJoin");
                Background.SetChild(7 + I * 10, PlayerJoin[I]);


                PlayerConnect[I] = new LANVANIAPictureWindow();
                PlayerConnect[I].SetUp(PlayerFrameX[I], PlayerFrameY[I] + 41, "Windows\\SelectPlayers\\ConnectController");
                Background.SetChild(8 + I * 10, PlayerConnect[I]);
                
            }

            MainWindow.SetChild(1, Background);
            // This assignment is the value that stays in effect, so windows drawn before this one
            // are dimmed.
            MainWindow.DimBefore = true;
            GameSystem.CurrentBobSystem.SetWindow(40, MainWindow);

            // Create Messsage Box
            Message = new MessageBox(42);
        }

        public void Close()
        {
            IsOpen = false;
            MainWindow.SetVisible(false);
        }

        /// <summary>
        /// Every call clears all four join flags and the Canceled result, and creates a new message
        /// box. A reopened lobby therefore keeps nothing from the previous session.
        /// </summary>
        public void Open(bool IsOnline, bool Customize)
        {
            IsOpen = true;
            MainWindow.SetVisible(true);
            Online = IsOnline;
            Canceled = false;
            NeedsCustomize = Customize;
            GameSystem.CurrentBobSystem.SetWindow(40, MainWindow);
            for (int I = 0; I < 4; I++) IsPlaying[I] = false;
            PressStart.SetVisible(false);

            UpdatePlayerFrames();

            Message = new MessageBox(42);

            GameSystem.CurrentInputSystem.ResetControllers();
        }


        /// <summary>
        /// Refreshes every slot from current controller and sign-in state; each join, leave,
        /// connect or disconnect calls it. A disconnected controller shows only the connect prompt.
        /// A connected guest gets "Player #n" and no picture. A signed-in gamer gets their
        /// gamertag, an icon well and their gamer picture. In both connected cases, chips show only
        /// when save data exists, and the join prompt shows only while the slot has not joined.
        /// </summary>
        public void UpdatePlayerFrames()
        {
            PlayerIndex CPI = (PlayerIndex)0;
            for (int I = 0; I < 4; I++)
            {
                if (GameSystem.CurrentInputSystem.IsControllerConnected(CPI) == false)
                {
                    PlayerIconWells[I].SetVisible(false);
                    NameText[I].SetVisible(false);
                    ChipsText[I].SetVisible(false);
                    PlayerIcons[I].SetVisible(false);
                    PlayerJoin[I].SetVisible(false);

                    PlayerConnect[I].SetVisible(true);
                }
                else
                {
                    PlayerConnect[I].SetVisible(false);
                    SignedInGamer SG = Gamer.SignedInGamers[CPI];

                    if (SG == null)
                    {
                        NameText[I].SetText("Player #" + (I+1).ToString());
                        NameText[I].SetVisible(true);
                        // returns null if no profile exists also.
                        if (MainGame.ControllerData[(int)CPI].SaveData != null)
                        {
                            // The custom format adds thousands separators, so 1234567 shows as
                            // "1,234,567". Because '#' prints no digits for zero, a balance of 0
                            // leaves nothing after "Chips: ".
                            ChipsText[I].SetText(String.Format("Chips: {0:###,###,###,###}",MainGame.ControllerData[(int)CPI].SaveData.Money));
                            ChipsText[I].SetVisible(true);
                        }
                        else
                        {
                            ChipsText[I].SetVisible(false);
                        }

                        PlayerIconWells[I].SetVisible(false);
                        PlayerIcons[I].SetVisible(false);
                        if (!IsPlaying[I])
                        {
                            PlayerJoin[I].SetVisible(true);
                        }
                        else
                        {
                            PlayerJoin[I].SetVisible(false);
                        }
                    }
                    else
                    {
                        NameText[I].SetText(SG.Gamertag);
                        NameText[I].SetVisible(true);
                        // returns null if no profile exists also.
                        if (MainGame.ControllerData[(int)CPI].SaveData != null)
                        {
                            ChipsText[I].SetText(String.Format("Chips: {0:###,###,###,###}",MainGame.ControllerData[(int)CPI].SaveData.Money));
                            ChipsText[I].SetVisible(true);
                        }
                        else
                        {
                            ChipsText[I].SetVisible(false);
                        }
                        PlayerIconWells[I].SetVisible(true);
                        try
                        {
                            // If fetching the profile or picture throws, the exception is
                            // swallowed and the icon keeps its previous picture (initially the
                            // award image), which is still made visible.
                            PlayerIcons[I].SetPicture(SG.GetProfile().GamerPicture);
                        }
                        catch
                        {
                        }
                        PlayerIcons[I].SetVisible(true);
                        // The visibility set here is replaced by the IsPlaying check just below.
                        PlayerJoin[I].SetVisible(false);
                        if (!IsPlaying[I])
                        {
                            PlayerJoin[I].SetVisible(true);
                        }
                        else
                        {
                            PlayerJoin[I].SetVisible(false);
                        }
                    }
                }
                CPI = (PlayerIndex)((int)CPI + 1);
            }
        }

        public void Update(float SecondsPassed)
        {
            // While the system guide overlay is showing, the lobby neither takes input nor updates
            // its sub-windows.
            if (Guide.IsVisible == true) return;

            // An open message box takes all input until it closes.
            if (Message.IsOpen)
            {
                Message.Update();
                return;
            }

            // While customizing, this window is hidden and the customize window gets the update.
            // When customization ends during this call, the lobby closes either way, and Canceled
            // reflects whether customization was cancelled.
            if (GamePlay.CustomizeWindow.IsOpen)
            {
                GamePlay.CustomizeWindow.Update(SecondsPassed);
                MainWindow.SetVisible(false);


                if (GamePlay.CustomizeWindow.IsOpen == false)
                {
                    MainWindow.SetVisible(true);
                    if (GamePlay.CustomizeWindow.Cancelled == false)
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                        GameSystem.CurrentInputSystem.ResetControllers();

                        Canceled = false;
                        Close();
                    }
                    else
                    {
                        Canceled = true;
                        Close();
                    }
                }
                return;
            }


            // The start prompt appears as soon as at least one slot has joined.
            if (GetNumberOfPlayers() > 0)
            {
                PressStart.SetVisible(true);
            }
            else
            {
                PressStart.SetVisible(false);
            }

            // Back from any controller cancels the lobby. Update does not return here, so the loop
            // and the Start check below still run in this same call.
            if (GameSystem.CurrentInputSystem.HasBackBeenPressedOnAnyController())
            {
                Close();
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                GameSystem.CurrentInputSystem.ResetControllers();
                Canceled = true;
            }

            CheckIndex = (PlayerIndex)0;
            for (int I = 0; I < 4; I++)
            {

                if (GameSystem.CurrentInputSystem.JustConnected(CheckIndex))
                {
                    UpdatePlayerFrames();
                }
                if (GameSystem.CurrentInputSystem.IsControllerDisconnected(CheckIndex))
                {
                    IsPlaying[I] = false;
                    UpdatePlayerFrames();
                }

                if (GameSystem.CurrentInputSystem.IsControllerConnected(CheckIndex))
                {
                    if (GameSystem.CurrentInputSystem.APressed(CheckIndex))
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                        {
                            SignedInGamer SG;
                            SG = Gamer.SignedInGamers[CheckIndex];
                            // Online play needs a signed-in profile that is allowed online
                            // sessions. On failure a message box opens and Update returns, so
                            // nothing after it runs this frame. Later frames only update the
                            // message box until it closes.
                            if (Online)
                            {
                                if (SG == null)
                                {
                                    Message.Open("Join Game", "You must be signed into Xbox LIVE to play games online.", "", "Cancel");
                                    return;
                                }

                                if ((SG != null) && (SG.Privileges.AllowOnlineSessions == false))
                                {
                                    Message.Open("Join Game", "You must be signed into Xbox LIVE account that is permitted to play games online.", "", "Cancel");
                                    return;
                                }
                            }

                            IsPlaying[I] = true;
                            UpdatePlayerFrames();
                            // A signed-in player with no storage chosen is asked to pick a storage
                            // device; a player who is not signed in loads from the default
                            // location under a generated name.
                            if ((SG != null) && (MainGame.ControllerData[I].Storage == null))
                            {
                                GamePlay.PlayerStorageSelection.Open(CheckIndex, 0, "DD");
                            }
                            else if (SG == null)
                            {
                                // A guest's save name comes from the PlayerIndex enum name, for
                                // example "Player One" for the first controller. Storage is
                                // cleared before Load, and the frames are refreshed so the loaded
                                // chip count appears.
                                MainGame.ControllerData[(int)CheckIndex].Update("Player " + CheckIndex.ToString());
                                MainGame.ControllerData[(int)CheckIndex].Storage = null;
                                MainGame.ControllerData[(int)CheckIndex].Load();
                                UpdatePlayerFrames();
                            }
                        }
                    }
                    // B removes the player from the slot and changes nothing else.
                    if (GameSystem.CurrentInputSystem.BPressed(CheckIndex))
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                        IsPlaying[I] = false;
                        UpdatePlayerFrames();
                    }
                }
                CheckIndex = (PlayerIndex)((int)CheckIndex + 1);
            }
                
                // Start from any controller counts only when at least one slot has joined.
                if (GameSystem.CurrentInputSystem.HasStartBeenPressedOnAnyController() && GetNumberOfPlayers() > 0)
                {
                    if (NeedsCustomize)
                    {
                        // Customization works on the save data of whichever controller pressed
                        // last. Save data is created first when missing, because it is passed by
                        // ref and edited in place.
                        if (MainGame.ControllerData[(int)GameSystem.CurrentInputSystem.LastControllerPressed].SaveData == null)
                        {
                            MainGame.ControllerData[(int)GameSystem.CurrentInputSystem.LastControllerPressed].SaveData = new PlayerSaveData();
                        }

                        // From the next frame on, Update forwards to this customize window, and
                        // the lobby's outcome is decided when it closes.
                        GamePlay.CustomizeWindow.Open(GameSystem.CurrentInputSystem.LastControllerPressed, ref MainGame.ControllerData[(int)GameSystem.CurrentInputSystem.LastControllerPressed].SaveData);
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                        GameSystem.CurrentInputSystem.ResetControllers();

                        Canceled = false;
                        Close();
                    }
                }
        }

        /// <summary>
        /// Counts joined slots; the result is always between 0 and 4.
        /// </summary>
        public int GetNumberOfPlayers()
        {
            int n = 0;
            if (IsPlaying[0]) n++;
            if (IsPlaying[1]) n++;
            if (IsPlaying[2]) n++;
            if (IsPlaying[3]) n++;
            return n;
        }

        /// <summary>
        /// Returns whatever the slot's name label holds now: a gamertag, "Player #n", or the
        /// starting text if the slot was never refreshed.
        /// </summary>
        public string GetPlayerName(int Which)
        {
            return NameText[Which].Text;
        }
    }
}
