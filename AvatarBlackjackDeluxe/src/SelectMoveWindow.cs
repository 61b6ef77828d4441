/*
 * Shows one player's blackjack move menu and records the move they pick in SelectionOption. Open
 * ties the box to a player number and that player's controller. BuildMenu then decides which of
 * Hit, Stand, Double Down and Split are offered, packs them in that order into Options with
 * NumberOfSelections as the count, and preselects the move that ChooseDefaultMove suggests from
 * the hand and the dealer's card. UpdateCards and UpdateBets draw the cards and chips of whichever
 * hand is being played, main or split, reading GamePlay.PlayersInfo. Update is called each frame:
 * it runs the fade-in, moves Selection with the D-pad or left stick, and on A starts the fade-out
 * through Close, which ends in Shut hiding the window.
 */
using System;
using System.Linq;
using TalviTro;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Avatar_Blackjack_Deluxe
{
    //
    // Box For Player to choose hit, stand, split, double down
    //

    public class SelectMoveWindow
    {
        // The main window for this box
        public LANVANIAFrameWindow MainWindow;

        // Is this box open
        public bool IsOpen;

        // Background window
        protected LANVANIAPictureWindow Background;

        // Player's name
        LANVANIAWindow_Text NameText;

        // Total of cards showing
        LANVANIAWindow_Text TotalText;

        // Money this player has
        LANVANIAWindow_Text MoneyText;

        //
        // Each of the options the player has get a picture window
        //
        protected LANVANIAPictureWindow[] OptionPics = new LANVANIAPictureWindow[4];

        // This is the selection marker
        protected LANVANIAPictureWindow Marker;

        // This is the selection state
        int NumberOfSelections = 7;

        //
        // the amount of selections this player can choose from
        //
        MoveOption[] Options = new MoveOption[4];

        //
        // Card pics
        //
        protected LANVANIAPictureWindow[] Cards = new LANVANIAPictureWindow[5];

        //
        // chip bet to draw
        //
        protected LANVANIAPictureWindow[] Bets = new LANVANIAPictureWindow[2];

        //
        // The Player we are working with
        //
        protected PlayerIndex Controller;

        //
        // which player are we working with 0 or 1
        //
        int PlayerNumber;

        //
        // Fade In Timer
        //
        bool FadingIn;
        /// <summary>
        /// Set by Close and cleared in Update when the fade-out reaches zero; while it is true,
        /// Update reads no input at all.
        /// </summary>
        public bool FadingOut;
        /// <summary>
        /// Counts down from 1 to 0 during the fade-in; the window alpha is 1 minus this value.
        /// </summary>
        float FadeInTimer;
        /// <summary>
        /// Counts down from 1 to 0 during the fade-out and is used directly as the window alpha.
        /// </summary>
        float FadeOutTimer;
        /// <summary>
        /// Index into both Options and OptionPics, kept between 0 and NumberOfSelections - 1 by the
        /// navigation code in Update.
        /// </summary>
        int Selection;
        /// <summary>
        /// The move under the marker, rewritten by UpdateSelectionMarker on every change of
        /// Selection, so it holds the highlighted move when A is pressed. Open resets it to Stand
        /// before the menu is built.
        /// </summary>
        public MoveOption SelectionOption = MoveOption.Stand;

        //
        // timer to stop too many options triggers
        //
        int SelectionTimer;
        
        //
        // Initial construction
        //
        public SelectMoveWindow()
        {
            // Starts closed; Close does nothing until Open has set this.
            IsOpen = false;
            
            //
            // main faded background box
            //
            MainWindow = new LANVANIAFrameWindow();
            // Background sits at the frame's origin and carries the player name as its own child,
            // not as a direct child of MainWindow.
            Background = new LANVANIAPictureWindow();
            Background.SetUp(0, 0, "Windows\\SelectMove\\Background");

            NameText = new LANVANIAWindow_Text();
            // The name uses font 6 centred on x; BuildMenu measures names with the same font 6
            // when it shortens them.
            NameText.SetUp(247, 4, "Title", 6, Color.White);
            NameText.Centered = LANVANIAWindow_Text.Center.X_CENTER;

            // Frame position and size; the four option pictures and the chip slots are placed
            // relative to XPos and YPos, while cards, marker and text use fixed coordinates.
            int XPos = 114;
            int YPos = 60;
            int Width = 175;
            int Height = 85;
            MainWindow.CreateNoTitle(XPos, YPos, Width, Height, "");
            MainWindow.SetChild(1, Background);
            Background.SetChild(1, NameText);

            //
            // Create Option Images
            //
            
            // Hit
            OptionPics[0] = new LANVANIAPictureWindow();
            // The four option pictures share x = XPos + 131 = 245 and step 26 pixels down from
            // YPos + 4 = 64, giving y = 64, 90, 116 and 142. UpdateSelectionMarker depends on that
            // 26-pixel step. Each is given a second picture, which is switched on through
            // ShowSecondImage for the highlighted move.
            OptionPics[0].SetUp(XPos + 131, YPos + 4, "Windows\\SelectMove\\Hit", "Windows\\SelectMove\\Hit_s");
            
            // Stand
            OptionPics[1] = new LANVANIAPictureWindow();
            OptionPics[1].SetUp(XPos + 131, YPos + 30, "Windows\\SelectMove\\Stand", "Windows\\SelectMove\\Stand_s");
            
            // Double down
            OptionPics[2] = new LANVANIAPictureWindow();
            OptionPics[2].SetUp(XPos + 131, YPos + 56, "Windows\\SelectMove\\DoubleDown", "Windows\\SelectMove\\Double_s");
            
            // split
            OptionPics[3] = new LANVANIAPictureWindow();
            OptionPics[3].SetUp(XPos + 131, YPos + 82, "Windows\\SelectMove\\Split", "Windows\\SelectMove\\Split_s");
            
            //
            // 5 Cards a player can have
            //
            for (int i = 0; i < 5; i++)
            {
                // Five card slots 30 pixels apart at x = 38, 68, 98, 128 and 158. The picture
                // given here only fills the slot until UpdateCards sets each visible slot from the
                // hand.
                Cards[i] = new LANVANIAPictureWindow();
                Cards[i].SetUp(38 + (i * 30), YPos + 4, "Windows\\SelectMove\\Hit_s");
            }
            
            // marker
            Marker = new LANVANIAPictureWindow();
            // The marker starts beside the first option; UpdateSelectionMarker moves it to match
            // Selection.
            Marker.SetUp(180, YPos + 4, "Windows\\SelectMove\\Marker");

            //
            // 2 Available bets
            //
            Bets[0] = new LANVANIAPictureWindow();
            // Two chip slots side by side; the second is shown only for a bet of 200, which
            // UpdateBets draws as two 100 chips.
            Bets[0].SetUp(XPos - 73, YPos + 146, "Chips\\PChip1_5");
            Bets[1] = new LANVANIAPictureWindow();
            Bets[1].SetUp(XPos - 38, YPos + 146, "Chips\\PChip1_5");

            //
            // total bar
            //
            TotalText = new LANVANIAWindow_Text();
            // Hand total line, filled by BuildMenu with text such as "17" or "Soft 17 / 7".
            TotalText.SetUp(39, 180, "Title", 5, Color.White);

            //
            // money bar
            //
            MoneyText = new LANVANIAWindow_Text();
            // Chip count line, filled by BuildMenu from the player's Money.
            MoneyText.SetUp(120, 203, "Title", 6, Color.White);

            // set window relationships

            MainWindow.SetChild(2, OptionPics[0]);
            // Child slots 2 to 5 hold the options in the same order as the Options array is
            // filled, so one index names both a move and its picture.
            MainWindow.SetChild(3, OptionPics[1]);
            MainWindow.SetChild(4, OptionPics[2]);
            MainWindow.SetChild(5, OptionPics[3]);
            MainWindow.SetChild(6, Marker);
            // Slots 7 to 11 hold the five card pictures in hand order.
            MainWindow.SetChild(7, Cards[0]);
            MainWindow.SetChild(8, Cards[1]);
            MainWindow.SetChild(9, Cards[2]);
            MainWindow.SetChild(10, Cards[3]);
            MainWindow.SetChild(11, Cards[4]);
            MainWindow.SetChild(12, TotalText);
            MainWindow.SetChild(13, Bets[0]);
            MainWindow.SetChild(14, Bets[1]);
            MainWindow.SetChild(15, MoneyText);
            
            // set invisible
            MainWindow.SetVisible(false);
            MainWindow.DimBefore = false;

            // set options
            Options[0] = MoveOption.Hit;
            // Default move order; BuildMenu refills the array on every Open and always keeps Hit
            // at 0 and Stand at 1.
            Options[1] = MoveOption.Stand;
            Options[2] = MoveOption.DoubleDown;
            Options[3] = MoveOption.Split;
        }

        //
        // Close this box down
        //
        public void Close()
        {
            // Closing a box that is not open does nothing.
            if (IsOpen == false)
                return;

            // Starts a fade-out that Update runs down to zero before calling Shut; IsOpen stays
            // true until then.
            FadeOutTimer = 1.0f;
            FadingOut = true;
        }

        //
        // Shut Down
        //
        public void Shut()
        {
            // Hides the window at once with no fade. Update calls this when the fade-out ends.
            IsOpen = false;
            MainWindow.SetVisible(false);
        }

        // open up this window for a player
        public void Open(int WhichPlayerNumber)
        {
            // Resets the input system's controller state before this box starts reading the
            // controller.
            GameSystem.CurrentInputSystem.ResetControllers();

            // PlayerNumber and Controller must be set before BuildMenu and UpdateCards run, since
            // both read the player's data through PlayerNumber and Update reads input through
            // Controller.
            Controller = GamePlay.PlayersInfo[WhichPlayerNumber].Controller;
            PlayerNumber = WhichPlayerNumber;
            // SelectionOption and the stick repeat delay start fresh for each opening.
            SelectionOption = MoveOption.Stand;
            SelectionTimer = 0;

            IsOpen = true;
            MainWindow.SetVisible(true);
            // The fade-in starts from alpha 0. FadingOut is cleared so that a box reopened during
            // a fade-out is not shut when the old fade would have ended.
            FadingIn = true;
            FadingOut = false;
            FadeInTimer = 1.0f;
            FadeOutTimer = 0.0f;

            BuildMenu();
            // Registers the frame window in slot 14 of the shared bob system.
            GameSystem.CurrentBobSystem.SetWindow(14, MainWindow);

            UpdateCards();
        }

        //
        // update the cards on the screen
        //
        void UpdateCards()
        {
            // make all cards unvisince
            for (int i = 0; i < 5; i++)
                Cards[i].SetVisible(false);

            // chooseotherwise
            if (GamePlay.PlayersInfo[PlayerNumber].PlayingSplit == true)
            {
                // update each split card button
                for (int i = 0; i < GamePlay.PlayersInfo[PlayerNumber].NumberOfSplitCards; i++)
                {
                    // Shows one slot per card of the split hand, with the picture found through
                    // GetCardShape; slots past NumberOfSplitCards stay hidden from the loop above.
                    Cards[i].SetVisible(true);
                    Cards[i].SetPicture(GameSystem.CurrentBobSystem.BobShapes[GetCardShape(GamePlay.PlayersInfo[PlayerNumber].SplitCards[i])].CustomShape);
                }
            }
            else
            {
                // update each card button
                for (int i = 0; i < GamePlay.PlayersInfo[PlayerNumber].NumberOfMainCards; i++)
                {
                    // Same for the main hand, using NumberOfMainCards and Cards.
                    Cards[i].SetVisible(true);
                    Cards[i].SetPicture(GameSystem.CurrentBobSystem.BobShapes[GetCardShape(GamePlay.PlayersInfo[PlayerNumber].Cards[i])].CustomShape);
                }
            }
        }

        //
        // update the bets on the screen
        //
        void UpdateBets()
        {
            // Bets[1] is hidden unless the bet is 200. For an amount with no case below, Bets[0]
            // keeps the picture it last had.
            Bets[0].SetVisible(true);
            Bets[1].SetVisible(false);

            if (GamePlay.PlayersInfo[PlayerNumber].PlayingSplit == false)
            {
                // Chips for the main bet, used while the split hand is not being played.
                switch (GamePlay.PlayersInfo[PlayerNumber].Bet)
                {
                    case 5: Bets[0].SetPicture("Chips\\PChip1_5"); break;
                    case 10: Bets[0].SetPicture("Chips\\PChip1_10"); break;
                    case 20: Bets[0].SetPicture("Chips\\PChip1_20"); break;
                    case 25: Bets[0].SetPicture("Chips\\PChip1_25"); break;
                    case 50: Bets[0].SetPicture("Chips\\PChip1_50"); break;
                    case 100: Bets[0].SetPicture("Chips\\PChip1_100"); break;
                    // 200 has no single chip picture, so it is drawn as two 100 chips.
                    case 200:
                        Bets[0].SetPicture("Chips\\PChip1_100");
                        Bets[1].SetPicture("Chips\\PChip1_100");
                        Bets[1].SetVisible(true);
                        break;
                    case 250: Bets[0].SetPicture("Chips\\PChip1_250"); break;
                    case 500: Bets[0].SetPicture("Chips\\PChip1_500"); break;
                }
            }
            else
            {
                // Chips for the split hand's own bet while that hand is being played.
                switch (GamePlay.PlayersInfo[PlayerNumber].SplitBet)
                {
                    case 5: Bets[0].SetPicture("Chips\\PChip1_5"); break;
                    case 10: Bets[0].SetPicture("Chips\\PChip1_10"); break;
                    case 20: Bets[0].SetPicture("Chips\\PChip1_20"); break;
                    case 25: Bets[0].SetPicture("Chips\\PChip1_25"); break;
                    case 50: Bets[0].SetPicture("Chips\\PChip1_50"); break;
                    case 100: Bets[0].SetPicture("Chips\\PChip1_100"); break;
                    case 200:
                        Bets[0].SetPicture("Chips\\PChip1_100");
                        Bets[1].SetPicture("Chips\\PChip1_100");
                        Bets[1].SetVisible(true);
                        break;
                    case 250: Bets[0].SetPicture("Chips\\PChip1_250"); break;
                    case 500: Bets[0].SetPicture("Chips\\PChip1_500"); break;
                }
            }
        }

        //
        // Build this bobject window for a person
        //
        void BuildMenu()
        {
            string Name;

            // setup name
            Name = GamePlay.PlayersInfo[PlayerNumber].Name;
            // Drops one character at a time from the end until the name measures at most 432 in
            // font 6.
            while (GameSystem.CurrentTextSystem.GetTextLenght(6, Name) > 432)
                Name = Name.Substring(0, Name.Length - 1);

            // The name is set here and the chip count in the next statement. The chip count uses
            // group separators, so 1234567 shows as "Chips: 1,234,567", and because every
            // placeholder is #, a balance of 0 prints as "Chips: " with no digits.
            NameText.SetText(Name);

            // set money
            MoneyText.SetText(string.Format("Chips: {0:###,###,###,###}",
                GamePlay.PlayersInfo[PlayerNumber].Money));

            // setup buttons
            for (int i = 0; i < 4; i++)
                OptionPics[i].SetVisible(false);

            // Options is refilled from index 0, and NumberOfSelections counts the moves added. Hit
            // and Stand are always offered.
            NumberOfSelections = 0;

            // Highlight flags set in this block are overwritten by UpdateSelectionMarker near the
            // end of the method.
            OptionPics[0].ShowSecondImage = true;
            OptionPics[0].SetVisible(true);
            Options[NumberOfSelections ] = MoveOption.Hit;
            NumberOfSelections = 1;

            OptionPics[1].ShowSecondImage = true;
            OptionPics[1].SetVisible(true);
            Options[NumberOfSelections] = MoveOption.Stand;
            NumberOfSelections = 2;

            // Double down needs chips to match the bet again and exactly two cards in the hand
            // being played.
            int HandCards = GamePlay.PlayersInfo[PlayerNumber].PlayingSplit ? GamePlay.PlayersInfo[PlayerNumber].NumberOfSplitCards : GamePlay.PlayersInfo[PlayerNumber].NumberOfMainCards;
            // Double Down needs Money at least equal to the main Bet and exactly two cards in the
            // hand being played. Split is checked only inside this branch, so it is offered only
            // when Double Down is, and it then always sits at index 3.
            if (GamePlay.PlayersInfo[PlayerNumber].Money >= (ulong)GamePlay.PlayersInfo[PlayerNumber].Bet &&
                HandCards == 2)
            {
                OptionPics[2].ShowSecondImage = false;
                OptionPics[2].SetVisible(true);
                Options[NumberOfSelections] = MoveOption.DoubleDown;
                NumberOfSelections = 3;

                // Split is offered only on a hand not yet split whose two main cards share a rank
                // (value % 100, so 105 and 305 both give 5) or both have rank 10 or above, such as
                // 111 and 412.
                if (GamePlay.PlayersInfo[PlayerNumber].NumberOfSplitCards == 0)
                {

                    if (GamePlay.PlayersInfo[PlayerNumber].Cards[0] % 100 ==
                       GamePlay.PlayersInfo[PlayerNumber].Cards[1] % 100)
                    {
                        if (GamePlay.PlayersInfo[PlayerNumber].Money >= (ulong)GamePlay.PlayersInfo[PlayerNumber].Bet)
                        {
                            OptionPics[3].ShowSecondImage = false;
                            OptionPics[3].SetVisible(true);
                            Options[NumberOfSelections] = MoveOption.Split;
                            NumberOfSelections = 4;
                        }
                    }
                    else
                        if (GamePlay.PlayersInfo[PlayerNumber].Cards[0] % 100 >= 10 &&
                            GamePlay.PlayersInfo[PlayerNumber].Cards[1] % 100 >= 10)
                            if (GamePlay.PlayersInfo[PlayerNumber].Money >= (ulong)GamePlay.PlayersInfo[PlayerNumber].Bet)
                            {
                                OptionPics[3].ShowSecondImage = false;
                                OptionPics[3].SetVisible(true);
                                Options[NumberOfSelections] = MoveOption.Split;
                                NumberOfSelections = 4;
                            }

                }
            }

            // Starts the marker on the move ChooseDefaultMove suggests, using that enum value cast
            // to int as the index into Options and OptionPics.
            Selection = (int)ChooseDefaultMove();
            // Places the frame window at a fixed screen position.
            MainWindow.SetXY(128, 389);

            UpdateSelectionMarker();

            // update menu
            string Str = "";
            // A soft total prints both counts, so a total of 17 shows "Soft 17 / 7". While the
            // split hand is being played, its total and SplitSoft flag replace the main ones.
            int Total = GamePlay.GetPlayerMainCardTotal(PlayerNumber);
            if (GamePlay.PlayersInfo[PlayerNumber].PlayingSplit == true)
            {
                Total = GamePlay.GetPlayerSplitCardTotal(PlayerNumber);
                if (GamePlay.PlayersInfo[PlayerNumber].SplitSoft == false)
                    Str = String.Format("{0}", Total);
                else
                    Str = String.Format("Soft {0} / {1}", Total, Total - 10);
            }
            else
            {
                if (GamePlay.PlayersInfo[PlayerNumber].Soft == false)
                    Str = String.Format("{0}", Total);
                else
                    Str = String.Format("Soft {0} / {1}", Total, Total - 10);
            }

            TotalText.SetText(Str);
            // Chip pictures are refreshed last, for the same hand that PlayingSplit picked above.
            UpdateBets();
        }

        //
        // Update the selection marker
        //
        void UpdateSelectionMarker()
        {
            // Marker y steps 26 per option from 64. For example, Selection 2 gives 64 + 52 = 116,
            // the y of OptionPics[2] (YPos 60 + 56).
            Marker.SetXY(220, 64 + Selection * 26);

            // All options are cleared first so that only the selected one shows its second
            // picture.
            for (int i = 0; i < 4; i++)
                OptionPics[i].ShowSecondImage = false;

            OptionPics[Selection].ShowSecondImage = true;
            // Keeps the public SelectionOption in step with the marker, so it already holds the
            // chosen move when A closes the box.
            SelectionOption = Options[Selection];
        }

        //
        // update the box
        //
        public void Update(float TimePassed)
        {
            // do timers for fading effects
            if (FadingIn == true)
            {
                // The timer drops by twice the elapsed time, so the fade lasts half of whatever
                // unit TimePassed uses. Alpha is 1 minus the timer, so a timer of 0.25 gives alpha
                // 0.75. Input is still read during the fade-in.
                FadeInTimer -= TimePassed * 2;
                if (FadeInTimer <= 0)
                {
                    FadeInTimer = 0;
                    FadingIn = false;
                }

                MainWindow.SetWindowAlpha(MathHelper.Lerp(0, 1, 1.0f - FadeInTimer));
            }

            if (FadingOut == true)
            {
                // During the fade-out alpha equals the timer. At zero, Shut hides the window
                // before the final alpha of 0 is set.
                FadeOutTimer -= TimePassed * 2;
                if (FadeOutTimer <= 0)
                {
                    FadeOutTimer = 0;
                    FadingOut = false;
                    Shut();
                }

                MainWindow.SetWindowAlpha(MathHelper.Lerp(0, 1, FadeOutTimer));
                // This return skips all input handling during the fade-out, so the move cannot
                // change once A has been pressed.
                return;
            }

            // The D-pad moves one step per press within 0 to NumberOfSelections - 1. At either end
            // it plays the bad-select sound and leaves Selection as it is.
            if (GameSystem.CurrentInputSystem.DPadDownPressed(Controller) == true)
            {
                // move the selection down
                if (Selection < NumberOfSelections - 1)
                {
                    Selection++;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    UpdateSelectionMarker();
                }
                else
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MenuBadSelect);
            }
            if (GameSystem.CurrentInputSystem.DPadUpPressed(Controller) == true)
            {
                // move the selection up
                if (Selection > 0)
                {
                    Selection--;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                    UpdateSelectionMarker();
                }
                else
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MenuBadSelect);
            }

            // A confirms whatever SelectionOption already holds. Close only starts the fade and
            // leaves SelectionOption unchanged.
            if (GameSystem.CurrentInputSystem.APressed(Controller) == true)
            {
                // confirm the chosen move
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ButtonClick);

                Close();
            }

            // stop select overload
            SelectionTimer--;

            // SelectionTimer counts Update calls, not time: it drops by one per call and is held
            // at 0.
            if (SelectionTimer < 0)
                SelectionTimer = 0;

            // The stick moves one step and then waits 10 calls before it can move again, so
            // holding it repeats steadily instead of moving every frame.
            if (SelectionTimer == 0)
            {
                // A negative Y reading moves the selection down and a positive one moves it up.
                // The D-pad and the stick can both act in the same call.
                if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(Controller) < 0.0f)
                {
                    // move the selection down
                    if (Selection < NumberOfSelections - 1)
                    {
                        Selection++;
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                        UpdateSelectionMarker();
                    }
                    else
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MenuBadSelect);


                    // The delay is set even when the step was refused at the end of the list.
                    SelectionTimer = 10;
                }
                if (GameSystem.CurrentInputSystem.GetLeftStickYPosition(Controller) > 0.0f)
                {
                    // move the selection up
                    if (Selection > 0)
                    {
                        Selection--;
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Blip);
                        UpdateSelectionMarker();
                    }
                    else
                        GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MenuBadSelect);

                    
                    SelectionTimer = 10;
                }
            }
        }

        // get the shape for a card
        public int GetCardShape(int Which)
        {
            // 0 maps to shape 0. Other values are suit * 100 + rank with rank 1 to 13, laid out 13
            // to a suit from shape 12: clubs 12-24, hearts 25-37, spades 38-50, diamonds 51-63.
            // For example, 212 gives 12 + 11 + 13 = 36. Any value that is not 0 and not in 100-399
            // uses the diamonds formula.
            if (Which == 0)
                return 0;

            // clubs
            if (Which >= 100 && Which <= 199)
                return 12 + (Which - 101);

            // hearts
            if (Which >= 200 && Which <= 299)
                return 12 + (Which - 201) + 13;

            // spades
            if (Which >= 300 && Which <= 399)
                return 12 + (Which - 301) + 26;

            // diamonds
            return 12 + (Which - 401) + 39;
        }

        // ask the computer to choose for the player
        MoveOption ChooseDefaultMove()
        {
            // Pair logic (Split logic)
            if (GamePlay.PlayersInfo[PlayerNumber].NumberOfSplitCards == 0 &&
                GamePlay.PlayersInfo[PlayerNumber].NumberOfMainCards == 2 &&
                GamePlay.TheCardDeck.GetCardValue(GamePlay.PlayersInfo[PlayerNumber].Cards[0]) ==
                GamePlay.TheCardDeck.GetCardValue(GamePlay.PlayersInfo[PlayerNumber].Cards[1]))
            {
                // This pair branch runs only for an unsplit two-card hand whose cards have the
                // same GetCardValue. A pair valued 1 splits when Money covers Bet; without the
                // money it matches no case below and reaches Hit.
                if (GamePlay.TheCardDeck.GetCardValue(GamePlay.PlayersInfo[PlayerNumber].Cards[0]) == 1 &&
                    GamePlay.PlayersInfo[PlayerNumber].Money >= (ulong)GamePlay.PlayersInfo[PlayerNumber].Bet)
                    return MoveOption.Split;

                // Each case below compares against the dealer card held in DealerCards[1].
                switch (GamePlay.TheCardDeck.GetCardValue(GamePlay.PlayersInfo[PlayerNumber].Cards[0]))
                {
                    case 10:
                    return MoveOption.Stand;

                    // Nines split against dealer values 1 to 6, 8 or 9, and stand against 7 or 10.
                    case 9:
                        if ((ulong)GamePlay.PlayersInfo[PlayerNumber].Bet <= GamePlay.PlayersInfo[PlayerNumber].Money &&
                           (GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) == 9 ||
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) == 8 ||
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) < 7))
                        {
                            return MoveOption.Split;
                        }
                        else
                            return MoveOption.Stand;

                    // Eights split whenever Money covers Bet, whatever the dealer shows.
                    case 8:
                        if ((ulong)GamePlay.PlayersInfo[PlayerNumber].Bet <= GamePlay.PlayersInfo[PlayerNumber].Money)
                        {
                            return MoveOption.Split;
                        }
                        else
                            return MoveOption.Stand;

                    // Sevens split against dealer values up to 7 and hit otherwise.
                    case 7:
                        if ((ulong)GamePlay.PlayersInfo[PlayerNumber].Bet <= GamePlay.PlayersInfo[PlayerNumber].Money &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 7)
                        {
                            return MoveOption.Split;
                        }
                        else
                            return MoveOption.Hit;

                    case 6:
                        return MoveOption.Hit;

                    // Fives double unless the dealer shows 1 or 10.
                    case 5:
                        if ((ulong)GamePlay.PlayersInfo[PlayerNumber].Bet <= GamePlay.PlayersInfo[PlayerNumber].Money &&
                             GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) != 1 &&
                             GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) != 10)
                        {
                            return MoveOption.DoubleDown;
                        }
                        else
                            return MoveOption.Hit;

                    // Fours split only against dealer 5 or 6.
                    case 4:
                        if ((ulong)GamePlay.PlayersInfo[PlayerNumber].Bet <= GamePlay.PlayersInfo[PlayerNumber].Money &&
                             GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) >= 5 &&
                             GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6)
                        {
                            return MoveOption.Split;
                        }
                        else
                            return MoveOption.Hit;

                    // Threes and twos split against dealer 2 to 6.
                    case 3:
                        if ((ulong)GamePlay.PlayersInfo[PlayerNumber].Bet <= GamePlay.PlayersInfo[PlayerNumber].Money &&
                             GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6 &&
                             GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) != 1)
                        {
                            return MoveOption.Split;
                        }
                        else
                            return MoveOption.Hit;

                    case 2:
                        if ((ulong)GamePlay.PlayersInfo[PlayerNumber].Bet <= GamePlay.PlayersInfo[PlayerNumber].Money &&
                             GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6 &&
                             GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) != 1)
                        {
                            return MoveOption.Split;
                        }
                        else
                            return MoveOption.Hit;
                }

                // Reached by a pair whose value has no case above, such as a pair valued 1 when
                // Money is below Bet.
                return MoveOption.Hit;
            }

            // Past the pair branch, the main hand's total, card count and soft flag are used
            // first.
            int Total = GamePlay.GetPlayerMainCardTotal(PlayerNumber);

            int NumCards = GamePlay.PlayersInfo[PlayerNumber].NumberOfMainCards;
            bool Soft = GamePlay.PlayersInfo[PlayerNumber].Soft;

            // The split hand's total, card count and soft flag are used only while that hand is
            // being played.
            if (GamePlay.PlayersInfo[PlayerNumber].NumberOfSplitCards > 0 &&
                GamePlay.PlayersInfo[PlayerNumber].PlayingSplit == true)
            {
                Total = GamePlay.GetPlayerSplitCardTotal(PlayerNumber);
                NumCards = GamePlay.PlayersInfo[PlayerNumber].NumberOfSplitCards;
                Soft = GamePlay.PlayersInfo[PlayerNumber].SplitSoft;
            }

            // Hard totals: 8 or less hits, 17 or more stands, and 13 to 16 hits against dealer 1
            // or above 6 and stands against 2 to 6.
            if (Soft == false)
            {
                if (Total <= 8)
                    return MoveOption.Hit;

                if (Total >= 17)
                    return MoveOption.Stand;

                if (Total >= 13)
                {
                    if (GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) == 1 ||
                        GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) > 6)
                        return MoveOption.Hit;
                    else
                        return MoveOption.Stand;
                }

                // Totals 9 to 11 double only with two cards and Money covering Bet, and hit
                // otherwise. A hard 12 matches no case and reaches the final Stand.
                switch (Total)
                {
                    // 11 doubles against any dealer value except 1.
                    case 11:
                        if ((ulong)GamePlay.PlayersInfo[PlayerNumber].Bet <= GamePlay.PlayersInfo[PlayerNumber].Money &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) != 1 &&
                            NumCards == 2)
                            return MoveOption.DoubleDown;
                        else
                            return MoveOption.Hit;

                    // 10 also refuses to double against dealer 10.
                    case 10:
                        if ((ulong)GamePlay.PlayersInfo[PlayerNumber].Bet <= GamePlay.PlayersInfo[PlayerNumber].Money &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) != 1 &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) != 10 &&
                            NumCards == 2)
                            return MoveOption.DoubleDown;
                        else
                            return MoveOption.Hit;
                    
                    // 9 doubles only against dealer 3 to 6.
                    case 9:
                        if ((ulong)GamePlay.PlayersInfo[PlayerNumber].Bet <= GamePlay.PlayersInfo[PlayerNumber].Money &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) >= 3 &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6 &&
                            NumCards == 2)
                            return MoveOption.DoubleDown;
                        else
                            return MoveOption.Hit;
                }
            }
            else
            {
                // A soft total of 21 or more stands.
                if (Total >= 21)
                    return MoveOption.Stand;

                // Subtracting 11 leaves the sum of the other cards, so soft 18 becomes 7. Each
                // case below is that sum.
                Total -= 11;

                // MoneyPass holds the Bet-versus-Money test shared by every soft double-down case.
                bool MoneyPass = (ulong)GamePlay.PlayersInfo[PlayerNumber].Bet <= GamePlay.PlayersInfo[PlayerNumber].Money;

                switch (Total)
                {
                    // Soft 20 and soft 19 (cases 9 and 8) double against dealer 2 to 6 with two
                    // cards, and otherwise stand.
                    case 9:
                        if (MoneyPass == true &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6 &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) != 1 &&
                            NumCards == 2)
                            return MoveOption.DoubleDown;
                        else
                            return MoveOption.Stand;

                    case 8:
                        if (MoneyPass == true &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6 &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) != 1 &&
                            NumCards == 2)
                            return MoveOption.DoubleDown;
                        else
                            return MoveOption.Stand;

                    // Soft 18 doubles against dealer 2 to 6, 7 or 8 with two cards, and otherwise
                    // hits.
                    case 7:
                        if (MoneyPass == true &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6 &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) != 1 &&
                            NumCards == 2)
                        return MoveOption.DoubleDown;
                        else
                            if (MoneyPass == true &&
                                (GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) == 8 ||
                                GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) == 7) &&
                                NumCards == 2)
                                return MoveOption.DoubleDown;
                        return MoveOption.Hit;

                    // Soft 17 doubles only against dealer 3 to 6.
                    case 6:
                        if (MoneyPass == true &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6 &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) >= 3 &&
                            NumCards == 2)
                        return MoveOption.DoubleDown;
                        else
                         return MoveOption.Hit;

                    // Soft 16 and soft 15 (cases 5 and 4) double against dealer 4 to 6 and hit
                    // otherwise.
                    case 5:
                        if (MoneyPass == true &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6 &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) >= 4 &&
                            NumCards == 2)
                        return MoveOption.DoubleDown;
                        else
                        return MoveOption.Hit;

                    case 4:
                        if (MoneyPass == true &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6 &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) >= 4 &&
                            NumCards == 2)
                        return MoveOption.DoubleDown;
                        else
                        return MoveOption.Hit;

                    // Soft 14 and soft 13 (cases 3 and 2) double only against dealer 5 or 6 and
                    // hit otherwise.
                    case 3:
                       if (MoneyPass == true &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6 &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) >= 5 &&
                            NumCards == 2)
                        return MoveOption.DoubleDown;
                        else
                        return MoveOption.Hit;

                    case 2:
                       if (MoneyPass == true &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) <= 6 &&
                            GamePlay.TheCardDeck.GetCardValue(GamePlay.DealerCards[1]) >= 5 &&
                            NumCards == 2)
                        return MoveOption.DoubleDown;
                        else
                        return MoveOption.Hit;
                }
            }

            // Reached by a hard 12 and by soft sums with no case, such as soft 12, whose sum is 1.
            return MoveOption.Stand;
        }
    }
}
