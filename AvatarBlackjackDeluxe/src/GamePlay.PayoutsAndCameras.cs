/*
 * Settles each player's main and split hands against the dealer, moving winnings into Money,
 * zeroing the bet, unlocking achievements and playing voices, captions and computer-avatar
 * reactions. Both payout methods share StepTimer, which they set to 3 when they show a 3-second
 * caption or settle a hand and to 0 when there is nothing to show. HaveAllBets and
 * HaveAllInsurance gate the round on every active player having acted. Three camera routines share
 * CameraPosition, CameraLookatPosition, viewMatrix and projectionMatrix, easing them with
 * MathHelper.SmoothStep, and the title-screen update drives one of them in a looping sweep. Small
 * helpers check the network session and map 1-based numbers to PlayerIndex.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    // Main Game Class

    public partial class GamePlay : Screen
    {
        /// <summary>
        /// Plays a random upset reaction, but only for computer-controlled players; human players'
        /// avatars are left alone.
        /// </summary>
        private void ComputerPlayLoseAnimation(int WhichPlayer)
        {
            if (PlayersInfo[WhichPlayer].IsComputerPlayer)
            {
                // Each else-if draws a new random number, so the thresholds 25, 33 and 50 are not
                // cumulative shares: angry comes out 25% of the time, confused 75% × 33% = 24.75%,
                // cry 75% × 67% × 50% ≈ 25.1%, and shocked or surprised takes the remaining ≈
                // 25.1%.
                if (RandomNumbers.Next(100) < 25)
                {
                    // Each reaction checks IsAvatarMale twice, once for the female preset and once
                    // for the male preset, so one preset matching the avatar plays.
                    if (AvatarPlayers[WhichPlayer].IsAvatarMale() == false)
                    {
                        AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleAngry);
                    }

                    if (AvatarPlayers[WhichPlayer].IsAvatarMale())
                    {
                        AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleAngry);
                    }
                }
                else if (RandomNumbers.Next(100) < (25 + 8))
                {
                    if (AvatarPlayers[WhichPlayer].IsAvatarMale() == false)
                    {
                        AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleConfused);
                    }

                    if (AvatarPlayers[WhichPlayer].IsAvatarMale())
                    {
                        AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleConfused);
                    }
                }
                else if (RandomNumbers.Next(100) < (25 + 8 + 17))
                {
                    if (AvatarPlayers[WhichPlayer].IsAvatarMale() == false)
                    {
                        AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleCry);
                    }

                    if (AvatarPlayers[WhichPlayer].IsAvatarMale())
                    {
                        AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleCry);
                    }
                }
                else
                {
                    if (AvatarPlayers[WhichPlayer].IsAvatarMale() == false)
                    {
                        AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleShocked);
                    }

                    if (AvatarPlayers[WhichPlayer].IsAvatarMale())
                    {
                        AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleSurprised);
                    }
                }
            }
        }

        /// <summary>
        /// Settles the main hand once the dealer has finished, in three stages: dealer two-card 21,
        /// the player's own two-card 21, then tie, win or loss by comparing totals.
        /// </summary>
        private void ProcessPlayerPayout(int WhichPlayer) 
        {
            int CardTotal = GetPlayerMainCardTotal(WhichPlayer);

            // Players who are not in the round, are standing or are waiting have no main hand to
            // settle; StepTimer 0 lets the sequence move straight on.
            if (PlayersInfo[WhichPlayer].IsPlaying == false || PlayersInfo[WhichPlayer].IsStanding == true || PlayersInfo[WhichPlayer].IsWaiting == true)
            {
                StepTimer = 0;
                return;
            }

            // Does the dealer have blackjack?

            if (GetDealersCardTotal() == 21 && NumberOfDealerCards == 2)
            {
                // Yes

                if (CardTotal == 21)
                {
                    // Player Tie
                    
                    PlayersInfo[WhichPlayer].Money = PlayersInfo[WhichPlayer].Money + (ulong)PlayersInfo[WhichPlayer].Bet;

                    PlayersInfo[WhichPlayer].Bet = 0;

                    UpdateTableChips();

                    // The caption time of 3 seconds matches the StepTimer of 3 set below.
                    CaptionMessage = PlayersInfo[WhichPlayer].Name + ": Push";
                    CaptionLargeFont = true;
                    CaptionTime = 3f;
                    CaptionWindow.Open(CaptionMessage, CaptionTime, CaptionLargeFont);

                    PlayersInfo[WhichPlayer].Bet = 0;

                    UpdateTableChips();

                    StepTimer = 3f;

                    TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Push);
                }
                else
                {
                    // Player looses

                    ComputerPlayLoseAnimation(WhichPlayer);

                    // Against a dealer two-card 21, any non-21 main hand loses its bet with
                    // nothing returned. A player 21 of any card count pushes here, not only a
                    // two-card one.
                    PlayersInfo[WhichPlayer].Bet = 0;

                    UpdateTableChips();

                    StepTimer = 3f;
                }
                // Returning here keeps a dealer two-card 21 out of the checks below. Past this
                // point a player's two-card 21 with no split cards only clears StepTimer, leaving
                // Bet and Money untouched in this method.
                return;
            }

            // Does player have blackjack?
            
            if (CardTotal == 21 && PlayersInfo[WhichPlayer].NumberOfMainCards == 2 && PlayersInfo[WhichPlayer].NumberOfSplitCards == 0)
            {
                // Yes

                StepTimer = 0f;
            }
            else
            {
                // No

                // Is it a Tie?

                if (GetDealersCardTotal() == CardTotal && CardTotal < 22)
                {
                    // Player Tie
                    
                    PlayersInfo[WhichPlayer].Money = PlayersInfo[WhichPlayer].Money + (ulong)PlayersInfo[WhichPlayer].Bet;

                    // A push needs equal totals of 21 or less, so a player and dealer who both
                    // bust do not push; the player's bust then falls through to the loss branch.
                    PlayersInfo[WhichPlayer].Bet = 0;

                    UpdateTableChips();

                    CaptionMessage = PlayersInfo[WhichPlayer].Name + ": Push";
                    CaptionLargeFont = true;
                    CaptionTime = 3f;
                    CaptionWindow.Open(CaptionMessage, CaptionTime, CaptionLargeFont);

                    PlayersInfo[WhichPlayer].Bet = 0;

                    UpdateTableChips();

                    StepTimer = 3f;

                    TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Push);

                    return;
                }

                // Did player win?

                if (CardTotal < 22 && PlayersInfo[WhichPlayer].NumberOfMainCards < 5)
                {
                    // Yes

                    if (CardTotal == 21 && PlayersInfo[WhichPlayer].NumberOfMainCards > 2)
                    {
                        // Blackjack
                        
                        ulong BonusWin = (ulong)PlayersInfo[WhichPlayer].Bet * 2 + (ulong)GetPlayerMainCardBonus(WhichPlayer);

                        // Unlock Achievements

                        if (GetPlayerMainCardBonus(WhichPlayer) == 500)
                        {
                            // Bonuses of exactly 500 and exactly 1000 unlock different
                            // achievements; any other bonus value, including 0, unlocks neither.
                            UpdateAward(WhichPlayer, (int)Achievements.GoldenHand, 1);
                        }

                        if (GetPlayerMainCardBonus(WhichPlayer) == 1000)
                        {
                            UpdateAward(WhichPlayer, (int)Achievements.CoconutsAward, 1);
                        }
                        
                        if (PlayersInfo[WhichPlayer].MainHandDoubled == true)
                        {
                            UpdateAward(WhichPlayer, (int)Achievements.DoubleAtTheBar, 1);
                        }                       

                        // ProcessPlayerSplitPayout reads MainHandWon to grant AceRacer, so the
                        // main hand must be settled before the split hand for that award to count.
                        PlayersInfo[WhichPlayer].MainHandWon = true;

                        // A 21 of three or four cards wins outright without comparing to the
                        // dealer, because a dealer 21 already ended as a tie above. With Bet 50
                        // and a bonus of 500, BonusWin = 50 × 2 + 500 = 600.
                        PlayersInfo[WhichPlayer].Money = PlayersInfo[WhichPlayer].Money + BonusWin;

                        PlayDealerVoice(GameSounds.Voice_F_PlayerWins, WhichPlayer, (int)BonusWin);                        

                        // Unlock Achievement

                        UpdateAward(WhichPlayer, (int)Achievements.BeatTheDealer, 1);

                        if (PlayersInfo[WhichPlayer].IsComputerPlayer)
                        {
                            // Payouts over 500 make a computer player celebrate; 500 or less gives
                            // a clap. Bet 100 with no bonus pays 200, so it claps.
                            if (BonusWin > 500) // Big Win
                            {
                                AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                            }
                            else
                            {
                                AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.Clap);
                            }
                        }
                    }
                    else
                    {
                        // Equal totals were taken by the tie check, so this loses only when the
                        // dealer's total is strictly higher and not bust; a dealer bust always
                        // lands in the win branch.
                        if (CardTotal < GetDealersCardTotal() && GetDealersCardTotal() <= 21)
                        {
                            PlayDealerVoice(GameSounds.Voice_F_PlayerLoses, WhichPlayer);

                            // Lose Animation
                               
                            ComputerPlayLoseAnimation(WhichPlayer);
                        }
                        else
                        {
                            // The payout is double the main bet plus the hand's card bonus. For
                            // example, Bet 25 and bonus 1000 gives 1050, unlocks CoconutsAward and
                            // exceeds the 500 big-win mark.
                            ulong Win = (ulong)PlayersInfo[WhichPlayer].Bet * 2 + (ulong)GetPlayerMainCardBonus(WhichPlayer);

                            // Unlock Achievements

                            if (GetPlayerMainCardBonus(WhichPlayer) == 500)
                            {
                                UpdateAward(WhichPlayer, (int)Achievements.GoldenHand, 1);
                            }

                            if (GetPlayerMainCardBonus(WhichPlayer) == 1000)
                            {
                                UpdateAward(WhichPlayer, (int)Achievements.CoconutsAward, 1);
                            }

                            if (PlayersInfo[WhichPlayer].MainHandDoubled == true)
                            {
                                UpdateAward(WhichPlayer, (int)Achievements.DoubleAtTheBar, 1);
                            }

                            PlayersInfo[WhichPlayer].MainHandWon = true;

                            PlayDealerVoice(GameSounds.Voice_F_PlayerWins, WhichPlayer, (int)Win);

                            PlayersInfo[WhichPlayer].Money = PlayersInfo[WhichPlayer].Money + Win;

                            // Unlock Achievement

                            UpdateAward(WhichPlayer, (int)Achievements.BeatTheDealer, 1);

                            if (PlayersInfo[WhichPlayer].IsComputerPlayer)
                            {
                                if (Win > 500) // Big Win
                                {
                                    AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                                }
                                else
                                {
                                    AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.Clap);
                                }
                            }

                        }
                    }
                                        
                    // Runs after both the win and the loss inside this branch, so a lost hand also
                    // clears its bet and gets the 3-second pause.
                    PlayersInfo[WhichPlayer].Bet = 0;

                    UpdateTableChips();

                    StepTimer = 3f;
                }
                else
                {
                    // No

                    PlayersInfo[WhichPlayer].Bet = 0;

                    // Reached when the hand is bust or holds five or more cards; the bet is taken
                    // with no caption or voice, so StepTimer stays 0.
                    UpdateTableChips();

                    StepTimer = 0f;
                }                                
            }
        }

        /// <summary>
        /// Settles the split hand like the main hand, using SplitBet, the split card total and the
        /// split bonus. There is no dealer-blackjack or natural check. A loss plays only the dealer
        /// voice, not the avatar reaction.
        /// </summary>
        private void ProcessPlayerSplitPayout(int WhichPlayer)
        {
            int CardTotal = GetPlayerSplitCardTotal(WhichPlayer);

            // Also skips players who never split, because NumberOfSplitCards of 0 means there is
            // no second hand to pay.
            if (PlayersInfo[WhichPlayer].IsPlaying == false || PlayersInfo[WhichPlayer].IsStanding == true || PlayersInfo[WhichPlayer].NumberOfSplitCards == 0 || PlayersInfo[WhichPlayer].IsWaiting)
            {
                StepTimer = 0;
                return;
            }

            // Is it a Tie?

            if (GetDealersCardTotal() == CardTotal && CardTotal < 22)
            {
                // Player Tie
                
                PlayersInfo[WhichPlayer].Money = PlayersInfo[WhichPlayer].Money + (ulong)PlayersInfo[WhichPlayer].SplitBet;

                // A pushed split hand returns only SplitBet; the main hand's Bet is settled
                // separately.
                PlayersInfo[WhichPlayer].SplitBet = 0;

                UpdateTableChips();

                CaptionMessage = PlayersInfo[WhichPlayer].Name + ": Push";
                CaptionLargeFont = true;
                CaptionTime = 3f;
                CaptionWindow.Open(CaptionMessage, CaptionTime, CaptionLargeFont);

                PlayersInfo[WhichPlayer].SplitBet = 0;

                UpdateTableChips();

                StepTimer = 3f;
                
                TalviTro.GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.Push);

                return;
            }

            // Did player win?

            if (CardTotal < 22 && PlayersInfo[WhichPlayer].NumberOfSplitCards < 5)
            {
                // yes

                if (CardTotal == 21 && PlayersInfo[WhichPlayer].NumberOfSplitCards > 2)
                {
                    // Blackjack
                    
                    ulong BonusWin = (ulong)PlayersInfo[WhichPlayer].SplitBet * 2 + (ulong)GetPlayerSplitCardBonus(WhichPlayer);

                    // Unlock Achievements

                    if (GetPlayerSplitCardBonus(WhichPlayer) == 500)
                    {
                        UpdateAward(WhichPlayer, (int)Achievements.GoldenHand, 1);
                    }

                    if (GetPlayerSplitCardBonus(WhichPlayer) == 1000)
                    {
                        UpdateAward(WhichPlayer, (int)Achievements.CoconutsAward, 1);
                    }

                    // AceRacer needs the main hand to have been marked won earlier in the same
                    // settlement, plus a win on this split hand.
                    if (PlayersInfo[WhichPlayer].MainHandWon == true)
                    {
                        UpdateAward(WhichPlayer, (int)Achievements.AceRacer, 1);
                    }

                    // Only a doubled split hand earns DoubleAtTheBar here; a doubled main hand is
                    // rewarded in ProcessPlayerPayout.
                    if (PlayersInfo[WhichPlayer].SplitHandDoubled == true)
                    {
                        UpdateAward(WhichPlayer, (int)Achievements.DoubleAtTheBar, 1);
                    }
                    
                    PlayersInfo[WhichPlayer].Money = PlayersInfo[WhichPlayer].Money + BonusWin;

                    UpdateAward(WhichPlayer, (int)Achievements.BeatTheDealer, 1);

                    PlayDealerVoice(GameSounds.Voice_F_PlayerWins, WhichPlayer, (int)BonusWin);

                    if (PlayersInfo[WhichPlayer].IsComputerPlayer)
                    {
                        if (BonusWin > 500) // Big Win
                        {
                            AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                        }
                        else
                        {
                            AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.Clap);
                        }
                    }
                }
                else
                {
                    // As with the main hand, a higher dealer total of 21 or less is the only way
                    // to lose once the split hand is under 22 with fewer than five cards.
                    if (CardTotal < GetDealersCardTotal() && GetDealersCardTotal() <= 21)
                    {
                        PlayDealerVoice(GameSounds.Voice_F_PlayerLoses, WhichPlayer);
                    }
                    else
                    {
                        // Example: SplitBet 40 with no bonus pays 80, which is under 500, so a
                        // computer player claps.
                        ulong Win = (ulong)PlayersInfo[WhichPlayer].SplitBet * 2 + (ulong)GetPlayerSplitCardBonus(WhichPlayer);

                        PlayDealerVoice(GameSounds.Voice_F_PlayerWins, WhichPlayer, (int)Win);

                        // Unlock Achievements

                        if (GetPlayerSplitCardBonus(WhichPlayer) == 500)
                        {
                            UpdateAward(WhichPlayer, (int)Achievements.GoldenHand, 1);
                        }

                        if (GetPlayerSplitCardBonus(WhichPlayer) == 1000)
                        {
                            UpdateAward(WhichPlayer, (int)Achievements.CoconutsAward, 1);
                        }

                        if (PlayersInfo[WhichPlayer].MainHandWon == true)
                        {
                            UpdateAward(WhichPlayer, (int)Achievements.AceRacer, 1);
                        }

                        if (PlayersInfo[WhichPlayer].SplitHandDoubled == true)
                        {
                            UpdateAward(WhichPlayer, (int)Achievements.DoubleAtTheBar, 1);
                        }
                        
                        PlayersInfo[WhichPlayer].Money = PlayersInfo[WhichPlayer].Money + Win;
                        
                        // Unlock Achievement
                        
                        UpdateAward(WhichPlayer, (int)Achievements.BeatTheDealer, 1);

                        if (PlayersInfo[WhichPlayer].IsComputerPlayer)
                        {
                            if (Win > 500) // Big Win
                            {
                                AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                            }
                            else
                            {
                                AvatarPlayers[WhichPlayer].PlayPresetAvatarAnimation(AvatarAnimationPreset.Clap);
                            }
                        }
                    }
                }

                PlayersInfo[WhichPlayer].SplitBet = 0;

                UpdateTableChips();

                StepTimer = 3f;
            }
            else
            {
                // No
                                                      
                PlayersInfo[WhichPlayer].SplitBet = 0;

                // A bust split hand, or one of five or more cards, loses SplitBet with no pause.
                UpdateTableChips();

                StepTimer = 0f;
            }
        }
        
        /// <summary>
        /// Returns false as soon as any active player (playing, not standing, not waiting) still
        /// has a Bet of 0. If no player is active, it returns true.
        /// </summary>
        private bool HaveAllBets()
        {
            for (int Index = 0; Index < GR_MaxPlayers; Index++)
            {
                if (PlayersInfo[Index].IsPlaying && PlayersInfo[Index].IsStanding == false && PlayersInfo[Index].Bet == 0 && PlayersInfo[Index].IsWaiting == false)
                {
                    return false;                    
                }
            }
                     
            return true;
        }

        /// <summary>
        /// InsuranceBet of -1 marks an active player who has not answered yet. Any other value,
        /// including 0, counts as answered, so declining insurance does not block the round.
        /// </summary>
        private bool HaveAllInsurance()
        {
            for (int Index = 0; Index < GR_MaxPlayers; Index++)
            {
                if (PlayersInfo[Index].IsPlaying && PlayersInfo[Index].IsStanding == false && PlayersInfo[Index].InsuranceBet == -1 && PlayersInfo[Index].IsWaiting == false)
                {
                    return false;
                }
            }
                     
            return true;
        }

        private void LoadTexturePool()
        {
        }

        /// <summary>
        /// Eases the camera between the table view (Amount 0) and a pulled-back paytable view
        /// (Amount 1). SmoothStep clamps Amount to 0..1, and its eased value at 0.5 is the exact
        /// midpoint.
        /// </summary>
        private void UpdatePaytableZoomCamera(float Amount)
        {
            // Camera and look-at heights move together from -1 to 5, so the view stays level. At
            // Amount 0.5, Y is 2 and Z is (-30 + -250) / 2 = -140.
            CameraPosition.Y = MathHelper.SmoothStep(-1f, 5f, Amount);
            CameraLookatPosition.Y = MathHelper.SmoothStep(-1f, 5f, Amount);
            CameraPosition.Z = MathHelper.SmoothStep(-30, -250f, Amount);
            CameraPosition.X = MathHelper.SmoothStep((Program.DrawWidth / 6), 0f, Amount);

            // The camera position is passed to the 3D system before the view matrix is rebuilt, so
            // both match the same frame's position.
            TalviTro.GameSystem.Current3DSystem.SetCamera(ref CameraPosition);

            Matrix.CreateLookAt(ref CameraPosition, ref CameraLookatPosition, ref VectorUp, out viewMatrix);
            TalviTro.GameSystem.Current3DSystem.SetView(ref viewMatrix);

            // viewAngle is set just before it is used as the SmoothStep end point, so both ends
            // are a quarter pi and the field of view does not change with Amount.
            viewAngle = MathHelper.PiOver4;

            // The casts to float give a fractional aspect ratio rather than integer division of
            // the draw size.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.SmoothStep(MathHelper.PiOver4, viewAngle, Amount),
                (float)Program.DrawWidth / (float)Program.DrawHeight,
                nearClip, farClip);

            TalviTro.GameSystem.Current3DSystem.SetProjection(ref projectionMatrix);
        }

        /// <summary>
        /// Eases from a side view, with the camera at (-50, -5, -100) looking toward X 50, to a
        /// close view at (0, -1, -20) looking straight along Z. Look-at Z is not touched and keeps
        /// whatever value it already had.
        /// </summary>
        private void UpdateCamera(float Amount)
        {
            // At Amount 0.5 the camera sits at X -25, Y -3 and Z -60, and the look-at X is 25.
            CameraPosition.X = MathHelper.SmoothStep(-50f, 0f, Amount);
            CameraPosition.Y = MathHelper.SmoothStep(-5f, -1f, Amount);
            CameraLookatPosition.Y = MathHelper.SmoothStep(-5f, -1f, Amount);
            CameraPosition.Z = MathHelper.SmoothStep(-100f, -20f, Amount);
            CameraLookatPosition.X = MathHelper.SmoothStep(50f, 0f, Amount);

            TalviTro.GameSystem.Current3DSystem.SetCamera(ref CameraPosition);

            Matrix.CreateLookAt(ref CameraPosition, ref CameraLookatPosition, ref VectorUp, out viewMatrix);
            TalviTro.GameSystem.Current3DSystem.SetView(ref viewMatrix);

            viewAngle = MathHelper.PiOver4;

            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.SmoothStep(MathHelper.PiOver4, viewAngle, Amount),
                (float)Program.DrawWidth / (float)Program.DrawHeight,
                nearClip, farClip);

            TalviTro.GameSystem.Current3DSystem.SetProjection(ref projectionMatrix);
        }

        /// <summary>
        /// Sweeps the camera across the title scene from left to right as Amount goes from 0 to 1,
        /// always looking at height DrawHeight / 2 in the Z = 0 plane.
        /// </summary>
        private void UpdateCreditsCamera(float Amount)
        {
            CameraPosition.X = MathHelper.SmoothStep(-200 + (Program.DrawWidth / 2), 200 - (Program.DrawWidth / 2), Amount);
            // SmoothStep between equal values leaves Y fixed at 80; the same holds for the look-at
            // Y and Z below.
            CameraPosition.Y = MathHelper.SmoothStep(80, 80, Amount);

            // Both halves meet at the midpoint when Amount is 0.5, so the depth is continuous.
            // With DrawHeight 720, Z starts at 210, reaches (210 - 120) / 2 = 45 at the midpoint
            // and returns to 210 at Amount 1.
            if (Amount < .5f)
            {
                CameraPosition.Z = MathHelper.SmoothStep(-150 + (Program.DrawHeight / 2), -120, Amount);
            }
            else
            {
                CameraPosition.Z = MathHelper.SmoothStep(-120, -150 + (Program.DrawHeight / 2), Amount);
            }

            // The look-at point pans opposite to the camera's X travel, from -DrawWidth/2 to
            // +DrawWidth/2, so the view turns as it slides.
            CameraLookatPosition.X = MathHelper.SmoothStep((-Program.DrawWidth / 2), (Program.DrawWidth / 2), Amount);
            CameraLookatPosition.Y = MathHelper.SmoothStep((Program.DrawHeight / 2), (Program.DrawHeight / 2), Amount);
            CameraLookatPosition.Z = MathHelper.SmoothStep(0f, 0f, Amount);

            TalviTro.GameSystem.Current3DSystem.SetCamera(ref CameraPosition);

            Matrix.CreateLookAt(ref CameraPosition, ref CameraLookatPosition, ref VectorUp, out viewMatrix);
            TalviTro.GameSystem.Current3DSystem.SetView(ref viewMatrix);

            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                 MathHelper.PiOver4,
                (float)Program.DrawWidth / (float)Program.DrawHeight,
                nearClip, farClip);

            TalviTro.GameSystem.Current3DSystem.SetProjection(ref projectionMatrix);
        }

        /// <summary>
        /// Runs one title-screen frame: keeps the music going, animates the credits camera, starts
        /// the game once the loading window is up, and acts on the menu choice. Every path returns
        /// GameState.None.
        /// </summary>
        private GameState UpdateTitleScreen(TimeSpan time, TimeSpan elapsedTime)
        {
            // Restarts the title loop whenever no music is playing, so it continues after it
            // stops.
            if (GameSystem.CurrentSoundSystem.IsMusicPlaying() == false)
            {
                TalviTro.GameSystem.CurrentSoundSystem.PlayBackgroundMusic((int)GameSounds.TitleLoop);
            }

            // Dividing by 9.75 makes the amount grow by 1 every 9.75 seconds. It keeps growing
            // even when the camera is not at the title location.
            CreditsCameraAmount += ((float)elapsedTime.TotalSeconds / 9.75f);

            if (CameraAtLocation == CameraLocations.TitleScreen)
            {
                if (CreditsCameraAmount < 1f)
                {
                    UpdateCreditsCamera(CreditsCameraAmount);
                }
                else
                    if (CreditsCameraAmount < 2f)
                    {
                        // From 1 to 2 the sweep runs backwards as 2 - Amount, so a full
                        // left-right-left pass takes 19.5 seconds. Past 2 it resets to 0, which
                        // also catches any value that grew while away from the title.
                        UpdateCreditsCamera(2f - CreditsCameraAmount);
                    }
                    else
                    {
                        CreditsCameraAmount = 0f;
                        UpdateCreditsCamera(CreditsCameraAmount);
                    }
            }

            // Loading player info

            if (LoadPlayerInfoWindow.IsOpen) // Waiting for player info to load
            {
                // As soon as the loading window reports open, it is closed and the game starts;
                // the menu is not updated on that frame.
                LoadPlayerInfoWindow.Close();
                StartGame();
                return GameState.None;
            }

            // Update the title-menu
            TitleStartMenu.Update((float)elapsedTime.TotalSeconds);
            // A closed menu means an item was chosen; the choice is handled on the same frame.
            if (TitleStartMenu.IsOpen == false)
            {
                // Title-Menu closed, act on the selected item

                if (TitleStartMenu.MenuItemSelected == (int)TitleMenuItems.Start)
                {
                    // The loading window is opened only for a signed-in gamer on the last
                    // controller pressed, outside trial mode; otherwise the game starts without
                    // it.
                    if ((Gamer.SignedInGamers[TalviTro.GameSystem.CurrentInputSystem.LastControllerPressed] != null) && Guide.IsTrialMode == false)
                    {
                        LoadPlayerInfoWindow.Open(TalviTro.GameSystem.CurrentInputSystem.LastControllerPressed, 0,
                            LocalizedStrings.MessageBoxTitle_Loading, LocalizedStrings.Message_Loading, "", "");
                    }
                    else
                    {
                        StartGame();
                    }
                }

                if (TitleStartMenu.MenuItemSelected == (int)TitleMenuItems.Quit)
                {
                    // Quitting goes through a yes/no confirmation rather than exiting directly.
                    QuitWindow.Open(TalviTro.GameSystem.CurrentInputSystem.LastControllerPressed, 0, LocalizedStrings.MessageBoxTitle_ExitGame, LocalizedStrings.Message_AreSureQuit, LocalizedStrings.MessageBox_Yes, LocalizedStrings.MessageBox_No);
                }
                
                return GameState.None;
            }

            // Title-Menu open

            if (MessageWindow.IsOpen)
            {
                // Title-Menu and Message Box open.

                MessageWindow.Update();
                // While a message box is open, it receives the update and the rest of the frame is
                // skipped.
                return GameState.None;
            }

            if (Guide.IsVisible)
            {
                // Title-Menu but Guide is open.
                                    
                return GameState.None;
            }

            // The Guide check above and this fall-through return the same value; neither advances
            // the title state.
            return GameState.None;
        }

        // Check to see if we can use the network right now
        public static bool NetworkSessionValid()
        {
            // Can't do much while on trial
            if (Guide.IsTrialMode) return false;

            // make sure there's a session
            if (MainGame.networkSession == null) return false;

            // The null check comes first so IsDisposed is never read on a missing session.
            if (MainGame.networkSession.IsDisposed) return false;

            return true;
        }

        /// <summary>
        /// Maps 2, 3 and 4 to PlayerIndex Two, Three and Four. Any other value, including 1, 0,
        /// negatives or numbers above 4, falls back to PlayerIndex.One.
        /// </summary>
        private PlayerIndex GetPlayerIndexFromInt(int Which)
        {
            PlayerIndex Index = PlayerIndex.One;

            if (Which == 2)
            {
                Index = PlayerIndex.Two;
            }

            if (Which == 3)
            {
                Index = PlayerIndex.Three;
            }

            if (Which == 4)
            {
                Index = PlayerIndex.Four;
            }

            return Index;
        }
    }
}
