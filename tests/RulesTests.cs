/*
 * Tests the blackjack rules in the game's own code. ShoeTests use CardDeck directly. TableRules
 * loads seats, the dealer and a fresh shoe into GamePlay's statics, calls private GamePlay methods
 * and fields through reflection, and puts everything back in Dispose. HandTotalTests, PayoutTests
 * and RobotStrategyTests build on it. SaveRules picks a storage device through the Guide selector
 * in a new temporary folder, which is named through the XNA_STUB_STORAGE environment variable, and
 * writes known save data. SaveDataTests and TrialSaveTests then check what is on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Avatar_Blackjack_Deluxe;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace Tests
{
    /// <summary>The shoe: every card of every deck once, an empty shoe, the shared multiplayer order.</summary>
    [Collection("Game")]
    public class ShoeTests
    {
        public ShoeTests(GameFixture game)
        {
            game.ToTitle();
        }

        [Fact]
        public void ShuffleKeepsEveryCardOfEveryDeckOnceAndAnEmptyShoeGivesNoCard()
        {
            CardDeck deck = new CardDeck();
            // Takes exactly as many cards as the shoe holds, 52 for each of GR_NumberOfDecks
            // decks, so the next TakeCard finds it empty.
            int[] dealt = Enumerable.Range(0, 52 * GamePlay.GR_NumberOfDecks).Select(i => deck.TakeCard()).ToArray();

            // Card codes are suit * 100 + rank, with suits 1 to 4 and ranks 1 to 13, so 412 is
            // suit 4, rank 12.
            int[] oneDeck = Enumerable.Range(1, 4).SelectMany(suit => Enumerable.Range(1, 13).Select(rank => suit * 100 + rank)).ToArray();
            // Both sides are sorted, so the check passes only if each card of one deck appears
            // exactly GR_NumberOfDecks times, whatever the order.
            Assert.Equal(oneDeck.SelectMany(card => Enumerable.Repeat(card, GamePlay.GR_NumberOfDecks)).OrderBy(c => c), dealt.OrderBy(c => c));
            // The dealt order must differ from the decks laid out in order, which shows that a
            // shuffle took place.
            Assert.NotEqual(Enumerable.Range(0, GamePlay.GR_NumberOfDecks).SelectMany(i => oneDeck), dealt);
            Assert.Equal(-1, deck.TakeCard());
        }

        [Fact]
        public void MultiplayerShuffleWithTheSameSeedGivesTheSameOrder()
        {
            CardDeck host = new CardDeck(), client = new CardDeck();
            // The client is first shuffled with another seed and one card is taken, so the later
            // reshuffle must replace the order and also reset CurrentCard to 0.
            client.MultiplayerShuffle(99);
            client.TakeCard();
            host.MultiplayerShuffle(4711);
            client.MultiplayerShuffle(4711);
            Assert.Equal(host.Deck, client.Deck);
            Assert.Equal(0, client.CurrentCard);
            // A seed that differs by one must already give a different order.
            client.MultiplayerShuffle(4712);
            Assert.NotEqual(host.Deck, client.Deck);
        }
    }

    /// <summary>
    /// Seats and dealer set up in the game's own statics, the game's own (private) rule methods called on its one
    /// GamePlay, the seats, dealer and shoe put back afterwards. Seat 6 plays: not local, so no award or save runs.
    /// </summary>
    public abstract class TableRules : IDisposable
    {
        /// <summary>
        /// Every rule test plays at this seat; State shifts a Player1 state to this seat.
        /// </summary>
        protected const int Seat = 6;
        /// <summary>
        /// Field initializers run before the constructor body, so these copies hold the game's
        /// state from before the constructor replaces every seat.
        /// </summary>
        readonly GamePlay.PlayerInfo[] seats = (GamePlay.PlayerInfo[])GamePlay.PlayersInfo.Clone();
        readonly int[] dealer = (int[])GamePlay.DealerCards.Clone();
        readonly int dealerCount = GamePlay.NumberOfDealerCards;
        /// <summary>
        /// Keeps the game's own shoe, which the constructor swaps for a fresh CardDeck and Dispose
        /// puts back.
        /// </summary>
        readonly CardDeck shoe = GamePlay.TheCardDeck;

        protected TableRules(GameFixture game)
        {
            game.ToTitle();
            for (int s = 0; s < GamePlay.PlayersInfo.Length; s++)
                GamePlay.PlayersInfo[s] = new GamePlay.PlayerInfo { Name = "Seat " + s, Cards = new int[5], SplitCards = new int[5] };
            GamePlay.TheCardDeck = new CardDeck();
        }

        public void Dispose()
        {
            // The saved values are copied back into the arrays GamePlay already holds, not into
            // new arrays.
            seats.CopyTo(GamePlay.PlayersInfo, 0);
            dealer.CopyTo(GamePlay.DealerCards, 0);
            GamePlay.NumberOfDealerCards = dealerCount;
            GamePlay.TheCardDeck = shoe;
            Table.StartTitleScreen(false);
        }

        protected static GamePlay Table
        {
            // The cast throws if the fixture is showing some screen other than GamePlay.
            get { return (GamePlay)GameFixture.CurrentScreen; }
        }

        protected static object Call(string method, params object[] args)
        {
            // GetMethod with a name alone throws if the name is overloaded, Invoke wraps any
            // exception in TargetInvocationException, and a void method returns null.
            return typeof(GamePlay).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Table, args);
        }

        protected static void Set(string field, object value)
        {
            // A misspelled field name makes GetField return null, so the failure shows up here as
            // a NullReferenceException.
            typeof(GamePlay).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Table, value);
        }

        protected static TableState State(TableState player1State)
        {
            // Table states come in blocks of 12 per seat, so with Seat = 6, Player1EndTurn + 72 is
            // the same step for seat 6.
            return player1State + 12 * Seat;
        }

        /// <summary>Where the table goes next, past a computer pause.</summary>
        protected static TableState NextState()
        {
            TableState state = GameFixture.Field<TableState>(Table, "CurrentTableState");
            // While the table is in ComputerPause, the state it will move to is held in
            // ComputerPauseNextState, so that value is returned.
            return state == TableState.ComputerPause ? GameFixture.Field<TableState>(Table, "ComputerPauseNextState") : state;
        }

        protected static void SeatPlays(int[] cards, int bet = 10, ulong money = 100, bool robot = false)
        {
            GamePlay.PlayersInfo[Seat].IsPlaying = true;
            GamePlay.PlayersInfo[Seat].IsComputerPlayer = robot;
            GamePlay.PlayersInfo[Seat].Bet = bet;
            GamePlay.PlayersInfo[Seat].Money = money;
            // Only the main hand is set; the split count stays at the 0 set by the constructor
            // unless SplitHand is called.
            cards.CopyTo(GamePlay.PlayersInfo[Seat].Cards, 0);
            GamePlay.PlayersInfo[Seat].NumberOfMainCards = cards.Length;
        }

        protected static void SplitHand(int[] cards, int splitBet = 10)
        {
            cards.CopyTo(GamePlay.PlayersInfo[Seat].SplitCards, 0);
            GamePlay.PlayersInfo[Seat].NumberOfSplitCards = cards.Length;
            GamePlay.PlayersInfo[Seat].SplitBet = splitBet;
        }

        /// <summary>The dealer's hand, hole card first.</summary>
        protected static void DealerHas(params int[] cards)
        {
            cards.CopyTo(GamePlay.DealerCards, 0);
            GamePlay.NumberOfDealerCards = cards.Length;
        }

        /// <summary>The next cards the shoe deals.</summary>
        protected static void ShoeDealsNext(params int[] cards)
        {
            // Overwrites the shoe from CurrentCard onward, so these cards are dealt next and in
            // the order given.
            cards.CopyTo(GamePlay.TheCardDeck.Deck, GamePlay.TheCardDeck.CurrentCard);
        }

        /// <summary>The card in flight lands (the deal animation's end).</summary>
        protected static void CardLands()
        {
            // These two values are what the tests rely on to finish the deal of one card, which
            // then lands in the hand it was dealt to.
            Set("DealTimer", 0.5f);
            Call("ProcessCardDeal", 1f);
        }

        protected static GamePlay.PlayerInfo Player
        {
            get { return GamePlay.PlayersInfo[Seat]; }
        }
    }

    /// <summary>Hand totals, soft aces, what a hit leads to, and the dealer's draw to 17.</summary>
    [Collection("Game")]
    public class HandTotalTests : TableRules
    {
        public HandTotalTests(GameFixture game) : base(game)
        {
        }

        [Theory]
        [InlineData(new[] { 101, 406 }, 17, true)]
        [InlineData(new[] { 101, 406, 409 }, 16, false)]
        [InlineData(new[] { 101, 201 }, 12, true)]
        [InlineData(new[] { 101, 113 }, 21, true)]
        public void TotalsCountOneAceAsElevenWhenThatDoesNotBust(int[] cards, int total, bool soft)
        {
            SeatPlays(cards);
            // The same cards go to the main hand, the split hand and the dealer, so one row checks
            // all three totals.
            SplitHand(cards);
            DealerHas(cards);
            Assert.Equal(total, GamePlay.GetPlayerMainCardTotal(Seat));
            Assert.Equal(total, GamePlay.GetPlayerSplitCardTotal(Seat));
            Assert.Equal(total, GamePlay.GetDealersCardTotal());
            Assert.Equal(soft, Player.Soft);
            Assert.Equal(soft, Player.SplitSoft);
        }

        [Theory]
        [InlineData(new[] { 110, 106, 108 }, 0, 100, TableState.Player1Busts)]
        [InlineData(new[] { 110, 106, 105 }, 10, 100, TableState.Player1EndTurn)]
        [InlineData(new[] { 102, 103, 104, 202, 105 }, 0, 120, TableState.Player1EndTurn)]
        public void AHitThatBustsLosesAt21StandsAndAFiveCardCharliePaysAtOnce(int[] cards, int bet, int money, TableState next)
        {
            SeatPlays(cards);
            Set("CurrentPlayer", Seat);
            Set("DealingTo", Seat);
            // Setting the state to this seat's ExtraDeal makes the landing card count as a hit for
            // seat 6.
            Set("CurrentTableState", State(TableState.Player1ExtraDeal));
            CardLands();
            Assert.Equal((ulong)money, Player.Money);
            Assert.Equal(bet, Player.Bet);
            Assert.Equal(State(next), NextState());
        }

        [Theory]
        [InlineData(new[] { 101, 406 }, 2, TableState.PayoutPlayer1)]
        [InlineData(new[] { 110, 406 }, 3, TableState.Dealer_Process)]
        public void TheDealerDrawsBelow17AndStandsOnSoft17(int[] cards, int dealerCards, TableState next)
        {
            DealerHas(cards);
            Set("CurrentTableState", TableState.Dealer_Process);
            Set("StepTimer", 0f);
            Call("ProcessHost", 0f);
            Assert.Equal(dealerCards, GamePlay.NumberOfDealerCards);
            Assert.Equal(next, GameFixture.Field<TableState>(Table, "CurrentTableState"));
        }
    }

    /// <summary>What a hand pays: Money after the seat's payout, from 100 with a bet of 10 already taken.</summary>
    [Collection("Game")]
    public class PayoutTests : TableRules
    {
        public PayoutTests(GameFixture game) : base(game)
        {
        }

        [Theory]
        [InlineData(new[] { 110, 310 }, new[] { 110, 208 }, 120)]       // win, even money
        [InlineData(new[] { 110, 205 }, new[] { 110, 206, 210 }, 120)]  // the dealer busts
        [InlineData(new[] { 110, 207 }, new[] { 110, 209 }, 100)]       // loss
        [InlineData(new[] { 110, 208 }, new[] { 209, 109 }, 110)]       // push
        [InlineData(new[] { 110, 206, 208 }, new[] { 110, 206, 210 }, 100)] // a bust loses even when the dealer busts
        [InlineData(new[] { 107, 207, 307 }, new[] { 110, 210 }, 120)]  // a three-card 21 wins even money
        [InlineData(new[] { 107, 207, 307 }, new[] { 110, 101 }, 110)]  // against the dealer's blackjack 21 pushes
        [InlineData(new[] { 110, 310 }, new[] { 110, 101 }, 100)]       // and all else loses
        [InlineData(new[] { 312, 213 }, new[] { 110, 208 }, 1120)]      // In the Green: two gold cards add 1000
        [InlineData(new[] { 111, 208 }, new[] { 209, 109 }, 110)]       // but not on a push
        public void MainHandPays(int[] cards, int[] dealer, int money)
        {
            SeatPlays(cards);
            DealerHas(dealer);
            Call("ProcessPlayerPayout", Seat);
            Assert.Equal((ulong)money, Player.Money);
            // The bet is cleared to 0 after every payout, whether the hand won, lost or pushed.
            Assert.Equal(0, Player.Bet);
        }

        [Fact]
        public void ANaturalPaysTwoToOnePlusTheBonusAtTheStartOfTheTurnAtEverySeat()
        {
            Call("StartGame");
            for (int seat = 0; seat < 7; seat++)
            {
                GamePlay.PlayersInfo[seat] = new GamePlay.PlayerInfo { Name = "Seat " + seat, IsPlaying = true, Bet = 10, Money = 100, Cards = new[] { 101, 412, 0, 0, 0 }, NumberOfMainCards = 2, SplitCards = new int[5] };
                // Each seat gets the state 12 * seat past Player1BeginTurn. Ace plus rank 12 gives
                // 100 + 10 returned + 20 at 2:1 + a 500 bonus = 630.
                Set("CurrentTableState", TableState.Player1BeginTurn + 12 * seat);
                Set("StepTimer", 0f);
                Call("ProcessGame", 0f);
                Assert.Equal(630UL, GamePlay.PlayersInfo[seat].Money);
                Assert.Equal(0, GamePlay.PlayersInfo[seat].Bet);
                GamePlay.PlayersInfo[seat].NumberOfMainCards = 0;
            }
        }

        [Fact]
        public void ADoubleDownTakesASecondBetAndOneCardThenStands()
        {
            // 6 + 5 = 11 against a dealer 6, so the robot doubles: Money goes to 90 and Bet to 20.
            // The 9 makes 20 against the dealer's 16, which pays 90 + 40 = 130.
            SeatPlays(new[] { 106, 105 }, robot: true);
            DealerHas(110, 106);
            ShoeDealsNext(109);
            Call("ProcessPlayerTurn", Seat, 0f);
            Assert.Equal(90UL, Player.Money);
            Assert.Equal(20, Player.Bet);
            CardLands();
            Assert.Equal(3, Player.NumberOfMainCards);
            Assert.True(Player.MainHandDoubled);
            Assert.Equal(State(TableState.Player1EndTurn), NextState());
            Call("ProcessPlayerPayout", Seat);
            Assert.Equal(130UL, Player.Money);
        }

        [Fact]
        public void SplitAcesGetOneCardEachAndStand()
        {
            // The pair of aces is split for a split bet of 10. Each hand then gets exactly one
            // card from the shoe, 105 and 206, and the turn ends.
            SeatPlays(new[] { 101, 301 }, robot: true);
            DealerHas(110, 106);
            ShoeDealsNext(105, 206);
            Call("ProcessPlayerTurn", Seat, 0f);
            Assert.Equal(90UL, Player.Money);
            Assert.Equal(10, Player.SplitBet);
            CardLands();
            CardLands();
            Assert.Equal(new[] { 101, 105 }, Player.Cards.Take(Player.NumberOfMainCards));
            Assert.Equal(new[] { 301, 206 }, Player.SplitCards.Take(Player.NumberOfSplitCards));
            Assert.Equal(State(TableState.Player1EndTurn), NextState());
        }

        [Fact]
        public void EachHandOfASplitIsPaidOnItsOwnBet()
        {
            // The main hand of 18 pushes against 18 and returns 10; the split hand of 20 wins on
            // its bet of 20 and returns 40, so 100 + 10 + 40 = 150.
            SeatPlays(new[] { 108, 110 });
            SplitHand(new[] { 110, 310 }, 20);
            DealerHas(110, 208);
            Call("ProcessPlayerPayout", Seat);
            Call("ProcessPlayerSplitPayout", Seat);
            Assert.Equal(150UL, Player.Money);
            Assert.Equal(0, Player.SplitBet);
        }

        [Theory]
        [InlineData(113, 100)] // the dealer's blackjack: insurance pays 2:1 and the bet is lost
        [InlineData(107, 105)] // none: the insurance is lost and the hand (19 against 18) wins
        public void InsuranceIsTakenWhenItClosesAndPaysOnlyOnTheDealersBlackjack(int holeCard, int money)
        {
            // Money is 90 after the bet. Insurance of 5 is taken when insurance closes (85). With
            // a blackjack it pays 5 + 10, giving 100. Without one, 19 beats 18, giving 85 + 20 =
            // 105.
            SeatPlays(new[] { 110, 109 }, money: 90);
            GamePlay.PlayersInfo[Seat].InsuranceBet = 5;
            DealerHas(holeCard, 101);
            Set("CurrentTableState", TableState.ProcessInsurance);
            Set("StepTimer", 0f);
            Call("ProcessHost", 0f);
            Assert.Equal(85UL, Player.Money);
            Set("StepTimer", 0f);
            Call("ProcessHost", 0f);
            Call("ProcessPlayerPayout", Seat);
            Assert.Equal((ulong)money, Player.Money);
        }
    }

    /// <summary>The robots' basic strategy on a few telling hands (dealer's up-card is DealerCards[1]).</summary>
    [Collection("Game")]
    public class RobotStrategyTests : TableRules
    {
        public RobotStrategyTests(GameFixture game) : base(game)
        {
        }

        [Theory]
        [InlineData(new[] { 101, 301 }, null, 110, 100, MoveOption.Split)]
        [InlineData(new[] { 105, 205 }, null, 106, 100, MoveOption.DoubleDown)]
        [InlineData(new[] { 110, 213 }, null, 106, 100, MoveOption.Stand)]
        [InlineData(new[] { 106, 105 }, null, 101, 100, MoveOption.Hit)]
        [InlineData(new[] { 106, 105 }, null, 106, 5, MoveOption.Hit)]
        [InlineData(new[] { 110, 106 }, null, 110, 100, MoveOption.Hit)]
        [InlineData(new[] { 110, 106 }, null, 106, 100, MoveOption.Stand)]
        [InlineData(new[] { 101, 406 }, null, 104, 100, MoveOption.DoubleDown)]
        [InlineData(new[] { 101, 107 }, null, 107, 5, MoveOption.Hit)]
        [InlineData(new[] { 108, 101 }, new[] { 208, 308 }, 105, 100, MoveOption.Stand)]
        public void RobotsPlayBasicStrategy(int[] cards, int[] splitCards, int upCard, int money, MoveOption move)
        {
            SeatPlays(cards, money: (ulong)money, robot: true);
            if (splitCards != null)
            {
                SplitHand(splitCards);
                GamePlay.PlayersInfo[Seat].PlayingSplit = true;
            }
            // The hole card is always a ten, and the row's up-card goes into DealerCards[1], the
            // card the strategy reads.
            DealerHas(110, upCard);
            Assert.Equal(move, Call("GetComputersMove", Seat));
        }
    }

    /// <summary>Saved data on a storage device from the Guide's selector, in a fresh folder put away afterwards.</summary>
    public abstract class SaveRules : IDisposable
    {
        /// <summary>
        /// The previous value is kept so that Dispose can restore it.
        /// </summary>
        readonly string root = Environment.GetEnvironmentVariable("XNA_STUB_STORAGE");
        /// <summary>
        /// CreateTempSubdirectory makes a new folder with a unique name under the temp directory,
        /// so each test object saves into its own empty folder.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("RulesTests-").FullName;
        protected readonly ControllerInfo Player = new ControllerInfo();

        protected SaveRules(GameFixture game)
        {
            game.ToTitle();
            // The variable is pointed at the new folder before the selector opens; SavedFiles
            // later searches this folder for what Save wrote.
            Environment.SetEnvironmentVariable("XNA_STUB_STORAGE", folder);
            IAsyncResult selecting = Guide.BeginShowStorageDeviceSelector(PlayerIndex.Four, null, null);
            // The selector completes asynchronously, so the test waits for IsCompleted before
            // EndShowStorageDeviceSelector is called.
            Assert.True(game.Until(() => selecting.IsCompleted, 2));
            Player.Storage = Guide.EndShowStorageDeviceSelector(selecting);
            // These known values are what SaveDataTests expects to read back: Money 1234, favorite
            // award 3, award 3 with progress 1 and award 6 with progress 7.
            Player.SaveData.Money = 1234;
            Player.SaveData.FavoriteAward = 3;
            Player.SaveData.UpdateAward(3, 1);
            Player.SaveData.UpdateAward(6, 7);
            Player.Save();
        }

        protected string[] SavedFiles(string name)
        {
            return Directory.GetFiles(folder, name, SearchOption.AllDirectories);
        }

        public void Dispose()
        {
            // Setting the old value back removes the variable again if it was null.
            Environment.SetEnvironmentVariable("XNA_STUB_STORAGE", root);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    [Collection("FullGame")]
    public class SaveDataTests : SaveRules
    {
        public SaveDataTests(FullGameFixture game) : base(game)
        {
        }

        [Fact]
        public void WhatIsSavedIsLoadedBackAndTheBackupStandsInForAMissingFile()
        {
            ControllerInfo loaded = new ControllerInfo { Storage = Player.Storage };
            loaded.Load();
            Assert.Equal(1234UL, loaded.SaveData.Money);
            Assert.Equal(3, loaded.SaveData.FavoriteAward);
            Assert.True(loaded.SaveData.IsAwardCompleted(3));
            Assert.True(loaded.SaveData.IsContentUnlocked((int)MainGame.AwardData[3].Unlocks));
            Assert.Equal(7, loaded.SaveData.GetAwardProgress(6));

            // Assert.Single requires exactly one SavedData file. Deleting it leaves the backup as
            // the only source, and the Load that follows still gives 1234.
            File.Delete(Assert.Single(SavedFiles("SavedData")));
            loaded.Load();
            Assert.Equal(1234UL, loaded.SaveData.Money);
        }
    }

    [Collection("Game")]
    public class TrialSaveTests : SaveRules
    {
        public TrialSaveTests(GameFixture game) : base(game)
        {
        }

        [Fact]
        public void TheTrialWritesNothing()
        {
            // Under the Game fixture, the Save called in the constructor must leave no file whose
            // name starts with SavedData.
            Assert.Empty(SavedFiles("SavedData*"));
        }
    }
}
