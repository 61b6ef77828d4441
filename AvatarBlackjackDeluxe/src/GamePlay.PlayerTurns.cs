/*
 * Runs one update of a seat's blackjack turn, for the main hand and for the second hand a split
 * creates. Computer seats get a move from GetComputersMove at once. Human seats wait until the
 * SelectMove menu closes, either by a choice or because TimeWindow runs out, and the selected
 * option is then applied. Each applied move edits the seat's PlayersInfo entry (cards, card
 * counts, bet, money), sets the deal flags when a card is taken from TheCardDeck, and sets
 * CurrentTableState, often by way of ComputerPause with ComputerPauseNextState and
 * ComputerPauseTimer. Human moves and computer split-hand moves are sent to all players when a
 * network session exists.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public partial class GamePlay : Screen
    {
        /// <summary>
        /// Handles the main hand of seat Which. A computer seat gets its move applied in a single
        /// call. For a human seat, each call either advances the move menu or applies the selected
        /// move. Every path that applies a move or ends the turn returns right after setting the
        /// next table state.
        /// </summary>
        private void ProcessPlayerTurn(int Which, float TimePassed)
        {
            // Computer seats never use the SelectMove menu. Their move is decided and applied in
            // this same call.
            if (PlayersInfo[Which].IsComputerPlayer)
            {
                if (PlayersInfo[Which].IsWaiting)
                {
                    CurrentTableState = TableState.ComputerPause;
                    // The seat's own state is reached by stepping 12 enum values per seat from the
                    // Player1 state. For Which = 2 this gives Player1EndTurn plus 24, and every
                    // state change in this file uses the same offset.
                    ComputerPauseNextState = TableState.Player1EndTurn + 12 * Which;
                    ComputerPauseTimer = 3f;
                }
                // CurrentPlayer is set before any move is applied, so the states entered below
                // refer to this seat.
                CurrentPlayer = Which;
                ComputerPauseTimer = 0f;
                // The switch covers Stand, DoubleDown, Hit and Split. Whatever the move,
                // TimeWindow is closed once the switch ends.
                switch (GetComputersMove(Which))
                {
                    case MoveOption.Stand:
                        {
                            CurrentTableState = TableState.ComputerPause;
                            ComputerPauseNextState = TableState.Player1EndTurn + 12 * Which;
                            ComputerPauseTimer = 3f;
                            PlayDealerVoice(GameSounds.Voice_F_PlayerStands, Which);
                            if (PlayersInfo[Which].NumberOfSplitCards > 0)
                            {
                                // A seat that has split moves next to its split-hand state
                                // instead of its end of turn. The split hand then gets its own turn
                                // after the main hand stands.
                                ComputerPauseNextState = TableState.Player1SplitBeginTurn + 12 * Which;
                            }
                            // Animation 2 goes with standing and animation 1 with hitting, in both
                            // methods of this file.
                            AvatarPlayers[Which].PlayCustomAvatarAnimation(2);
                            break;
                        }
                    case MoveOption.DoubleDown:
                        {
                            // The stake is taken only when money is strictly greater than the bet.
                            // Otherwise the balance is set to 10. For example, bet 50 and money
                            // 200 leave money 150, while bet 50 and money 50 leave money 10.
                            if (PlayersInfo[Which].Money > (ulong)PlayersInfo[Which].Bet)
                            {
                                PlayersInfo[Which].Money -= (ulong)PlayersInfo[Which].Bet;
                            }
                            else
                            {
                                PlayersInfo[Which].Money = 10uL;
                            }
                            // The bet is doubled after the money check, so the check compares
                            // against the original bet. For example, a bet of 50 becomes 100.
                            PlayersInfo[Which].Bet *= 2;
                            UpdateTableChips();
                            // The card goes into the first free slot, and the count is raised only
                            // afterwards, so NumberOfMainCards stays equal to the number of cards
                            // held. With two cards the new one lands in Cards[2] and the count
                            // becomes 3.
                            PlayersInfo[Which].Cards[PlayersInfo[Which].NumberOfMainCards] = TheCardDeck.TakeCard();
                            PlayersInfo[Which].NumberOfMainCards++;
                            // DealingACard, DealingTo and DealTimer mark that a card is being
                            // dealt to this seat, with a timer of 1. Every branch that draws a
                            // card sets them the same way.
                            DealingACard = true;
                            DealingTo = Which;
                            DealTimer = 1f;
                            // A double down takes exactly one card and goes to the seat's
                            // double-down state rather than returning to a move choice.
                            CurrentTableState = TableState.Player1DoublesDown + 12 * Which;
                            PlayDealerVoice(GameSounds.Voice_F_PlayerDoubles, Which);
                            break;
                        }
                    case MoveOption.Hit:
                        {
                            PlayersInfo[Which].Cards[PlayersInfo[Which].NumberOfMainCards] = TheCardDeck.TakeCard();
                            PlayersInfo[Which].NumberOfMainCards++;
                            DealingACard = true;
                            DealingTo = Which;
                            DealTimer = 1f;
                            CurrentTableState = TableState.Player1Hits + 12 * Which;
                            AvatarPlayers[Which].PlayCustomAvatarAnimation(1);
                            break;
                        }
                    case MoveOption.Split:
                        {
                            // A split turns the two-card hand into two one-card hands. Cards[0]
                            // stays in the main hand, and the split hand starts with one card.
                            PlayersInfo[Which].NumberOfMainCards = 1;
                            PlayersInfo[Which].NumberOfSplitCards = 1;
                            // The split hand gets a stake equal to the main bet, paid under the
                            // same rule as a double down: deducted if money exceeds it, otherwise
                            // money becomes 10.
                            PlayersInfo[Which].SplitBet = PlayersInfo[Which].Bet;
                            if (PlayersInfo[Which].Money > (ulong)PlayersInfo[Which].SplitBet)
                            {
                                PlayersInfo[Which].Money -= (ulong)PlayersInfo[Which].SplitBet;
                            }
                            else
                            {
                                PlayersInfo[Which].Money = 10uL;
                            }
                            // The second card must be copied into SplitCards[0] before the deal
                            // below writes the new card into Cards[1]. Done in the other order,
                            // the original card would be lost.
                            PlayersInfo[Which].SplitCards[0] = PlayersInfo[Which].Cards[1];
                            // The cards and chips are refreshed here to show the split hands and
                            // the new stake, before the main hand's replacement card is dealt.
                            UpdatePlayerCards();
                            UpdateTableChips();
                            // NumberOfMainCards is 1 at this point, so the new card lands in
                            // Cards[1] and the main hand is back to two cards.
                            PlayersInfo[Which].Cards[PlayersInfo[Which].NumberOfMainCards] = TheCardDeck.TakeCard();
                            PlayersInfo[Which].NumberOfMainCards++;
                            DealingACard = true;
                            DealingTo = Which;
                            DealTimer = 1f;
                            // After a split the seat enters the same state as after a hit, so the
                            // main hand's new card is then handled like a hit card.
                            CurrentTableState = TableState.Player1Hits + 12 * Which;
                            break;
                        }
                }
                // TimeWindow is closed once the move is applied, which ends the seat's timer for
                // this decision.
                TimeWindow.Close();
                return;
            }
            // With no main cards or no open time window, there is nothing to decide. The seat goes
            // to the pause that leads to its end of turn.
            if (PlayersInfo[Which].NumberOfMainCards == 0 || !TimeWindow.IsOpen)
            {
                CurrentTableState = TableState.ComputerPause;
                ComputerPauseNextState = TableState.Player1EndTurn + 12 * Which;
                ComputerPauseTimer = 3f;
                return;
            }
            // The move menu is updated and read only while it is open and not fading out. A fading
            // menu is handled by the else branch at the end.
            if (SelectMove.IsOpen && !SelectMove.FadingOut)
            {
                // Emotes are turned off while the human seat is choosing a move.
                AllowEmote = false;
                // While the pause menu is open, SelectMove is not updated, so the choice stays
                // frozen.
                if (!PauseMenu.IsOpen)
                {
                    SelectMove.Update(TimePassed);
                }
                // When the time window has closed or is fading, the menu is closed, so the check
                // below goes on to apply whatever SelectionOption holds at that moment.
                if (!TimeWindow.IsOpen || TimeWindow.FadingOut)
                {
                    SelectMove.Close();
                }
                // The move is applied on the first update in which the menu has closed or started
                // fading. The return after TimeWindow.Close keeps it from being applied a second
                // time.
                if (!SelectMove.IsOpen || SelectMove.FadingOut)
                {
                    CurrentPlayer = Which;
                    switch (SelectMove.SelectionOption)
                    {
                        case MoveOption.Stand:
                            {
                                PlayDealerVoice(GameSounds.Voice_F_PlayerStands, Which);
                                CurrentTableState = TableState.ComputerPause;
                                ComputerPauseNextState = TableState.Player1EndTurn + 12 * Which;
                                // A human stand waits 2 before the next state, against 3 for a
                                // computer seat.
                                ComputerPauseTimer = 2f;
                                if (PlayersInfo[Which].NumberOfSplitCards > 0)
                                {
                                    ComputerPauseNextState = TableState.Player1SplitBeginTurn + 12 * Which;
                                }
                                AvatarPlayers[Which].PlayCustomAvatarAnimation(2);
                                // Each human move is sent to all players only when
                                // MainGame.networkSession is not null. The seat index and 0 are
                                // the other two arguments.
                                if (MainGame.networkSession != null)
                                {
                                    SendMessageToAllPlayers(NetworkPacketTypes.Send_Stand, Which, 0);
                                }
                                break;
                            }
                        case MoveOption.DoubleDown:
                            {
                                // Same stake rule as the computer double down: money must be
                                // strictly greater than the bet, otherwise it becomes 10.
                                if (PlayersInfo[Which].Money > (ulong)PlayersInfo[Which].Bet)
                                {
                                    PlayersInfo[Which].Money -= (ulong)PlayersInfo[Which].Bet;
                                }
                                else
                                {
                                    PlayersInfo[Which].Money = 10uL;
                                }
                                PlayersInfo[Which].Bet *= 2;
                                UpdateTableChips();
                                // The single double-down card goes into the next free main-hand
                                // slot, and the count is raised after it.
                                PlayersInfo[Which].Cards[PlayersInfo[Which].NumberOfMainCards] = TheCardDeck.TakeCard();
                                PlayersInfo[Which].NumberOfMainCards++;
                                DealingACard = true;
                                DealingTo = Which;
                                DealTimer = 1f;
                                PlayDealerVoice(GameSounds.Voice_F_PlayerDoubles, Which);
                                CurrentTableState = TableState.Player1DoublesDown + 12 * Which;
                                if (MainGame.networkSession != null)
                                {
                                    SendMessageToAllPlayers(NetworkPacketTypes.Send_DoubleDown, Which, 0);
                                }
                                break;
                            }
                        case MoveOption.Hit:
                            {
                                PlayersInfo[Which].Cards[PlayersInfo[Which].NumberOfMainCards] = TheCardDeck.TakeCard();
                                PlayersInfo[Which].NumberOfMainCards++;
                                DealingACard = true;
                                DealingTo = Which;
                                DealTimer = 1f;
                                CurrentTableState = TableState.Player1Hits + 12 * Which;
                                AvatarPlayers[Which].PlayCustomAvatarAnimation(1);
                                if (MainGame.networkSession != null)
                                {
                                    SendMessageToAllPlayers(NetworkPacketTypes.Send_Hit, Which, 0);
                                }
                                break;
                            }
                        case MoveOption.Split:
                            {
                                // Same split sequence as the computer branch. The bet is copied to
                                // SplitBet, the second card is moved into SplitCards[0], the views
                                // are refreshed, and a new card is dealt into Cards[1].
                                PlayersInfo[Which].NumberOfMainCards = 1;
                                PlayersInfo[Which].NumberOfSplitCards = 1;
                                PlayersInfo[Which].SplitBet = PlayersInfo[Which].Bet;
                                if (PlayersInfo[Which].Money > (ulong)PlayersInfo[Which].SplitBet)
                                {
                                    PlayersInfo[Which].Money -= (ulong)PlayersInfo[Which].SplitBet;
                                }
                                else
                                {
                                    PlayersInfo[Which].Money = 10uL;
                                }
                                PlayersInfo[Which].SplitCards[0] = PlayersInfo[Which].Cards[1];
                                UpdatePlayerCards();
                                UpdateTableChips();
                                PlayersInfo[Which].Cards[PlayersInfo[Which].NumberOfMainCards] = TheCardDeck.TakeCard();
                                PlayersInfo[Which].NumberOfMainCards++;
                                DealingACard = true;
                                DealingTo = Which;
                                DealTimer = 1f;
                                CurrentTableState = TableState.Player1Hits + 12 * Which;
                                if (MainGame.networkSession != null)
                                {
                                    // The split is announced after all local state has changed,
                                    // using its own packet type.
                                    SendMessageToAllPlayers(NetworkPacketTypes.Send_Split, Which, 0);
                                }
                                break;
                            }
                    }
                    // Closing TimeWindow here ends the human seat's timer together with the menu.
                    TimeWindow.Close();
                    return;
                }
            }
            else if (SelectMove.IsOpen)
            {
                // A menu that is open but fading out keeps being updated, so its fade can finish.
                // No move is applied on this path.
                SelectMove.Update(TimePassed);
            }
        }

        /// <summary>
        /// Handles the split hand of seat Which. It follows the flow of ProcessPlayerTurn but works
        /// on SplitCards, NumberOfSplitCards and SplitBet. Neither switch here has a Split case.
        /// </summary>
        private void ProcessPlayerSplitTurn(int Which, float TimePassed)
        {
            if (PlayersInfo[Which].IsComputerPlayer)
            {
                if (PlayersInfo[Which].IsWaiting)
                {
                    CurrentTableState = TableState.ComputerPause;
                    ComputerPauseNextState = TableState.Player1EndTurn + 12 * Which;
                    ComputerPauseTimer = 3f;
                }
                // As in the main-hand method, the seat is made current before its move is applied.
                CurrentPlayer = Which;
                ComputerPauseTimer = 0f;
                // The switch has no Split case, so a Split result changes no hand state and only
                // reaches the TimeWindow close below.
                switch (GetComputersMove(Which))
                {
                    case MoveOption.Stand:
                        {
                            // Standing on the split hand always leads to the seat's end of turn,
                            // because no further hand remains.
                            CurrentTableState = TableState.ComputerPause;
                            ComputerPauseNextState = TableState.Player1EndTurn + 12 * Which;
                            ComputerPauseTimer = 3f;
                            PlayDealerVoice(GameSounds.Voice_F_PlayerStands, Which);
                            AvatarPlayers[Which].PlayCustomAvatarAnimation(2);
                            // Unlike the main-hand computer branch, split-hand moves by a computer
                            // seat are sent to all players when a network session exists.
                            if (MainGame.networkSession != null)
                            {
                                SendMessageToAllPlayers(NetworkPacketTypes.Send_SplitStand, Which, 0);
                            }
                            break;
                        }
                    case MoveOption.DoubleDown:
                        {
                            // The split hand's stake is checked and taken on its own. For example,
                            // SplitBet 50 and money 120 leave money 70 and SplitBet 100.
                            if (PlayersInfo[Which].Money > (ulong)PlayersInfo[Which].SplitBet)
                            {
                                PlayersInfo[Which].Money -= (ulong)PlayersInfo[Which].SplitBet;
                            }
                            else
                            {
                                PlayersInfo[Which].Money = 10uL;
                            }
                            PlayersInfo[Which].SplitBet *= 2;
                            UpdateTableChips();
                            // The card goes into the next free split slot. After a split,
                            // SplitCards[0] is filled, so the first card drawn here lands in
                            // SplitCards[1].
                            PlayersInfo[Which].SplitCards[PlayersInfo[Which].NumberOfSplitCards] = TheCardDeck.TakeCard();
                            PlayersInfo[Which].NumberOfSplitCards++;
                            DealingACard = true;
                            DealingTo = Which;
                            DealTimer = 1f;
                            // A split double down and a split hit move to the split hand's own
                            // states, not the main hand's.
                            CurrentTableState = TableState.Player1SplitDoublesDown + 12 * Which;
                            PlayDealerVoice(GameSounds.Voice_F_PlayerDoubles, Which);
                            if (MainGame.networkSession != null)
                            {
                                SendMessageToAllPlayers(NetworkPacketTypes.Send_SplitDoubleDown, Which, 0);
                            }
                            break;
                        }
                    case MoveOption.Hit:
                        {
                            // A split hit adds to SplitCards and NumberOfSplitCards only, so the
                            // main hand's cards stay as they were.
                            PlayersInfo[Which].SplitCards[PlayersInfo[Which].NumberOfSplitCards] = TheCardDeck.TakeCard();
                            PlayersInfo[Which].NumberOfSplitCards++;
                            DealingACard = true;
                            DealingTo = Which;
                            DealTimer = 1f;
                            CurrentTableState = TableState.Player1SplitHits + 12 * Which;
                            AvatarPlayers[Which].PlayCustomAvatarAnimation(1);
                            if (MainGame.networkSession != null)
                            {
                                SendMessageToAllPlayers(NetworkPacketTypes.Send_SplitHit, Which, 0);
                            }
                            break;
                        }
                }
                // TimeWindow is closed here as in the main-hand method, so the split decision ends
                // the seat's timer.
                TimeWindow.Close();
                return;
            }
            // A human seat with no split cards, or with its time window already closed, goes
            // through the pause to its end of turn without choosing a move.
            if (PlayersInfo[Which].NumberOfSplitCards == 0 || !TimeWindow.IsOpen)
            {
                CurrentTableState = TableState.ComputerPause;
                ComputerPauseNextState = TableState.Player1EndTurn + 12 * Which;
                ComputerPauseTimer = 3f;
                return;
            }
            // Same menu flow as the main hand: update unless paused, close on timeout, then apply
            // the selected option once the menu closes or fades.
            if (SelectMove.IsOpen && !SelectMove.FadingOut)
            {
                if (!PauseMenu.IsOpen)
                {
                    SelectMove.Update(TimePassed);
                }
                if (!TimeWindow.IsOpen || TimeWindow.FadingOut)
                {
                    SelectMove.Close();
                }
                if (!SelectMove.IsOpen || SelectMove.FadingOut)
                {
                    CurrentPlayer = Which;
                    // A Split selection has no case here, so it only closes TimeWindow and returns
                    // without changing the hand.
                    switch (SelectMove.SelectionOption)
                    {
                        case MoveOption.Stand:
                            {
                                PlayDealerVoice(GameSounds.Voice_F_PlayerStands, Which);
                                CurrentTableState = TableState.ComputerPause;
                                ComputerPauseNextState = TableState.Player1EndTurn + 12 * Which;
                                // A human stand on the split hand also waits 2 before the end of
                                // turn, with no further hand to visit.
                                ComputerPauseTimer = 2f;
                                AvatarPlayers[Which].PlayCustomAvatarAnimation(2);
                                if (MainGame.networkSession != null)
                                {
                                    SendMessageToAllPlayers(NetworkPacketTypes.Send_SplitStand, Which, 0);
                                }
                                break;
                            }
                        case MoveOption.DoubleDown:
                            {
                                if (PlayersInfo[Which].Money > (ulong)PlayersInfo[Which].SplitBet)
                                {
                                    PlayersInfo[Which].Money -= (ulong)PlayersInfo[Which].SplitBet;
                                }
                                else
                                {
                                    PlayersInfo[Which].Money = 10uL;
                                }
                                // Doubling on the split hand changes only SplitBet. The main
                                // hand's Bet stays as it was.
                                PlayersInfo[Which].SplitBet *= 2;
                                UpdateTableChips();
                                PlayersInfo[Which].SplitCards[PlayersInfo[Which].NumberOfSplitCards] = TheCardDeck.TakeCard();
                                PlayersInfo[Which].NumberOfSplitCards++;
                                DealingACard = true;
                                DealingTo = Which;
                                DealTimer = 1f;
                                PlayDealerVoice(GameSounds.Voice_F_PlayerDoubles, Which);
                                CurrentTableState = TableState.Player1SplitDoublesDown + 12 * Which;
                                if (MainGame.networkSession != null)
                                {
                                    SendMessageToAllPlayers(NetworkPacketTypes.Send_SplitDoubleDown, Which, 0);
                                }
                                break;
                            }
                        case MoveOption.Hit:
                            {
                                // The split hit draws into the split hand's next free slot and
                                // goes to the seat's split-hit state.
                                PlayersInfo[Which].SplitCards[PlayersInfo[Which].NumberOfSplitCards] = TheCardDeck.TakeCard();
                                PlayersInfo[Which].NumberOfSplitCards++;
                                DealingACard = true;
                                DealingTo = Which;
                                DealTimer = 1f;
                                CurrentTableState = TableState.Player1SplitHits + 12 * Which;
                                AvatarPlayers[Which].PlayCustomAvatarAnimation(1);
                                if (MainGame.networkSession != null)
                                {
                                    SendMessageToAllPlayers(NetworkPacketTypes.Send_SplitHit, Which, 0);
                                }
                                break;
                            }
                    }
                    // Closing TimeWindow after the move matches the main-hand method, so a later
                    // call does not apply a second choice.
                    TimeWindow.Close();
                    return;
                }
            }
            else if (SelectMove.IsOpen)
            {
                // A fading menu keeps updating until its fade finishes. No split move is applied
                // on this path.
                SelectMove.Update(TimePassed);
            }
        }
    }
}
