#region File Description
// Avatar Blackjack Deluxe
#endregion

#region Using Statements
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using TalviTro;
#endregion

namespace Avatar_Blackjack_Deluxe
{
    /// <summary>
    /// This is the main screen, it handles the game play, table, bets and players.
    /// </summary>
    public partial class GamePlay : Screen
    {
        /// <summary>
        /// Turns button presses into avatar emotes and animates a dealt card, then settles the hand
        /// that card went to. ProcessEmotes checks each seat every call, plays a preset animation
        /// on that seat's avatar, and sends a matching packet when a network session exists.
        /// ProcessCardDeal runs while a card is being dealt. It counts DealTimer down from 1 to 0
        /// and slides DealingCard from the shoe position to a player or dealer slot. When the timer
        /// reaches 0 it clears DealingACard and moves CurrentTableState on from the deal state. It
        /// may also start another deal by setting DealTimer back to 1.
        /// </summary>
        private void ProcessEmotes()
        {
            // Seats are checked in order, so each local player's buttons are read against their
            // own Controller.
            for (int EmotePlayerIndex = 0; EmotePlayerIndex < GR_MaxPlayers; EmotePlayerIndex++)
            {
                //Handle Avatar Emotes
                if (PlayersInfo[EmotePlayerIndex].IsLocalPlayer &&
                    PlayersInfo[EmotePlayerIndex].IsPlaying &&
                    !PlayersInfo[EmotePlayerIndex].IsComputerPlayer &&
                    !PlayersInfo[EmotePlayerIndex].IsStanding)
                {
                    // Each button is tested on its own, so if two are pressed in the same call,
                    // both animation calls run in the order listed here.
                    if (GameSystem.CurrentInputSystem.YPressed(PlayersInfo[EmotePlayerIndex].Controller) == true)
                    {
                        AvatarPlayers[EmotePlayerIndex].PlayPresetAvatarAnimation(AvatarAnimationPreset.Wave);

                        // With no network session the emote plays only locally; otherwise every
                        // peer is sent the seat index so it can replay it.
                        if (MainGame.networkSession != null)
                            SendMessageToAllPlayers(NetworkPacketTypes.Emote_Wave, EmotePlayerIndex, 0);
                    }
                    if (GameSystem.CurrentInputSystem.XPressed(PlayersInfo[EmotePlayerIndex].Controller) == true)
                    {
                        // Angry, shocked and cry have separate male and female presets, chosen
                        // from the avatar's gender, while wave, celebrate and clap share one.
                        if (AvatarPlayers[EmotePlayerIndex].IsAvatarMale())
                            AvatarPlayers[EmotePlayerIndex].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleAngry);
                        else
                            AvatarPlayers[EmotePlayerIndex].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleAngry);

                        if (MainGame.networkSession != null)
                            SendMessageToAllPlayers(NetworkPacketTypes.Emote_Angry, EmotePlayerIndex, 0);
                    }
                    if (GameSystem.CurrentInputSystem.DPadUpPressed(PlayersInfo[EmotePlayerIndex].Controller) == true)
                    {
                        AvatarPlayers[EmotePlayerIndex].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);

                        if (MainGame.networkSession != null)
                            SendMessageToAllPlayers(NetworkPacketTypes.Emote_Cheer, EmotePlayerIndex, 0);
                    }
                    if (GameSystem.CurrentInputSystem.DPadDownPressed(PlayersInfo[EmotePlayerIndex].Controller) == true)
                    {
                        if (AvatarPlayers[EmotePlayerIndex].IsAvatarMale())
                            AvatarPlayers[EmotePlayerIndex].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleSurprised);
                        else
                            AvatarPlayers[EmotePlayerIndex].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleShocked);

                        if (MainGame.networkSession != null)
                            SendMessageToAllPlayers(NetworkPacketTypes.Emote_Shocked, EmotePlayerIndex, 0);
                    }
                    if (GameSystem.CurrentInputSystem.DPadLeftPressed(PlayersInfo[EmotePlayerIndex].Controller) == true)
                    {
                        if (AvatarPlayers[EmotePlayerIndex].IsAvatarMale())
                            AvatarPlayers[EmotePlayerIndex].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleCry);
                        else
                            AvatarPlayers[EmotePlayerIndex].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleCry);

                        if (MainGame.networkSession != null)
                            SendMessageToAllPlayers(NetworkPacketTypes.Emote_Cry, EmotePlayerIndex, 0);
                    }
                    if (GameSystem.CurrentInputSystem.DPadRightPressed(PlayersInfo[EmotePlayerIndex].Controller) == true)
                    {
                        AvatarPlayers[EmotePlayerIndex].PlayPresetAvatarAnimation(AvatarAnimationPreset.Clap);

                        if (MainGame.networkSession != null)
                            SendMessageToAllPlayers(NetworkPacketTypes.Emote_Clap, EmotePlayerIndex, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Two pieces of shared state drive this: DealTimer and DealingTo (a seat index, with
        /// values of 8 and up meaning the dealer).
        /// </summary>
        private void ProcessCardDeal(float TimePassed)
        {
            //Play the deal animation
            if (DealTimer == 1.0f)
                DealerAvatar.PlayCustomAvatarAnimation(0);

            //If we are playing, animate the deal to the player.
            DealTimer -= TimePassed * 2;
            // Clamping at 0 keeps the Lerp factor in range so the card stops exactly on its end
            // slot.
            if (DealTimer <= 0)
                DealTimer = 0;

            // Seat numbers below 8 go to a player slot; anything else places the card in the
            // dealer's row.
            if (DealingTo < 8)
            {
                //Deal to player Model 
                DealingCard.Enable(true);
                StartDealPosition.X = 8.0f;
                StartDealPosition.Y = 42.0f;
                StartDealPosition.Z = 55.0f;

                // The end slot uses CurrentPlayer's main card count minus one, meaning the newest
                // card, which is already in the hand before the animation runs.
                GetPlayerCardPosition(DealingTo, PlayersInfo[CurrentPlayer].NumberOfMainCards - 1, PlayersInfo[CurrentPlayer].PlayingSplit, out EndDealPosition.X, out EndDealPosition.Y, out EndDealPosition.Z);

                // Lerp runs from End to Start with DealTimer as the factor, so a timer of 1 puts
                // the card at the shoe and 0 at the slot. For example, at 0.25 with End X 4 and
                // Start X 8, X is 4 + 4 × 0.25 = 5.
                DealingCard.SetPosition(MathHelper.Lerp(EndDealPosition.X, StartDealPosition.X, DealTimer), MathHelper.Lerp(EndDealPosition.Y, StartDealPosition.Y, DealTimer), MathHelper.Lerp(EndDealPosition.Z, StartDealPosition.Z, DealTimer));
            }
            else
            {
                //Deal to dealer model
                DealingCard.Enable(true);
                StartDealPosition.X = 8.0f;
                StartDealPosition.Y = 42.0f;
                StartDealPosition.Z = 55.0f;
                // Each dealer card sits 2 units further left: with 3 dealer cards X is 8 − 6 = 2.
                EndDealPosition.X = 8 - (2 * NumberOfDealerCards);
                // Each later card is lifted by 0.01 so it lies above the card before it.
                EndDealPosition.Y = 39.5f + (0.01f * NumberOfDealerCards);
                EndDealPosition.Z = 25;
                DealingCard.SetPosition(MathHelper.Lerp(EndDealPosition.X, StartDealPosition.X, DealTimer), MathHelper.Lerp(EndDealPosition.Y, StartDealPosition.Y, DealTimer), MathHelper.Lerp(EndDealPosition.Z, StartDealPosition.Z, DealTimer));
            }

            //The animation is complete, allow the game to continue.
            if (DealTimer <= 0)
            {
                DealTimer = 0;
                // Clearing this flag lets the rest of the game continue. The card model is hidden
                // and the real hand display is refreshed in its place.
                DealingACard = false;
                DealingCard.Enable(false);
                UpdatePlayerCards();
                UpdateDealerPIPText();
                GameSystem.CurrentSoundSystem.PlaySound((int)GameSounds.FlipCard);

                // Table states repeat in blocks of 12 per player. Subtracting CurrentPlayer × 12
                // maps any player's state onto player 1's, so player index 2 in Player1DoubleDeal
                // + 24 matches here.
                if (CurrentTableState - (CurrentPlayer * 12) == TableState.Player1DoubleDeal)
                {
                    PlayersInfo[CurrentPlayer].MainHandDoubled = true;

                    // A doubled main hand gets exactly one card. The turn then ends, or moves to
                    // the split hand if there is one.
                    if (PlayersInfo[CurrentPlayer].NumberOfSplitCards == 0)
                        CurrentTableState = TableState.Player1StandingPause + (CurrentPlayer * 12);
                    else
                        CurrentTableState = TableState.Player1SplitTurn + (CurrentPlayer * 12);

                    // A bust overrides the state chosen above and forfeits the main bet. It is
                    // checked before the 21 test, so at most one of them applies.
                    if (GetPlayerMainCardTotal(CurrentPlayer) > 21)
                    {
                        CurrentTableState = TableState.Player1BustedPause + (CurrentPlayer * 12);
                        PlayersInfo[CurrentPlayer].Bet = 0;
                        UpdateTableChips();
                    }

                    if (GetPlayerMainCardTotal(CurrentPlayer) == 21)
                        UpdateAward(CurrentPlayer, 8, 1);

                    // Every double, for human and computer players alike, passes through a 3-unit
                    // ComputerPause that resumes at the state chosen above.
                    ComputerPauseNextState = CurrentTableState;
                    CurrentTableState = TableState.ComputerPause;
                    ComputerPauseTimer = 3;

                }
                else if (CurrentTableState - (CurrentPlayer * 12) == TableState.Player1SplitDoubleDeal)
                {
                    // The split hand is played last, so after its double card the turn always
                    // ends, whether by standing or busting.
                    CurrentTableState = TableState.Player1StandingPause + (CurrentPlayer * 12);
                    PlayersInfo[CurrentPlayer].SplitHandDoubled = true;

                    if (GetPlayerSplitCardTotal(CurrentPlayer) > 21)
                    {
                        CurrentTableState = TableState.Player1SplitBustedPause + (CurrentPlayer * 12);
                        PlayersInfo[CurrentPlayer].SplitBet = 0;
                        UpdateTableChips();
                    }

                    if (GetPlayerSplitCardTotal(CurrentPlayer) == 21)
                        UpdateAward(CurrentPlayer, 8, 1);

                    ComputerPauseNextState = CurrentTableState;
                    CurrentTableState = TableState.ComputerPause;
                    ComputerPauseTimer = 3;
                }
                else if (CurrentTableState - (CurrentPlayer * 12) == TableState.Player1ExtraDeal)
                {
                    // After a hit, the player goes back to their turn by default; the checks below
                    // may replace that.
                    CurrentTableState = TableState.Player1Turn + (CurrentPlayer * 12);
                    StepTimer = 0;

                    //The play took the card and went over.
                    if (GetPlayerMainCardTotal(CurrentPlayer) > 21)
                    {
                        CurrentTableState = TableState.Player1BustedPause + (CurrentPlayer * 12);
                        PlayersInfo[CurrentPlayer].Bet = 0;
                        UpdateTableChips();

                        // Computer and remote players that bust get a short 0.3 pause and return
                        // here, skipping the remaining checks. A local human falls through
                        // instead.
                        if (PlayersInfo[CurrentPlayer].IsComputerPlayer == true || PlayersInfo[CurrentPlayer].IsLocalPlayer == false)
                        {
                            ComputerPauseNextState = CurrentTableState;
                            CurrentTableState = TableState.ComputerPause;
                            ComputerPauseTimer = 0.3f;
                            return;
                        }
                    }
                    //The main hand got exactly 21.
                    if (GetPlayerMainCardTotal(CurrentPlayer) == 21)
                    {
                        PlayDealerVoice(GameSounds.Voice_F_Player21, CurrentPlayer);
                        CurrentTableState = TableState.Player1StandingPause + (CurrentPlayer * 12);
                        // A split hand holding exactly 2 cards still has to be played, so the turn
                        // moves there instead of ending.
                        if (PlayersInfo[CurrentPlayer].NumberOfSplitCards == 2)
                            CurrentTableState = TableState.Player1SplitTurn + (CurrentPlayer * 12);
                    }
                    //The main hand won with 5 cards.
                    if ((GetPlayerMainCardTotal(CurrentPlayer) < 21) && (PlayersInfo[CurrentPlayer].NumberOfMainCards == 5))
                    {
                        PlayDealerVoice(GameSounds.Voice_F_5CardCharlie, CurrentPlayer);
                        CurrentTableState = TableState.Player1StandingPause + (CurrentPlayer * 12);
                        // A five-card hand under 21 is paid right away at twice the bet (a Bet of
                        // 50 adds 100), and the bet is cleared so it is not settled again.
                        PlayersInfo[CurrentPlayer].Money += (ulong)PlayersInfo[CurrentPlayer].Bet * 2;
                        PlayersInfo[CurrentPlayer].Bet = 0;
                        UpdateAward(CurrentPlayer, 1, 1);
                        UpdateTableChips();

                        if (PlayersInfo[CurrentPlayer].NumberOfSplitCards == 2)
                            CurrentTableState = TableState.Player1SplitTurn + (CurrentPlayer * 12);
                    }

                    //This last hint was to run the split hand.
                    if (PlayersInfo[CurrentPlayer].NumberOfSplitCards == 1)
                    {

                        // A split hand with a single card gets its second card here. A new deal
                        // animation then starts for the same player, and the state stays ExtraDeal
                        // so this code runs again when that card lands.
                        PlayersInfo[CurrentPlayer].SplitCards[PlayersInfo[CurrentPlayer].NumberOfSplitCards] = TheCardDeck.TakeCard();
                        PlayersInfo[CurrentPlayer].NumberOfSplitCards++;

                        DealingACard = true;
                        DealingTo = CurrentPlayer;
                        DealTimer = 1.0f;

                        CurrentTableState = TableState.Player1ExtraDeal + 12 * CurrentPlayer;
                        return;
                    }

                    // The double negations reduce to this: the split hand has 2 cards, and both
                    // the first main card and the first split card have a value modulo 100 of 1.
                    // In that case the turn ends straight away in the standing pause.
                    if ((!(PlayersInfo[CurrentPlayer].NumberOfSplitCards != 2 || PlayersInfo[CurrentPlayer].Cards[0] % 100 != 1)) &&
                       (!(PlayersInfo[CurrentPlayer].SplitCards[0] % 100 != 1)))
                    {
                        CurrentTableState = TableState.Player1StandingPause + (CurrentPlayer * 12);
                    }

                    // Only computer players get the 3-unit pause here; local humans go straight to
                    // the chosen state.
                    if (PlayersInfo[CurrentPlayer].IsComputerPlayer == true)
                    {
                        ComputerPauseNextState = CurrentTableState;
                        CurrentTableState = TableState.ComputerPause;
                        ComputerPauseTimer = 3;
                    }
                }
                else if (CurrentTableState - (CurrentPlayer * 12) == TableState.Player1DoubleSplitTurn)
                {

                    // Despite its name, this state is reached after a card is dealt to the split
                    // hand, and it returns to the split hand's turn by default.
                    CurrentTableState = TableState.Player1SplitTurn + (CurrentPlayer * 12);
                    StepTimer = 0;

                    //The play took the card and went over.
                    if (GetPlayerSplitCardTotal(CurrentPlayer) > 21)
                    {
                        // Only the split bet is forfeited; the main hand's result is unaffected.
                        CurrentTableState = TableState.Player1SplitBustedPause + (CurrentPlayer * 12);
                        PlayersInfo[CurrentPlayer].SplitBet = 0;
                        UpdateTableChips();

                        if (PlayersInfo[CurrentPlayer].IsComputerPlayer == true || PlayersInfo[CurrentPlayer].IsLocalPlayer == false)
                        {
                            ComputerPauseNextState = CurrentTableState;
                            CurrentTableState = TableState.ComputerPause;
                            ComputerPauseTimer = 0.3f;
                            return;
                        }
                    }

                    //The split hand got exactly 21.
                    if (GetPlayerSplitCardTotal(CurrentPlayer) == 21)
                    {
                        PlayDealerVoice(GameSounds.Voice_F_Player21, CurrentPlayer);
                        // Reaching 21 on the split hand ends the whole turn, because no hand
                        // follows it.
                        CurrentTableState = TableState.Player1StandingPause + (CurrentPlayer * 12);
                    }

                    //The split hand won with 5 cards.
                    if ((GetPlayerSplitCardTotal(CurrentPlayer) < 21) && (PlayersInfo[CurrentPlayer].NumberOfSplitCards == 5))
                    {
                        PlayDealerVoice(GameSounds.Voice_F_5CardCharlie, CurrentPlayer);
                        CurrentTableState = TableState.Player1StandingPause + (CurrentPlayer * 12);
                        // A five-card split hand is paid at twice SplitBet and then cleared, in
                        // the same way as the main hand above.
                        PlayersInfo[CurrentPlayer].Money += (ulong)PlayersInfo[CurrentPlayer].SplitBet * 2;
                        UpdateAward(CurrentPlayer, 1, 1);
                        PlayersInfo[CurrentPlayer].SplitBet = 0;
                        UpdateTableChips();
                    }

                    if (PlayersInfo[CurrentPlayer].IsComputerPlayer == true)
                    {
                        ComputerPauseNextState = CurrentTableState;
                        CurrentTableState = TableState.ComputerPause;
                        ComputerPauseTimer = 3;
                    }
                }
            }
        }
    }
}
