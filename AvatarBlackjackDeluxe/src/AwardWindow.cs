/*
 * Shows a two-row grid of twelve awards for one controller's save data and lets that player pick a
 * completed award as their favorite. Open binds the controller and save data, tints each tile by
 * completion and places the marker. After that, each Update call handles closing, favorite
 * selection and D-pad or stick movement, then calls UpdateMarker to refresh the marker, progress
 * text, name, description and favorite check mark. A new favorite also goes to matching local
 * players in the running game and, when a network session exists, to the other players. Player
 * data is saved on close only if the favorite changed.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class AwardWindow
    {
        private LANVANIAFrameWindow MainWindow;

        public bool IsOpen;
        private PlayerIndex ActiveController;
        /// <summary>
        /// One-based index of the highlighted award: 1 to 6 form the top row and 7 to 12 the bottom
        /// row.
        /// </summary>
        private int SelectedAward = 1;
        /// <summary>
        /// Number of Update calls left before the left stick may move the selection again. Any
        /// D-pad press also sets it, and it counts down by one per update, never below zero.
        /// </summary>
        private int SelectionTimer;

        /// <summary>
        /// Only indexes 0 to 11 are filled, holding awards 1 to 12, so the award number minus one
        /// is the index.
        /// </summary>
        private LANVANIAPictureWindow[] Awards = new LANVANIAPictureWindow[20];
        private LANVANIAPictureWindow Background;
        private LANVANIAPictureWindow Marker;
        private LANVANIAPictureWindow SetFavorite;
        private LANVANIAPictureWindow Checked;

        /// <summary>
        /// Source of completion, progress and favorite state. Open replaces a null argument with a
        /// new PlayerSaveData, so the methods that read it need no null check.
        /// </summary>
        private PlayerSaveData Data;
        private LANVANIAWindow_Text ProgressText;
        private LANVANIAWindow_Text NameText;
        private LANVANIAWindow_TextBox DescriptionText;
        /// <summary>
        /// Set only when a new favorite is chosen, and reset by Open. Closing with Back or B saves
        /// player data only when it is true.
        /// </summary>
        private bool Changed;

        public AwardWindow()
        {
            IsOpen = false;
            MainWindow = new LANVANIAFrameWindow();
            MainWindow.CreateNoTitle(0, 75, 840, 569, "");
            MainWindow.DimBefore = false;

            Background = new LANVANIAPictureWindow();
            Background.SetUp(0, 0, "Windows\\Awards\\AwardsWindow");

            Marker = new LANVANIAPictureWindow();
            Marker.SetUp(0, 0, "Windows\\Awards\\AwardMarker");

            // Child slots on Background are numbered: award tiles use 1 to 12 and the overlays use
            // 25 to 30, so new children need a free number.
            Background.SetChild(25, Marker);

            SetFavorite = new LANVANIAPictureWindow();
            SetFavorite.SetUp(273, 531, "Windows\\Awards\\AwardSetFavorite");
            Background.SetChild(30, SetFavorite);

            Checked = new LANVANIAPictureWindow();
            Checked.SetUp(271, 531, "Windows\\Awards\\AwardChecked");
            Background.SetChild(29, Checked);

            ProgressText = new LANVANIAWindow_Text();
            ProgressText.SetUp(400, 470, "1/1", 6, Color.White);
            ProgressText.Centered = LANVANIAWindow_Text.Center.Horizontal;
            Background.SetChild(26, ProgressText);


            NameText = new LANVANIAWindow_Text();
            NameText.SetUp(640, 243, "Award", 10, Color.White);
            NameText.Centered = LANVANIAWindow_Text.Center.Horizontal;
            Background.SetChild(27, NameText);

            DescriptionText = new LANVANIAWindow_TextBox();
            DescriptionText.Setup(290, 323, 0, 0, 710, "Award", 6, Color.White, 3, "");
            Background.SetChild(28, DescriptionText);
            
            

            // Top row: Count 1 to 6 gives x = 272 + 135*(Count-1), which is 272, 407, … 947, at y
            // 63. Each tile loads image "Awards\Award" plus its number.
            for (int Count = 1; Count < 7; Count++)
            {
                Awards[Count - 1] = new LANVANIAPictureWindow();
                Awards[Count - 1].SetUp(272+(135*Count)-135,63, "Awards\\Award" + Count.ToString());
                Background.SetChild(Count, Awards[Count - 1]);
            }


            // Bottom row: Count 7 to 12 reuses the top row's x through Count-6 and sits 111 pixels
            // lower, at y 174.
            for (int Count = 1+6; Count < 13; Count++)
            {
                Awards[Count - 1] = new LANVANIAPictureWindow();
                Awards[Count - 1].SetUp(272 + (135 * (Count-6)) - 135, 63+111, "Awards\\Award" + Count.ToString());
                Background.SetChild(Count, Awards[Count - 1]);
            }

            MainWindow.SetChild(1, Background);
            MainWindow.DimBefore = true;
            
            // Registers the frame in window slot 25. Open registers it again each time the window
            // is shown.
            GameSystem.CurrentBobSystem.SetWindow(25, MainWindow);
            SelectionTimer = 0;
        }
        public void Close()
        {
            IsOpen = false;
            MainWindow.SetVisible(false);
        }

        /// <summary>
        /// Tints award tiles 1 to 12: white when completed, gray otherwise. Data must already be
        /// set, so this runs only from Open.
        /// </summary>
        void DrawAwards()
        {
            for (int Count = 1; Count < 13; Count++)
            {
                if (Data.IsAwardCompleted(Count) == true)
                {
                    Awards[Count - 1].DrawColor = Color.White;
                }
                else
                {
                    Awards[Count - 1].DrawColor = Color.Gray;
                }
            }
        }

        void UpdateMarker()
        {
            // The marker sits 12 pixels right of and 36 above the selected tile. For example,
            // SelectedAward 8 gives column (8-1)%6 = 1, so X = 284 + 135 = 419 and Y = 27 + 111 =
            // 138.
            int X = 272 + (12) + ((135) * ((SelectedAward - 1) % 6));
            int Y = 63 - 36;
            if (SelectedAward > 6)
            {
                Y = 63 - 36 + 111;
            }
            Marker.SetPosition(X, Y);
            string ProgressString;
            // AwardData is indexed by the same one-based number. Requirements of exactly 100000
            // and 750000 are shortened to "100k" and "750k" so the text stays compact.
            ProgressString = Data.GetAwardProgress(SelectedAward).ToString() + "/" + MainGame.AwardData[SelectedAward].Required.ToString();
            if (MainGame.AwardData[SelectedAward].Required == 100000)
            {
                ProgressString = Data.GetAwardProgress(SelectedAward).ToString() + "/100k";
            }
            if (MainGame.AwardData[SelectedAward].Required == 750000)
            {   
                ProgressString= Data.GetAwardProgress(SelectedAward).ToString() + "/750k";
            }
            ProgressText.SetText(ProgressString);
            NameText.SetText(MainGame.AwardData[SelectedAward].Name);
            // The description box is set up again with the current award's text on every call,
            // which means once per Update.
            DescriptionText.Setup(290, 323, 0, 0, 710, MainGame.AwardData[SelectedAward].Description, 6, Color.White, 3, "");
            // The "set favorite" prompt appears only for a completed award. It is hidden again
            // below when that award is already the favorite.
            if (Data.IsAwardCompleted(SelectedAward) == true)
            {
                SetFavorite.Visible = true;
            }
            else
            {
                SetFavorite.Visible = false;
            }
            // FavoriteAward 0 means no favorite. The check mark is hidden and the method returns
            // before any position math.
            if (Data.FavoriteAward == 0)
            {
                Checked.SetVisible(false);
                return;
            }
            Checked.SetVisible(true);
            // The check mark goes 15 pixels right of the favorite's tile origin. For example,
            // favorite 3 gives 272 + 135*2 + 15 = 557 at y 63.
            X = 272 + ((135) * ((Data.FavoriteAward - 1) % 6));
            Y = 63;
            if (Data.FavoriteAward > 6)
            {
                Y = 63 + 111;
            }
            X += 15;
            if (Data.FavoriteAward == SelectedAward)
            {
                SetFavorite.Visible = false;
            }
            Checked.SetPosition(X, Y);            
        }

        /// <summary>
        /// Data must be assigned before DrawAwards and UpdateMarker, because both read it. The
        /// selection returns to the first award on every open.
        /// </summary>
        public void Open(PlayerIndex pi, ref PlayerSaveData SaveData)
        {
            ActiveController = pi;
            IsOpen = true;
            MainWindow.SetVisible(true);
            SelectionTimer = 0;
            Data = SaveData;
            if (Data == null)
            {
                Data = new PlayerSaveData();
            }
            SelectedAward = 1;
            DrawAwards();
            UpdateMarker();
            Changed = false;
            GameSystem.CurrentBobSystem.SetWindow(25, MainWindow);
        }

        public void Update(float SecondsPassed)
        {
            // If other code hid the frame, the window closes itself and skips input for this
            // update.
            if (MainWindow.Visible == false)
            {
                this.Close();
                return;
            }
            // Back or B closes the window but does not return. The A, navigation and UpdateMarker
            // steps below still run in this same update.
            if ((GameSystem.CurrentInputSystem.BackPressed(ActiveController) == true)
             || (GameSystem.CurrentInputSystem.BPressed(ActiveController) == true))
            {
                this.Close();
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                GameSystem.CurrentInputSystem.ResetControllers();
                if (Changed == true)
                {
                    GamePlay.SaveAllPlayerData();                    
                }
            }
            if (GameSystem.CurrentInputSystem.APressed(ActiveController) == true)
            {
                // A only accepts a completed award that is not already the favorite. Anything
                // else, including pressing A on the current favorite, plays the bad-select sound.
                if ((Data.IsAwardCompleted(SelectedAward) == true) && (SelectedAward != Data.FavoriteAward))
                {
                    Data.FavoriteAward = SelectedAward;
                    if (GamePlay.IsOnTitleScreen == false)
                    {
                        // Outside the title screen, every local seat from 0 to 6 driven by this
                        // controller takes the new favorite and its icon. Each such seat is
                        // broadcast separately when a network session exists.
                        for (int WhoseTurn = 0; WhoseTurn < 7; WhoseTurn++)
                        {
                            if ((GamePlay.PlayersInfo[WhoseTurn].IsLocalPlayer == true) && (GamePlay.PlayersInfo[WhoseTurn].Controller == ActiveController))
                            {
                                GamePlay.PlayersInfo[WhoseTurn].FavoriteAward = SelectedAward;
                                GamePlay.PlayersInfo[WhoseTurn].FavoriteIcon = AwardScreenClass.AwardImages[SelectedAward];
                                if (MainGame.networkSession != null)
                                {
                                    GamePlay.SendMessageToAllPlayers(NetworkPacketTypes.FavoriteIconChanged, WhoseTurn, SelectedAward);
                                }
                            }
                        }
                    }
                    MainGame.FavoriteAwardChanged = true;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                    Changed = true;
                }
                else
                {
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MenuBadSelect);
                }
            }
            SelectionTimer--;
            if (SelectionTimer < 0)
            {
                SelectionTimer = 0;
            }
            // D-pad moves act on each press whatever the timer says. Down adds 6 only from the top
            // row and up subtracts 6 only from the bottom row. The timer is set to 30 even when
            // the move is blocked.
            if (GameSystem.CurrentInputSystem.DPadDownPressed(ActiveController) == true)
            {
                if (SelectedAward < 7)
                {
                    SelectedAward = SelectedAward + 6;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                }
                SelectionTimer = 30;
            }
            if (GameSystem.CurrentInputSystem.DPadUpPressed(ActiveController) == true)
            {
                if (SelectedAward > 6)
                {
                    SelectedAward = SelectedAward - 6;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                }
                SelectionTimer = 30;
            } 
            if (GameSystem.CurrentInputSystem.DPadLeftPressed(ActiveController) == true)
            {
                if (SelectedAward > 1)
                {
                    SelectedAward--;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                }
                SelectionTimer = 30;
            }
            // Left and right step by one across the row break, so pressing right on award 6 moves
            // to award 7.
            if (GameSystem.CurrentInputSystem.DPadRightPressed(ActiveController) == true)
            {
                if (SelectedAward < 12)
                {
                    SelectedAward++;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                }
                SelectionTimer = 30;
            }
 
            // The stick acts only once the cooldown reaches zero. A negative Y moves down and a
            // positive Y moves up. The four checks are independent, so a diagonal from award 1
            // with Y < 0 and X > 0 lands on 8.
            if (SelectionTimer == 0)
            {
                if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) < 0)
                {
                    if (SelectedAward < 7)
                    {
                        SelectedAward = SelectedAward + 6;
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 30;
                }
                if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(ActiveController) > 0)
                {
                    if (SelectedAward > 6)
                    {
                        SelectedAward = SelectedAward - 6;
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 30;
                }

                if (GameSystem.CurrentInputSystem.GetLeftStickXPosition(ActiveController) < 0)
                {
                    if (SelectedAward > 1)
                    {
                        SelectedAward--;
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 30;
                }
                if (GameSystem.CurrentInputSystem.GetLeftStickXPosition(ActiveController) > 0)
                {
                    if (SelectedAward < 12)
                    {
                        SelectedAward++;
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    }
                    SelectionTimer = 30;
                }
            }
            // Runs on every update, including the one in which the window was just closed.
            UpdateMarker();
        }
    }
}
