/*
 * Builds and refreshes the 3D cards and chips on the blackjack table, scores hands, and plays the
 * dealer's voice lines with captions. CreateTableCards and CreateTableChips build a fixed pool of
 * models once: 11 dealer cards, five main and five split cards for each of seven seats, one
 * dealing card, and four chips per seat. GetPlayerCardPosition and GetPlayerChipPosition place
 * them. On each refresh, UpdatePlayerCards and UpdateTableChips hide every model in the pool, then
 * re-enable and retexture only those needed by DealerCards and PlayersInfo. Cards are stored as
 * codes of suit times 100 plus rank (1 to 13); the shape loader, the shape index and the totals
 * all decode these codes. The static total methods also set the Soft and SplitSoft flags as a side
 * effect.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using TalviTro;
#endregion

namespace Avatar_Blackjack_Deluxe
{
    public partial class GamePlay : Screen
    {
        // Sets the shape of the card model
        public void LoadCardShape(int Which, int Shape)
        {
            // The path is built by appending to the folder prefix, so the finished name is the
            // prefix followed by either the back name or the suit name and a rank suffix.
            string filePath = "Cards\\";
            // The suit is chosen from the hundreds digit of the code: 1xx is Clubs, 2xx Diamonds,
            // 3xx Hearts and 4xx Spades. Clubs is also the default, but no rank line below matches
            // a code outside those ranges.
            string typeString = "Clubs";

            // Setup card back
            if (Which == 0)
            {
                // Code 0 is the card back, so this path ends in the back texture name and no suit
                // or rank is added.
                filePath+="CardBack";
            }
            else
            {
                // Set card filename by suit
                if (Which >= 100 && Which <= 199)
                {
                    typeString = "Clubs";
                } else {
                    if (Which >= 200 && Which <= 299)
                    {
                        typeString = "Diamonds";
                    } else {
                        if (Which >= 300 && Which <= 399)
                        {
                            typeString = "Hearts";
                        } else {
                            if (Which >= 400 && Which <= 499)
                            {
                                typeString = "Spades";
                            }
                        } 
                    }
                }

                // Clubs
                if (Which == 101) filePath += typeString + "Ace";
                // The last two digits give the rank: 1 becomes "Ace", 2 to 10 stay as digits, and
                // 11, 12 and 13 become J, Q and K. For example, code 305 gives "Cards\\Hearts5". A
                // code with no matching line leaves the path as just the folder prefix.
                if (Which == 102) filePath += typeString + "2";
                if (Which == 103) filePath += typeString + "3";
                if (Which == 104) filePath += typeString + "4";
                if (Which == 105) filePath += typeString + "5";
                if (Which == 106) filePath += typeString + "6";
                if (Which == 107) filePath += typeString + "7";
                if (Which == 108) filePath += typeString + "8";
                if (Which == 109) filePath += typeString + "9";
                if (Which == 110) filePath += typeString + "10";
                // The jack of clubs (111) is one of the four gold bonus cards, so its texture name
                // has the "Gold" prefix, giving "Cards\\GoldClubsJ". The same four codes appear in
                // CardType and are scored by the bonus methods.
                if (Which == 111) filePath += "Gold" + typeString + "J";
                if (Which == 112) filePath += typeString + "Q";
                if (Which == 113) filePath += typeString + "K";

                // Diamonds
                if (Which == 201) filePath += typeString + "Ace";
                if (Which == 202) filePath += typeString + "2";
                if (Which == 203) filePath += typeString + "3";
                if (Which == 204) filePath += typeString + "4";
                if (Which == 205) filePath += typeString + "5";
                if (Which == 206) filePath += typeString + "6";
                if (Which == 207) filePath += typeString + "7";
                if (Which == 208) filePath += typeString + "8";
                if (Which == 209) filePath += typeString + "9";
                if (Which == 210) filePath += typeString + "10";
                if (Which == 211) filePath += typeString + "J";
                if (Which == 212) filePath += typeString + "Q";
                // The king of diamonds (213) is a gold bonus card, so it loads
                // "Cards\\GoldDiamondsK".
                if (Which == 213) filePath += "Gold" + typeString + "K";

                // Hearts
                if (Which == 301) filePath += typeString + "Ace";
                if (Which == 302) filePath += typeString + "2";
                if (Which == 303) filePath += typeString + "3";
                if (Which == 304) filePath += typeString + "4";
                if (Which == 305) filePath += typeString + "5";
                if (Which == 306) filePath += typeString + "6";
                if (Which == 307) filePath += typeString + "7";
                if (Which == 308) filePath += typeString + "8";
                if (Which == 309) filePath += typeString + "9";
                if (Which == 310) filePath += typeString + "10";
                if (Which == 311) filePath += typeString + "J";
                // The queen of hearts (312) is a gold bonus card, so it loads
                // "Cards\\GoldHeartsQ".
                if (Which == 312) filePath += "Gold" + typeString + "Q";
                if (Which == 313) filePath += typeString + "K";

                // Spades
                if (Which == 401) filePath += typeString + "Ace";
                if (Which == 402) filePath += typeString + "2";
                if (Which == 403) filePath += typeString + "3";
                if (Which == 404) filePath += typeString + "4";
                if (Which == 405) filePath += typeString + "5";
                if (Which == 406) filePath += typeString + "6";
                if (Which == 407) filePath += typeString + "7";
                if (Which == 408) filePath += typeString + "8";
                if (Which == 409) filePath += typeString + "9";
                if (Which == 410) filePath += typeString + "10";
                if (Which == 411) filePath += typeString + "J";
                // The queen of spades (412) is a gold bonus card, so it loads
                // "Cards\\GoldSpadesQ".
                if (Which == 412) filePath += "Gold" + typeString + "Q";
                if (Which == 413) filePath += typeString + "K";
            }

            // Set shape texture
            GameSystem.CurrentBobSystem.CreateShape(Shape, filePath);
        }

        // Load the card texture back
        private void LoadCardBack()
        {
            // Stores the back texture in the CardBack field. The models built in CreateTableCards
            // load the same asset name directly for their part 1.
            CardBack = GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("CardBacks\\\\CardBack");
        }

        // Relate ModelCards value for card Enum value thats 12 lower
        public int GetCardShape(int Which)
        {
            // Card Back
            if (Which == 0) return 0;

            // Clubs
            if (Which >= 100 && Which <= 199)
                return 12 + (Which - 101);

            // Diamonds
            if (Which >= 200 && Which <= 299)
                return 12 + (Which - 201)+13;

            // Hearts 
            if (Which >= 300 && Which <= 399)
                return 12 + (Which - 301) + 26;

            // Spades
                return 12 + (Which - 401)+39;
        }


        // Update the 3D player cards
        private void UpdatePlayerCards()
        {
            // The seat index is declared outside the loop because the same variable drives both
            // the hide pass and the refill pass for each seat.
            int WhichPlayer;

            // Hide all cards
            for (int WhichCard = 0; WhichCard < 11; WhichCard++)
            {
                // All 11 dealer models are disabled first. A model left over from a longer earlier
                // hand would otherwise stay visible when the new hand has fewer cards.
                DealerCardsModels[WhichCard].Enable(false);
            }

            // Set Dealer Cards
            for (int WhichCard = 0; WhichCard < NumberOfDealerCards; WhichCard++)
            {
                // Only the first dealer card, the hole card, is ever flipped. It is turned 180
                // degrees around X so it lies face down until ShowDealerFlippedCard is set, then
                // turned back to 0.
                if (WhichCard == 0)
                {
                    if (!ShowDealerFlippedCard)
                    {
                        DealerCardsModels[0].SetRotationX(MathHelper.ToRadians(180.0f));
                    }
                    else
                    {
                        DealerCardsModels[0].SetRotationX(MathHelper.ToRadians(0.0f));
                    }
                }

                // Only the first NumberOfDealerCards models are shown. That count must not exceed
                // 11, the size of the model pool built in CreateTableCards.
                DealerCardsModels[WhichCard].Enable(true);
                // GetCardShape turns a card code into a BobShapes index: 0 for the back, then 12 +
                // (rank - 1) + 13 × suit offset. So 101 gives 12, 213 gives 12 + 12 + 13 = 37, and
                // 413 gives 12 + 12 + 39 = 63. The entry at that index must already hold a shape,
                // such as one made by LoadCardShape with that index as Shape.
                DealerCardsModels[WhichCard].SetPartTexture(
                    0,
                    GameSystem.CurrentBobSystem.BobShapes[GetCardShape(DealerCards[WhichCard])].CustomShape
                );
            }


            // Hide all cards
            for (WhichPlayer = 0; WhichPlayer < 7; WhichPlayer++)
            {
                // Each seat has five main-hand and five split-hand models. Both sets are hidden
                // before the counts in PlayersInfo decide which ones reappear.
                for (int WhichCard = 0; WhichCard < 5; WhichCard++)
                {
                    // Seats run 0 to 6 and slots 0 to 4, matching the arrays filled in
                    // CreateTableCards.
                    PlayerCards[WhichPlayer, WhichCard].Enable(false);
                    PlayerSplitCards[WhichPlayer, WhichCard].Enable(false);
                }

                // Set Player Main Hand Cards
                for (int WhichCard = 0; WhichCard < PlayersInfo[WhichPlayer].NumberOfMainCards; WhichCard++)
                {
                    // Set cards
                    PlayerCards[WhichPlayer, WhichCard].Enable(true);
                    // Part 0 is the card face. It gets the texture of the card in this slot, while
                    // part 1 keeps the back texture set at creation.
                    PlayerCards[WhichPlayer, WhichCard].SetPartTexture(
                        0,
                        GameSystem.CurrentBobSystem.BobShapes[GetCardShape(PlayersInfo[WhichPlayer].Cards[WhichCard])].CustomShape
                    );
                }

                // Set Player Split Hand Cards
                for (int WhichCard = 0; WhichCard < PlayersInfo[WhichPlayer].NumberOfSplitCards; WhichCard++)
                {
                    // Set cards
                    PlayerSplitCards[WhichPlayer, WhichCard].Enable(true);
                    // Split cards use the same shape lookup as main cards but read SplitCards and
                    // NumberOfSplitCards. A seat with no split therefore shows none.
                    PlayerSplitCards[WhichPlayer, WhichCard].SetPartTexture(
                        0,
                        GameSystem.CurrentBobSystem.BobShapes[GetCardShape(PlayersInfo[WhichPlayer].SplitCards[WhichCard])].CustomShape
                    );
                }
            }

        }

        // Creates the objects on the table / must have basic table first
        private void CreateTableCards()
        {
            // These start values are overwritten in the dealer loop. ZA keeps 25 for every dealer
            // card, since only X and Y change per card.
            float XA = 8.0f;
            float YA = 39.5f;
            float ZA = 25.0f;

            // Create Dealer Cards
            for (int WhichDealerCard = 0; WhichDealerCard < 11; WhichDealerCard++)
            {
                // X is reset to 8 for each card before the offset is applied, so the offset never
                // accumulates across passes.
                XA = 8.0f;
                // Each later dealer card sits 2 units further along negative X. Card 0 is at 8,
                // card 5 at -2, and card 10 at -12.
                XA -= (float)(WhichDealerCard * 2.0f);

                YA = 39.5f;
                // Each card is raised 0.01 above the one before it, so overlapping cards draw in
                // deal order instead of fighting at the same height.
                YA += 0.01f * WhichDealerCard;

                // Dealer card model ids are DealerCardModelStart plus 0 to 10. The id range after
                // that start must stay free for these 11 models.
                DealerCardsModels[WhichDealerCard] = GameSystem.Current3DSystem.CreateObject(
                1,
                DealerCardModelStart + WhichDealerCard,
                XA,
                YA,
                ZA,
                3,
                true,
                true
                );

                // Part 0, the face, gets a starting texture that UpdatePlayerCards replaces once
                // the card is dealt. Part 1 gets the back texture, which shows when the card is
                // turned face down.
                DealerCardsModels[WhichDealerCard].SetPartTexture(0, GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Cards\\\\ClubsJ"));
                DealerCardsModels[WhichDealerCard].SetPartTexture(1, GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("CardBacks\\\\CardBack"));
                DealerCardsModels[WhichDealerCard].SetPartSpecular(0, 0.2f, 20.0f);
                DealerCardsModels[WhichDealerCard].SetPartSpecular(1, 0.2f, 20.0f);
                // The SingleSidedAlpha flag is set on every card model, including the split cards
                // and the dealing card.
                DealerCardsModels[WhichDealerCard].SingleSidedAlpha = true;
                // RandomNumbers.Next(10) returns 0 to 9, so each card gets a fixed yaw of -5 to +4
                // degrees around Y. The random value is chosen once here, not on each refresh.
                DealerCardsModels[WhichDealerCard].SetRotation(0, MathHelper.ToRadians(RandomNumbers.Next(10) - 5), 0);
            }

            // Create Player Cards
            for (int WhichPlayer = 0; WhichPlayer < 7; WhichPlayer++)
            {
                for (int WhichCard = 0; WhichCard < 5; WhichCard++)
                {
                    // Fills XA, YA and ZA with the main-hand slot position. The call below with
                    // true gives the split slot for the same seat and card.
                    GetPlayerCardPosition(WhichPlayer, WhichCard, false, out XA,out YA,out ZA );

                    // Each seat uses a block of 10 model ids. Main cards take offsets 0 to 4 and
                    // split cards 5 to 9, so seat 2 card 3 is Player1CardModelStart + 23 and its
                    // split twin is + 28.
                    PlayerCards[WhichPlayer, WhichCard] = GameSystem.Current3DSystem.CreateObject(
                    1,
                    Player1CardModelStart + (WhichPlayer * 10) + WhichCard,
                    XA,
                    YA,
                    ZA,
                    3,
                    true,
                    true
                    );

                    // Same face and back setup as the dealer cards. The face texture here is
                    // replaced on the first refresh that shows the slot.
                    PlayerCards[WhichPlayer, WhichCard].SetPartTexture(0, GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Cards\\\\ClubsAce"));
                    PlayerCards[WhichPlayer, WhichCard].SetPartTexture(1, GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("CardBacks\\\\CardBack"));
                    PlayerCards[WhichPlayer, WhichCard].SetPartSpecular(0, 0.2f, 20.0f);
                    PlayerCards[WhichPlayer, WhichCard].SetPartSpecular(1, 0.2f, 20.0f);
                    PlayerCards[WhichPlayer, WhichCard].SingleSidedAlpha = true;
                    PlayerCards[WhichPlayer, WhichCard].SetRotation(0,MathHelper.ToRadians(RandomNumbers.Next(10) - 5),0);

                    // Set up the split cards
                    GetPlayerCardPosition(WhichPlayer, WhichCard, true, out XA, out YA, out ZA);

                    // The split card id adds 5 to the main card's id, which keeps it inside the
                    // seat's block of 10.
                    PlayerSplitCards[WhichPlayer, WhichCard] = GameSystem.Current3DSystem.CreateObject(
                    1,
                    Player1CardModelStart + (WhichPlayer * 10)+5 + WhichCard,
                    XA,
                    YA,
                    ZA,
                    3,
                    true,
                    true
                    );

                    // The split cards get the same face and back textures and the same random tilt
                    // as the main cards.
                    PlayerSplitCards[WhichPlayer, WhichCard].SetPartTexture(0, GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Cards\\\\ClubsAce"));
                    PlayerSplitCards[WhichPlayer, WhichCard].SetPartTexture(1, GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("CardBacks\\\\CardBack"));
                    PlayerSplitCards[WhichPlayer, WhichCard].SingleSidedAlpha = true;
                    PlayerSplitCards[WhichPlayer, WhichCard].SetRotation(0, MathHelper.ToRadians(RandomNumbers.Next(10) - 5), 0);
                }
            }

            // dealing card
            DealingCard = GameSystem.Current3DSystem.CreateObject(
                1,
                160,
                0, 0, 0,
                3,
                false,
                true
            );

            // The dealing card uses the back texture on both parts, so it shows a back from either
            // side while it moves. It is created with id 160 at the origin and passes false where
            // the table cards pass true.
            DealingCard.SetPartTexture(0, GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("CardBacks\\\\CardBack"));
            DealingCard.SetPartTexture(1, GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("CardBacks\\\\CardBack"));
            DealingCard.SetPartSpecular(0, 0.2f, 20.0f);
            DealingCard.SetPartSpecular(1, 0.2f, 20.0f);
            DealingCard.SingleSidedAlpha = true;
        }

        // Gets the players chip position
        private void GetPlayerChipPosition(int WhichPlayer, int WhichChip, out float x, out float z)
        {

            // Both outputs start at 0. A seat outside 0 to 6 matches no branch and gets (0, 0)
            // plus any chip offset.
            x = 0; z = 0;

            // Set chip position
            if (WhichPlayer == 0)
            {
                // Seats 0 to 6 run from negative X to positive X. The outer seats 0 and 6 are
                // nearer z = -3, and the middle seats are at z = -23.
                x = -86.0f;
                z = -3.0f;
            }
            if (WhichPlayer == 1)
            {
                x = -64.0f;
                z = -18.0f;
            }
            if (WhichPlayer == 2)
            {
                x = -34.0f;
                z = -23.0f;
            }
            if (WhichPlayer == 3)
            {
                x = -1.0f;
                z = -23.0f;
            }
            if (WhichPlayer == 4)
            {
                x = 32.0f;
                z = -23.0f;
            }
            if (WhichPlayer == 5)
            {
                x = 64.0f;
                z = -18.0f;
            }
            if (WhichPlayer == 6)
            {
                x = 84.0f;
                z = -3.0f;
            }
            // Subtracting -5 adds 5 to x, so chip 1 sits 5 units along positive X from chip 0.
            if (WhichChip == 1)
                x -= -5.0f;
            // Chip 2 sits 5 units along positive Z from chip 0. UpdateTableChips uses chips 2 and
            // 3 for the split bet.
            if (WhichChip == 2)
                z += 5.0f;

            // Chip 3 gets both offsets. The four chips form a 5-by-5 square, for example seat 3:
            // (-1,-23), (4,-23), (-1,-18), (4,-18).
            if (WhichChip == 3)
            {
                x -= -5.0f;
                z += 5.0f;
            }
        }

        // Gets the players card position
        private void GetPlayerCardPosition(int WhichPlayer, int WhichCard, bool Split, out float x, out float y, out float z)
        {
            // Y starts at the table-top card height of 39.5, the same height the dealer cards use.
            // Seats outside 0 to 6 keep x and z at 0.
            x = 0; z = 0; y = 39.5f;

            // Set card position
            if (WhichPlayer == 0)
            {
                x =-80.0f;
                // Seat 0 takes its Z from the lookAhead field rather than a constant, so its card
                // row follows whatever that field holds when CreateTableCards runs.
                z = lookAhead;
            }
            if (WhichPlayer == 1)
            {
                x = -59.0f;
                z = -4.0f;
            }
            if (WhichPlayer == 2)
            {
                x = -30.0f;
                z = -10.0f;
            }
            if (WhichPlayer == 3)
            {
                x = 5.0f;
                z = -10.0f;
            }
            if (WhichPlayer == 4)
            {
                x= 36.0f;
                z = -10.0f;
            }
            if (WhichPlayer == 5)
            {
                x = 69.0f;
                z = -4.0f;
            }
            if (WhichPlayer == 6)
            {
                x = 85.0f;
                z = 12.0f;
            }


            // Each later card moves 2 units along negative X from the seat's base, matching the
            // dealer spacing.
            x = x -(float) (2.0f * WhichCard); // x behind cards
            // Cards are raised 0.01 per slot so overlapping cards stack in order. Card 4 is at
            // 39.54.
            y += 0.01f * WhichCard;
            // The split hand sits 13 units along positive Z from the main hand. For example, seat
            // 3 card 2 split gives x = 5 - 4 = 1, y = 39.52, z = -10 + 13 = 3.
            if (Split)
            {
                z = z + 13.0f;
            }
        }

        // Creates the objects on the table / must have basic table first
        private void CreateTableChips()
        {
            // Create Player Chips
            float XA, YA;

            // Seven seats with four chips each. Only chip slots 0 to 3 are made, though each
            // seat's id block below is 5 wide.
            for (int WhichPlayer = 0; WhichPlayer < 7; WhichPlayer++)
            {
                for (int WhichChip = 0; WhichChip < 4; WhichChip++)
                {

                    // The second output is the Z coordinate even though it lands in YA. The chip
                    // height is fixed at 39 in the CreateObject call.
                    GetPlayerChipPosition(WhichPlayer, WhichChip, out XA, out YA);

                    // Chip model ids are Player1ChipsModelStart + seat × 5 + chip. Seat 6 chip 3,
                    // for example, is + 33.
                    PlayerChips[WhichPlayer, WhichChip] = GameSystem.Current3DSystem.CreateObject(
                    1,
                    Player1ChipsModelStart + (WhichPlayer * 5) + WhichChip,
                    XA,
                    39f,
                    YA,
                    4,
                    true,
                    true
                    );

                    // Every chip starts with the 50 texture. UpdateTableChips swaps in the texture
                    // that matches the bet when it shows the chip.
                    PlayerChips[WhichPlayer, WhichChip].SetPartTexture(0, GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_50"));
                    PlayerChips[WhichPlayer, WhichChip].SetPartSpecular(0, 0.2f, 20.0f);
                    // Each chip gets a random yaw of 0 to 359 degrees, chosen once at creation.
                    PlayerChips[WhichPlayer, WhichChip].SetRotation(0, MathHelper.ToRadians(RandomNumbers.Next(360)), 0);

                }
            }
        }

        // Updates the players chips on the table
        private void UpdateTableChips()
        {

            // Update Player Chips
            for (int WhichPlayer = 0; WhichPlayer < 7; WhichPlayer++)
            {
                // Hide all chips
                for (int WhichChip = 0; WhichChip < 4; WhichChip++)
                {
                    // All four chips of the seat are hidden each refresh. Seats that are not
                    // playing, or are standing, end up showing no chips.
                    PlayerChips[WhichPlayer, WhichChip].Enable(false);
                }

                // If player playing and hasnt just stood
                if (PlayersInfo[WhichPlayer].IsPlaying && !PlayersInfo[WhichPlayer].IsStanding)
                {
                    // Update Chips
                    int ChipsNeeded;

                    // Main bet chips use slots 0 and 1. Only the listed amounts draw anything: 5,
                    // 10, 20, 25, 50, 100, 200, 250, 500 and 1000. Any other bet leaves the slots
                    // hidden.
                    ChipsNeeded = PlayersInfo[WhichPlayer].Bet;

                    // Each matching amount loads its chip texture by name. ContentManager.Load
                    // returns the cached asset for a name already loaded, so repeat refreshes
                    // reuse the same texture.
                    if (ChipsNeeded == 5)
                    {
                        PlayerChips[WhichPlayer, 0].Enable(true);
                        PlayerChips[WhichPlayer, 0].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_5")
                        );
                    }
                    if (ChipsNeeded == 10)
                    {
                        PlayerChips[WhichPlayer, 0].Enable(true);
                        PlayerChips[WhichPlayer, 0].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_10")
                        );
                    }
                    if (ChipsNeeded == 20)
                    {
                        PlayerChips[WhichPlayer, 0].Enable(true);
                        PlayerChips[WhichPlayer, 0].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_20")
                        );
                    }
                    if (ChipsNeeded == 25)
                    {
                        PlayerChips[WhichPlayer, 0].Enable(true);
                        PlayerChips[WhichPlayer, 0].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_25")
                        );
                    }
                    if (ChipsNeeded == 50)
                    {
                        PlayerChips[WhichPlayer, 0].Enable(true);
                        PlayerChips[WhichPlayer, 0].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_50")
                        );
                    }
                    if (ChipsNeeded == 100)
                    {
                        PlayerChips[WhichPlayer, 0].Enable(true);
                        PlayerChips[WhichPlayer, 0].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_100")
                        );
                    }
                    // A bet of 200 has no single chip texture, so it is shown as two 100 chips in
                    // slots 0 and 1.
                    if (ChipsNeeded == 200)
                    {
                        PlayerChips[WhichPlayer, 0].Enable(true);
                        PlayerChips[WhichPlayer, 0].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_100")
                        );
                        PlayerChips[WhichPlayer, 1].Enable(true);
                        PlayerChips[WhichPlayer, 1].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_100")
                        );
                    }
                    if (ChipsNeeded == 250)
                    {
                        PlayerChips[WhichPlayer, 0].Enable(true);
                        PlayerChips[WhichPlayer, 0].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_250")
                        );
                    }
                    if (ChipsNeeded == 500)
                    {
                        PlayerChips[WhichPlayer, 0].Enable(true);
                        PlayerChips[WhichPlayer, 0].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_500")
                        );
                    }
                    // A bet of 1000 is shown as two 500 chips in slots 0 and 1.
                    if (ChipsNeeded == 1000)
                    {
                        PlayerChips[WhichPlayer, 0].Enable(true);
                        PlayerChips[WhichPlayer, 0].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_500")
                        );
                        PlayerChips[WhichPlayer, 1].Enable(true);
                        PlayerChips[WhichPlayer, 1].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_500")
                        );
                    }

                    // The split bet uses the same amount table but draws into slots 2 and 3. A
                    // split bet of 0 matches no case and shows nothing.
                    ChipsNeeded = PlayersInfo[WhichPlayer].SplitBet;

                    if (ChipsNeeded == 5)
                    {
                        PlayerChips[WhichPlayer, 2].Enable(true);
                        PlayerChips[WhichPlayer, 2].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_5")
                        );
                    }
                    if (ChipsNeeded == 10)
                    {
                        PlayerChips[WhichPlayer, 2].Enable(true);
                        PlayerChips[WhichPlayer, 2].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_10")
                        );
                    }
                    if (ChipsNeeded == 20)
                    {
                        PlayerChips[WhichPlayer, 2].Enable(true);
                        PlayerChips[WhichPlayer, 2].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_20")
                        );
                    }
                    if (ChipsNeeded == 25)
                    {
                        PlayerChips[WhichPlayer, 2].Enable(true);
                        PlayerChips[WhichPlayer, 2].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_25")
                        );
                    }
                    if (ChipsNeeded == 50)
                    {
                        PlayerChips[WhichPlayer, 2].Enable(true);
                        PlayerChips[WhichPlayer, 2].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_50")
                        );
                    }
                    if (ChipsNeeded == 100)
                    {
                        PlayerChips[WhichPlayer, 2].Enable(true);
                        PlayerChips[WhichPlayer, 2].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_100")
                        );
                    }
                    // A split bet of 200 shows as two 100 chips in slots 2 and 3, the same pairing
                    // as the main bet.
                    if (ChipsNeeded == 200)
                    {
                        PlayerChips[WhichPlayer, 2].Enable(true);
                        PlayerChips[WhichPlayer, 2].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_100")
                        );
                        PlayerChips[WhichPlayer, 3].Enable(true);
                        PlayerChips[WhichPlayer, 3].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_100")
                        );
                    }
                    if (ChipsNeeded == 250)
                    {
                        PlayerChips[WhichPlayer, 2].Enable(true);
                        PlayerChips[WhichPlayer, 2].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_250")
                        );
                    }
                    if (ChipsNeeded == 500)
                    {
                        PlayerChips[WhichPlayer, 2].Enable(true);
                        PlayerChips[WhichPlayer, 2].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_500")
                        );
                    }
                    if (ChipsNeeded == 1000)
                    {
                        PlayerChips[WhichPlayer, 2].Enable(true);
                        PlayerChips[WhichPlayer, 2].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_500")
                        );
                        PlayerChips[WhichPlayer, 3].Enable(true);
                        PlayerChips[WhichPlayer, 3].SetPartTexture(
                            0,
                            GameSystem.CurrentBobSystem.ShapeContentManager.Load<Texture2D>("Chips\\\\PChip1_500")
                        );
                    }

                }
            }

        }

        // Gets the total for of the dealers cards
        public static int GetDealersCardTotal()
        {
            // Scores the dealer's hand from the static DealerCards array. Every ace counts as 1 at
            // first, and at most one ace is upgraded to 11 at the end.
            int Ndx, TabelValue, Total; bool AceFound;
            Total = 0; AceFound = false;

            // Reads only the first NumberOfDealerCards entries, so stale codes past that count are
            // ignored.
            for (Ndx = 0; Ndx < NumberOfDealerCards; Ndx++)
            {
                // Get tabel value with ace as one
                TabelValue = DealerCards[Ndx] % 100;

                // Default face card value to
                if (TabelValue > 10) TabelValue = 10;
                // Code % 100 is the rank, so 213 gives 13, capped to 10. Only the presence of any
                // ace is recorded, since two aces counted as 11 would always go over 21.
                if (TabelValue == 1 && !AceFound) AceFound = true;
                // Ranks are summed with J, Q and K worth 10 and aces worth 1.
                Total += TabelValue;
            }

            // Was there an ace that could make hand softer
            if (Total < 21)
            {
                // The two checks together allow the extra 10 only when the hard total is 11 or
                // less. Ace+6 gives 7 + 10 = 17. Ace+6+9 stays at 16. Ace+Ace gives 2 + 10 = 12. A
                // hard total of 21 is never raised.
                if (AceFound && (Total + 10) < 22)
                {
                    Total += 10;
                }
            }


            return Total;
        }

        // Gets the total for of the players main hand cards
        public static int GetPlayerMainCardTotal(int WhichPlayer)
        {
            int Ndx, TabelValue, Total; bool AceFound;
            Total = 0; AceFound = false;

            // Soft is cleared before counting, so it ends true only when this call counted an ace
            // as 11. Callers that read Soft must call this method first.
            PlayersInfo[WhichPlayer].Soft = false;

            for (Ndx = 0; Ndx < PlayersInfo[WhichPlayer].NumberOfMainCards; Ndx++)
            {
                // Get tabel value with ace as one
                TabelValue = PlayersInfo[WhichPlayer].Cards[Ndx] % 100;

                // Default face card value to
                if (TabelValue > 10) TabelValue = 10;
                // Uses the same ace and face-card rules as the dealer total, but over PlayersInfo
                // Cards up to NumberOfMainCards.
                if (TabelValue == 1 && !AceFound) AceFound = true;
                Total += TabelValue;
            }

            // Was there an ace that could make hand softer
            if (Total < 21)
            {
                // The same rule applies as for the dealer: an ace adds 10 only while the hard
                // total is at most 11. Ace+King gives 1 + 10 + 10 = 21, marked soft.
                if (AceFound && (Total + 10) < 22)
                {
                    Total += 10;
                    // Marks the hand as soft, meaning an ace is counted as 11 and the hand can
                    // still take a card without busting on that ace.
                    PlayersInfo[WhichPlayer].Soft = true;
                }
            }


            return Total;
        }

        /// <summary>
        /// The four gold "In the Green" cards, by their card codes (suit * 100 + value).
        /// </summary>
        public enum CardType
        {
            /// <summary>
            /// The values are card codes (suit × 100 + rank), so they compare directly with entries
            /// in Cards and SplitCards.
            /// </summary>
            ClubsJack = 111,
            DiamondsKing = 213,
            HeartsQueen = 312,
            SpadesQueen = 412
        }

        // Gets the bonus for the players hand cards
        public static int GetPlayerMainCardBonus(int WhichPlayer)
        {
            // Counts gold cards in the main hand. Each card can match at most one of the four
            // codes.
            int Ndx, Total;
            Total = 0;

            // Find golds
            for (Ndx = 0; Ndx < PlayersInfo[WhichPlayer].NumberOfMainCards; Ndx++)
            {
                // A card code adds 1 for each gold code it equals. Since the four codes differ, a
                // card adds at most 1.
                if (PlayersInfo[WhichPlayer].Cards[Ndx] == (int)GamePlay.CardType.ClubsJack) Total += 1;
                if (PlayersInfo[WhichPlayer].Cards[Ndx] == (int)GamePlay.CardType.DiamondsKing) Total += 1;
                if (PlayersInfo[WhichPlayer].Cards[Ndx] == (int)GamePlay.CardType.HeartsQueen) Total += 1;
                if (PlayersInfo[WhichPlayer].Cards[Ndx] == (int)GamePlay.CardType.SpadesQueen) Total += 1;
            }

            // Each gold card is worth 500. A main hand holding the jack of clubs and the queen of
            // hearts returns 1000, and a hand without gold returns 0.
            return Total * 500;
        }


        // Gets the total for of the players split hand cards
        public static int GetPlayerSplitCardTotal(int WhichPlayer)
        {
            int Ndx, TabelValue, Total; bool AceFound;
            Total = 0; AceFound = false;

            // Same as the main total, but over SplitCards and NumberOfSplitCards, setting
            // SplitSoft instead of Soft. With no split cards it returns 0 and leaves SplitSoft
            // false.
            PlayersInfo[WhichPlayer].SplitSoft = false;
            // Work out the split hand cards
            for (Ndx = 0; Ndx < PlayersInfo[WhichPlayer].NumberOfSplitCards; Ndx++)
            {
                // Get tabel value with ace as one
                TabelValue = PlayersInfo[WhichPlayer].SplitCards[Ndx] % 100;

                // Default face card value to
                if (TabelValue > 10) TabelValue = 10;
                if (TabelValue == 1 && !AceFound) AceFound = true;
                Total += TabelValue;
            }

            // Was there an ace that could make hand softer
            if (Total < 21)
            {
                // An ace adds 10 only when the split hard total is 11 or less. Ace+5 gives 16 and
                // marks SplitSoft.
                if (AceFound && (Total + 10) < 22)
                {
                    Total += 10;
                    PlayersInfo[WhichPlayer].SplitSoft = true;
                }
            }


            return Total;
        }

        // Gets the bonus for the players hand cards
        public static int GetPlayerSplitCardBonus(int WhichPlayer)
        {
            int Ndx, Total;
            Total = 0;

            // Returns 0 at once when there is no split hand. The loop below would give 0 in that
            // case as well.
            if (PlayersInfo[WhichPlayer].NumberOfSplitCards == 0) return 0;

            // Find golds
            for (Ndx = 0; Ndx < PlayersInfo[WhichPlayer].NumberOfSplitCards; Ndx++)
            {
                if (PlayersInfo[WhichPlayer].SplitCards[Ndx] == (int)GamePlay.CardType.ClubsJack) Total += 1;
                if (PlayersInfo[WhichPlayer].SplitCards[Ndx] == (int)GamePlay.CardType.DiamondsKing) Total += 1;
                if (PlayersInfo[WhichPlayer].SplitCards[Ndx] == (int)GamePlay.CardType.HeartsQueen) Total += 1;
                if (PlayersInfo[WhichPlayer].SplitCards[Ndx] == (int)GamePlay.CardType.SpadesQueen) Total += 1;
            }

            // The split hand pays 500 per gold card, the same rate as the main hand.
            return Total * 500;
        }

        // Play Dealers Voice
        private void PlayDealerVoice(GameSounds Which)
        {
            // Set Caption
            CaptionMessage = "Undefined";
            // Every call starts from "Undefined" with 3 seconds. CaptionLargeFont is not reset
            // here, so an unmatched sound reuses the font size left by the previous caption.
            CaptionTime = 3.0f;

            // The value passed in is the female voice. When the dealer avatar is male, the sound
            // played is the next GameSounds value, so each voice entry must be followed by its
            // male version.
            switch (Which)
            {
                case GameSounds.Voice_F_PlaceBets:
                    CaptionMessage = "Place Your Bets";
                    CaptionLargeFont = true;
                    CaptionTime = 15.0f;
                    break;
                case GameSounds.Voice_F_DealerNoBlackjack:
                    CaptionMessage = "Dealer does not have Blackjack.";
                    CaptionLargeFont = false;
                    CaptionTime = 5.0f;
                    break;
                case GameSounds.Voice_F_Insurance:
                    // Decide which voice to use
                    if (GamePlay.DealerAvatar.IsAvatarMale())
                    {
                        // Insurance picks the male or female sound here and plays it without
                        // opening a caption window.
                        Which = Which + 1;
                    }
                    GameSystem.CurrentSoundSystem.PlaySound((int)Which);

                    // Returning here skips the shared voice selection below. Without the return,
                    // the sound would play twice and the caption window would open.
                    return;
                case GameSounds.Voice_F_DealerBlackjack:
                    // Decide which voice to use
                    if (GamePlay.DealerAvatar.IsAvatarMale())
                    {
                        Which = Which + 1;
                    }
                    GameSystem.CurrentSoundSystem.PlaySound((int)Which);
                    return;
                // Shuffling keeps the default 3-second caption time but uses the large font.
                case GameSounds.Voice_F_Shuffling:
                    CaptionMessage = "Shuffling";
                    CaptionLargeFont = true;
                    break;
            }

            // Decide which voice to use
            if (GamePlay.DealerAvatar.IsAvatarMale())
            {
                // The shared path for the captioned cases: picks the male variant when needed,
                // plays it, then opens the caption with the settings chosen above.
                Which = Which + 1;
            }
            GameSystem.CurrentSoundSystem.PlaySound((int)Which);

            // Open caption window
            CaptionWindow.Open(CaptionMessage, CaptionTime, CaptionLargeFont);
        }

        // Play Dealers Voice
        private void PlayDealerVoice(GameSounds Which, int WhichPlayer)
        {
            // Set Caption
            CaptionMessage = "Undefined";
            // This overload builds player-specific captions from PlayersInfo Name. Some cases also
            // update awards and hand flags before the voice plays.
            CaptionTime = 3.0f;

            switch (Which)
            {
                case GameSounds.Voice_F_Player21:
                    CaptionMessage = PlayersInfo[WhichPlayer].Name + " has 21.";
                    CaptionLargeFont = true;
                    CaptionTime = 3.0f;
                    break;
                case GameSounds.Voice_F_PlayerStands:
                    CaptionMessage = PlayersInfo[WhichPlayer].Name + " Stands.";
                    CaptionLargeFont = true;
                    CaptionTime = 3.0f;
                    break;
                case GameSounds.Voice_F_PlayerDoubles:
                    CaptionMessage = PlayersInfo[WhichPlayer].Name + " Doubles Down.";
                    CaptionLargeFont = false;
                    CaptionTime = 3.0f;
                    break;
                case GameSounds.Voice_F_PlayerSplits:
                    CaptionMessage = PlayersInfo[WhichPlayer].Name + " Splits.";
                    CaptionLargeFont = true;
                    CaptionTime = 3.0f;
                    break;
                case GameSounds.Voice_F_Bust:
                    CaptionMessage = PlayersInfo[WhichPlayer].Name + " Busts!";
                    CaptionLargeFont = true;
                    CaptionTime = 3.0f;
                    // A bust plays the Lose effect as well as the dealer's voice line below.
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Lose);
                    break;
                case GameSounds.Voice_F_PlayerLoses:
                    CaptionMessage = PlayersInfo[WhichPlayer].Name + " loses.";
                    // Records one HandLost award for this seat before the caption opens.
                    UpdateAward(WhichPlayer, (int)PlayerAwards.HandLost, 1);
                    CaptionLargeFont = true;
                    CaptionTime = 3.0f;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Lose);
                    break;
                case GameSounds.Voice_F_5CardCharlie:
                    CaptionMessage = PlayersInfo[WhichPlayer].Name + " has a 5 Card Charlie!";
                    UpdateAward(WhichPlayer, (int)PlayerAwards.FiveCardWin, 1);
                    UpdateAward(WhichPlayer, (int)PlayerAwards.FiveCardHand, 1);
                    CaptionLargeFont = false;
                    CaptionTime = 3.0f;
                    // On the main hand, a five-card Charlie marks the main hand as won and as a
                    // Charlie.
                    if (!PlayersInfo[WhichPlayer].PlayingSplit)
                    {
                        PlayersInfo[WhichPlayer].MainHandWon = true;
                        PlayersInfo[WhichPlayer].MainHandCharlie = true;
                    }
                    else
                    {
                        // On the split hand, the both-hands award is given only when the main hand
                        // was already marked as a Charlie by an earlier call, so the main hand's
                        // call must come first.
                        if (PlayersInfo[WhichPlayer].MainHandCharlie)
                        {
                            UpdateAward(WhichPlayer, (int)PlayerAwards.FiveCardWinBothHands, 1);
                        }
                    }
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Win);
                    break;
            }

            // Decide which voice to use
            if (GamePlay.DealerAvatar.IsAvatarMale())
            {
                Which = Which + 1;
            }
            GameSystem.CurrentSoundSystem.PlaySound((int)Which);

            // Open caption window
            CaptionWindow.Open(CaptionMessage, CaptionTime, CaptionLargeFont);
        }

        // Play Dealers Voice
        private void PlayDealerVoice(GameSounds Which, int WhichPlayer, int Howmuch)
        {
            // Set Caption
            CaptionMessage = "Undefined";
            // This overload adds the amount won (Howmuch) to the caption text. For example, a
            // blackjack paying 150 reads "Blackjack! <name> Wins 150."
            CaptionTime = 3.0f;

            switch (Which)
            {
                // A blackjack records two awards, BlackjackWin and Blackjack, and plays the Win
                // effect before the voice.
                case GameSounds.Voice_F_PlayerBlackjack:
                    CaptionMessage = "Blackjack! " + PlayersInfo[WhichPlayer].Name + " Wins " + Howmuch + ".";
                    UpdateAward(WhichPlayer, (int)PlayerAwards.BlackjackWin, 1);
                    UpdateAward(WhichPlayer, (int)PlayerAwards.Blackjack, 1);
                    CaptionLargeFont = false;
                    CaptionTime = 3.0f;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Win);
                    break;
                case GameSounds.Voice_F_PlayerWins:
                    CaptionMessage = PlayersInfo[WhichPlayer].Name + " Wins " + Howmuch + "!";
                    CaptionLargeFont = false;
                    CaptionTime = 3.0f;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Win);
                    break;
                case GameSounds.Voice_F_PlayerLoses:
                    CaptionMessage = PlayersInfo[WhichPlayer].Name + " loses.";
                    CaptionLargeFont = true;
                    CaptionTime = 3.0f;
                    GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Lose);
                    break;
            }

            // Decide which voice to use
            if (GamePlay.DealerAvatar.IsAvatarMale())
            {
                // Uses the same male-voice shift as the other overloads: the next GameSounds value
                // is played when the dealer avatar is male.
                Which = Which + 1;
            }
            GameSystem.CurrentSoundSystem.PlaySound((int)Which);

            // Open caption window
            CaptionWindow.Open(CaptionMessage, CaptionTime, CaptionLargeFont);
        }
    }
}
