/*
 * Chooses a computer-controlled player's blackjack move and manages the on-screen name plate for
 * one player. GetComputersMove reads that player's PlayersInfo entry and the dealer's card at
 * DealerCards[1], then checks an opening two-card pair, then a hard total, then a soft total, and
 * returns Split, DoubleDown, Hit or Stand. Split and DoubleDown are returned only while the
 * player's Money covers another Bet of the same size. ShowNamePlate records the player in
 * NamePlateFor and turns on the plate's bobs and text slots, UpdateNamePlate refreshes name,
 * chips, icon and hand totals only while bob 9 is enabled, and HideNamePlate turns those elements
 * off, so Show must come first for Update to do anything.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Xml.Serialization;

namespace Avatar_Blackjack_Deluxe
{
    /// <summary>
    /// This is the game screen, everything that is done while playing blackjack is done here.
    /// </summary>
    public partial class GamePlay : Screen
    {



        /// <summary>
        /// Returns the move for player Which; the pair check runs only on an unsplit hand of
        /// exactly two cards, so a hand that has already been split is never split again.
        /// </summary>
        MoveOption GetComputersMove(int Which)
        {
            // first see if the first two cards are a pair
            if (PlayersInfo[Which].NumberOfSplitCards == 0 &&
                PlayersInfo[Which].NumberOfMainCards == 2 &&
                TheCardDeck.GetCardValue(PlayersInfo[Which].Cards[0]) == 
                TheCardDeck.GetCardValue(PlayersInfo[Which].Cards[1]))
            {
                // we lucked out!
                if (TheCardDeck.GetCardValue(PlayersInfo[Which].Cards[0]) == 1 && 
                    PlayersInfo[Which].Money >= (ulong)PlayersInfo[Which].Bet)
                {
                    // A pair valued 1 is split whenever a second Bet is affordable; otherwise no
                    // case below matches 1, so it reaches the Hit after the switch.
                    return MoveOption.Split;
                }
                else
                {
                    // Each case is keyed on the shared pair value and mostly on the dealer's
                    // DealerCards[1] value; values 10 and 6 ignore the dealer and money entirely.
                    switch (TheCardDeck.GetCardValue(PlayersInfo[Which].Cards[0]))
                    {
                        case 10:
                            {
                                return MoveOption.Stand;
                            }
                        case 9:
                            {
                                if ((ulong)PlayersInfo[Which].Bet <= PlayersInfo[Which].Money)
                                {
                                    // Splits against a dealer 9, 8 or anything below 7 (which
                                    // includes 1); against 7 or 10 the pair stands, e.g. 9-9
                                    // versus dealer 7 returns Stand.
                                    if ((TheCardDeck.GetCardValue(DealerCards[1]) == 9 ||
                                         TheCardDeck.GetCardValue(DealerCards[1]) == 8 ||
                                         TheCardDeck.GetCardValue(DealerCards[1]) < 7))
                                        return MoveOption.Split;
                                }
                                return MoveOption.Stand;
                            }
                        case 8:
                            {
                                if ((ulong)PlayersInfo[Which].Bet <= PlayersInfo[Which].Money)
                                    return MoveOption.Split;
                                return MoveOption.Stand;
                            }
                        case 7:
                            {
                                // Sevens split against dealer values up to 7 when affordable, and
                                // otherwise hit.
                                if ( ((ulong)PlayersInfo[Which].Bet <= PlayersInfo[Which].Money) && 
                                     (TheCardDeck.GetCardValue(DealerCards[1]) <= 7))
                                    return MoveOption.Split;
                                return MoveOption.Hit;
                            }
                        case 6:
                            {
                                return MoveOption.Hit;
                            }
                        case 5:
                            {
                                // A pair of fives is never split; it doubles unless the dealer
                                // shows 1 or 10 or the Bet cannot be covered, and otherwise hits.
                                if ((ulong)PlayersInfo[Which].Bet <= PlayersInfo[Which].Money &&
                                     TheCardDeck.GetCardValue(DealerCards[1]) != 1 &&
                                     TheCardDeck.GetCardValue(DealerCards[1]) != 10)
                                    return MoveOption.DoubleDown;
                                return MoveOption.Hit;
                            }
                        case 4:
                            {
                                // Fours split only against a dealer 5 or 6.
                                if ( ((ulong)PlayersInfo[Which].Bet <= PlayersInfo[Which].Money) && 
                                     (TheCardDeck.GetCardValue(DealerCards[1]) >= 5 && 
                                      TheCardDeck.GetCardValue(DealerCards[1]) <= 6))
                                    return MoveOption.Split;
                                return MoveOption.Hit;
                                   
                            }
                        case 3:
                            {
                                // Threes split against dealer 2 through 6, excluding 1.
                                if (((ulong)PlayersInfo[Which].Bet <= PlayersInfo[Which].Money) && 
                                    (TheCardDeck.GetCardValue(DealerCards[1]) <= 6 && 
                                     TheCardDeck.GetCardValue(DealerCards[1]) != 1))
                                    return MoveOption.Split;
                                return MoveOption.Hit;
                            }
                        case 2:
                            {
                                // Twos use the same dealer window as threes.
                                if (((ulong)PlayersInfo[Which].Bet <= PlayersInfo[Which].Money) &&
                                    (TheCardDeck.GetCardValue(DealerCards[1]) <= 6 && 
                                     TheCardDeck.GetCardValue(DealerCards[1]) != 1))
                                    return MoveOption.Split;
                                return MoveOption.Hit;
                            }
                    }
                    // Reached only for a pair value no case lists, such as 1 when the second Bet
                    // is unaffordable.
                    return MoveOption.Hit;
                }
            }
            // Non-pair path: defaults to the main hand's total, card count and softness.
            int Total = GetPlayerMainCardTotal(Which);
            int numberofcards = PlayersInfo[Which].NumberOfMainCards;
            bool Soft = PlayersInfo[Which].Soft;

            // if player is playing split cards, compute the devision splits
            if (PlayersInfo[Which].NumberOfSplitCards > 0 && PlayersInfo[Which].PlayingSplit)
            {
                // When a split hand exists and is the one being played, its own total and card
                // count replace the main ones, so the two-card doubling tests below look only at
                // that hand.
                Total = GetPlayerSplitCardTotal(Which);
                numberofcards = PlayersInfo[Which].NumberOfSplitCards;
                Soft = PlayersInfo[Which].SplitSoft;
            }

            if (!Soft)
            {
                // Hard totals: 8 or less always hits and 17 or more always stands.
                if (Total <= 8)
                {
                    return MoveOption.Hit;
                }
                else if (Total >= 17)
                {
                    return MoveOption.Stand;
                }
                else if (Total >= 13)
                {
                    // Totals 13 to 16 hit against a dealer 1 or anything above 6 and stand against
                    // 2 to 6, e.g. 15 versus 7 hits, 15 versus 5 stands.
                    if (TheCardDeck.GetCardValue(DealerCards[1]) == 1 ||
                        TheCardDeck.GetCardValue(DealerCards[1]) > 6)
                    {
                        return MoveOption.Hit;
                    }
                    return MoveOption.Stand;
                }
                else
                {
                    // Totals 9 to 12 land here; doubling requires exactly two cards in the hand
                    // being played.
                    switch (Total)
                    {
                        case 11:
                            {
                                if (((ulong)PlayersInfo[Which].Bet <= PlayersInfo[Which].Money) && 
                                    TheCardDeck.GetCardValue(DealerCards[1]) != 1 && numberofcards == 2)
                                    return MoveOption.DoubleDown;
                                else return MoveOption.Hit;
                            }
                        case 10:
                            {
                                if (((ulong)PlayersInfo[Which].Bet <= PlayersInfo[Which].Money) && 
                                    TheCardDeck.GetCardValue(DealerCards[1]) != 1 &&
                                    TheCardDeck.GetCardValue(DealerCards[1]) != 10 && numberofcards == 2)
                                {
                                    return MoveOption.DoubleDown;
                                }
                                else return MoveOption.Hit;
                            }
                        case 9:
                            {
                                if (((ulong)PlayersInfo[Which].Bet <= PlayersInfo[Which].Money) && 
                                     TheCardDeck.GetCardValue(DealerCards[1]) >= 3 &&
                                     TheCardDeck.GetCardValue(DealerCards[1]) <= 6 && numberofcards == 2)
                                {
                                    return MoveOption.DoubleDown;
                                }
                                else return MoveOption.Hit;
                            }
                    }
                    // Only a hard 12 matches no case, so it stands against every dealer card.
                    return MoveOption.Stand;
                }
            }
            else // if it is a soft hand, allows 10 more total
            {
                // A soft 21 stands without further checks.
                if (Total >= 21)
                    return MoveOption.Stand;
                // Removes the 11 counted for the soft card, leaving the rest of the hand, e.g.
                // soft 18 becomes 7.
                Total -= 11;
                // FlagBit records whether a doubled Bet can be covered, shared by every case
                // below.
                bool FlagBit = false;
                if ((ulong)PlayersInfo[Which].Bet <= PlayersInfo[Which].Money)
                    FlagBit = true;
                switch (Total)
                {
                    // Soft 20 and soft 19 double against dealer 2 to 6 on two cards and otherwise
                    // stand.
                    case 9:
                        {
                            if (FlagBit && TheCardDeck.GetCardValue(DealerCards[1]) <= 6 && 
                                TheCardDeck.GetCardValue(DealerCards[1]) != 1 && numberofcards == 2)
                                return MoveOption.DoubleDown;
                            return MoveOption.Stand;
                        }
                    case 8:
                        {
                            if (FlagBit && TheCardDeck.GetCardValue(DealerCards[1]) <= 6 && 
                                TheCardDeck.GetCardValue(DealerCards[1]) != 1 && numberofcards == 2)
                                return MoveOption.DoubleDown;
                            return MoveOption.Stand;
                        }
                    case 7:
                        {
                            if (FlagBit && TheCardDeck.GetCardValue(DealerCards[1]) <= 6 &&
                                TheCardDeck.GetCardValue(DealerCards[1]) != 1 && numberofcards == 2)
                                return MoveOption.DoubleDown;
                            // Soft 18 also doubles against a dealer 7 or 8 on two cards; if no
                            // double applies it hits.
                            if (FlagBit && (TheCardDeck.GetCardValue(DealerCards[1]) == 8 ||
                                TheCardDeck.GetCardValue(DealerCards[1]) == 7))
                            {
                                if (numberofcards == 2)
                                    return MoveOption.DoubleDown;
                            }
                            return MoveOption.Hit;
                        }
                    case 6:
                        {
                            // The doubling window narrows as the remainder drops: 6 uses dealer 3
                            // to 6, 5 and 4 use 4 to 6, 3 and 2 use 5 to 6; all hit otherwise.
                            if (FlagBit && TheCardDeck.GetCardValue(DealerCards[1]) <= 6 &&
                                TheCardDeck.GetCardValue(DealerCards[1]) >= 3 && numberofcards == 2)
                                return MoveOption.DoubleDown;
                            return MoveOption.Hit;
                        }
                    case 5:
                        {
                            if (FlagBit && TheCardDeck.GetCardValue(DealerCards[1]) <= 6 &&
                                TheCardDeck.GetCardValue(DealerCards[1]) >= 4 && numberofcards == 2)
                                return MoveOption.DoubleDown;
                            return MoveOption.Hit;
                        }
                    case 4:
                        {
                            if (FlagBit && TheCardDeck.GetCardValue(DealerCards[1]) <= 6 &&
                                TheCardDeck.GetCardValue(DealerCards[1]) >= 4 && numberofcards == 2)
                                return MoveOption.DoubleDown;
                            return MoveOption.Hit;
                        }
                    case 3:
                        {
                            if (FlagBit && TheCardDeck.GetCardValue(DealerCards[1]) <= 6 &&
                                TheCardDeck.GetCardValue(DealerCards[1]) >= 5 && numberofcards == 2)
                                return MoveOption.DoubleDown;
                            return MoveOption.Hit;
                        }
                    case 2:
                        {
                            if (FlagBit && TheCardDeck.GetCardValue(DealerCards[1]) <= 6 &&
                                TheCardDeck.GetCardValue(DealerCards[1]) >= 5 && numberofcards == 2)
                                return MoveOption.DoubleDown;
                            return MoveOption.Hit;
                        }
                }
            }
            // Soft remainders outside 2 to 9, such as soft 12 giving 1, fall out of the switch and
            // stand here.
            return MoveOption.Stand;
        }



        /// <summary>
        /// Shows the plate for WhichPlayer with the main-hand total only; the icon and any split
        /// total are filled in by UpdateNamePlate.
        /// </summary>
        void ShowNamePlate(int WhichPlayer)
        {
            // NamePlateFor is the shared index UpdateNamePlate reads, so it must be set before bob
            // 9 is enabled.
            NamePlateFor = WhichPlayer;
            TalviTro.GameSystem.CurrentTextSystem.EnableText(10, true);
            TalviTro.GameSystem.CurrentTextSystem.EnableText(12, true);
            TalviTro.GameSystem.CurrentTextSystem.EnableText(14, true);
            // Slot 13 holds the split total and starts hidden until UpdateNamePlate finds split
            // cards.
            TalviTro.GameSystem.CurrentTextSystem.EnableText(13, false);
            TalviTro.GameSystem.CurrentBobSystem.SetBobEnabled(9, true);
            TalviTro.GameSystem.CurrentBobSystem.SetBobEnabled(11, true);
            TalviTro.GameSystem.CurrentTextSystem.SetText(10, PlayersInfo[WhichPlayer].Name); 
            TalviTro.GameSystem.CurrentTextSystem.SetText(12, "Chips: " + PlayersInfo[WhichPlayer].Money.ToString()); 
            TalviTro.GameSystem.CurrentTextSystem.SetText(14, "Hand: " + GetPlayerMainCardTotal(NamePlateFor).ToString());
        }

        /// <summary>
        /// Disables the same bobs and text slots Show enables; once bob 9 is off, UpdateNamePlate
        /// returns immediately.
        /// </summary>
        void HideNamePlate()
        {
            TalviTro.GameSystem.CurrentBobSystem.SetBobEnabled(9, false);
            TalviTro.GameSystem.CurrentTextSystem.EnableText(10, false);
            TalviTro.GameSystem.CurrentTextSystem.EnableText(12, false);
            TalviTro.GameSystem.CurrentTextSystem.EnableText(14, false);
            TalviTro.GameSystem.CurrentTextSystem.EnableText(13, false);
            TalviTro.GameSystem.CurrentBobSystem.SetBobEnabled(11, false);
        }

        void UpdateNamePlate()
        {
            // Bob 9 serves as the plate's visibility flag, so updates are skipped while the plate
            // is hidden.
            if (!TalviTro.GameSystem.CurrentBobSystem.GetBobEnabled(9))
                return;
            TalviTro.GameSystem.CurrentTextSystem.SetText(10, PlayersInfo[NamePlateFor].Name);
            TalviTro.GameSystem.CurrentTextSystem.SetText(12, "Chips: " + PlayersInfo[NamePlateFor].Money.ToString());
            // Icon priority: the favourite icon when FavoriteAward is non-zero, else the gamertag
            // icon if present, else a fixed award image.
            if (PlayersInfo[NamePlateFor].FavoriteAward != 0)
            {
                TalviTro.GameSystem.CurrentBobSystem.CreateGamerIconShape(10, PlayersInfo[NamePlateFor].FavoriteIcon);
            }
            else if (PlayersInfo[NamePlateFor].GamertagIcon != null)
            {
                TalviTro.GameSystem.CurrentBobSystem.CreateGamerIconShape(10, PlayersInfo[NamePlateFor].GamertagIcon);
            }
            else
            {
                TalviTro.GameSystem.CurrentBobSystem.CreateShape(10, "Awards\\Award5");
            }   
            // Shape 10 is rebuilt on every call, so bob 11 is re-pointed at it each time.
            TalviTro.GameSystem.CurrentBobSystem.SetBobShape(11, 10);

            // With split cards the hand line is relabelled Main and a second Split line is shown;
            // without them the Split line is hidden again.
            if (PlayersInfo[NamePlateFor].NumberOfSplitCards == 0)
            {
                TalviTro.GameSystem.CurrentTextSystem.SetText(14, "Hand: " + GetPlayerMainCardTotal(NamePlateFor).ToString());
                TalviTro.GameSystem.CurrentTextSystem.EnableText(13, false);
            }
            else
            {
                TalviTro.GameSystem.CurrentTextSystem.SetText(14, "Main: " + GetPlayerMainCardTotal(NamePlateFor).ToString());
                TalviTro.GameSystem.CurrentTextSystem.SetText(13, "Split: " + GetPlayerSplitCardTotal(NamePlateFor).ToString());
                TalviTro.GameSystem.CurrentTextSystem.EnableText(13, true);
            }
        }

        
    }
}
