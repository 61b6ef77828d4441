/*
 * Advances one frame of the blackjack table's state machine, driven by CurrentTableState. It
 * starts the betting round, begins each of the seven seats' main and split turns, hands active
 * turns to ProcessPlayerTurn or ProcessPlayerSplitTurn, and sends busts into a timed pause. Each
 * seat has its own copy of each block, differing only in the PlayersInfo index, the camera
 * location and the states it moves between. The blocks are plain if statements run in order, so a
 * state written by an earlier block is picked up by a later one in the same call. StepTimer,
 * TimeWindow, ComputerPauseTimer and ComputerPauseNextState are shared by every block.
 */
using System;
using System.IO.Compression;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using TalviTro;
using Avatar_Blackjack_Deluxe;

namespace Avatar_Blackjack_Deluxe
{
    public partial class GamePlay : Screen
    {
        /// <summary>
        /// Called with the seconds elapsed since the last frame. It first counts down the shared
        /// step timer and refreshes the name plate and the countdown window, then runs whichever
        /// state blocks match CurrentTableState. The early returns in the skip paths end the call,
        /// so no later block in this call sees the new EndTurn state.
        /// </summary>
        private void ProcessGame(float TimePassed)
        {
            // StepTimer holds the seconds left for the current step. It is clamped at zero so that
            // exact comparisons such as StepTimer == 0 below can succeed. For example, 0.01 left
            // with a 0.016 frame gives -0.006, which is reset to 0.0.
            StepTimer -= TimePassed;
            if (StepTimer <= 0.0f)
            {
                StepTimer = 0.0f;
            }

            // Runs on every call whatever the state, before any state change below.
            UpdateNamePlate();

            // The countdown window only advances while it is open. The betting start and each turn
            // start open it with the same 15 seconds that they write to StepTimer.
            if (TimeWindow.IsOpen == true)
            {
                TimeWindow.Update(TimePassed);
            }



            #region start betting

            // StartBetting lasts a single call because the state is switched to TakingBets at
            // once. That way this block runs once per round and the betting windows are opened
            // only once.
            if (CurrentTableState == TableState.StartBetting)
            {
                CurrentTableState = TableState.TakingBets;

                // The betting period gets 15 seconds, shared by StepTimer and the visible
                // countdown.
                StepTimer = 15.0f;

                TimeWindow.Open(StepTimer);

                // Index of the next free betting window. It only advances for seats that get a
                // window, so windows are packed from 0 regardless of seat number. With local human
                // players in seats 0 and 3, seat 0 gets window 0 and seat 3 gets window 1.
                int bettingwindow = 0;
                for (int p = 0; p < GR_MaxPlayers; p++)
                {
                    // A seat gets its own betting window only if it is local, playing, human, and
                    // neither standing nor waiting. Its controller is the one passed to the window
                    // and vibrated.
                    if ((PlayersInfo[p].IsLocalPlayer == true) && (PlayersInfo[p].IsPlaying == true) && (PlayersInfo[p].IsComputerPlayer == false) && (PlayersInfo[p].IsStanding == false) && (PlayersInfo[p].IsWaiting == false))
                    {
                        GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[p].Controller);

                        // The window receives the controller, the seat index and its own window
                        // index. The bet is cleared so the new bet starts from zero.
                        BettingWindows[bettingwindow].Open(PlayersInfo[p].Controller, p, bettingwindow);
                        PlayersInfo[p].Bet = 0;
                        bettingwindow++;
                    }
                    else if ((PlayersInfo[p].IsPlaying == true) && (PlayersInfo[p].IsComputerPlayer == false) && (PlayersInfo[p].IsStanding == false) && (PlayersInfo[p].IsWaiting == false))
                    {
                        // Eligible human players who are not local get no window here, but their
                        // bet is still cleared. Computer players fall through both branches and
                        // keep their Bet value.
                        PlayersInfo[p].Bet = 0;
                    }
                }                
            }
            #endregion start betting

            #region player1 turn

            // Seat 1's turn begins only once StepTimer has reached exactly zero, which the clamp
            // above makes reachable. The BeginTurn blocks of the other seats start on the first
            // call that sees their state.
            if ((CurrentTableState == TableState.Player1BeginTurn) && (StepTimer == 0)) 
            {
                // A waiting or standing seat has no hand to play, so its turn goes straight to
                // EndTurn. Returning here stops the remaining blocks from running in this call.
                if ((PlayersInfo[0].IsWaiting == true) || (PlayersInfo[0].IsStanding == true))
                {
                    CurrentTableState = TableState.Player1EndTurn;
                    return;
                    
                }

                // Each turn gets a fresh 15-second allowance, shown in the countdown window.
                StepTimer = 15.0f;

                TimeWindow.Open(StepTimer);

                MoveCameraToLocation(CameraLocations.Player1Playing);

                // For seat 1 the picture-in-picture window is reset with -1 and None whatever the
                // player type. The other seats do this only for local players.
                OpenPIPWindow(-1, PIPTypes.None);

                // A natural 21 is paid at once. The total must be 21 from exactly two main cards
                // with no split cards, so a three-card 21 or a 21 after a split goes through the
                // normal turn instead.
                if ((GetPlayerMainCardTotal(0) == 21) && (PlayersInfo[0].NumberOfSplitCards == 0) && (PlayersInfo[0].NumberOfMainCards == 2))
                {
                    // The payout is three times the bet plus the hand's bonus, computed in ulong.
                    // A bet of 100 with a bonus of 500 pays 300 + 500 = 800.
                    ulong AmountWon = ((ulong)PlayersInfo[0].Bet * 3) + (ulong)GetPlayerMainCardBonus(0);

                    // Bonus values of exactly 500 and 1000 each unlock a separate award. Any other
                    // bonus, including zero, unlocks neither.
                    if (GetPlayerMainCardBonus(0) == 500)
                    {
                        UpdateAward(0,(int)AwardTypes.Award_BeatTheMachine_BaccaratBonus, 1);
                    }
                    if (GetPlayerMainCardBonus(0) == 1000)
                    {
                        UpdateAward(0, (int)AwardTypes.Award_BeatTheMachine_BaccaratBonusPlus, 1);
                    }

                    // Money receives the full payout before Bet is cleared. UpdateTableChips runs
                    // after the clear, so it sees a zero stake for this seat.
                    PlayersInfo[0].Money += (UInt64)AmountWon;

                    UpdateAward(0,(int)AwardTypes.Award_Player_Defeated_Dealer_21, 1);
                    // The dealer voice line receives the payout narrowed to int as its amount.
                    PlayDealerVoice(GameSounds.Voice_F_PlayerBlackjack, 0, (int)AmountWon);

                    // Only computer seats play the celebrate animation here.
                    if (PlayersInfo[0].IsComputerPlayer == true)
                    {
                        AvatarPlayers[0].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                    }
                    PlayersInfo[0].Bet = 0;
                    UpdateTableChips();
                    // The turn ends through a 3-second ComputerPause whose next state is
                    // Player2BeginTurn, so Player1EndTurn is not entered on this path.
                    ComputerPauseNextState = TableState.Player2BeginTurn;
                    CurrentTableState = TableState.ComputerPause;
                    ComputerPauseTimer = 3.0f;
                }
                else
                {
                    // Only a local player gets the move selector and a controller vibration.
                    // Remote and computer seats enter ProcessTurn without them.
                    if (PlayersInfo[0].IsLocalPlayer == true)
                    {
                        SelectMove.Open(0);
                        GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[0].Controller);
                    }

                    // The ProcessTurn blocks come later in this method, so ProcessPlayerTurn(0)
                    // already runs in this same call.
                    CurrentTableState = TableState.Player1ProcessTurn;
                }
               
            }

            #endregion player1 turns

            #region Player2 turn

            // Unlike seat 1, seat 2 begins as soon as its state is set, without waiting for
            // StepTimer to reach zero.
            if (CurrentTableState == TableState.Player2BeginTurn)
            {


                // Same skip rule as seat 1: a waiting or standing seat goes to its EndTurn, and
                // the call returns.
                if ((PlayersInfo[1].IsWaiting == true) || (PlayersInfo[1].IsStanding == true))
                {
                    CurrentTableState = TableState.Player2EndTurn;
                    return;

                }

                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);

                MoveCameraToLocation(CameraLocations.Player2Playing);


                // Same natural-21 test as seat 1: a total of 21 from two main cards and no split
                // cards.
                if ((GetPlayerMainCardTotal(1) == 21) && (PlayersInfo[1].NumberOfSplitCards == 0) && (PlayersInfo[1].NumberOfMainCards == 2))
                {
                    // With a bet of 50 and no bonus, AmountWon is 150.
                    ulong AmountWon = ((ulong)PlayersInfo[1].Bet * 3) + (ulong)GetPlayerMainCardBonus(1);

                    if (GetPlayerMainCardBonus(1) == 500)
                    {
                        UpdateAward(1,(int)AwardTypes.Award_BeatTheMachine_BaccaratBonus, 1);
                    }
                    if (GetPlayerMainCardBonus(1) == 1000)
                    {
                        UpdateAward(1, (int)AwardTypes.Award_BeatTheMachine_BaccaratBonusPlus, 1);
                    }

                    if (PlayersInfo[1].IsComputerPlayer == true)
                    {
                        AvatarPlayers[1].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                    }
                    // In this copy Bet is cleared and the chips are updated before Money is
                    // credited. AmountWon is already computed, so the order does not change the
                    // payout.
                    PlayersInfo[1].Bet = 0;
                    UpdateTableChips();
                    PlayersInfo[1].Money += (UInt64)AmountWon;

                    UpdateAward(1, (int)AwardTypes.Award_Player_Defeated_Dealer_21, 1);
                    PlayDealerVoice(GameSounds.Voice_F_PlayerBlackjack,1, (int)AmountWon);
                    // A natural for seat 2 passes the pause on to seat 3.
                    ComputerPauseNextState = TableState.Player3BeginTurn;
                    CurrentTableState = TableState.ComputerPause;
                    ComputerPauseTimer = 3.0f;
                }
                else
                {
                    if (PlayersInfo[1].IsLocalPlayer == true)
                    {
                        SelectMove.Open(1);
                        // Seats 2 to 7 reset the picture-in-picture window only for local players,
                        // after the move selector is opened.
                        OpenPIPWindow(-1, PIPTypes.None);
                        GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[1].Controller);
                    }

                    CurrentTableState = TableState.Player2ProcessTurn;
                }
               
            }

            #endregion Player2 turns

            #region Player3 Turn

            // Seat 3 follows the same steps as seat 2, using index 2 and the Player3 states and
            // camera.
            if (CurrentTableState == TableState.Player3BeginTurn)
            {

                if ((PlayersInfo[2].IsWaiting == true) || (PlayersInfo[2].IsStanding == true))
                {
                    CurrentTableState = TableState.Player3EndTurn;
                    return;

                }

                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);

                MoveCameraToLocation(CameraLocations.Player3Playing);

                if ((GetPlayerMainCardTotal(2) == 21) && (PlayersInfo[2].NumberOfSplitCards == 0) && (PlayersInfo[2].NumberOfMainCards == 2))
                {
                    ulong AmountWon = ((ulong)PlayersInfo[2].Bet * 3) + (ulong)GetPlayerMainCardBonus(2);

                    if (GetPlayerMainCardBonus(2) == 500)
                    {
                        UpdateAward(2,(int)AwardTypes.Award_BeatTheMachine_BaccaratBonus, 1);
                    }
                    if (GetPlayerMainCardBonus(2) == 1000)
                    {
                        UpdateAward(2, (int)AwardTypes.Award_BeatTheMachine_BaccaratBonusPlus, 1);
                    }

                    if (PlayersInfo[2].IsComputerPlayer == true)
                    {
                        AvatarPlayers[2].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                    }
                    PlayersInfo[2].Money += (UInt64)AmountWon;

                    UpdateAward(2, (int)AwardTypes.Award_Player_Defeated_Dealer_21, 1);
                    PlayersInfo[2].Bet = 0;
                    UpdateTableChips();
                    PlayDealerVoice(GameSounds.Voice_F_PlayerBlackjack,2, (int)AmountWon);
                    // After the pause, control moves to seat 4.
                    ComputerPauseNextState = TableState.Player4BeginTurn;
                    CurrentTableState = TableState.ComputerPause;
                    ComputerPauseTimer = 3.0f;
                }
                else
                {
                    if (PlayersInfo[2].IsLocalPlayer == true)
                    {
                        SelectMove.Open(2);
                        OpenPIPWindow(-1, PIPTypes.None);
                        GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[2].Controller);
                    }

                    CurrentTableState = TableState.Player3ProcessTurn;
                }
                
            }

            #endregion Player3 Turns

            #region Player4 Turn
            // Seat 4 mirrors the earlier seats using index 3, and a natural hands over to seat 5.
            if (CurrentTableState == TableState.Player4BeginTurn)
            {


                if ((PlayersInfo[3].IsWaiting == true) || (PlayersInfo[3].IsStanding == true))
                {
                    CurrentTableState = TableState.Player4EndTurn;
                    return;

                }

                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);

                MoveCameraToLocation(CameraLocations.Player4Playing);

                if ((GetPlayerMainCardTotal(3) == 21) && (PlayersInfo[3].NumberOfSplitCards == 0) && (PlayersInfo[3].NumberOfMainCards == 2))
                {
                    ulong AmountWon = ((ulong)PlayersInfo[3].Bet * 3) + (ulong)GetPlayerMainCardBonus(3);

                    if (GetPlayerMainCardBonus(3) == 500)
                    {
                        UpdateAward(3, (int)AwardTypes.Award_BeatTheMachine_BaccaratBonus, 1);
                    }
                    if (GetPlayerMainCardBonus(3) == 1000)
                    {
                        UpdateAward(3, (int)AwardTypes.Award_BeatTheMachine_BaccaratBonusPlus, 1);
                    }

                    if (PlayersInfo[3].IsComputerPlayer == true)
                    {
                        AvatarPlayers[3].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                    }
                    PlayersInfo[3].Money += (UInt64)AmountWon;

                    UpdateAward(3, (int)AwardTypes.Award_Player_Defeated_Dealer_21, 1);
                    PlayersInfo[3].Bet = 0;
                    UpdateTableChips();
                    PlayDealerVoice(GameSounds.Voice_F_PlayerBlackjack,3, (int)AmountWon);
                    ComputerPauseNextState = TableState.Player5BeginTurn;
                    CurrentTableState = TableState.ComputerPause;
                    ComputerPauseTimer = 3.0f;
                }
                else
                {
                    if (PlayersInfo[3].IsLocalPlayer == true)
                    {
                        
                        SelectMove.Open(3);
                        OpenPIPWindow(-1, PIPTypes.None);
                        GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[3].Controller);
                    }

                    CurrentTableState = TableState.Player4ProcessTurn;
                }
                
            }

            #endregion Player4 turns

            #region Player5 turn

            // Seat 5 uses index 4, and a natural hands over to seat 6.
            if (CurrentTableState == TableState.Player5BeginTurn)
            {


                if ((PlayersInfo[4].IsWaiting == true) || (PlayersInfo[4].IsStanding == true))
                {
                    CurrentTableState = TableState.Player5EndTurn;
                    return;

                }

                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);

                MoveCameraToLocation(CameraLocations.Player5Playing);

                if ((GetPlayerMainCardTotal(4) == 21) && (PlayersInfo[4].NumberOfSplitCards == 0) && (PlayersInfo[4].NumberOfMainCards == 2))
                {
                    ulong AmountWon = ((ulong)PlayersInfo[4].Bet * 3) + (ulong)GetPlayerMainCardBonus(4);

                    if (GetPlayerMainCardBonus(4) == 500)
                    {
                        UpdateAward(4, (int)AwardTypes.Award_BeatTheMachine_BaccaratBonus, 1);
                    }
                    if (GetPlayerMainCardBonus(4) == 1000)
                    {
                        UpdateAward(4, (int)AwardTypes.Award_BeatTheMachine_BaccaratBonusPlus, 1);
                    }

                    if (PlayersInfo[4].IsComputerPlayer == true)
                    {
                        AvatarPlayers[4].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                    }
                    PlayersInfo[4].Money += (UInt64)AmountWon;

                    UpdateAward(4, (int)AwardTypes.Award_Player_Defeated_Dealer_21, 1);
                    PlayersInfo[4].Bet = 0;
                    UpdateTableChips();
                    PlayDealerVoice(GameSounds.Voice_F_PlayerBlackjack,4, (int)AmountWon);
                    // After the pause, control moves to seat 6.
                    ComputerPauseNextState = TableState.Player6BeginTurn;
                    CurrentTableState = TableState.ComputerPause;
                    ComputerPauseTimer = 3.0f;
                }
                else
                {
                    if (PlayersInfo[4].IsLocalPlayer == true)
                    {
                        SelectMove.Open(4);
                        OpenPIPWindow(-1, PIPTypes.None);
                        GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[4].Controller);
                    }

                    CurrentTableState = TableState.Player5ProcessTurn;
                }
                
            }

            #endregion Player5 Turn

            #region Player6 turn

            // Seat 6 uses index 5, and a natural hands over to seat 7.
            if (CurrentTableState == TableState.Player6BeginTurn)
            {


                if ((PlayersInfo[5].IsWaiting == true) || (PlayersInfo[5].IsStanding == true))
                {
                    CurrentTableState = TableState.Player6EndTurn;
                    return;

                }

                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);

                MoveCameraToLocation(CameraLocations.Player6Playing);

                if ((GetPlayerMainCardTotal(5) == 21) && (PlayersInfo[5].NumberOfSplitCards == 0) && (PlayersInfo[5].NumberOfMainCards == 2))
                {
                    ulong AmountWon = ((ulong)PlayersInfo[5].Bet * 3) + (ulong)GetPlayerMainCardBonus(5);

                    if (GetPlayerMainCardBonus(5) == 500)
                    {
                        UpdateAward(5, (int)AwardTypes.Award_BeatTheMachine_BaccaratBonus, 1);
                    }
                    if (GetPlayerMainCardBonus(5) == 1000)
                    {
                        UpdateAward(5, (int)AwardTypes.Award_BeatTheMachine_BaccaratBonusPlus, 1);
                    }

                    if (PlayersInfo[5].IsComputerPlayer == true)
                    {
                        AvatarPlayers[5].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                    }
                    PlayersInfo[5].Money += (UInt64)AmountWon;
                    PlayersInfo[5].Bet = 0;

                    UpdateAward(5, (int)AwardTypes.Award_Player_Defeated_Dealer_21, 1);
                    UpdateTableChips();
                    PlayDealerVoice(GameSounds.Voice_F_PlayerBlackjack,5, (int)AmountWon);
                    ComputerPauseNextState = TableState.Player7BeginTurn;
                    CurrentTableState = TableState.ComputerPause;
                    ComputerPauseTimer = 3.0f;
                }
                else
                {
                    if (PlayersInfo[5].IsLocalPlayer == true)
                    {
                        SelectMove.Open(5);
                        OpenPIPWindow(-1, PIPTypes.None);
                        GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[5].Controller);
                    }

                    CurrentTableState = TableState.Player6ProcessTurn;
                }
               
            }

            #endregion Player6 Turn

            #region Player7 turn

            // Seat 7 is the last seat handled here. Its natural ends in its own EndTurn state
            // rather than in another seat's BeginTurn.
            if (CurrentTableState == TableState.Player7BeginTurn)
            {


                if ((PlayersInfo[6].IsWaiting == true) || (PlayersInfo[6].IsStanding == true))
                {
                    CurrentTableState = TableState.Player7EndTurn;
                    return;

                }

                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);

                MoveCameraToLocation(CameraLocations.Player7Playing);

                if ((GetPlayerMainCardTotal(6) == 21) && (PlayersInfo[6].NumberOfSplitCards == 0) && (PlayersInfo[6].NumberOfMainCards == 2))
                {
                    ulong AmountWon = ((ulong)PlayersInfo[6].Bet * 3) + (ulong)GetPlayerMainCardBonus(6);

                    if (GetPlayerMainCardBonus(6) == 500)
                    {
                        UpdateAward(6, (int)AwardTypes.Award_BeatTheMachine_BaccaratBonus, 1);
                    }
                    if (GetPlayerMainCardBonus(6) == 1000)
                    {
                        UpdateAward(6, (int)AwardTypes.Award_BeatTheMachine_BaccaratBonusPlus, 1);
                    }

                    if (PlayersInfo[6].IsComputerPlayer == true)
                    {
                        AvatarPlayers[6].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);                       
                    }
                    PlayersInfo[6].Money += (UInt64)AmountWon;
                    PlayersInfo[6].Bet = 0;

                    UpdateAward(6, (int)AwardTypes.Award_Player_Defeated_Dealer_21, 1);
                    UpdateTableChips();
                    PlayDealerVoice(GameSounds.Voice_F_PlayerBlackjack,6, (int)AmountWon);
                    // No next seat follows seat 7, so the pause resumes in Player7EndTurn.
                    ComputerPauseNextState = TableState.Player7EndTurn;
                    CurrentTableState = TableState.ComputerPause;
                    ComputerPauseTimer = 3.0f;
                }
                else
                {
                    if (PlayersInfo[6].IsLocalPlayer == true)
                    {
                        SelectMove.Open(6);
                        OpenPIPWindow(-1, PIPTypes.None);
                        GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[6].Controller);
                    }

                    CurrentTableState = TableState.Player7ProcessTurn;
                }
            }
            #endregion Player7 turn

            #region Player1 split turn

            // Starts the split hand of seat 1. Unlike the main turn, there is no skip check,
            // camera move, natural-21 payout or wait on StepTimer.
            if (CurrentTableState == TableState.Player1SplitBeginTurn)
            {
                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);
                // PlayingSplit marks that play has moved to the split hand. The ProcessTurn block
                // then calls ProcessPlayerSplitTurn, and a bust in that hand ends the turn instead
                // of starting another split.
                PlayersInfo[0].PlayingSplit = true;
                if (PlayersInfo[0].IsLocalPlayer == true)
                {
                    SelectMove.Open(0);
                    OpenPIPWindow(-1, PIPTypes.None);
                    GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[0].Controller);
                }
                // Split play shares the ProcessTurn state with the main hand, and only
                // PlayingSplit tells the two apart. Because the ProcessTurn blocks come later, the
                // split hand's first step runs in this same call.
                CurrentTableState = TableState.Player1ProcessTurn;
            }
            #endregion Player1 split turn

            #region Player2 Split turn

            // Seats 2 to 7 repeat the split start with their own index and states.
            if (CurrentTableState == TableState.Player2SplitBeginTurn)
            {
                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);
                PlayersInfo[1].PlayingSplit = true;
                if (PlayersInfo[1].IsLocalPlayer == true)
                {
                    SelectMove.Open(1);
                    OpenPIPWindow(-1, PIPTypes.None);
                    GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[1].Controller);
                }
                CurrentTableState = TableState.Player2ProcessTurn;
            }
            #endregion Player2 split turn

            #region Player3 Split turn

            if (CurrentTableState == TableState.Player3SplitBeginTurn)
            {
                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);
                PlayersInfo[2].PlayingSplit = true;
                if (PlayersInfo[2].IsLocalPlayer == true)
                {
                    SelectMove.Open(2);
                    OpenPIPWindow(-1, PIPTypes.None);
                    GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[2].Controller);
                }
                CurrentTableState = TableState.Player3ProcessTurn;
            }
            #endregion Player3 split turn

            #region Player4 Split turn

            if (CurrentTableState == TableState.Player4SplitBeginTurn)
            {
                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);
                PlayersInfo[3].PlayingSplit = true;
                if (PlayersInfo[3].IsLocalPlayer == true)
                {
                    SelectMove.Open(3);
                    OpenPIPWindow(-1, PIPTypes.None);
                    GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[3].Controller);
                }
                CurrentTableState = TableState.Player4ProcessTurn;
            }
            #endregion Player4 split turn

            #region Player5 Split turn

            if (CurrentTableState == TableState.Player5SplitBeginTurn)
            {
                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);
                PlayersInfo[4].PlayingSplit = true;
                if (PlayersInfo[4].IsLocalPlayer == true)
                {
                    SelectMove.Open(4);
                    OpenPIPWindow(-1, PIPTypes.None);
                    GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[4].Controller);
                }
                CurrentTableState = TableState.Player5ProcessTurn;
            }
            #endregion Player5 split turn

            #region Player6 Split turn

            if (CurrentTableState == TableState.Player6SplitBeginTurn)
            {
                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);
                PlayersInfo[5].PlayingSplit = true;
                if (PlayersInfo[5].IsLocalPlayer == true)
                {
                    SelectMove.Open(5);
                    OpenPIPWindow(-1, PIPTypes.None);
                    GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[5].Controller);
                }
                CurrentTableState = TableState.Player6ProcessTurn;
            }
            #endregion Player6 split turn

            #region Player7 Split turn

            if (CurrentTableState == TableState.Player7SplitBeginTurn)
            {
                StepTimer = 15.0f;
                TimeWindow.Open(StepTimer);
                PlayersInfo[6].PlayingSplit = true;
                if (PlayersInfo[6].IsLocalPlayer == true)
                {
                    SelectMove.Open(6);
                    OpenPIPWindow(-1, PIPTypes.None);
                    GameSystem.CurrentInputSystem.StartAutoVibrate(PlayersInfo[6].Controller);
                }
                CurrentTableState = TableState.Player7ProcessTurn;
            }
            #endregion Player7 split turn

            #region process player turn

            // Each ProcessTurn block hands the frame's work for the active seat to a helper, along
            // with the elapsed time. A Busts state set by that helper is handled by the bust
            // blocks further down in this same call.
            if (CurrentTableState == TableState.Player1ProcessTurn)
            {
                // PlayingSplit selects the hand: false for the main cards, true once a split turn
                // has begun.
                if (PlayersInfo[0].PlayingSplit == false)
                {
                    ProcessPlayerTurn(0,(float)TimePassed);
                }
                else
                {
                    ProcessPlayerSplitTurn(0, (float)TimePassed);
                }
            }

            // Seats 2 to 7 choose their helper the same way, using their own index.
            if (CurrentTableState == TableState.Player2ProcessTurn)
            {
                if (PlayersInfo[1].PlayingSplit == false)
                {
                    ProcessPlayerTurn(1, (float)TimePassed);
                }
                else
                {
                    ProcessPlayerSplitTurn(1, (float)TimePassed);
                }
            }

            if (CurrentTableState == TableState.Player3ProcessTurn)
            {
                if (PlayersInfo[2].PlayingSplit == false)
                {
                    ProcessPlayerTurn(2, (float)TimePassed);
                }
                else
                {
                    ProcessPlayerSplitTurn(2, (float)TimePassed);
                }
            }

            if (CurrentTableState == TableState.Player4ProcessTurn)
            {
                if (PlayersInfo[3].PlayingSplit == false)
                {
                    ProcessPlayerTurn(3, (float)TimePassed);
                }
                else
                {
                    ProcessPlayerSplitTurn(3, (float)TimePassed);
                }
            }

            if (CurrentTableState == TableState.Player5ProcessTurn)
            {
                if (PlayersInfo[4].PlayingSplit == false)
                {
                    ProcessPlayerTurn(4, (float)TimePassed);
                }
                else
                {
                    ProcessPlayerSplitTurn(4, (float)TimePassed);
                }
            }

            if (CurrentTableState == TableState.Player6ProcessTurn)
            {
                if (PlayersInfo[5].PlayingSplit == false)
                {
                    ProcessPlayerTurn(5, (float)TimePassed);
                }
                else
                {
                    ProcessPlayerSplitTurn(5, (float)TimePassed);
                }
            }

            if (CurrentTableState == TableState.Player7ProcessTurn)
            {
                if (PlayersInfo[6].PlayingSplit == false)
                {
                    ProcessPlayerTurn(6, (float)TimePassed);
                }
                else
                {
                    ProcessPlayerSplitTurn(6, (float)TimePassed);
                }
            }

            #endregion process player turn

            #region player busts

            // A bust in either the main or the split hand of seat 1 is handled here. The dealer
            // announces it, ComputerPlayLoseAnimation(0) is called, and the table enters a
            // 3-second ComputerPause.
            if ((CurrentTableState == TableState.Player1Busts) || (CurrentTableState == TableState.Player1SplitBusts))
            {
                
                // EndTurn is the default state after the pause. It is set before the split check
                // so that the check can override it.
                ComputerPauseNextState = TableState.Player1EndTurn;
                CurrentTableState = TableState.ComputerPause;
                ComputerPauseTimer = 3.0f;
                PlayDealerVoice(GameSounds.Voice_F_Bust, 0);
                ComputerPlayLoseAnimation(0);

                // If the main hand busted and split cards exist, the pause leads into the split
                // turn instead. Once PlayingSplit is true, a second bust keeps EndTurn, so a split
                // hand is started at most once from here.
                if ((PlayersInfo[0].PlayingSplit == false) && (PlayersInfo[0].NumberOfSplitCards > 0))
                {
                    ComputerPauseNextState = TableState.Player1SplitBeginTurn;
                }

                

            }

            // Seats 2 to 7 handle busts the same way, with their own index and states.
            if ((CurrentTableState == TableState.Player2Busts) || (CurrentTableState == TableState.Player2SplitBusts))
            {
                ComputerPauseNextState = TableState.Player2EndTurn;
                CurrentTableState = TableState.ComputerPause;
                ComputerPauseTimer = 3.0f;
                PlayDealerVoice(GameSounds.Voice_F_Bust, 1);
                ComputerPlayLoseAnimation(1);
                if ((PlayersInfo[1].PlayingSplit == false) && (PlayersInfo[1].NumberOfSplitCards > 0))
                {
                    ComputerPauseNextState = TableState.Player2SplitBeginTurn;
                }
            }

            if ((CurrentTableState == TableState.Player3Busts) || (CurrentTableState == TableState.Player3SplitBusts))
            {
                ComputerPauseNextState = TableState.Player3EndTurn;
                CurrentTableState = TableState.ComputerPause;
                ComputerPauseTimer = 3.0f;
                PlayDealerVoice(GameSounds.Voice_F_Bust, 2);
                ComputerPlayLoseAnimation(2);
                if ((PlayersInfo[2].PlayingSplit == false) && (PlayersInfo[2].NumberOfSplitCards > 0))
                {
                    ComputerPauseNextState = TableState.Player3SplitBeginTurn;
                }
            }

            if ((CurrentTableState == TableState.Player4Busts) || (CurrentTableState == TableState.Player4SplitBusts))
            {
                ComputerPauseNextState = TableState.Player4EndTurn;
                CurrentTableState = TableState.ComputerPause;
                ComputerPauseTimer = 3.0f;
                PlayDealerVoice(GameSounds.Voice_F_Bust, 3);
                ComputerPlayLoseAnimation(3);
                if ((PlayersInfo[3].PlayingSplit == false) && (PlayersInfo[3].NumberOfSplitCards > 0))
                {
                    ComputerPauseNextState = TableState.Player4SplitBeginTurn;
                }
            }

            if ((CurrentTableState == TableState.Player5Busts) || (CurrentTableState == TableState.Player5SplitBusts))
            {
                ComputerPauseNextState = TableState.Player5EndTurn;
                CurrentTableState = TableState.ComputerPause;
                ComputerPauseTimer = 3.0f;
                // For seat 5 the lose animation is called before the voice line, while the other
                // seats play the voice first.
                ComputerPlayLoseAnimation(4);
                PlayDealerVoice(GameSounds.Voice_F_Bust, 4);
                if ((PlayersInfo[4].PlayingSplit == false) && (PlayersInfo[4].NumberOfSplitCards > 0))
                {
                    ComputerPauseNextState = TableState.Player5SplitBeginTurn;
                }
            }

            if ((CurrentTableState == TableState.Player6Busts) || (CurrentTableState == TableState.Player6SplitBusts))
            {
                ComputerPauseNextState = TableState.Player6EndTurn;
                CurrentTableState = TableState.ComputerPause;
                ComputerPauseTimer = 3.0f;
                PlayDealerVoice(GameSounds.Voice_F_Bust, 5);
                ComputerPlayLoseAnimation(5);
                if ((PlayersInfo[5].PlayingSplit == false) && (PlayersInfo[5].NumberOfSplitCards > 0))
                {
                    ComputerPauseNextState = TableState.Player6SplitBeginTurn;
                }
            }

            if ((CurrentTableState == TableState.Player7Busts) || (CurrentTableState == TableState.Player7SplitBusts))
            {
                ComputerPauseNextState = TableState.Player7EndTurn;
                CurrentTableState = TableState.ComputerPause;
                ComputerPauseTimer = 3.0f;
                PlayDealerVoice(GameSounds.Voice_F_Bust, 6);
                ComputerPlayLoseAnimation(6);
                if ((PlayersInfo[6].PlayingSplit == false) && (PlayersInfo[6].NumberOfSplitCards > 0))
                {
                    // As for the other seats, a busted main hand with split cards leads into the
                    // split turn once the pause ends.
                    ComputerPauseNextState = TableState.Player7SplitBeginTurn;
                }
            }

            #endregion player busts
        }
    }
}
