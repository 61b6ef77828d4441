/*
 * Runs one player's insurance prompt: a header with the player's name, text rows, and two
 * choosable rows, Yes and No. The constructor builds the picture children once. Open records
 * controller, player and screen seat, resets the fades and calls BuildMenu, which lays out the
 * rows and prices insurance at half the player's bet. Update fades the window, moves the highlight
 * between Yes and No with the D-pad or left stick, and on A stores and broadcasts the insurance
 * bet, then starts the fade-out. Close fades out and then calls Shut, while Shut hides the window
 * at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public class InsuranceWindow
    {
        public LANVANIAFrameWindow MainWindow;

        /// <summary>
        /// IsOpen stays true during the fade-out; only Shut clears it, so the window counts as open
        /// until it is fully faded.
        /// </summary>
        public bool IsOpen;
        protected LANVANIAPictureWindow Top;
        LANVANIAWindow_Text NameText;
        protected LANVANIAPictureWindow[] OptionPics;
        protected PlayerIndex Controller;
        int PlayerNumber;
        int ScreenPosition;
        bool FadingIn;
        bool FadingOut;
        float FadeInTimer;
        float FadeOutTimer;
        /// <summary>
        /// Selection indexes both OptionPics and Options; only 3 (Yes) and 4 (No) can be reached,
        /// and Open and BuildMenu both reset it to 4.
        /// </summary>
        int Selection;
        /// <summary>
        /// Counts Update calls until the left stick may move the selection again; each stick move
        /// sets it to 10, and the D-pad ignores it.
        /// </summary>
        int SelectionTimer;
        /// <summary>
        /// Only Options[3] is ever read, as the insurance amount when Yes is chosen; BuildMenu
        /// rewrites it from the current bet.
        /// </summary>
        int[] Options;
        int NumberOfSelections = 7;

        public InsuranceWindow()
        {
            IsOpen = false;

            MainWindow = new LANVANIAFrameWindow();


            this.Top = new LANVANIAPictureWindow();
            this.Top.SetUp(0, 0, "Windows\\Betting\\Top");

            NameText = new LANVANIAWindow_Text();
            NameText.SetUp(128, 6, "Title", 5, Color.White);
            NameText.Centered = LANVANIAWindow_Text.Center.Horizontal;


            
            int Left = 114;
            // This local Top hides the field of the same name, which is why the field is written
            // as this.Top in this constructor.
            int Top = 60;
            int Width = 175;
            int Height = 85;

            MainWindow.CreateNoTitle(Left, Top, Width, Height, "");
            // Child slot 1 holds the header picture and slots 2 to 7 hold OptionPics 0 to 5 in
            // order.
            MainWindow.SetChild(1, this.Top);
            this.Top.SetChild(1, NameText);

            OptionPics = new LANVANIAPictureWindow[7];

            OptionPics[0] = new LANVANIAPictureWindow();
            OptionPics[0].SetUp(0, 0, "Windows\\Betting\\Buy");

            OptionPics[1] = new LANVANIAPictureWindow();
            OptionPics[1].SetUp(0, 0, "Windows\\Betting\\Insurance");            

            OptionPics[2] = new LANVANIAPictureWindow();
            OptionPics[2].SetUp(0, 0, "Windows\\Betting\\50");

            OptionPics[3] = new LANVANIAPictureWindow();
            // Yes and No get a second image, which UpdateSelectionMarker switches on to show the
            // highlighted row.
            OptionPics[3].SetUp(0, 0, "Windows\\Betting\\Yes", "Windows\\Betting\\Yes_s");

            OptionPics[4] = new LANVANIAPictureWindow();
            OptionPics[4].SetUp(0, 0, "Windows\\Betting\\No", "Windows\\Betting\\No_s");


            

            OptionPics[5] = new LANVANIAPictureWindow();
            OptionPics[5].SetUp(0, 0, "Windows\\Betting\\Bottom");


            MainWindow.SetChild(2, OptionPics[0]);
            MainWindow.SetChild(3, OptionPics[1]);
            MainWindow.SetChild(4, OptionPics[2]);
            MainWindow.SetChild(5, OptionPics[3]);
            MainWindow.SetChild(6, OptionPics[4]);
            MainWindow.SetChild(7, OptionPics[5]);

            MainWindow.SetVisible(false);
            MainWindow.DimBefore = false;

            // The window starts fully transparent and hidden; Open and the fade-in in Update bring
            // it up.
            MainWindow.SetWindowAlpha(0.0f);

            Options = new int[7];
            Options[0] = 10;
            Options[1] = 20;
            Options[2] = 50;
            Options[3] = 1;
            Options[4] = 0;

            Options[5] = 500;
            Options[6] = -1;
        }

        public void Close()
        {
            // Closing an already closed window does nothing, so a second Close cannot restart the
            // fade.
            if (!IsOpen) return;

            FadeOutTimer = 1.0f;
            FadingOut = true;
        }

        public void Shut()
        {

            IsOpen = false;
            MainWindow.SetVisible(false);
        }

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
            FadeInTimer = 0.0f;
            FadeOutTimer = 0.0f;

            // No is preselected, so pressing A at once declines insurance.
            Selection = 4;
            
            BuildMenu();


            // Each seat gets its own slot: screen position 2 registers in slot 12.
            GameSystem.CurrentBobSystem.SetWindow(10 + (ScreenPosition), MainWindow);

            
           
        }

        void BuildMenu()
        {
            string TempText = GamePlay.PlayersInfo[PlayerNumber].Name;

            // The name loses one character from its end at a time until its width in text style 5
            // is at most 232.
            while (GameSystem.CurrentTextSystem.GetTextLenght(5, TempText) > 232
                )
            {
                TempText = TempText.Substring(0, TempText.Length - 1);
            }

            

           
            NameText.SetText(TempText);

            for (int i = 3; i < 5; i++ )
            {
                OptionPics[i].SetVisible(false);
            }

            // Rows sit 40 apart from y = 49: rows 0 to 2 at 49, 89 and 129, Yes at 169, No at 209
            // and the bottom picture at 249, which leaves Pos at 289.
            int Pos = 49;

            NumberOfSelections = 0;

            OptionPics[0].SetXY(8, Pos);
            OptionPics[0].SetVisible(true);
            Pos += 40;

            Options[NumberOfSelections] = 0;
            NumberOfSelections = 1;

            OptionPics[1].SetXY(8, Pos);
            OptionPics[1].SetVisible(true);
            Pos += 40;

            Options[NumberOfSelections] = 0;
            NumberOfSelections = 1;

            OptionPics[2].SetXY(8, Pos);
            OptionPics[2].SetVisible(true);

            // Insurance is half the bet, for example a bet of 100 shows the "50" picture and sets
            // Options[3] to 50; a bet that matches no case leaves the picture and Options[3] as
            // they were.
            switch (GamePlay.PlayersInfo[PlayerNumber].Bet)
            {
                case 10: OptionPics[2].SetPicture("Windows\\Betting\\5");
                        Options[3] = 5;
                    break;
                case 20: OptionPics[2].SetPicture("Windows\\Betting\\10");
                    Options[3] = 10;
                    break;
                case 50: OptionPics[2].SetPicture("Windows\\Betting\\25");
                    Options[3] = 25;
                    break;
                case 100: OptionPics[2].SetPicture("Windows\\Betting\\50");
                    Options[3] = 50;
                    break;
                case 250: OptionPics[2].SetPicture("Windows\\Betting\\125");
                    Options[3] = 125;
                    break;
                case 500: OptionPics[2].SetPicture("Windows\\Betting\\250");
                    Options[3] = 250;
                    break;
            }
            




            Pos += 40;


            OptionPics[3].ShowSecondImage = false;
            OptionPics[3].SetXY(8, Pos);
            OptionPics[3].SetVisible(true);
            Pos += 40;
            NumberOfSelections += 1;

            OptionPics[4].ShowSecondImage = true;
            OptionPics[4].SetXY(8, Pos);
            OptionPics[4].SetVisible(true);
            Pos += 40;
            NumberOfSelections += 1;

            OptionPics[5].SetXY(8, Pos);
            OptionPics[5].SetVisible(true);
            Pos += 40;
            NumberOfSelections += 1;

            // With Pos at 289 the window's Y is 555 − 289 = 266; X moves 256 per seat, so screen
            // position 2 gives 128 + 512 = 640.
            MainWindow.SetXY(128 + (256 * ScreenPosition), 555 - Pos);

            Selection = 4;

            UpdateSelectionMarker();
        }

        /// <summary>
        /// Clears the highlight on Yes and No, then sets it on the row at Selection, so exactly one
        /// of the two shows its second image.
        /// </summary>
        void UpdateSelectionMarker()
        {
            for (int i = 3; i < 5; i++)
            {
                OptionPics[i].ShowSecondImage = false;
            }

            OptionPics[Selection].ShowSecondImage = true;
        }

        public void Update(float TimePassed)
        {
            // The fade-in runs at twice TimePassed, so it ends once 0.5 of elapsed time has built
            // up; input is still read while fading in, because only the fade-out branch returns.
            if (FadingIn)
            {
                FadeInTimer += TimePassed * 2.0f;

                if (FadeInTimer >= 1.0f)
                {
                    FadeInTimer = 1.0f;
                    FadingIn = false;
                    MainWindow.SetWindowAlpha(MathHelper.Lerp(0.0f, 1.0f, FadeInTimer));
                }
            }

            if (FadingOut)
            {
                // FadeOutTimer runs from 1 down to 0 at twice TimePassed, and alpha follows it; at
                // zero Shut hides the window.
                FadeOutTimer -= TimePassed * 2.0f;

                if (FadeOutTimer <= 0.0f)
                {
                    FadeOutTimer = 0.0f;
                    FadingOut = false;
                    Shut();                    
                }

                MainWindow.SetWindowAlpha(MathHelper.Lerp(0.0f, 1.0f, FadeOutTimer));


                // No input is read during the fade-out, so pressing A again cannot send a second
                // insurance bet while the window fades.
                return;
            }


            // The D-pad reacts on each press with no repeat delay; down only moves Yes to No, and
            // anywhere else it plays the bad-select sound.
            if (GameSystem.CurrentInputSystem.DPadDownPressed(Controller))
            {
                if (Selection == 3)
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
            
            if (GameSystem.CurrentInputSystem.DPadUpPressed(Controller))
            {
                if (Selection == 4)
                {
                    Selection--;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    UpdateSelectionMarker();
                }
                else
                {
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MenuBadSelect);
                }
            }




            // A commits the choice: Yes stores Options[3] as the player's InsuranceBet, and any
            // other row stores 0. The value is then sent to all players with the player number.
            if (GameSystem.CurrentInputSystem.APressed(Controller))
            {
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);

                if (Selection == 3)
                {
                    GamePlay.PlayersInfo[PlayerNumber].InsuranceBet = Options[Selection];
                }
                else
                {
                    GamePlay.PlayersInfo[PlayerNumber].InsuranceBet = 0;
                }

                Close(); 
                GamePlay.SendMessageToAllPlayers(NetworkPacketTypes.Send_InsuranceBet, PlayerNumber, GamePlay.PlayersInfo[PlayerNumber].InsuranceBet);
            }

            // The stick repeat delay counts down once per Update call and is held at 0 so it never
            // goes negative.
            SelectionTimer--;

            if (SelectionTimer < 0)
            {
                SelectionTimer = 0;
            }

            if (SelectionTimer == 0)
            {
                // A negative stick Y moves down to No, and a positive one moves up to Yes; each
                // one sets the 10-call delay, even when it only plays the bad-select sound.
                if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(Controller) < 0.0f)
                {
                    if (Selection == 3)
                    {
                        Selection++;

                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                        UpdateSelectionMarker();
                    }
                    else
                    {
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MenuBadSelect);
                    }
                    SelectionTimer = 10;
                }
                if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(Controller) > 0.0f)
                {
                    if (Selection == 4)
                    {
                        Selection--;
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
