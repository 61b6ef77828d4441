/*
 * Runs one blackjack round as a state machine that is called once per update; this method never
 * reads TimePassed. Each block tests CurrentTableState and, for most states, also checks that
 * StepTimer has reached exactly 0. The block then does its work and sets the next state and a new
 * StepTimer delay. The blocks are separate ifs in a fixed order, so a later state set with
 * StepTimer 0 runs in the same call, and that is how skipped seats fall through at once; a move
 * back to an earlier block waits for the next call. A round runs through shuffling, betting, two
 * dealing passes, optional insurance and a dealer blackjack check, player turns (seen here only at
 * the EndTurn states), dealer play, payouts and then CheckShuffle. In a network session only the
 * host picks the shuffle seed and broadcasts it, while offline the deck shuffles itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
	public partial class GamePlay : Screen
	{
		// multiplayer host code here:

		private void ProcessHost(float TimePassed)
		{
			// NewRound starts a round from nothing: the camera goes to the dealer, the shuffle
			// sounds play, the deck gets a new order and all dealer and seat state is reset. The
			// table is left in Shuffling with a 3 second delay.
			if (CurrentTableState == TableState.NewRound)
			{
				CameraTimer = 0.0f;
				MoveCameraToLocation(CameraLocations.DealerDealing);
				
				PlayDealerVoice(GameSounds.Voice_F_Shuffling);
				GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ShuffleCards);
				// With a session, only the host draws a fresh seed from RandomNumbers, shuffles
				// with it and sends it to every player with card position 0; a non-host shuffles
				// nothing here. LastCardSeed is kept because CheckShuffle sends it again.
				if (MainGame.networkSession != null)
				{
					if (MainGame.networkSession.IsHost)
					{
						LastCardSeed = RandomNumbers.Next();
						TheCardDeck.MultiplayerShuffle(LastCardSeed);
						SendMessageToAllPlayers(NetworkPacketTypes.FromHost_CardDeck, LastCardSeed, 0);
					}		
				}
				else
				{
					TheCardDeck.Shuffle();
				}
				CurrentTableState = TableState.Shuffling;
				StepTimer = 3.0f;
				
				// Clears the dealer hand, setting all 7 slots and the count to 0, so the next
				// dealer TakeCard lands in slot 0.
				NumberOfDealerCards = 0;
				
				for (int Card = 0; Card < 7; Card++)
				{
					DealerCards[Card] = 0;
				}
				
				int i2, j;
				
				// Full reset of every seat up to GR_MaxPlayers: card counts, main, split and
				// insurance bets, and the won, charlie and doubled flags. All 5 slots of both the
				// main and split hands are zeroed. IsPlaying, IsStanding and Money are left alone.
				for (i2 = 0; i2 < GR_MaxPlayers; i2++)
				{
					PlayersInfo[i2].NumberOfMainCards = 0;
					PlayersInfo[i2].NumberOfSplitCards = 0;
					PlayersInfo[i2].Bet = 0;
					PlayersInfo[i2].SplitBet = 0;
					PlayersInfo[i2].PlayingSplit = false;
					PlayersInfo[i2].InsuranceBet = 0;
					PlayersInfo[i2].IsWaiting = false;
					PlayersInfo[i2].MainHandWon = false;
					PlayersInfo[i2].MainHandCharlie = false;
					PlayersInfo[i2].MainHandDoubled = false;
					PlayersInfo[i2].SplitHandDoubled = false;
					
					for (j = 0; j < 5; j++)
					{
						PlayersInfo[i2].Cards[j] = 0;
						PlayersInfo[i2].SplitCards[j] = 0;
					}
				}
				
				// Hides the dealer's face-down card and clears the deal in progress; the card and
				// chip views are then rebuilt from the cleared data.
				ShowDealerFlippedCard = false;
				DealingACard = false;
				DealingTo = 0;
				DealTimer = 1.0f;
				UpdatePlayerCards();
				UpdateTableChips();
				
			}
			
			// Shuffling only moves on when its delay runs out and goes to StartBetting. This
			// method has no StartBetting block; the next state it handles is TakingBets.
			if (CurrentTableState == TableState.Shuffling)
			{
				if (StepTimer == 0.0f)
				{
					CurrentTableState = TableState.StartBetting;
					
					PlayDealerVoice(GameSounds.Voice_F_PlaceBets);
					GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.MessageTextAppear);
					
					// set all computer players bets to 10 if they're playing
					
					for (int Seat = 0; Seat < GR_MaxPlayers; Seat++)
					{
						// Computer seats that are playing always bet 10. Money is unsigned, so the
						// bet is only subtracted when the balance is strictly above it; otherwise
						// the balance is set to 10. Example: 50 becomes 40, and 10 becomes 10.
						if (PlayersInfo[Seat].IsComputerPlayer == true && PlayersInfo[Seat].IsPlaying == true)
						{
							PlayersInfo[Seat].Bet = 10;
							if (PlayersInfo[Seat].Money > (ulong)PlayersInfo[Seat].Bet)
								PlayersInfo[Seat].Money -= (ulong)PlayersInfo[Seat].Bet;
							else
								PlayersInfo[Seat].Money = 10;
						}
					}
					
				}
			}
			
			if (CurrentTableState == TableState.TakingBets)
			{
				// Betting ends when its timer runs out or when HaveAllBets reports every bet is
				// in, whichever comes first.
				if (StepTimer == 0 || HaveAllBets() == true)
				{
					CurrentTableState = TableState.DealCards;
					StepTimer = 0.0f;
					
					GameSystem.CurrentSoundSystem.StopSound((int)GameSounds.MessageTextAppear);
					GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.FlipCard);
					
					TimeWindow.Close();
					// i is not declared in this method, so these loops use a member counter of the
					// class. Each of the 4 betting windows still open and not fading out belongs
					// to a player who did not bet in time, and that seat's Bet becomes -1 as a
					// marker. Every window is then closed.
					for (i = 0; i < 4; i++)
					{
						if (BettingWindows[i].IsOpen == true && BettingWindows[i].FadingOut == false)
						{
							PlayersInfo[BettingWindows[i].PlayerNumber].Bet = -1;
						}
						BettingWindows[i].Close();
					}
					
					//	See what windows the players with -1 bets need
					
					int Window = 0;
					
					// Seats marked -1 sit the hand out as standing, so the dealing and turn blocks
					// skip them. Local seats among them get a ReturnToGameWindow, numbered from 0
					// in seat order; other seats get none.
					for (i = 0; i < GR_MaxPlayers; i++)
					{
						if (PlayersInfo[i].Bet == -1)
						{
							PlayersInfo[i].IsStanding = true;
							if (PlayersInfo[i].IsLocalPlayer == true)
							{
								ReturnToGameWindows[Window].Open(PlayersInfo[i].Controller, i, Window);
								Window++;
							}
						}
					}
					
					CaptionWindow.Close();
					
					// Only cards are cleared here and bets are kept, because the bets just taken
					// must carry into the hand.
					NumberOfDealerCards = 0;
				
					for (int Card = 0; Card < 7; Card++)
					{
						DealerCards[Card] = 0;
					}
					
					int i2, j;
					
					for (i2 = 0; i2 < GR_MaxPlayers; i2++)
					{
						PlayersInfo[i2].NumberOfMainCards = 0;
						PlayersInfo[i2].NumberOfSplitCards = 0;
					
						for (j = 0; j < 5; j++)
						{
							PlayersInfo[i2].Cards[j] = 0;
							PlayersInfo[i2].SplitCards[j] = 0;
						}
					}
				
					ShowDealerFlippedCard = false;
					DealingACard = false;
					DealingTo = 0;
					DealTimer = 1.0f;
					UpdatePlayerCards();
					UpdateTableChips();
				}
			}
			
			// First dealing pass. DealCards deals to seat 0, and each DealPlayerNCard1 block then
			// deals to seat N, so a state names the 1-based seat just handled. A seat that is not
			// playing, is standing or is waiting gets no card and StepTimer 0, so the next block
			// runs in the same call.
			if (CurrentTableState == TableState.DealCards && StepTimer == 0.0f)
			{
				CurrentTableState = TableState.DealPlayer1Card1;
				if (PlayersInfo[0].IsPlaying == false || PlayersInfo[0].IsStanding == true || PlayersInfo[0].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					// The card goes into the next free main slot, NumberOfMainCards, which is 0 on
					// this pass after the reset.
					PlayersInfo[0].Cards[PlayersInfo[0].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[0].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = 0;
					DealTimer = 1.0f;
				}
			}
			
			if (CurrentTableState == TableState.DealPlayer1Card1 && StepTimer == 0.0f)
			{
				
				// Example: if seat 1 was skipped, DealPlayer1Card1 arrives with StepTimer 0 in the
				// same call and this block deals to seat 1 index's neighbour only after its own
				// delay, keeping seats strictly in order.
				int Player = 1;
				
				CurrentTableState = TableState.DealPlayer2Card1;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
			
			if (CurrentTableState == TableState.DealPlayer2Card1 && StepTimer == 0.0f)
			{
				int Player = 2;
				
				CurrentTableState = TableState.DealPlayer3Card1;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
			
			if (CurrentTableState == TableState.DealPlayer3Card1 && StepTimer == 0.0f)
			{
				int Player = 3;
				
				CurrentTableState = TableState.DealPlayer4Card1;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
			
			if (CurrentTableState == TableState.DealPlayer4Card1 && StepTimer == 0.0f)
			{
				int Player = 4;
				
				CurrentTableState = TableState.DealPlayer5Card1;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
			
			if (CurrentTableState == TableState.DealPlayer5Card1 && StepTimer == 0.0f)
			{
				int Player = 5;
				
				CurrentTableState = TableState.DealPlayer6Card1;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
			
			if (CurrentTableState == TableState.DealPlayer6Card1 && StepTimer == 0.0f)
			{
				int Player = 6;
				
				CurrentTableState = TableState.DealPlayer7Card1;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
			
			// The dealer's first card goes to slot 0. For the dealer, DealingTo uses
			// 100 instead of a seat index.
			if (CurrentTableState == TableState.DealPlayer7Card1 && StepTimer == 0.0f)
			{
				CurrentTableState = TableState.DealDealerCard1;
				StepTimer = DealCardDelayTime;
				DealerCards[NumberOfDealerCards] = TheCardDeck.TakeCard();
				NumberOfDealerCards++;
				DealingACard = true;
				DealingTo = 100;
				DealTimer = 1.0f;
			}
				
			// The second pass starts again at seat 0, so each seat gets its second card in the
			// same order as its first, with the dealer's first card dealt between the two passes.
			if (CurrentTableState == TableState.DealDealerCard1 && StepTimer == 0.0f)
			{
				CurrentTableState = TableState.DealPlayer1Card2;
				
				if (PlayersInfo[0].IsPlaying == false || PlayersInfo[0].IsStanding == true || PlayersInfo[0].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					// A seat dealt in the first pass has NumberOfMainCards 1 here, so its second
					// card lands in slot 1.
					PlayersInfo[0].Cards[PlayersInfo[0].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[0].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = 0;
					DealTimer = 1.0f;
				}
			}
			
			if (CurrentTableState == TableState.DealPlayer1Card2 && StepTimer == 0.0f)
			{
				
				int Player = 1;
				
				CurrentTableState = TableState.DealPlayer2Card2;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
			
			if (CurrentTableState == TableState.DealPlayer2Card2 && StepTimer == 0.0f)
			{
				int Player = 2;
				
				CurrentTableState = TableState.DealPlayer3Card2;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
			
			if (CurrentTableState == TableState.DealPlayer3Card2 && StepTimer == 0.0f)
			{
				int Player = 3;
				
				CurrentTableState = TableState.DealPlayer4Card2;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
			
			if (CurrentTableState == TableState.DealPlayer4Card2 && StepTimer == 0.0f)
			{
				int Player = 4;
				
				CurrentTableState = TableState.DealPlayer5Card2;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
			
			if (CurrentTableState == TableState.DealPlayer5Card2 && StepTimer == 0.0f)
			{
				int Player = 5;
				
				CurrentTableState = TableState.DealPlayer6Card2;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
						
			if (CurrentTableState == TableState.DealPlayer6Card2 && StepTimer == 0.0f)
			{
				int Player = 6;
				
				CurrentTableState = TableState.DealPlayer7Card2;
				if (PlayersInfo[Player].IsPlaying == false || PlayersInfo[Player].IsStanding == true || PlayersInfo[Player].IsWaiting == true)
				{
					StepTimer = 0.0f;
				}
				else
				{
					StepTimer = DealCardDelayTime;
					PlayersInfo[Player].Cards[PlayersInfo[Player].NumberOfMainCards] = TheCardDeck.TakeCard();
					PlayersInfo[Player].NumberOfMainCards++;
					DealingACard = true;
					DealingTo = Player;
					DealTimer = 1.0f;
				}
			}
						
			// After the last seat's second card, the views are refreshed and the dealer's second
			// card is dealt with a 0.5 second delay instead of DealCardDelayTime.
			if (CurrentTableState == TableState.DealPlayer7Card2 && StepTimer == 0.0f)
			{
				UpdatePlayerCards();
				CurrentTableState = TableState.DealDealerCard2;
				StepTimer = 0.5f;
				DealerCards[NumberOfDealerCards] = TheCardDeck.TakeCard();
				NumberOfDealerCards++;
				DealingACard = true;
				DealingTo = 100;
				DealTimer = 1.0f;
			}
						
			if (CurrentTableState == TableState.DealDealerCard2 && StepTimer == 0.0f)
			{
				// The check looks at DealerCards[1], the second dealer card, reduced modulo
				// 100, its rank. A result of 1 offers insurance. A result of 10 or more
				// goes to the dealer natural check. Anything else goes straight to player 1's
				// turn.
				if ((DealerCards[1] % 100) == 1)
				{
					// Insurance is open for 15 seconds, and TimeWindow shows the countdown.
					CurrentTableState = TableState.ProcessInsurance;
					
					CaptionWindow.Open("Buy Insurance?", 2.0f, false);
					StepTimer = 15.0f;
					TimeWindow.Open(StepTimer);
					
					PlayDealerVoice(GameSounds.Voice_F_Insurance);
					
					int Window = 0;
					
					// Every seat's InsuranceBet becomes -1, meaning undecided. Only local human
					// seats still in the hand get an insurance window and controller vibration,
					// numbered in seat order. Computer seats decline at once with 0, and any seat
					// still negative when insurance ends counts as 0.
					for (int Seat = 0; Seat < GR_MaxPlayers; Seat++)
					{
						PlayersInfo[Seat].InsuranceBet = -1;
						if (PlayersInfo[Seat].IsLocalPlayer == true && PlayersInfo[Seat].IsPlaying == true && PlayersInfo[Seat].IsComputerPlayer == false && PlayersInfo[Seat].IsStanding == false && PlayersInfo[Seat].IsWaiting == false)
						{
							GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[Seat].Controller);
							InsuranceWindows[Window].Open(PlayersInfo[Seat].Controller, Seat, Window);
							Window++;
						}
						
						if (PlayersInfo[Seat].IsComputerPlayer == true)
						{
							PlayersInfo[Seat].InsuranceBet = 0;
						}
					}
				}
				else
				{
					if ((DealerCards[1] % 100) == 10 || (DealerCards[1] % 100) >= 11)
					{
						// A 1 second pause comes before the blackjack check runs.
						CurrentTableState = TableState.CheckDealerBlackjack;
						StepTimer = 1.0f;
						CaptionWindow.Open("Checking for Dealer Blackjack", 2.0f, false);
					}
					else
					{
						CurrentTableState = TableState.Player1BeginTurn;
						StepTimer = 0.0f;
					}
				}
			}
			
			if (CurrentTableState == TableState.ProcessInsurance)
			{
				// Insurance closes on timeout or when HaveAllInsurance reports all answers are in.
				if (StepTimer == 0.0f || HaveAllInsurance() == true)
				{
					CurrentTableState = TableState.CheckDealerBlackjack;
					StepTimer = 1.0f;
					CaptionWindow.Open("Checking for Dealer Blackjack", 2.0f, false);
					
					TimeWindow.Close();
					for (i = 0; i < 4; i++)
					{
						InsuranceWindows[i].Close();
					}
					
					CaptionWindow.Close();
					// Unanswered insurance, still -1, becomes 0. Each seat's insurance is then
					// taken from Money under the same strictly-greater rule as the computer bets,
					// and a balance not above the bet is set to 10.
					for (int Seat = 0; Seat < GR_MaxPlayers; Seat++)
					{
						if (PlayersInfo[Seat].InsuranceBet < 0) PlayersInfo[Seat].InsuranceBet = 0;
						
						if (PlayersInfo[Seat].Money > (ulong)PlayersInfo[Seat].InsuranceBet)
							PlayersInfo[Seat].Money -= (ulong)PlayersInfo[Seat].InsuranceBet;
						else
							PlayersInfo[Seat].Money = 10;
					}
					
				}
			}
			
			if (CurrentTableState == TableState.CheckDealerBlackjack && StepTimer == 0.0f)
			{
				// Both dealer cards are dealt by now, so GetDealersCardTotal sees the full
				// two-card hand. On 21 the hole card is shown and play jumps to Dealer_FlipCard,
				// skipping every player turn; since 21 is not below 17, Dealer_Process draws
				// nothing and moves to payouts. Otherwise the players start after a 2 second
				// pause.
				if (GetDealersCardTotal() == 21)
				{
					CurrentTableState = TableState.Dealer_FlipCard;
					
					StepTimer = 1.0f;
					
					ShowDealerFlippedCard = true;
					UpdatePlayerCards();
					GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.FlipCard);
					
					//For Insurance - If Dealer has21 insurance pays x2, for anything else it's lost
					
					for (int Seat = 0; Seat < GR_MaxPlayers; Seat++)
					{
						if (PlayersInfo[Seat].InsuranceBet > 0)
						{
							PlayersInfo[Seat].Money += (ulong)PlayersInfo[Seat].InsuranceBet;
							PlayersInfo[Seat].Money += (ulong)PlayersInfo[Seat].Bet;
						}
					}
					
					PlayDealerVoice(GameSounds.Voice_F_DealerBlackjack);
				}
				else
				{
					PlayDealerVoice(GameSounds.Voice_F_DealerNoBlackjack);
					CurrentTableState = TableState.Player1BeginTurn;
					StepTimer = 2.0f;
				}
			}
			
			
			// This method does not run the BeginTurn states and picks up again at each EndTurn.
			// Player1EndTurn tests seat index 1, the second seat: if that seat can act its turn
			// begins, otherwise the state jumps to Player2EndTurn. That block runs in the same
			// call, because EndTurn blocks ignore StepTimer, so a row of empty seats passes in one
			// call.
			if (CurrentTableState == TableState.Player1EndTurn)
			{
				TimeWindow.Close();
				
				if (PlayersInfo[1].IsPlaying == true && PlayersInfo[1].IsStanding == false && PlayersInfo[1].IsWaiting == false)
				{
					CurrentTableState = TableState.Player2BeginTurn;
					StepTimer = 0.0f;
				}
				else
				{
					CurrentTableState = TableState.Player2EndTurn;
					StepTimer = 0.0f;
				}
			}
			
			if (CurrentTableState == TableState.Player2EndTurn)
			{
				TimeWindow.Close();
				
				if (PlayersInfo[2].IsPlaying == true && PlayersInfo[2].IsStanding == false && PlayersInfo[2].IsWaiting == false)
				{
					CurrentTableState = TableState.Player3BeginTurn;
					StepTimer = 0.0f;
				}
				else
				{
					CurrentTableState = TableState.Player3EndTurn;
					StepTimer = 0.0f;
				}
			}
			
			if (CurrentTableState == TableState.Player3EndTurn)
			{
				TimeWindow.Close();
				
				if (PlayersInfo[3].IsPlaying == true && PlayersInfo[3].IsStanding == false && PlayersInfo[3].IsWaiting == false)
				{
					CurrentTableState = TableState.Player4BeginTurn;
					StepTimer = 0.0f;
				}
				else
				{
					CurrentTableState = TableState.Player4EndTurn;
					StepTimer = 0.0f;
				}
			}
			
			if (CurrentTableState == TableState.Player4EndTurn)
			{
				TimeWindow.Close();
				
				if (PlayersInfo[4].IsPlaying == true && PlayersInfo[4].IsStanding == false && PlayersInfo[4].IsWaiting == false)
				{
					CurrentTableState = TableState.Player5BeginTurn;
					StepTimer = 0.0f;
				}
				else
				{
					CurrentTableState = TableState.Player5EndTurn;
					StepTimer = 0.0f;
				}
			}
			
			if (CurrentTableState == TableState.Player5EndTurn)
			{
				TimeWindow.Close();
				
				if (PlayersInfo[5].IsPlaying == true && PlayersInfo[5].IsStanding == false && PlayersInfo[5].IsWaiting == false)
				{
					CurrentTableState = TableState.Player6BeginTurn;
					StepTimer = 0.0f;
				}
				else
				{
					CurrentTableState = TableState.Player6EndTurn;
					StepTimer = 0.0f;
				}
			}
			
			if (CurrentTableState == TableState.Player6EndTurn)
			{
				TimeWindow.Close();
				
				if (PlayersInfo[6].IsPlaying == true && PlayersInfo[6].IsStanding == false && PlayersInfo[6].IsWaiting == false)
				{
					CurrentTableState = TableState.Player7BeginTurn;
					StepTimer = 0.0f;
				}
				else
				{
					CurrentTableState = TableState.Player7EndTurn;
					StepTimer = 0.0f;
				}
			}
			
			// After the last seat, the PIP window closes, the camera moves to the dealer, and the
			// dealer acts after 1 second.
			if (CurrentTableState == TableState.Player7EndTurn)
			{
				ClosePIPWindow();
				MoveCameraToLocation(CameraLocations.DealerPlaying);
				CurrentTableState = TableState.DealersTurn;
				StepTimer = 1.0f;
			}
						
			// Reveals the hole card and shows the dealer's total in large text for 3 seconds.
			if (CurrentTableState == TableState.DealersTurn && StepTimer == 0.0f)
			{
				CurrentTableState = TableState.Dealer_FlipCard;
				
				StepTimer = 1.0f;
				ShowDealerFlippedCard = true;
				UpdatePlayerCards();
				GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.FlipCard);
				
				CaptionMessage = " Dealer has: " + GetDealersCardTotal().ToString();
				CaptionLargeFont = true;
				CaptionTime = 3.0f;
				CaptionWindow.Open(CaptionMessage, CaptionTime, CaptionLargeFont);
			}
			
			// Leaves 1 second between the reveal and the first dealer decision.
			if (CurrentTableState == TableState.Dealer_FlipCard && StepTimer == 0.0f)
			{
				CurrentTableState = TableState.Dealer_Process;
				StepTimer = 1.0f;				
			}
						
			if (CurrentTableState == TableState.Dealer_Process && StepTimer == 0.0f)
			{
				// The dealer draws while GetDealersCardTotal is under 17 and stands on 17 or more,
				// however that method counts aces. Each draw re-enters Dealer_Process with a 3
				// second wait, so one card is dealt per pass. Example: on 13 the dealer draws a 3
				// to reach 16, waits 3 seconds and draws again; on reaching 19 the dealer stands.
				if (GetDealersCardTotal() < 17)
				{
					DealerCards[NumberOfDealerCards] = TheCardDeck.TakeCard();
					NumberOfDealerCards++;
					DealingACard = true;
					DealingTo = 100;
					DealTimer = 1.0f;
					
					// The total is read after the card is added, so the caption shows the new
					// total.
					CaptionMessage = " Dealer has: " + GetDealersCardTotal().ToString();
					CaptionLargeFont = true;
					CaptionTime = 3.0f;
					CaptionWindow.Open(CaptionMessage, CaptionTime, CaptionLargeFont);
					
					CurrentTableState = TableState.Dealer_Process;
					StepTimer = 3.0f;
				}
				else
				{
					// When the dealer stands, a PIP window opens with -1 and PIPTypes.None, the
					// dealer text is updated, and payouts start after 1 second.
					OpenPIPWindow(-1, PIPTypes.None);
					CurrentTableState = TableState.PayoutPlayer1;
					StepTimer = 1.0f;
					
					UpdateDealerPIPText();
				}
			}
			
			// Payouts go seat by seat, main hand then split hand, and PayoutPlayerN pays seat
			// index N-1 with the camera on that seat. These blocks set no StepTimer themselves.
			// Any pause between seats comes from what ProcessPlayerPayout and
			// ProcessPlayerSplitPayout leave in StepTimer, and while it stays 0 the following
			// blocks run in the same call.
			if (CurrentTableState == TableState.PayoutPlayer1 && StepTimer == 0.0f)
			{
				MoveCameraToLocation(CameraLocations.Player1WinLose);
				ProcessPlayerPayout(0);
				CurrentTableState = TableState.PayoutPlayer1Split;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer1Split && StepTimer == 0.0f)
			{
				ProcessPlayerSplitPayout(0);
				CurrentTableState = TableState.PayoutPlayer2;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer2 && StepTimer == 0.0f)
			{
				MoveCameraToLocation(CameraLocations.Player2WinLose);
				ProcessPlayerPayout(1);
				CurrentTableState = TableState.PayoutPlayer2Split;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer2Split && StepTimer == 0.0f)
			{
				ProcessPlayerSplitPayout(1);
				CurrentTableState = TableState.PayoutPlayer3;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer3 && StepTimer == 0.0f)
			{
				MoveCameraToLocation(CameraLocations.Player3WinLose);
				ProcessPlayerPayout(2);
				CurrentTableState = TableState.PayoutPlayer3Split;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer3Split && StepTimer == 0.0f)
			{
				ProcessPlayerSplitPayout(2);
				CurrentTableState = TableState.PayoutPlayer4;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer4 && StepTimer == 0.0f)
			{
				MoveCameraToLocation(CameraLocations.Player4WinLose);
				ProcessPlayerPayout(3);
				CurrentTableState = TableState.PayoutPlayer4Split;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer4Split && StepTimer == 0.0f)
			{
				ProcessPlayerSplitPayout(3);
				CurrentTableState = TableState.PayoutPlayer5;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer5 && StepTimer == 0.0f)
			{
				MoveCameraToLocation(CameraLocations.Player5WinLose);
				ProcessPlayerPayout(4);
				CurrentTableState = TableState.PayoutPlayer5Split;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer5Split && StepTimer == 0.0f)
			{
				ProcessPlayerSplitPayout(4);
				CurrentTableState = TableState.PayoutPlayer6;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer6 && StepTimer == 0.0f)
			{
				MoveCameraToLocation(CameraLocations.Player6WinLose);
				ProcessPlayerPayout(5);
				CurrentTableState = TableState.PayoutPlayer6Split;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer6Split && StepTimer == 0.0f)
			{
				ProcessPlayerSplitPayout(5);
				CurrentTableState = TableState.PayoutPlayer7;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer7 && StepTimer == 0.0f)
			{
				MoveCameraToLocation(CameraLocations.Player7WinLose);
				ProcessPlayerPayout(6);
				CurrentTableState = TableState.PayoutPlayer7Split;
			}
			
			if (CurrentTableState == TableState.PayoutPlayer7Split && StepTimer == 0.0f)
			{
				ProcessPlayerSplitPayout(6);
				CurrentTableState = TableState.CheckShuffle;
				ClosePIPWindow();
				// The table waits in CheckShuffle for 2 seconds offline or on the host, and for 6
				// seconds otherwise.
				if (MainGame.networkSession == null || MainGame.networkSession.IsHost == true) 
				{
					StepTimer = 2.0f;
				}
				else
				{
					StepTimer = 6.0f;
				}
				
				MoveCameraToLocation(CameraLocations.DealerDealing);
			}
			
			if (CurrentTableState == TableState.CheckShuffle && StepTimer == 0.0f)
			{
				// send the finished message to all players on the host
				if (MainGame.networkSession != null )
				{
					// The host sends the current seed together with TheCardDeck.CurrentCard, the
					// deck position reached this round, and then tells every player to start the
					// next hand.
					if (MainGame.networkSession.IsHost == true)
					{
						SendMessageToAllPlayers(NetworkPacketTypes.FromHost_CardDeck, LastCardSeed, TheCardDeck.CurrentCard);
						SendMessageToAllPlayers(NetworkPacketTypes.FromHost_StartNextHand, 0, 0);
					}		
				}
				
				
				
				// Same full reset of dealer and seats as in NewRound, so the next round starts
				// from empty hands and zero bets.
				ClosePIPWindow();
				
				CameraTimer = 0.0f;
				NumberOfDealerCards = 0;
				int i2, j;
				for (int Card = 0; Card < 7; Card++)
				{
					DealerCards[Card] = 0;
				}
				
				for (i2 = 0; i2 < GR_MaxPlayers; i2++)
				{
					PlayersInfo[i2].NumberOfMainCards = 0;
					PlayersInfo[i2].NumberOfSplitCards = 0;
					PlayersInfo[i2].Bet = 0;
					PlayersInfo[i2].SplitBet = 0;
					PlayersInfo[i2].PlayingSplit = false;
					PlayersInfo[i2].InsuranceBet = 0;
					PlayersInfo[i2].IsWaiting = false;
					PlayersInfo[i2].MainHandWon = false;
					PlayersInfo[i2].MainHandCharlie = false;
					PlayersInfo[i2].MainHandDoubled = false;
					PlayersInfo[i2].SplitHandDoubled = false;
					
					for (j = 0; j < 5; j++)
					{
						PlayersInfo[i2].Cards[j] = 0;
						PlayersInfo[i2].SplitCards[j] = 0;
					}
				}
				
				ShowDealerFlippedCard = false;
				DealingACard = false;
				DealingTo = 0;
				DealTimer = 1.0f;
				UpdatePlayerCards();
				UpdateTableChips();
				
				// Saves on every sixth pass: the counter climbs from 1 to 6, and at 6 it exceeds
				// 5, so all player data is saved and the counter goes back to 0.
				SaveCounter++;
				
				if (SaveCounter > 5)
				{
					SaveCounter = 0;
					SaveAllPlayerData();
				}
				
				// With fewer than 81 cards left, the deck is reshuffled as in NewRound, by host
				// seed and broadcast or by a local shuffle, followed by a 3 second wait. Otherwise
				// the state becomes Shuffling with StepTimer 0, so betting opens with no shuffle
				// delay. The Shuffling block sits above this one, so it runs on the next call, and
				// NewRound is not entered again.
				if (TheCardDeck.GetCardsLeftInDeck() < 81)
				{
					CurrentTableState = TableState.Shuffling;
					
					PlayDealerVoice(GameSounds.Voice_F_Shuffling);
					GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.ShuffleCards);
					if (MainGame.networkSession != null)
					{
						if (MainGame.networkSession.IsHost == true)
						{
							LastCardSeed = RandomNumbers.Next();
							TheCardDeck.MultiplayerShuffle(LastCardSeed);
							SendMessageToAllPlayers(NetworkPacketTypes.FromHost_CardDeck, LastCardSeed, 0);
						}		
					}
					else
					{
						TheCardDeck.Shuffle();
					}
					StepTimer = 3.0f;
				}
				else
				{
					CurrentTableState = TableState.Shuffling;
					StepTimer = 0.0f;
				}
			}
		}
	}
}
