using System;

namespace Avatar_Blackjack_Deluxe
{
    /// <summary>
    /// Holds up to 12 decks of cards encoded as suit * 100 + value, dealt in order from
    /// CurrentCard.
    /// </summary>
    public class CardDeck
    {
        public int CurrentCard;
        System.Random RandomNumbers;
        int CardDecks = 8;
        public int[] Deck = new int[52 * 12];

        public CardDeck()
        {
            RandomNumbers = new Random();
            Build();
            Shuffle();
        }

        public void Build()
        {
            int NextValue = 0;

            CardDecks = GamePlay.GR_NumberOfDecks; // Update number of decks

            for (int CurrentDeck = 0; CurrentDeck < CardDecks; CurrentDeck++) // Generate # of decks
            {
                for (int Suit = 1; Suit <= 4; Suit++) // Generate all 4 suits in a deck
                {
                    for (int Value = 1; Value < 14; Value++) // Generate all 13 cards in a single suit
                    {
                        // Suits run 1 to 4 and values 1 to 13, so the queen of suit 3 is stored as
                        // 312.
                        Deck[NextValue++] = Suit * 100 + Value;
                    }
                }
            }

            // Reset the deck back from the beginning
            CurrentCard = 0;
        }

        public void ShuffleOnce()
        {
            int SwapPosition = 0;
            int Temp;

            // Only the first 52 * CardDecks slots are shuffled; slots past that keep older cards
            // and are never dealt.
            for (int TraverseCards = 0; TraverseCards <= (52 * CardDecks) - 1; TraverseCards++)
            {
                // A card is never swapped with itself, so every position moves on each pass.
                do
                {
                    SwapPosition = Random(52*CardDecks);
                } while (SwapPosition == TraverseCards);

                Temp = Deck[SwapPosition];
                Deck[SwapPosition] = Deck[TraverseCards];
                Deck[TraverseCards] = Temp;

            }

            CurrentCard = 0;
        }

        public void Shuffle()
        {
            // Trial mode reseeds every shuffle, so trial players always get the same card order.
            if(Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                RandomNumbers = new Random(64928);
            }

            Build();

            // Random(5) returns 0 to 4 and the loop is inclusive, giving 8 to 12 passes.
            int ShuffleAmount = 7 + Random(5);

            for (int TimeToShuffle = 0; TimeToShuffle <= ShuffleAmount; TimeToShuffle++)
            {
                this.ShuffleOnce();
            }

            CurrentCard = 0;
        }

        // Shuffle the deck based off of a given set of seeds. This
        // way, all players in a game will receive cards shuffled off
        // of the same seeds
        public void MultiplayerShuffle(int Seed)
        {
            Build();
            // Seeding after Build means every player with the same seed gets the same pass count
            // and card order.
            RandomNumbers = new Random(Seed);

            int ShuffleAmount = 7 + Random(5);

            for (int TimeToShuffle = 0; TimeToShuffle <= ShuffleAmount; TimeToShuffle++)
            {
                this.ShuffleOnce();
            }

            CurrentCard = 0;
        }

        int Random(int scale)
        {
            return RandomNumbers.Next(scale);
        }

        public int GetSuitFromCard(int Card)
        {
            return (Card = Card / 100); ;
        }

        public int GetCardValue(int Card)
        {
            // Jack, queen and king (11 to 13) count as 10; an ace stays 1.
            Card = Card % 100;

            if (Card > 10)
                Card = 10;

            return Card;
        }

        public int GetCardsLeftInDeck()
        {
            return (52 * CardDecks) - CurrentCard;
        }

        public int TakeCard()
        {
            // Returns -1 once the deck is used up; callers must check for it before reading suit
            // or value.
            if(CurrentCard > (52 * CardDecks) - 1) // If no more cards in deck
            {
                return -1; // Cannot pull anymore cards
            }

            return Deck[CurrentCard++];
        }
    }

}
