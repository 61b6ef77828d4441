/*
 * Shows one player's bet chooser: a titled panel listing the chip amounts the player can afford
 * plus a sit-out entry, placed on screen by the player's seat position. Open records the player,
 * controller and seat, calls BuildMenu to lay out the affordable rows and pre-select the last bet,
 * and registers the window with the Bob system. The caller then runs Update each frame to fade in
 * and to move the selection with the D-pad or left stick. On A, Update stores the bet, charges
 * Money, broadcasts the bet in a network session and starts the fade-out, after which Shut hides
 * the window and clears IsOpen. Player data is read and written through
 * GamePlay.PlayersInfo[PlayerNumber].
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class BettingWindow
    {
        /// <summary>
        /// Root frame; Top and the seven option pictures are its children 1 through 8, and it is
        /// registered with the Bob system in slot 10 plus the seat position.
        /// </summary>
        public LANVANIAFrameWindow MainWindow;
        /// <summary>
        /// True from Open until the fade-out finishes in Shut, so it is still true while the window
        /// is fading out.
        /// </summary>
        public bool IsOpen;
        protected LANVANIAPictureWindow Top;
        private LANVANIAWindow_Text NameText;
        protected PlayerIndex Controller;
        public int PlayerNumber;
        /// <summary>
        /// Seat index that sets the window's X (128 plus 256 per seat) and its Bob slot.
        /// </summary>
        private int ScreenPosition;
        private bool FadingIn;
        /// <summary>
        /// While true, Update only advances the fade and reads no input.
        /// </summary>
        public bool FadingOut;
        /// <summary>
        /// Fade progress from 0 to 1; window alpha is a Lerp from 0 to 1 on this value.
        /// </summary>
        private float FadeInTimer;
        private float FadeOutTimer;

        /// <summary>
        /// Pictures in the fixed order of their image paths: 0 to 5 are 10, 20, 50, 100, 250 and
        /// 500, and 6 is the sit-out entry; each is set up with a normal and an _s image.
        /// </summary>
        protected LANVANIAPictureWindow[] OptionPics = new LANVANIAPictureWindow[7];
        /// <summary>
        /// Index into Options for the highlighted row, from 0 to NumberOfSelections - 1.
        /// </summary>
        private int Selection;
        /// <summary>
        /// Update calls left before the left stick may move the selection again.
        /// </summary>
        private int SelectionTimer;
        /// <summary>
        /// Bet value of each visible row in order; BuildMenu compacts it so the first
        /// NumberOfSelections entries are the affordable amounts followed by -1 for sitting out,
        /// and entries past that count keep older values.
        /// </summary>
        private int[] Options = new int[7];
        private int NumberOfSelections = 7;

        /// <summary>
        /// Builds the window tree once, hidden and fully transparent; layout and position are left
        /// to BuildMenu on each Open.
        /// </summary>
        public BettingWindow()
        {
            IsOpen = false;
            MainWindow = new LANVANIAFrameWindow();

            Top = new LANVANIAPictureWindow();
            Top.SetUp(0, 0, "Windows\\Betting\\Top");


            NameText = new LANVANIAWindow_Text();
            // The name is centred around x 128 in font 5; BuildMenu trims it to fit.
            NameText.SetUp(128, 6, "Title", 5, Color.White);
            NameText.Centered = LANVANIAWindow_Text.Center.CenterX;

            
            // Hardcoded for now.
            int Width = 114;
            int Height = 60;
            int PositionX = 175;
            int PositionY = 85;
            MainWindow.CreateNoTitle(Width, Height, PositionX, PositionY, "");
            MainWindow.SetChild(1, Top);
            Top.SetChild(1, NameText);

            OptionPics[0] = new LANVANIAPictureWindow();
            OptionPics[0].SetUp(0, 0, "Windows\\Betting\\10", "Windows\\Betting\\10_s");
            OptionPics[1] = new LANVANIAPictureWindow();
            OptionPics[1].SetUp(0, 0, "Windows\\Betting\\20", "Windows\\Betting\\20_s");
            OptionPics[2] = new LANVANIAPictureWindow();
            OptionPics[2].SetUp(0, 0, "Windows\\Betting\\50", "Windows\\Betting\\50_s");
            OptionPics[3] = new LANVANIAPictureWindow();
            OptionPics[3].SetUp(0, 0, "Windows\\Betting\\100", "Windows\\Betting\\100_s");
            OptionPics[4] = new LANVANIAPictureWindow();
            OptionPics[4].SetUp(0, 0, "Windows\\Betting\\250", "Windows\\Betting\\250_s");
            OptionPics[5] = new LANVANIAPictureWindow();
            OptionPics[5].SetUp(0, 0, "Windows\\Betting\\500", "Windows\\Betting\\500_s");
            OptionPics[6] = new LANVANIAPictureWindow();
            OptionPics[6].SetUp(0, 0, "Windows\\Betting\\StandBack", "Windows\\Betting\\StandBack_s");

            MainWindow.SetChild(2, OptionPics[0]);
            MainWindow.SetChild(3, OptionPics[1]);
            MainWindow.SetChild(4, OptionPics[2]);
            MainWindow.SetChild(5, OptionPics[3]);
            MainWindow.SetChild(6, OptionPics[4]);
            MainWindow.SetChild(7, OptionPics[5]);
            MainWindow.SetChild(8, OptionPics[6]);
            // Hidden with alpha 0 so the first fade-in starts from invisible.
            MainWindow.SetVisible(false);
            MainWindow.DimBefore = false;
            MainWindow.SetWindowAlpha(0.0F);
            
            // Defaults in full order; BuildMenu rewrites them for the player's Money.
            Options[0] = 10;
            Options[1] = 20;
            Options[2] = 50;
            Options[3] = 100;
            Options[4] = 250;
            Options[5] = 500;
            Options[6] = -1;

        }

        /// <summary>
        /// Starts the fade-out and returns at once if the window is not open. The window stays
        /// visible and IsOpen stays true until Update finishes the fade and calls Shut.
        /// </summary>
        public void Close()
        {
            if (IsOpen == false)
            {
                return;
            }
            FadeOutTimer = 1.0F;
            FadingOut = true;
        }
        /// <summary>
        /// Hides at once without fading; Update calls it when the fade-out timer reaches zero.
        /// </summary>
        public void Shut()
        {
            IsOpen = false;             
            MainWindow.SetVisible(false);
        }

        /// <summary>
        /// Sets up the window for one player at one seat and starts the fade-in from alpha 0.
        /// </summary>
        public void Open(PlayerIndex WhichController, int WhichPlayerNumber, int WhichPosition)
        {
            GameSystem.CurrentInputSystem.ResetControllers();
            Controller = WhichController;
            PlayerNumber = WhichPlayerNumber;
            ScreenPosition = WhichPosition;
            SelectionTimer = 0;

            IsOpen = true;
            MainWindow.SetVisible(true);
            FadingIn = true;
            FadingOut = false;
            FadeInTimer = 0.0F;
            FadeOutTimer = 0.0F;

            Selection = 0;
            if ((GamePlay.PlayersInfo[PlayerNumber].PreviousBet == 10) &&
                (GamePlay.PlayersInfo[PlayerNumber].Money > 10))
            {
                Selection = 1;

            }
            if ((GamePlay.PlayersInfo[PlayerNumber].PreviousBet == 25) &&
                (GamePlay.PlayersInfo[PlayerNumber].Money > 25))
            {
                Selection = 2;

            }
            if ((GamePlay.PlayersInfo[PlayerNumber].PreviousBet == 50) &&
                (GamePlay.PlayersInfo[PlayerNumber].Money > 50))
            {
                Selection = 3;

            }
            if ((GamePlay.PlayersInfo[PlayerNumber].PreviousBet == 100) &&
                (GamePlay.PlayersInfo[PlayerNumber].Money > 100))
            {
                Selection = 4;

            }
            if ((GamePlay.PlayersInfo[PlayerNumber].PreviousBet == 250) &&
                (GamePlay.PlayersInfo[PlayerNumber].Money > 250))
            {
                Selection = 5;

            }



            // BuildMenu reads PlayerNumber and ScreenPosition, so it runs after they are set.
            BuildMenu();
            // Each seat position registers in its own slot, 10 plus the position.
            GameSystem.CurrentBobSystem.SetWindow(10 + ScreenPosition, MainWindow);
        }

        /// <summary>
        /// Lays out the name and the affordable rows, moves the window so its lower edge stays
        /// fixed, and picks the starting row from the player's bet.
        /// </summary>
        private void BuildMenu()
        {
            string Text = GamePlay.PlayersInfo[PlayerNumber].Name;
            // Drops the last character until the name measures at most 232 wide in font 5.
            while (GameSystem.CurrentTextSystem.GetTextLenght(5, Text) > 232)
            {
                Text = Text.Substring(0, Text.Length - 1);
            }
            NameText.SetText(Text);
            
            int x;
            // Hides every row first; only the rows that qualify are shown again below.
            for (x = 0; x < 7; x++)
            {
                OptionPics[x].SetVisible(false);
            }
            // Rows start 49 down from the top of the window, and each row adds 40.
            int YPosition = 49;


            NumberOfSelections = 0;
            // The 10 row is always present, even when Money is below 10.
            OptionPics[0].ShowSecondImage = true;
            OptionPics[0].SetXY(8, YPosition);
            OptionPics[0].SetVisible(true);
            YPosition += 40;
            Options[NumberOfSelections] = 10;
            NumberOfSelections = 1;

            // Thresholds rise with the value, so the visible amounts are always a prefix of 10,
            // 20, 50, 100, 250, 500; this keeps visible row k at OptionPics[k], which
            // UpdateSelectionMarker relies on.
            if (GamePlay.PlayersInfo[PlayerNumber].Money >= 20)
            {
                OptionPics[1].ShowSecondImage = false;
                OptionPics[1].SetXY(8, YPosition);
                OptionPics[1].SetVisible(true);
                YPosition += 40;
                Options[NumberOfSelections] = 20;
                NumberOfSelections ++;
            }

            if (GamePlay.PlayersInfo[PlayerNumber].Money >= 50)
            {
                OptionPics[2].ShowSecondImage = false;
                OptionPics[2].SetXY(8, YPosition);
                OptionPics[2].SetVisible(true);
                YPosition += 40;
                Options[NumberOfSelections] = 50;
                NumberOfSelections ++;
            
            
            }
            if (GamePlay.PlayersInfo[PlayerNumber].Money >= 100)
            {
                OptionPics[3].ShowSecondImage = false;
                OptionPics[3].SetXY(8, YPosition);
                OptionPics[3].SetVisible(true);
                YPosition += 40;
                Options[NumberOfSelections] = 100;
                NumberOfSelections ++;
            
            
            }

            if (GamePlay.PlayersInfo[PlayerNumber].Money >= 250)
            {
                OptionPics[4].ShowSecondImage = false;
                OptionPics[4].SetXY(8, YPosition);
                OptionPics[4].SetVisible(true);
                YPosition += 40;
                Options[NumberOfSelections] = 250;
                NumberOfSelections ++;
            
            
            }

            if (GamePlay.PlayersInfo[PlayerNumber].Money >= 500)
            {
                OptionPics[5].ShowSecondImage = false;
                OptionPics[5].SetXY(8, YPosition);
                OptionPics[5].SetVisible(true);
                YPosition += 40;
                Options[NumberOfSelections] = 500;
                NumberOfSelections ++;
            
            
            }


            // The sit-out row is always last and stores -1 as its bet.
            OptionPics[6].ShowSecondImage = false;
            OptionPics[6].SetXY(8, YPosition);
            OptionPics[6].SetVisible(true);
            Options[NumberOfSelections] = -1;
            YPosition += 40;
            NumberOfSelections ++;


            // YPosition ends 40 below the last row, and subtracting it from 555 keeps the window's
            // bottom at the same height however many rows show. With Money 60 there are four rows
            // (10, 20, 50, sit out), so YPosition is 49 + 4 × 40 = 209 and the window goes to Y
            // 346; at seat 2, X is 128 + 512 = 640.
            MainWindow.SetXY(128 + 256 * ScreenPosition, 555 - YPosition);

            // A positive previous bet becomes the current bet, so the menu reopens on the last
            // amount played.
            if (GamePlay.PlayersInfo[PlayerNumber].PreviousBet > 0)
            {
                GamePlay.PlayersInfo[PlayerNumber].Bet = GamePlay.PlayersInfo[PlayerNumber].PreviousBet;
            }

            // A negative bet means the player sat out, so the sit-out row, always last, is
            // selected.
            if (GamePlay.PlayersInfo[PlayerNumber].Bet < 0)
            {
                Selection = NumberOfSelections - 1;
            }
            else
            {
                
                // Maps the bet to its row in the full order; because visible rows are a prefix,
                // that is also its index in Options. Any other amount, such as 10, stays on row 0.
                Selection = 0;

                
                if (GamePlay.PlayersInfo[PlayerNumber].Bet == 20)
                {
                    Selection = 1;
                }
                if (GamePlay.PlayersInfo[PlayerNumber].Bet == 50)
                {
                    Selection = 2;
                }
                if (GamePlay.PlayersInfo[PlayerNumber].Bet == 100)
                {
                    Selection = 3;
                }
                if (GamePlay.PlayersInfo[PlayerNumber].Bet == 250)
                {
                    Selection = 4;
                    
                }
                if (GamePlay.PlayersInfo[PlayerNumber].Bet == 500)
                {
                    Selection = 5;
                }
                // Steps down until the row's amount fits in Money. The cast turns -1 into a very
                // large unsigned value, so the sit-out slot also counts as unaffordable and is
                // passed over. Example: Money 60 and bet 100 give row 3, which holds -1 when there
                // are four rows, and the loop stops at row 2, worth 50. Row 0 is never passed,
                // whatever Money is.
                while (Selection > 0 && (ulong) Options[Selection] > GamePlay.PlayersInfo[PlayerNumber].Money)
                {
                    Selection --;
                }
                
            }
            UpdateSelectionMarker();

        }

        /// <summary>
        /// Highlights exactly one picture by showing its second image. Rows before the last map
        /// straight to OptionPics[Selection] because visible rows are a prefix; the last row is
        /// always the sit-out picture, OptionPics[6], whatever its index.
        /// </summary>
        private void UpdateSelectionMarker()
        {
            for(int x = 0; x < 7; x++)
            {
                OptionPics[x].ShowSecondImage = false;
            }
            if (Selection < NumberOfSelections - 1)
            {
                OptionPics[Selection].ShowSecondImage = true;
            }
            else
            {
                OptionPics[6].ShowSecondImage = true;
            }
        }
    
        

        /// <summary>
        /// Runs once per frame while the window is open.
        /// </summary>
        public void Update(float TimePassed)
        {
            if (FadingIn == true)
            {
                // Rises by twice TimePassed, so the fade-in completes after a total TimePassed of
                // 0.5.
                FadeInTimer += TimePassed * 2.0F;
                if (FadeInTimer >= 1.0F)
                {
                    FadeInTimer = 1.0F;
                    FadingIn = false;
                    MainWindow.SetWindowAlpha(MathHelper.Lerp(0.0F,1.0F,FadeInTimer));

                }
            }
            // During the fade-out alpha follows the timer down to 0, and the early return keeps
            // input from changing the bet again.
            if (FadingOut == true)
            {
                FadeOutTimer -= TimePassed * 2.0F;
                if (FadeOutTimer <= 0.0F)
                {
                    FadeOutTimer = 0.0F;
                    FadingOut = false;
                    Shut();

                }
                MainWindow.SetWindowAlpha(MathHelper.Lerp(0.0F,1.0F,FadeOutTimer));
                return;
            }

            // The D-pad moves one row per press; pressing past either end plays the bad-select
            // sound instead.
            if (GameSystem.CurrentInputSystem.DPadDownPressed(Controller) == true)
            {
                if (Selection < NumberOfSelections - 1)
                {
                    Selection ++;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    UpdateSelectionMarker();
                }
                else
                {
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MenuBadSelect);
                }
                
            }
            if (GameSystem.CurrentInputSystem.DPadUpPressed(Controller) == true)
            {
                if (Selection > 0)
                {
                    Selection --;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    UpdateSelectionMarker();
                }
                else
                {
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MenuBadSelect);
                }
                
            }
            // Confirms the highlighted row: Bet and PreviousBet both take its value, which is -1
            // for sitting out.
            if (GameSystem.CurrentInputSystem.APressed(Controller) == true)
            {
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);
                GamePlay.PlayersInfo[PlayerNumber].Bet = Options[Selection];
                GamePlay.PlayersInfo[PlayerNumber].PreviousBet = Options[Selection];

                // Money never reaches zero here: when the bet equals or exceeds Money, Money is
                // set to 10. A sit-out bet of -1 takes nothing.
                if (GamePlay.PlayersInfo[PlayerNumber].Money > (ulong) GamePlay.PlayersInfo[PlayerNumber].Bet)
                {
                    GamePlay.PlayersInfo[PlayerNumber].Money -= (ulong) GamePlay.PlayersInfo[PlayerNumber].Bet;
                }
                else if (GamePlay.PlayersInfo[PlayerNumber].Bet > 0)
                {
                    GamePlay.PlayersInfo[PlayerNumber].Money = 10;
                }
                // In a network session the new bet and the remaining Money are sent to every
                // player.
                if (MainGame.networkSession != null)
                {
                    GamePlay.SendMessageToAllPlayers(NetworkPacketTypes.Send_Bet, PlayerNumber, GamePlay.PlayersInfo[PlayerNumber].Bet,
                        GamePlay.PlayersInfo[PlayerNumber].Money, 0);
                }
                // Starts the fade-out; from the next Update on, no input is read.
                Close();
            }
           

            // While the stick is held, it moves the selection at most once every 10 Update calls;
            // the D-pad above has no such delay.
            SelectionTimer--;
            if (SelectionTimer < 0)
            {
                SelectionTimer = 0;
            }

            if (SelectionTimer == 0)
            {
                // A negative Y means the stick is pushed down, which moves to the next row.
                if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(Controller) < 0.0F)
                {
                    if (Selection < NumberOfSelections - 1)
                    {
                        Selection ++;
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                        UpdateSelectionMarker();
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MenuBadSelect);
                    }
                    SelectionTimer = 10;
                }
                if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(Controller) > 0.0F)
                {
                    if (Selection > 0)
                    {
                        Selection --;
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                        UpdateSelectionMarker();
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MenuBadSelect);
                    }
                    SelectionTimer = 10;
                }

            }




        }
    }
}
