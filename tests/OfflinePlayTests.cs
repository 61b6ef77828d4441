using System;
using System.Linq;
using Avatar_Blackjack_Deluxe;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Offline play as a user plays it: Play Game, Play Offline, join, Start, Start, then a round at the table.
    /// The trial deals the same shoe every time, so each hand below is the same one every run.
    /// </summary>
    [Collection("Game")]
    public class OfflinePlayTests
    {
        readonly GameFixture game;

        public OfflinePlayTests(GameFixture game)
        {
            this.game = game;
            game.ToTitle();
        }

        static TableState State => GameFixture.Field<TableState>(GameFixture.Play, "CurrentTableState");
        static GamePlay.PlayerInfo Seat(int seat) => GamePlay.PlayersInfo[seat];
        static BettingWindow Betting(int window) => GameFixture.Field<BettingWindow[]>(GameFixture.Play, "BettingWindows")[window];
        static SelectMoveWindow Move => GameFixture.Field<SelectMoveWindow>(GameFixture.Play, "SelectMove");
        static bool MoveOpenFor(int seat) => Move.IsOpen && !Move.FadingOut && GameFixture.Field<int>(Move, "PlayerNumber") == seat;

        /// <summary>Title → Play Game → Play Offline → A on each pad → Start → Start (Customize accepted as it is).</summary>
        void ToTable(params PlayerIndex[] pads)
        {
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            foreach (PlayerIndex pad in pads)
                game.Press(Buttons.A, pad);
            game.Press(Buttons.Start);
            game.Press(Buttons.Start);
            Assert.False(GamePlay.IsOnTitleScreen);
        }

        [Fact]
        public void OnePlayerWithRobotsPlaysAHandFromBetToPayout()
        {
            ToTable(PlayerIndex.One);
            Assert.True(game.Until(() => Betting(0).IsOpen, 10), "the round never opened betting");
            ulong chips = Seat(0).Money;
            game.Press(Buttons.A);
            Assert.Equal(10, Seat(0).Bet);
            Assert.Equal(chips - 10, Seat(0).Money);

            // 10 and 7 against the dealer's 4: double down instead of the suggested stand.
            Assert.True(game.Until(() => MoveOpenFor(0), 40), "the player's turn never came");
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            Assert.True(game.Until(() => State == TableState.PayoutPlayer1Split, 60), "the hand was never paid");

            // One more card (an ace: 18), and the dealer busts: the doubled bet of 20 pays 40.
            Assert.Equal(3, Seat(0).NumberOfMainCards);
            Assert.True(GamePlay.GetDealersCardTotal() > 21);
            Assert.Equal(chips + 20, Seat(0).Money);
        }

        [Fact]
        public void TwoLocalPlayersAreSeatedAndBothBetAndPlay()
        {
            ToTable(PlayerIndex.One, PlayerIndex.Two);
            Assert.Equal(PlayerIndex.One, Seat(0).Controller);
            Assert.Equal(PlayerIndex.Two, Seat(1).Controller);
            Assert.True(Seat(1).IsLocalPlayer && !Seat(1).IsComputerPlayer);

            Assert.True(game.Until(() => Betting(0).IsOpen && Betting(1).IsOpen, 10), "betting never opened for both");
            ulong chips1 = Seat(0).Money;
            game.Press(Buttons.A, PlayerIndex.One);
            game.Press(Buttons.A, PlayerIndex.Two);
            Assert.Equal(10, Seat(0).Bet);
            Assert.Equal(10, Seat(1).Bet);

            // Player 1 doubles 10 and 7 (an ace comes); player 2 stands on 9 and 4 against the dealer's 4.
            Assert.True(game.Until(() => MoveOpenFor(0), 40), "player 1's turn never came");
            game.Press(Buttons.DPadDown, PlayerIndex.One);
            game.Press(Buttons.A, PlayerIndex.One);
            Assert.True(game.Until(() => MoveOpenFor(1), 10), "player 2's turn never came");
            game.Press(Buttons.A, PlayerIndex.Two);

            Assert.Equal(3, Seat(0).NumberOfMainCards);
            Assert.Equal(20, Seat(0).Bet);
            Assert.Equal(chips1 - 20, Seat(0).Money);
            Assert.Equal(2, Seat(1).NumberOfMainCards);
            Assert.Equal(TableState.Player2EndTurn, GameFixture.Field<TableState>(GameFixture.Play, "ComputerPauseNextState"));
        }

        [Fact]
        public void PauseMenuResumesAndExitsToTheTitle()
        {
            ToTable(PlayerIndex.One);
            game.Press(Buttons.Start);
            Assert.True(GamePlay.PauseMenu.IsOpen);
            game.Press(Buttons.A);
            Assert.False(GamePlay.PauseMenu.IsOpen);
            Assert.False(GamePlay.IsOnTitleScreen);

            game.Press(Buttons.Start);
            game.Press(Buttons.DPadUp);
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            Assert.True(GamePlay.IsOnTitleScreen);
            Assert.True(GameFixture.TitleMenu.IsOpen);
        }

        [Fact]
        public void SittingAHandOutKeepsTheChipsAndAPressRejoinsForTheNextHand()
        {
            ToTable(PlayerIndex.One);
            Assert.True(game.Until(() => Betting(0).IsOpen, 10), "the round never opened betting");
            ulong chips = Seat(0).Money;
            for (int i = 0; i < 6; i++)
                game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            ReturnToGameWindow rejoin = GameFixture.Field<ReturnToGameWindow[]>(GameFixture.Play, "ReturnToGameWindows")[0];
            Assert.True(game.Until(() => rejoin.IsOpen, 5), "the seat never sat out");
            Assert.True(Seat(0).IsStanding);
            Assert.Equal(chips, Seat(0).Money);

            game.Press(Buttons.A);
            Assert.False(Seat(0).IsStanding);
            Assert.True(Seat(0).IsWaiting);
            Assert.Equal(chips, Seat(0).Money);
        }

        /// <summary>Opens the move window for seat 1 holding the given hands: the move it preselects and the rows it offers.</summary>
        static MoveOption[] OpenMove(GamePlay.PlayerInfo player, int dealerUpCard, out MoveOption suggested)
        {
            GamePlay.PlayersInfo[0] = player;
            GamePlay.DealerCards[1] = dealerUpCard;
            Move.Open(0);
            MoveOption[] offered = GameFixture.Field<MoveOption[]>(Move, "Options").Take(GameFixture.Field<int>(Move, "NumberOfSelections")).ToArray();
            suggested = Move.SelectionOption;
            Move.Shut();
            return offered;
        }

        [Fact]
        public void TheMoveWindowSuggestsAndOffersForTheSplitHandInPlay()
        {
            // The hand that showed it: 2, A, 2, 4 (soft 19) stood, then the split hand 2 and 3 against the dealer's ten.
            MoveOption[] offered = OpenMove(new GamePlay.PlayerInfo
            {
                Name = "Player #1", Money = 450, Bet = 10, SplitBet = 10, PlayingSplit = true,
                Cards = new[] { 202, 201, 302, 104, 0 }, NumberOfMainCards = 4,
                SplitCards = new[] { 302, 103, 0, 0, 0 }, NumberOfSplitCards = 2
            }, 310, out MoveOption suggested);

            Assert.Equal(MoveOption.Hit, suggested);
            Assert.Contains(MoveOption.DoubleDown, offered);
        }

        [Theory]
        [InlineData(new[] { 101, 107, 0, 0, 0 }, 2, 107, 5)]   // soft 18 against a 7, without the chips to double
        [InlineData(new[] { 101, 201, 102, 0, 0 }, 3, 105, 100)] // soft 14 of three cards against a 5
        public void TheMoveWindowSuggestsNoDoubleItDoesNotOffer(int[] cards, int count, int upCard, int money)
        {
            MoveOption[] offered = OpenMove(new GamePlay.PlayerInfo
            {
                Name = "Player #1", Money = (ulong)money, Bet = 10, Cards = cards, NumberOfMainCards = count, SplitCards = new int[5]
            }, upCard, out MoveOption suggested);

            Assert.Equal(new[] { MoveOption.Hit, MoveOption.Stand }, offered);
            Assert.Equal(MoveOption.Hit, suggested);
        }
    }
}
