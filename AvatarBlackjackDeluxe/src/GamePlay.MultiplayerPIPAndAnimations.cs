/*
 * Reads incoming multiplayer packets for the blackjack table and applies them to the shared
 * player, avatar, deck and table-state fields of this partial GamePlay screen. It also drives a
 * picture-in-picture camera window and picks idle animations for the player and dealer avatars.
 * ReadMessages drains every local gamer's packet queue, decodes a fixed header, then dispatches on
 * the message type, using IsPlayerSlot and IsAwardIndex to bounds-check indices before touching
 * PlayersInfo, AvatarPlayers or AwardScreenClass.AwardImages. The static PIP methods share InPip
 * and the PIP camera fields: an open call sets up and activates the window, and ClosePIPWindow
 * resets InPip and hides it again. The idle methods only start an animation when none is playing,
 * so they can be called repeatedly without cutting one short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public partial class GamePlay : Screen
    {

#region Multiplayer Functions
        /// <summary>
        /// Processes every pending packet for each local gamer and applies it to the table. Each
        /// packet starts with an Int16 message type followed by two UInt64 values narrowed to int.
        /// The first is usually a player slot and the second a per-message value such as a bet or
        /// award index. Some message types carry extra trailing fields that are read only inside
        /// their own case.
        /// </summary>
        void ReadMessages()
        {
            // Without a usable session there is nothing to read, and MainGame.networkSession is
            // dereferenced immediately below.
            if (!NetworkSessionValid())
                return;
            // Filled only by the AddMe case, from the avatar bytes sent by the joining player.
            AvatarDescription networkAvatar;

            // Every local gamer has its own receive queue, so each one is drained separately.
            foreach (LocalNetworkGamer TheGamer in MainGame.networkSession.LocalGamers)
            {
                // The queue is emptied completely on each call, so messages never wait for a later
                // frame to be handled.
                while (TheGamer.IsDataAvailable)
                {
                    // Each ReceiveData call loads one whole packet into packetReader and reports
                    // which gamer sent it. Fields a case does not read are dropped when the next
                    // packet is loaded.
                    TheGamer.ReceiveData(packetReader, out sender);

                    // Discard packets sent by locally logged in gamers.
                    if (!MainGame.networkSession.IsHost || !sender.IsHost)
                    {
                        // A gamer's own packets are skipped. Together with the host test above,
                        // this means that when this machine is the host, packets whose sender is
                        // the host gamer are ignored as well.
                        if (TheGamer.Id != sender.Id)
                        {
                            // The message type is read before the two shared integer fields
                            // because every sender writes them in this order. Reading them out of
                            // order would shift every later field.
                            MessageType = packetReader.ReadInt16();
                            // The sender writes these fields as 64-bit values, and they are
                            // narrowed to int here. Slots and award indices are small, so the
                            // bounds checks in each case are what keep a bad value from indexing
                            // out of range.
                            DataNetwork1_Int = (int)packetReader.ReadUInt64();
                            DataNetwork2_Int = (int)packetReader.ReadUInt64();

                            //Which MessageType?
                            switch (MessageType)
                            {
                                //NetworkMessage.AddMe
                                case (int)NetworkPacketTypes.AddMe:
                                    // The join is applied only once per machine, by the first
                                    // local gamer, and only when the slot and the favourite-award
                                    // index are both in range. If either check fails, the packet
                                    // is dropped without reading the rest of its body.
                                    if (TheGamer.Id == MainGame.networkSession.LocalGamers[0].Id && IsPlayerSlot(DataNetwork1_Int) && IsAwardIndex(DataNetwork2_Int))
                                    {
                                        // AddMe has extra fields after the header, in this order:
                                        // money, a standing code, the avatar byte count, then the
                                        // avatar bytes.
                                        ulong PlayerMoney = packetReader.ReadUInt64();
                                        ulong PlayerStanding = packetReader.ReadUInt64();
                                        int sizeOfDescrim = (int)packetReader.ReadUInt64();
                                        // The length is checked against the bytes left in the
                                        // packet before reading. A negative value, which a large
                                        // UInt64 can become after the int cast, or one longer than
                                        // the remaining data, abandons the join so that ReadBytes
                                        // is never asked for more than is there.
                                        if (sizeOfDescrim < 0 || sizeOfDescrim > packetReader.Length - packetReader.Position)
                                            break;
                                        byte[] Descrim = packetReader.ReadBytes(sizeOfDescrim);
                                        // The remote player's avatar is rebuilt from the raw
                                        // description bytes the joining machine sent.
                                        networkAvatar = new AvatarDescription(Descrim);

                                        // The name and gamer picture come from the network gamer
                                        // that sent the packet, not from the packet body.
                                        PlayersInfo[DataNetwork1_Int].Name = sender.Gamertag;
                                        PlayersInfo[DataNetwork1_Int].GamertagIcon = sender.GetProfile().GamerPicture;
                                        PlayersInfo[DataNetwork1_Int].Avatar = networkAvatar;
                                        PlayersInfo[DataNetwork1_Int].FavoriteIcon = AwardScreenClass.AwardImages[DataNetwork2_Int];
                                        PlayersInfo[DataNetwork1_Int].FavoriteAward = DataNetwork2_Int;
                                        PlayersInfo[DataNetwork1_Int].Money = PlayerMoney;
                                        // A remote player is marked as not local and as playing,
                                        // and both flags are then set from the standing code
                                        // below.
                                        PlayersInfo[DataNetwork1_Int].IsLocalPlayer = false;
                                        PlayersInfo[DataNetwork1_Int].IsPlaying = true;
                                        PlayersInfo[DataNetwork1_Int].IsStanding = false;
                                        PlayersInfo[DataNetwork1_Int].IsWaiting = false;

                                        // Standing code: 1 means standing only, 2 means waiting
                                        // only, and 3 means both. Any other value, such as the 0
                                        // sent by FromHost_PlayerNumber, leaves both flags false.
                                        if (PlayerStanding == 1)
                                            PlayersInfo[DataNetwork1_Int].IsStanding = true;
                                        else if(PlayerStanding == 2)
                                            PlayersInfo[DataNetwork1_Int].IsWaiting = true;
                                        else if (PlayerStanding == 3)
                                        {
                                            PlayersInfo[DataNetwork1_Int].IsStanding = true;
                                            PlayersInfo[DataNetwork1_Int].IsWaiting = true;
                                        }

                                        // The slot is tied to the sender's network id, so later
                                        // messages and local logic can match this slot to that
                                        // remote gamer.
                                        PlayersInfo[DataNetwork1_Int].MultiplayerID = sender.Id;
                                        PlayersInfo[DataNetwork1_Int].PlayerNumber = DataNetwork1_Int;
                                        // Remote players get a fixed controller index because no
                                        // local pad drives them.
                                        PlayersInfo[DataNetwork1_Int].Controller = Microsoft.Xna.Framework.PlayerIndex.One;
                                        PlayersInfo[DataNetwork1_Int].IsComputerPlayer = false;
                                        // Each hand starts with five empty card slots, and the
                                        // hit, double and split cases below write into these
                                        // arrays by card count.
                                        PlayersInfo[DataNetwork1_Int].Cards = new int[5];
                                        PlayersInfo[DataNetwork1_Int].SplitCards = new int[5];

                                        // The visible avatar for the slot is swapped to the
                                        // received description and switched on, so the new player
                                        // appears at the table.
                                        AvatarPlayers[DataNetwork1_Int].ChangeAvatar(PlayersInfo[DataNetwork1_Int].Avatar);
                                        AvatarPlayers[DataNetwork1_Int].Enable(true);
                                        PlayersInfo[DataNetwork1_Int].MultiplayerID = sender.Id;
                                        // The default previous bet is 10, the same value the
                                        // local-player setup below uses.
                                        PlayersInfo[DataNetwork1_Int].PreviousBet = 10;

                                        // The join notification text changes depending on whether
                                        // the remote gamer has voice chat.
                                        if (sender.HasVoice)
                                            MainGame.AwardNotifications.ShowMessage(PlayersInfo[DataNetwork1_Int].GamertagIcon, sender.Gamertag + " has joined the", "game with voice chat!");
                                        else
                                            MainGame.AwardNotifications.ShowMessage(PlayersInfo[DataNetwork1_Int].GamertagIcon, sender.Gamertag, " has joined the game!");
                                    }
                                    break;

                                //NetworkMessage.SetupLocalPlayer
                                case (int)NetworkPacketTypes.FromHost_PlayerNumber:
                                    // The host sends this to tell the local gamer which seat it
                                    // has been given. An out-of-range seat is ignored.
                                    if (!IsPlayerSlot(DataNetwork1_Int))
                                        break;
                                    // The signed-in gamer's own avatar is used when it can be
                                    // read. If reading it throws, a random avatar is used instead,
                                    // so the seat is never left without one.
                                    AvatarDescription LocalAvatar = AvatarDescription.CreateRandom();
                                    try
                                    {
                                        LocalAvatar = TheGamer.SignedInGamer.Avatar;
                                    }
                                    catch
                                    {
                                        LocalAvatar = AvatarDescription.CreateRandom();
                                    }

                                    PlayersInfo[DataNetwork1_Int].Name = TheGamer.SignedInGamer.Gamertag;
                                    PlayersInfo[DataNetwork1_Int].GamertagIcon = TheGamer.SignedInGamer.GetProfile().GamerPicture;
                                    PlayersInfo[DataNetwork1_Int].Avatar = LocalAvatar;
                                    // Saved data is looked up by the controller index of the
                                    // signed-in gamer. When no save is loaded, the player gets
                                    // award 0 and 100 money.
                                    if (MainGame.ControllerData[(int)TheGamer.SignedInGamer.PlayerIndex].SaveData != null)
                                    {
                                        PlayersInfo[DataNetwork1_Int].FavoriteIcon = AwardScreenClass.AwardImages[MainGame.ControllerData[(int)TheGamer.SignedInGamer.PlayerIndex].SaveData.FavoriteAward];
                                        PlayersInfo[DataNetwork1_Int].FavoriteAward = MainGame.ControllerData[(int)TheGamer.SignedInGamer.PlayerIndex].SaveData.FavoriteAward;
                                        PlayersInfo[DataNetwork1_Int].Money = MainGame.ControllerData[(int)TheGamer.SignedInGamer.PlayerIndex].SaveData.Money;
                                    }
                                    else
                                    {
                                        PlayersInfo[DataNetwork1_Int].FavoriteIcon = AwardScreenClass.AwardImages[0];
                                        PlayersInfo[DataNetwork1_Int].FavoriteAward = 0;
                                        PlayersInfo[DataNetwork1_Int].Money = 100;
                                    }
                                    // The seat is marked as local and driven by this gamer's own
                                    // controller, unlike the remote seats set up in AddMe.
                                    PlayersInfo[DataNetwork1_Int].IsLocalPlayer = true;
                                    PlayersInfo[DataNetwork1_Int].IsPlaying = true;
                                    PlayersInfo[DataNetwork1_Int].IsStanding = false;
                                    PlayersInfo[DataNetwork1_Int].IsWaiting = false;
                                    PlayersInfo[DataNetwork1_Int].MultiplayerID = TheGamer.Id;
                                    PlayersInfo[DataNetwork1_Int].PlayerNumber = DataNetwork1_Int;
                                    PlayersInfo[DataNetwork1_Int].Controller = TheGamer.SignedInGamer.PlayerIndex;
                                    PlayersInfo[DataNetwork1_Int].IsComputerPlayer = false;
                                    PlayersInfo[DataNetwork1_Int].Cards = new int[5];
                                    PlayersInfo[DataNetwork1_Int].SplitCards = new int[5];
                                    PlayersInfo[DataNetwork1_Int].MultiplayerID = TheGamer.Id;

                                    AvatarPlayers[DataNetwork1_Int].ChangeAvatar(PlayersInfo[DataNetwork1_Int].Avatar);
                                    AvatarPlayers[DataNetwork1_Int].Enable(true);
                                    PlayersInfo[DataNetwork1_Int].PreviousBet = 10;
                                    // Bets start at zero for the new hand, while PreviousBet keeps
                                    // the default of 10.
                                    PlayersInfo[DataNetwork1_Int].Bet = 0;
                                    PlayersInfo[DataNetwork1_Int].SplitBet = 0;

                                    // The new seat is announced to everyone with an AddMe carrying
                                    // the slot, favourite award, money, standing code 0 and
                                    // avatar. Receivers decode it in the AddMe case above, where
                                    // code 0 leaves the player neither standing nor waiting.
                                    SendMessageToAllPlayers(NetworkPacketTypes.AddMe, DataNetwork1_Int, PlayersInfo[DataNetwork1_Int].FavoriteAward, PlayersInfo[DataNetwork1_Int].Money, 0, LocalAvatar);
                                    break;

                                //NetworkMessage.RealFavorite incase multiple joins
                                case (int)NetworkPacketTypes.FavoriteIconChanged:
                                    // Updates a seat's favourite award and its icon together, so
                                    // they always refer to the same index. Both indices are
                                    // range-checked first.
                                    if (!IsPlayerSlot(DataNetwork1_Int) || !IsAwardIndex(DataNetwork2_Int))
                                        break;
                                    PlayersInfo[DataNetwork1_Int].FavoriteAward = DataNetwork2_Int;
                                    PlayersInfo[DataNetwork1_Int].FavoriteIcon = AwardScreenClass.AwardImages[DataNetwork2_Int];
                                    break;

                                //NetworkMessage.InsuranceBet
                                case (int)NetworkPacketTypes.Send_InsuranceBet:
                                    // Stores the received insurance amount for the seat. The value
                                    // is taken as is, with no check against the player's money.
                                    if (!IsPlayerSlot(DataNetwork1_Int))
                                        break;
                                    PlayersInfo[DataNetwork1_Int].InsuranceBet = DataNetwork2_Int;
                                    break;

                                //NetworkMessage.LoadGame
                                case (int)NetworkPacketTypes.FinishedSendingStartData:
                                    // Marks the end of the host's start-up data.
                                    // FromHost_StartNextHand is ignored until this flag is set.
                                    FinishedGettingData = true;
                                    break;

                                //NetworkMessage.NewLocalBet
                                case (int)NetworkPacketTypes.Send_Bet:
                                    // The bet arrives in the header, and the player's updated
                                    // money follows as one extra UInt64 after it.
                                    if (!IsPlayerSlot(DataNetwork1_Int))
                                        break;
                                    PlayersInfo[DataNetwork1_Int].Bet = DataNetwork2_Int;
                                    ulong TempMoney = packetReader.ReadUInt64();
                                    PlayersInfo[DataNetwork1_Int].Money = TempMoney;
                                    break;

                                //NetworkMessage.LastCardSeed
                                case (int)NetworkPacketTypes.FromHost_CardDeck:
                                    // The local deck is reshuffled with the host's seed and then
                                    // set to the host's current card position. Later TakeCard
                                    // calls in the hit, double and split cases draw from this
                                    // position.
                                    LastCardSeed = DataNetwork1_Int;
                                    TheCardDeck.MultiplayerShuffle(LastCardSeed);
                                    TheCardDeck.CurrentCard = DataNetwork2_Int;

                                    break;

                                //NetworkMessage.DealerType
                                case (int)NetworkPacketTypes.FromHost_Dealer:
                                    // The host's dealer type is stored, and the dealer avatar is
                                    // changed to match it.
                                    GR_DealerType = DataNetwork1_Int;
                                    DealerAvatar.ChangeAvatar(AvatarDealers.GetDealerAvatarDescription(GR_DealerType));

                                    break;

                                //NetworkMessage.RoomType
                                case (int)NetworkPacketTypes.FromHost_Room:

                                    // The host's room type is stored and the room is rebuilt from
                                    // it.
                                    GR_RoomType = DataNetwork1_Int;
                                    MakeRoom(GR_RoomType);


                                    break;

                                //NetworkMessage.TableType
                                case (int)NetworkPacketTypes.FromHost_Table:

                                    // The host's table type is stored and the matching table
                                    // texture is applied.
                                    GR_TableType = DataNetwork1_Int;
                                    SetTableTexture(GR_TableType);

                                    break;

                                //NetworkMessage.Go
                                case (int)NetworkPacketTypes.FromHost_StartNextHand:
                                    // Starting the next hand is accepted only after start-up data
                                    // has finished. The host ignores this message because it
                                    // drives its own table state.
                                    if (FinishedGettingData)
                                    {
                                        if (MainGame.networkSession.IsHost == false)
                                        {
                                            // Table state returns to the shuffle check, with the
                                            // step and pause timers cleared and DealTimer set to
                                            // 1, so the next hand starts from a clean dealing
                                            // state.
                                            CurrentTableState = TableState.CheckShuffle;
                                            StepTimer = 0;
                                            WaitForNextGame = false;
                                            DealingACard = false;
                                            DealingTo = 0;
                                            DealTimer = 1;
                                            ComputerPauseTimer = 0;
                                        }
                                    }
                                    break;

                                //NetworkMessage.HitMe
                                case (int)NetworkPacketTypes.Send_Hit:
                                    //I got the message, so don't let me do it, since I already did it
                                    if (TheGamer.Id == MainGame.networkSession.LocalGamers[0].Id && !WaitForNextGame && IsPlayerSlot(DataNetwork1_Int))
                                    {
                                        // Any open time window is closed before the remote action
                                        // is applied. The same step opens every remote move below.
                                        TimeWindow.Close();
                                        // The drawn card goes into the next free main-hand slot,
                                        // and the count then moves past it. For example, with 2
                                        // cards the new card lands in Cards[2] and the count
                                        // becomes 3.
                                        PlayersInfo[DataNetwork1_Int].Cards[PlayersInfo[DataNetwork1_Int].NumberOfMainCards] = TheCardDeck.TakeCard();
                                        PlayersInfo[DataNetwork1_Int].NumberOfMainCards++;

                                        // These fields start the deal animation toward this seat,
                                        // with DealTimer set to 1.
                                        DealingACard = true;
                                        DealingTo = DataNetwork1_Int;
                                        DealTimer = 1.0f;
                                        CurrentPlayer = DataNetwork1_Int;

                                        // Per-seat table states are laid out 12 apart from the
                                        // Player1 states. For example, seat 2 moves to Player1Hits
                                        // + 24.
                                        CurrentTableState = TableState.Player1Hits + (DataNetwork1_Int * 12);
                                        // Custom animation 1 is played on a hit. The split-hit
                                        // case below uses the same animation.
                                        AvatarPlayers[DataNetwork1_Int].PlayCustomAvatarAnimation(1);
                                    }
                                    break;

                                //NetworkMessage.ImStanding
                                case (int)NetworkPacketTypes.Send_Stand:
                                    if (TheGamer.Id == MainGame.networkSession.LocalGamers[0].Id && !WaitForNextGame && IsPlayerSlot(DataNetwork1_Int))
                                    {
                                        TimeWindow.Close();
                                        //Temporarily End Turn Here
                                        PlayDealerVoice(GameSounds.Voice_F_PlayerStands, DataNetwork1_Int);
                                        // The stand goes through ComputerPause, with a 2-unit
                                        // timer, before moving on to the stored next state.
                                        CurrentTableState = TableState.ComputerPause;
                                        ComputerPauseNextState = TableState.Player1EndTurn + (DataNetwork1_Int * 12);
                                        ComputerPauseTimer = 2;
                                        // If the seat also has a split hand, play continues with
                                        // that hand's turn instead of ending the seat's turn.
                                        if (PlayersInfo[DataNetwork1_Int].NumberOfSplitCards > 0)
                                            ComputerPauseNextState = TableState.Player1SplitBeginTurn + (DataNetwork1_Int * 12);
                                        AvatarPlayers[DataNetwork1_Int].PlayCustomAvatarAnimation(2);
                                    }
                                    break;

                                //NetworkMessage.ImStandingSplit
                                case (int)NetworkPacketTypes.Send_SplitStand:
                                    if (TheGamer.Id == MainGame.networkSession.LocalGamers[0].Id && !WaitForNextGame && IsPlayerSlot(DataNetwork1_Int))
                                    {
                                        TimeWindow.Close();
                                        // Standing on the split hand always ends the seat's turn,
                                        // after a 3-unit pause.
                                        CurrentTableState = TableState.ComputerPause;
                                        ComputerPauseNextState = TableState.Player1EndTurn + (DataNetwork1_Int * 12);
                                        ComputerPauseTimer = 3;
                                        PlayDealerVoice(GameSounds.Voice_F_PlayerStands, DataNetwork1_Int);
                                        AvatarPlayers[DataNetwork1_Int].PlayCustomAvatarAnimation(2);
                                    }
                                    break;

                                //NetworkMessage.ImDoubleBet
                                case (int)NetworkPacketTypes.Send_DoubleDown:
                                    //I got the message, so don't let me do it, since I already did it
                                    if (TheGamer.Id == MainGame.networkSession.LocalGamers[0].Id && !WaitForNextGame && IsPlayerSlot(DataNetwork1_Int))
                                    {
                                        TimeWindow.Close();
                                        // The original bet is taken from money a second time, and
                                        // then the bet doubles. For example, Money 50 and Bet 20
                                        // become Money 30 and Bet 40. If money does not exceed the
                                        // bet, Money is set to 10 instead.
                                        if (PlayersInfo[DataNetwork1_Int].Money > (ulong)PlayersInfo[DataNetwork1_Int].Bet)
                                            PlayersInfo[DataNetwork1_Int].Money -= (ulong)PlayersInfo[DataNetwork1_Int].Bet;
                                        else
                                            PlayersInfo[DataNetwork1_Int].Money = 10;
                                        PlayersInfo[DataNetwork1_Int].Bet = PlayersInfo[DataNetwork1_Int].Bet * 2;
                                        // The chips on the table are refreshed after the bet
                                        // changes, so they show the doubled amount.
                                        UpdateTableChips();

                                        // A double down deals exactly one card to the main hand
                                        // before the seat's doubles-down state takes over.
                                        PlayersInfo[DataNetwork1_Int].Cards[PlayersInfo[DataNetwork1_Int].NumberOfMainCards] = TheCardDeck.TakeCard();
                                        PlayersInfo[DataNetwork1_Int].NumberOfMainCards++;

                                        DealingACard = true;
                                        DealingTo = DataNetwork1_Int;
                                        DealTimer = 1.0f;
                                        CurrentPlayer = DataNetwork1_Int;

                                        PlayDealerVoice(GameSounds.Voice_F_PlayerDoubles, DataNetwork1_Int);
                                        CurrentTableState = TableState.Player1DoublesDown + (DataNetwork1_Int * 12);
                                    }
                                    break;

                                //NetworkMessage.ImDoubleBetSplit
                                case (int)NetworkPacketTypes.Send_SplitDoubleDown:
                                    if (TheGamer.Id == MainGame.networkSession.LocalGamers[0].Id && !WaitForNextGame && IsPlayerSlot(DataNetwork1_Int))
                                    {
                                        TimeWindow.Close();
                                        // This follows the same money rule as the main-hand
                                        // double, but uses SplitBet and deals the card into the
                                        // split hand.
                                        if (PlayersInfo[DataNetwork1_Int].Money > (ulong)PlayersInfo[DataNetwork1_Int].SplitBet)
                                            PlayersInfo[DataNetwork1_Int].Money -= (ulong)PlayersInfo[DataNetwork1_Int].SplitBet;
                                        else
                                            PlayersInfo[DataNetwork1_Int].Money = 10;
                                        PlayersInfo[DataNetwork1_Int].SplitBet = PlayersInfo[DataNetwork1_Int].SplitBet * 2;
                                        UpdateTableChips();

                                        PlayersInfo[DataNetwork1_Int].SplitCards[PlayersInfo[DataNetwork1_Int].NumberOfSplitCards] = TheCardDeck.TakeCard();
                                        PlayersInfo[DataNetwork1_Int].NumberOfSplitCards++;

                                        DealingACard = true;
                                        DealingTo = DataNetwork1_Int;
                                        DealTimer = 1.0f;
                                        CurrentPlayer = DataNetwork1_Int;

                                        // The state comes from the split doubles-down block for
                                        // this seat, 12 states apart per seat.
                                        CurrentTableState = TableState.Player1SplitDoublesDown + (DataNetwork1_Int * 12);
                                        PlayDealerVoice(GameSounds.Voice_F_PlayerDoubles, DataNetwork1_Int);
                                    }
                                    break;

                                //NetworkMessage.ImSplitAnother
                                case (int)NetworkPacketTypes.Send_SplitHit:
                                    //I got the message, so don't let me do it, since I already did it
                                    if (TheGamer.Id == MainGame.networkSession.LocalGamers[0].Id && !WaitForNextGame && IsPlayerSlot(DataNetwork1_Int))
                                    {
                                        TimeWindow.Close();
                                        // The card is appended to the split hand using
                                        // NumberOfSplitCards as the index, mirroring the main-hand
                                        // hit.
                                        PlayersInfo[DataNetwork1_Int].SplitCards[PlayersInfo[DataNetwork1_Int].NumberOfSplitCards] = TheCardDeck.TakeCard();
                                        PlayersInfo[DataNetwork1_Int].NumberOfSplitCards++;

                                        DealingACard = true;
                                        DealingTo = DataNetwork1_Int;
                                        DealTimer = 1.0f;
                                        CurrentPlayer = DataNetwork1_Int;

                                        CurrentTableState = TableState.Player1SplitHits + (DataNetwork1_Int * 12);
                                        AvatarPlayers[DataNetwork1_Int].PlayCustomAvatarAnimation(1);
                                    }
                                    break;

                                //NetworkMessage.ImSplit
                                case (int)NetworkPacketTypes.Send_Split:
                                    //I got the message, so don't let me do it, since I already did it
                                    if (TheGamer.Id == MainGame.networkSession.LocalGamers[0].Id && !WaitForNextGame && IsPlayerSlot(DataNetwork1_Int))
                                    {
                                        TimeWindow.Close();
                                        // Both hands are cut to one card. The second card moves to
                                        // the split hand, and the split bet copies the main bet.
                                        PlayersInfo[DataNetwork1_Int].NumberOfMainCards = 1;
                                        PlayersInfo[DataNetwork1_Int].NumberOfSplitCards = 1;
                                        PlayersInfo[DataNetwork1_Int].SplitBet = PlayersInfo[DataNetwork1_Int].Bet;
                                        // The split bet is paid from money using the same rule as
                                        // a double. For example, Money 100 with Bet 25 leaves
                                        // Money 75 and SplitBet 25.
                                        if (PlayersInfo[DataNetwork1_Int].Money > (ulong)PlayersInfo[DataNetwork1_Int].SplitBet)
                                            PlayersInfo[DataNetwork1_Int].Money -= (ulong)PlayersInfo[DataNetwork1_Int].SplitBet;
                                        else
                                            PlayersInfo[DataNetwork1_Int].Money = 10;


                                        // This must run before the main hand is dealt into,
                                        // because the next TakeCard overwrites Cards[1].
                                        PlayersInfo[DataNetwork1_Int].SplitCards[0] = PlayersInfo[DataNetwork1_Int].Cards[1];
                                        // The card and chip displays are refreshed once the two
                                        // hands are separated, before the new card is drawn.
                                        UpdatePlayerCards();
                                        UpdateTableChips();

                                        // After the split, the main hand gets its second card,
                                        // which takes NumberOfMainCards from 1 to 2.
                                        PlayersInfo[DataNetwork1_Int].Cards[PlayersInfo[DataNetwork1_Int].NumberOfMainCards] = TheCardDeck.TakeCard();
                                        PlayersInfo[DataNetwork1_Int].NumberOfMainCards++;

                                        DealingACard = true;
                                        DealingTo = DataNetwork1_Int;
                                        DealTimer = 1.0f;
                                        CurrentPlayer = DataNetwork1_Int;

                                        // Play resumes in this seat's hit state for the main hand.
                                        // The split hand is played later through the split states.
                                        CurrentTableState = TableState.Player1Hits + (DataNetwork1_Int * 12);

                                    }
                                    break;

                                //NetworkMessage.ImWaiting
                                case (int)NetworkPacketTypes.Send_ReturnToGame:
                                    if (!IsPlayerSlot(DataNetwork1_Int))
                                        break;
                                    // A player coming back to the game waits for the next hand
                                    // rather than standing in the current one.
                                    PlayersInfo[DataNetwork1_Int].IsStanding = false;
                                    PlayersInfo[DataNetwork1_Int].IsWaiting = true;
                                    break;

                                //NetworkMessage.B1Wave
                                case (int)NetworkPacketTypes.Emote_Wave:
                                    if (!IsPlayerSlot(DataNetwork1_Int))
                                        break;
                                    // Emotes only play an avatar animation on the given seat. They
                                    // do not change any game state.
                                    AvatarPlayers[DataNetwork1_Int].PlayPresetAvatarAnimation(AvatarAnimationPreset.Wave);
                                    break;

                                //NetworkMessage.B1Angry
                                case (int)NetworkPacketTypes.Emote_Angry:
                                    if (!IsPlayerSlot(DataNetwork1_Int))
                                        break;
                                    // Some emotes have separate male and female presets, chosen by
                                    // the avatar's gender.
                                    if (AvatarPlayers[DataNetwork1_Int].IsAvatarMale())
                                        AvatarPlayers[DataNetwork1_Int].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleAngry);
                                    else
                                        AvatarPlayers[DataNetwork1_Int].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleAngry);
                                    break;

                                //NetworkMessage.B1Celebrate
                                case (int)NetworkPacketTypes.Emote_Cheer:
                                    if (!IsPlayerSlot(DataNetwork1_Int))
                                        break;
                                    AvatarPlayers[DataNetwork1_Int].PlayPresetAvatarAnimation(AvatarAnimationPreset.Celebrate);
                                    break;

                                //NetworkMessage.B1Surprised
                                case (int)NetworkPacketTypes.Emote_Shocked:
                                    if (!IsPlayerSlot(DataNetwork1_Int))
                                        break;
                                    if (AvatarPlayers[DataNetwork1_Int].IsAvatarMale())
                                        AvatarPlayers[DataNetwork1_Int].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleSurprised);
                                    else
                                        AvatarPlayers[DataNetwork1_Int].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleShocked);
                                    break;

                                //NetworkMessage.B1Laugh
                                case (int)NetworkPacketTypes.Emote_Cry:
                                    // This emote plays the laugh preset for the avatar's gender.
                                    if (!IsPlayerSlot(DataNetwork1_Int))
                                        break;
                                    if (AvatarPlayers[DataNetwork1_Int].IsAvatarMale())
                                        AvatarPlayers[DataNetwork1_Int].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleLaugh);
                                    else
                                        AvatarPlayers[DataNetwork1_Int].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleLaugh);
                                    break;

                                //NetworkMessage.B1Clap
                                case (int)NetworkPacketTypes.Emote_Clap:
                                    if (!IsPlayerSlot(DataNetwork1_Int))
                                        break;
                                    AvatarPlayers[DataNetwork1_Int].PlayPresetAvatarAnimation(AvatarAnimationPreset.Clap);
                                    break;
                                // Unknown message types are ignored. Any extra fields in such a
                                // packet are dropped when the next one is received.
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A slot is valid only if it indexes both PlayersInfo and AvatarPlayers, because the
        /// handlers above write to both with the same index.
        /// </summary>
        private bool IsPlayerSlot(int index)
        {
            return index >= 0 && index < PlayersInfo.Count() && index < AvatarPlayers.Count();
        }

        /// <summary>
        /// Award indices must be within AwardImages, since the handlers above use them to look up
        /// the favourite icon.
        /// </summary>
        private bool IsAwardIndex(int index)
        {
            return index >= 0 && index < AwardScreenClass.AwardImages.Count();
        }
#endregion

#region Camera and Picture in Pictures
        /// <summary>
        /// Opens the picture-in-picture window aimed at a seat. WhichPlayer -1 aims it at the
        /// dealer and also shows the dealer's total text with its background.
        /// </summary>
        public static void OpenPIPWindow(int WhichPlayer, PIPTypes Type)
            {
                SetPIPCameraStandardPosition(WhichPlayer);
                // InPip records which seat the window is showing. ClosePIPWindow resets it to -1.
                InPip = WhichPlayer;
                // The view matrix is built from PIPPostion, PIPLookAt and VectorUp after the
                // camera-position call, and the same PIPPostion is passed to CreatePIP.
                Matrix.CreateLookAt(ref PIPPostion, ref PIPLookAt, ref VectorUp, out PIPViewMatrix);
                MainGame.GameSystem.CreatePIP(852, 52, 300, 300, "Windows\\PIPBorder", 0.0f, ref PIPPostion, ref PIPViewMatrix, ref PIPProjectionMatrix);
                MainGame.GameSystem.ActivatePIP(true);

                // Only the dealer view gets the text overlay, and its text is refreshed before it
                // is enabled.
                if (WhichPlayer == -1)
                {
                    UpdateDealerPIPText();
                    MainGame.GameSystem.TextSystem.TextObjects[(int)GameBobs.DealerPIPText].Enable(true);
                    GameSystem.CurrentBobSystem.CreateBob((int)GameBobs.DealerPIPTextBackground, 852, 357, (int)GameShapes.DealerPIPTextBackground);
                }
             }

        /// <summary>
        /// Opens the same PIP window with the customise camera position. It hides the dealer text
        /// and its background instead of showing them, and it leaves InPip unchanged.
        /// </summary>
        public static void OpenCustomizePIPWindow()
        {
            SetPIPCameraCustomizePosition();

            Matrix.CreateLookAt(ref PIPPostion, ref PIPLookAt, ref VectorUp, out PIPViewMatrix);

            MainGame.GameSystem.CreatePIP(852, 52, 300, 300, "Windows\\PIPBorder", 0.0f, ref PIPPostion, ref PIPViewMatrix, ref PIPProjectionMatrix);
            MainGame.GameSystem.ActivatePIP(true);

            MainGame.GameSystem.TextSystem.TextObjects[(int)GameBobs.DealerPIPText].Enable(false);
            GameSystem.CurrentBobSystem.SetBobEnabled((int)GameBobs.DealerPIPTextBackground, false);
        }

         /// <summary>
         /// Sets the dealer PIP caption: "Dealer" while the hidden card is face down, "Dealer
         /// Busted" above 21, and otherwise "Dealer: " followed by the total. For example, a total
         /// of 18 shows "Dealer: 18".
         /// </summary>
         static void UpdateDealerPIPText()
        {
                if (!ShowDealerFlippedCard)
                    MainGame.GameSystem.TextSystem.SetText((int)GameBobs.DealerPIPText, "Dealer");
                else
                {
                    if (GetDealersCardTotal() > 21)
                        MainGame.GameSystem.TextSystem.SetText((int)GameBobs.DealerPIPText, "Dealer Busted");
                    else
                    {
                        // StringBuild is a shared builder, so it is cleared before use to avoid
                        // keeping an earlier caption.
                        StringBuild.Remove(0, StringBuild.Length);
                        StringBuild.Append("Dealer: ");
                        StringBuild.Append(GetDealersCardTotal());
                        MainGame.GameSystem.TextSystem.SetText((int)GameBobs.DealerPIPText, StringBuild.ToString());
                    }
                }
        }

        /// <summary>
        /// Undoes the PIP state in reverse: clears InPip, hides the dealer text and background,
        /// then deactivates the window.
        /// </summary>
        public static void ClosePIPWindow()
        {
            InPip = -1;
            MainGame.GameSystem.TextSystem.TextObjects[(int)GameBobs.DealerPIPText].Enable(false);
            GameSystem.CurrentBobSystem.SetBobEnabled((int)GameBobs.DealerPIPTextBackground, false);
            MainGame.GameSystem.ActivatePIP(false);
        }
        #endregion

#region Avatar Animations
        /// <summary>
        /// Gives a seat's avatar a random idle animation, but only when it is not already
        /// animating. This avoids cutting off a running animation such as a hit or an emote.
        /// </summary>
        void AvatarIdle(int Which)
        {
            if (AvatarPlayers[Which].AvatarIsAnimating == false)
            {
                // Next(12) returns 0 to 11. Values 0 to 7 pick a shared standing pose, and 8 to 11
                // pick a gender-specific idle.
                int Repetoire = RandomNumbers.Next(12);
                switch (Repetoire)
                {
                    case 0:
                        AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand0);
                        break;
                    case 1:
                        AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand1);
                        break;
                    case 2:
                        AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand2);
                        break;
                    case 3:
                        AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand3);
                        break;
                    case 4:
                        AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand4);
                        break;
                    case 5:
                        AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand5);
                        break;
                    case 6:
                        AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand6);
                        break;
                    case 7:
                        AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand7);
                        break;
                    // From here on, each value maps to a different preset for male and female
                    // avatars.
                    case 8:
                        if (AvatarPlayers[Which].IsAvatarMale())
                            AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleIdleShiftWeight);
                        else
                            AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleIdleGazing);
                        break;
                    case 9:
                        if (AvatarPlayers[Which].IsAvatarMale())
                            AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleIdleCheckHand);
                        else
                            AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleIdleFixShoe);
                        break;
                    case 10:
                        if (AvatarPlayers[Which].IsAvatarMale())
                            AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleIdleStretch);
                        else
                            AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleIdleCheckNails);
                        break;
                    case 11:
                        if (AvatarPlayers[Which].IsAvatarMale())
                            AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.MaleIdleLookAround);
                        else
                            AvatarPlayers[Which].PlayPresetAvatarAnimation(AvatarAnimationPreset.FemaleIdleShiftWeight);
                        break;
                }
            }
        }

        /// <summary>
        /// Works like AvatarIdle for the dealer, but draws only from the eight shared standing
        /// poses.
        /// </summary>
        void DealerIdle()
        {
            if (DealerAvatar.AvatarIsAnimating == false)
            {
                // Next(8) returns 0 to 7, and each value maps to exactly one case below.
                int Repetoire = RandomNumbers.Next(8);
                switch (Repetoire)
                {
                    case 0:
                        DealerAvatar.PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand0);
                        break;
                    case 1:
                        DealerAvatar.PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand1);
                        break;
                    case 2:
                        DealerAvatar.PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand2);
                        break;
                    case 3:
                        DealerAvatar.PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand3);
                        break;
                    case 4:
                        DealerAvatar.PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand4);
                        break;
                    case 5:
                        DealerAvatar.PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand5);
                        break;
                    case 6:
                        DealerAvatar.PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand6);
                        break;
                    case 7:
                        DealerAvatar.PlayPresetAvatarAnimation(AvatarAnimationPreset.Stand7);
                        break;
                }
            }
        }
        #endregion
    }
}
