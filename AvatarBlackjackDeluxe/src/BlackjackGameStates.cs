/*
 * Names the states of a blackjack round, declared in this order: shuffle and bets, two dealing
 * passes of dealer then seats 1 to 7, insurance and dealer-blackjack checks, each seat's turn, the
 * dealer's flip and turn, per-seat payouts, then a new game.
 */
namespace Avatar_Blackjack_Deluxe
{
    public enum BlackjackGameStates
    {
        Shuffling, PlaceBets,
        DealCards_Dealer1, DealCards_Player1_1, DealCards_Player2_1, DealCards_Player3_1, DealCards_Player4_1, DealCards_Player5_1, DealCards_Player6_1, DealCards_Player7_1,
        DealCards_Dealer2, DealCards_Player1_2, DealCards_Player2_2, DealCards_Player3_2, DealCards_Player4_2, DealCards_Player5_2, DealCards_Player6_2, DealCards_Player7_2,
        CheckInsurance, GetInsurance, PayInsurance, CheckForDealerBlackjack, Players1Turn, Players2Turn, Players3Turn, Players4Turn, Players5Turn, Players6Turn, Players7Turn, DealersFlipCard,
        DealersTurn, PayoutPlayer1, PayoutPlayer2, PayoutPlayer3, PayoutPlayer4, PayoutPlayer5, PayoutPlayer6, PayoutPlayer7, NewGame

    };
}
