/*
 * Declares the shared enumerations of the blackjack game: game and table states, sounds, windows,
 * network and session message kinds, drawable object slots, customize-screen rows and award
 * numbers. Most take implicit values counting up from zero in declaration order, so inserting or
 * reordering a member shifts every later value, which matters wherever code adds an offset to a
 * member, as several groups below are laid out for. Some enums carry alias members that reuse an
 * existing value under a second name instead of adding a new one. Members named Max, MaxSounds,
 * MAX or Bobs_Max come last, and each one's value equals the number of members before it.
 */
#region Using Statements
using System;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion
namespace Avatar_Blackjack_Deluxe
{
/// <summary>
/// None is 0, so a field of this type that was never assigned holds None.
/// </summary>
public enum MessageTextType
{
	None,
	NoMoreMatches,
	AllPlaced,
	GameOver,
	WaitingForRound,
	PressYWhenReady,
	WaitForOthers
}
public enum MessageTextState
{
	None,
	Appearing,
	Displaying,
	Disappearing
}
public enum GameState
{
	None,// This is the default state. The game is generally ending or initializing when in this state
	LANVANIAShowingTitleScreen,// Not using sign ins. Try to get the user to sign in
	GameRunning,// main game loop


	ShowPleaseWait,
	TrySetStorageDevice,// the select storage device box is already showing. Just wait for the enum to go to SetStorageDevice
	SetStorageDevice,// the player selected a storage device. Now try to access it to ensure it is good
	ShowingNoSaveBox,// no save device was selected
	ShowingNoSaveMessageBox,// no save device was selected
	ReshowStorageSelection,// reshow the select device option
	ReturnToDashboard,// return to the dashboard at the very end of the game
	RequestExitToDashboard,// allow the system to close the game gracefully
	
	
}
/// <summary>
/// MenuBadSelect has value 0 and the enum has no None member, so an unset GameSounds field holds
/// MenuBadSelect.
/// </summary>
public enum GameSounds
{
	MenuBadSelect,
	ButtonClick,
	FlipCard,
	Blip,
	AwardGot,
	AwardProgress,
	Credits,
	Push,
	Insurance,
	ShuffleCards,
	
	MessageTextAppear,
	RoomBackground,
	
	Win,
	Lose,
	
	/// <summary>
	/// From here to Voice_M_Player21 each voice comes as a pair, female line at an even value and
	/// male line at that value plus one: Voice_F_Bust is 14 and Voice_M_Bust 15, Voice_F_Player21
	/// 48 and Voice_M_Player21 49. Inserting a single member above this point breaks that even and
	/// odd pattern for every pair.
	/// </summary>
	Voice_F_Bust,
	Voice_M_Bust,

	Voice_F_BuyInsurance,
	Voice_M_BuyInsurance,
	
	Voice_F_DealerNoBlackjack,
	Voice_M_DealerNoBlackjack,
	
	Voice_F_5CardCharlie,
	Voice_M_5CardCharlie,

	Voice_F_PlaceBets,
	Voice_M_PlaceBets,
	
	Voice_F_PlayerBlackjack,
	Voice_M_PlayerBlackjack,
	
	Voice_F_PlayerDoubles,
	Voice_M_PlayerDoubles,
	
	Voice_F_PlayerLoses,
	Voice_M_PlayerLoses,
	
	Voice_F_PlayerSplits,
	Voice_M_PlayerSplits,
	
	Voice_F_PlayerStands,
	Voice_M_PlayerStands,

	Voice_F_PlayerWins,
	Voice_M_PlayerWins,
	
	Voice_F_Saving,
	Voice_M_Saving,
	
	Voice_F_Shuffling,
	Voice_M_Shuffling,
	
	Voice_F_GRBonus,
	Voice_M_GRBonus,
	
	Voice_F_GRBonusx2,
	Voice_M_GRBonusx2,
	
	Voice_F_Insurance,
	Voice_M_Insurance,
	
	Voice_F_DealerBlackjack,
	Voice_M_DealerBlackjack,
	
	Voice_F_Player21,
	Voice_M_Player21,
	
	VoicesOn,
	VoicesOff,

	MusicOn,
	MusicOff,
	
	TitleStart,
	TitleLoop,
	TitleStop,
	
	BlackjackSting,
	/// <summary>
	/// Value 58, the count of sounds before it, so it can size a per-sound table; it has to stay
	/// the last member.
	/// </summary>
	MaxSounds
}
/// <summary>
/// Max is 7 and None is counted in it, so six machine kinds lie between None and Max.
/// </summary>
public enum MachineTypes
{
	None,
	Valentines,
	Rodeo,
	Alien,
	Bunny,
	Clown,
	Fish,
	Max
}
/// <summary>
/// Values run from None = 0 through Table_Purple = 12; the alias members below take explicit
/// values, so they add no new numbers.
/// </summary>
public enum UnlockableContent
{
	None,
	Room_SciFi,
	Room_Temple,
	Room_Medieval,
	Room_Standard2,
	Room_Standard3,
	Table_Clouds,
	Table_Planets,
	Table_Balloons,
	Table_Brown,
	Table_Red,
	Table_Blue,
	Table_Purple,
	/// <summary>
	/// The names CustomizeRoom uses for the same unlocks, by the room or table cell each one guards.
	/// </summary>
	Dealer3 = Room_Temple,
	/// <summary>
	/// The digit in an alias name is not its value: Table9 is Table_Clouds, 6, and Dealer2 is
	/// Room_Medieval, 3.
	/// </summary>
	Dealer2 = Room_Medieval,
	Dealer_Any = Room_SciFi,
	Dealer4 = Room_Standard2,
	Dealer5 = Room_Standard3,
	Table2 = Table_Red,
	Table3 = Table_Balloons,
	Table6 = Table_Blue,
	Table9 = Table_Clouds,
	Table8 = Table_Planets,
	Table5 = Table_Purple,
	Table4 = Table_Brown
}
/// <summary>
/// None is 0, so a Windows field that was never assigned holds None.
/// </summary>
public enum Windows
{
	
	None,
	TitleMainMenu,
	Scores,
	GameTypeMenu,
	MultiplayerMenu,
	QuickMatchMenu,
	StartMultiplayerTableOptions,
	JoinSearchWindow,
	GameStatusBox,
	Timer,
	BettingWindow1,
	BettingWindow2,
	BettingWindow3,
	BettingWindow4,
	SelectMoveWindow,
	PauseMenu,
	CustomizeScreen,
	MultiplayerMessageBox,
	TitleHelp,
	TitleInformation,
	Instructions,
	Config,
	StorageWindowMessageBox,
	TellFriendMessageBox,
	TitleQuitMessageBox,
	AwardWindow,
	RankingsWindow,
	SaveDataMessage,
	NotEnoughPlayersBox,
	ResetMessageBox,
	LeaveMessageBox,
    AwardsMessageBox,
    TrialSplash,
    NetworkStatusBox,
    BuyMeScreen,
    BuyNow,
    BuyMeMessageBox,
    ControllerHelp,
    Wins,
    CaptionBox,
    SelectPlayers,
    DefaultMessageBox,
    SelectPlayersMessageBox,
    Customize,
    OnlineTrialMessageBox
}

/// <summary>
/// Internal, unlike the other enums here, so it can't appear in the signature of a public member of
/// a public type; its values run 0 to 6.
/// </summary>
internal enum SessionProperty
{
	Version,
	
	VoiceChat,
	Table,
	Room,
	Dealer,
	CardDecks,
	Robots
}
public enum SlotPacketTypes
{
	AddGamer,
	UpdateRank,
	UpdateScore,
	UpdateWins,
	StartNextRound,
	SetSlots,
	SendReadyForNextRound,
	SendFinalScore,
	FinalScore,
	GivePoints,
	BragAward,
	UpdateAwardIcon,
	ChickenSound,
	RoosterSound,
	PerformMagic,
	SendStartReadyForNextGame,
	SendIsReadyForNextGame,
    RaceWon,
	MyVersion
}

public enum PIPTypes
{
	None,
	Joins,
	WinsMedium,
	WinsBig,
	MiniGame
}

public enum NetworkPacketTypes
{
	AddMe,
	FinishedSendingStartData,
	StartPlayer_ID,
	StartPlayer_Money,
	StartPlayer_Bet,
	StartPlayer_Avatar,
	StartPlayer_IsComputerPlayer,
	FromHost_StartNextHand,
	FromHost_CardDeck,
	FromHost_Dealer,
	FromHost_Room,
	FromHost_Table,
	FromHost_PlayerNumber,
	Send_Bet,
	Send_SplitBet,
	Send_InsuranceBet,
	Send_Hit,
	Send_Stand,
	Send_DoubleDown,
	Send_Split,
	Send_SplitHit,
	Send_SplitStand,
	Send_SplitDoubleDown,
	Send_ReturnToGame,
	Emote_Cheer,
	Emote_Clap,
	Emote_Shocked,
	Emote_Angry,
	Emote_Cry,
	Emote_Wave,
	FavoriteIconChanged,
	FromHost_CurrentStep
}
/// <summary>
/// None is 0, so a TableState field that was never assigned starts at None, which is also NewRound.
/// </summary>
public enum TableState
{
	None,
	
	WaitingForOnlineData,
	WaitingForPlayers,

	StartBetting,
	TakingBets,
	EndBetting,
	Shuffling,
	DealCards,
	DealingCards,
	/// <summary>
	/// The deal steps run in deal order, seats 1 to 7 and then the dealer, twice over, so adding
	/// one moves to the next card dealt: DealPlayer7Card1 + 1 is DealDealerCard1, and
	/// DealDealerCard1 + 1 is DealPlayer1Card2.
	/// </summary>
	DealPlayer1Card1,
	DealPlayer2Card1,
	DealPlayer3Card1,
	DealPlayer4Card1,
	DealPlayer5Card1,
	DealPlayer6Card1,
	DealPlayer7Card1,
	DealDealerCard1,
	DealPlayer1Card2,
	DealPlayer2Card2,
	DealPlayer3Card2,
	DealPlayer4Card2,
	DealPlayer5Card2,
	DealPlayer6Card2,
	DealPlayer7Card2,
	DealDealerCard2,
	EndDealCards,
	CheckInsurance,
	ProcessInsurance,
	EndInsurance,
	CheckBlackjackSpeech,
	CheckDealerBlackjack,
	
	/// <summary>
	/// Every seat block from Player1 to Player7 has the same twelve steps in the same order,
	/// BeginTurn through EndTurn, which the seat * 12 step relies on: Player1Hits + 2 * 12 is
	/// Player3Hits. Adding or removing a step in one block shifts every later seat's steps.
	/// </summary>
	Player1BeginTurn,
	Player1ProcessTurn,
	Player1DoublesDown,
	Player1Hits,
	Player1Splits,
	Player1Busts,
	Player1SplitBeginTurn,
	Player1ProcessSplitTurn,
	Player1SplitDoublesDown,
	Player1SplitBusts,
	Player1SplitHits,
	Player1EndTurn,

	Player2BeginTurn,
	Player2ProcessTurn,
	Player2DoublesDown,
	Player2Hits,
	Player2Splits,
	Player2Busts,
	Player2SplitBeginTurn,
	Player2ProcessSplitTurn,
	Player2SplitDoublesDown,
	Player2SplitBusts,
	Player2SplitHits,
	Player2EndTurn,

	Player3BeginTurn,
	Player3ProcessTurn,
	Player3DoublesDown,
	Player3Hits,
	Player3Splits,
	Player3Busts,
	Player3SplitBeginTurn,
	Player3ProcessSplitTurn,
	Player3SplitDoublesDown,
	Player3SplitBusts,
	Player3SplitHits,
	Player3EndTurn,

	Player4BeginTurn,
	Player4ProcessTurn,
	Player4DoublesDown,
	Player4Hits,
	Player4Splits,
	Player4Busts,
	Player4SplitBeginTurn,
	Player4ProcessSplitTurn,
	Player4SplitDoublesDown,
	Player4SplitBusts,
	Player4SplitHits,
	Player4EndTurn,

	Player5BeginTurn,
	Player5ProcessTurn,
	Player5DoublesDown,
	Player5Hits,
	Player5Splits,
	Player5Busts,
	Player5SplitBeginTurn,
	Player5ProcessSplitTurn,
	Player5SplitDoublesDown,
	Player5SplitBusts,
	Player5SplitHits,
	Player5EndTurn,

	Player6BeginTurn,
	Player6ProcessTurn,
	Player6DoublesDown,
	Player6Hits,
	Player6Splits,
	Player6Busts,
	Player6SplitBeginTurn,
	Player6ProcessSplitTurn,
	Player6SplitDoublesDown,
	Player6SplitBusts,
	Player6SplitHits,
	Player6EndTurn,

	Player7BeginTurn,
	Player7ProcessTurn,
	Player7DoublesDown,
	Player7Hits,
	Player7Splits,
	Player7Busts,
	Player7SplitBeginTurn,
	Player7ProcessSplitTurn,
	Player7SplitDoublesDown,
	Player7SplitBusts,
	Player7SplitHits,
	Player7EndTurn,
	ComputerPause,
	DealerHasBlackjack,
	DealersTurn,
	Dealer_FlipCard,
	Dealer_Process,
	Dealer_Busts,
	/// <summary>
	/// Payout steps alternate main hand and split hand for each seat, so one seat's payouts are two
	/// apart from the next: PayoutPlayer1 + 2 * 2 is PayoutPlayer3, and PayoutPlayer3 + 1 is
	/// PayoutPlayer3Split.
	/// </summary>
	PayoutPlayer1,
	PayoutPlayer1Split,
	PayoutPlayer2,
	PayoutPlayer2Split,
	PayoutPlayer3,
	PayoutPlayer3Split,
	PayoutPlayer4,
	PayoutPlayer4Split,
	PayoutPlayer5,
	PayoutPlayer5Split,
	PayoutPlayer6,
	PayoutPlayer6Split,
	PayoutPlayer7,
	PayoutPlayer7Split,
	EndGamePause,
	CheckShuffle,
	StartSave,
	Saving,
	ExitToTitleScreen,
	StartMultiplayerAsHost,
	StartMultiplayerAsClient,
	WaitingForHost,
	/// <summary>
	/// The names the card-landing code and ProcessHost use for the steps above. The Player1 names
	/// are Player1 steps, so adding seat * 12 gives the same step of another seat. A round starts
	/// from None, the state StartGame leaves the table in.
	/// </summary>
	NewRound = None,
	/// <summary>
	/// These aliases add no values, so WaitingForHost stays the highest. A switch can't list an
	/// alias and its target as separate cases, and ToString of such a value can give either name,
	/// so compare values rather than printed names.
	/// </summary>
	Player1Turn = Player1BeginTurn,
	Player1DoubleDeal = Player1DoublesDown,
	Player1ExtraDeal = Player1Hits,
	Player1BustedPause = Player1Busts,
	Player1SplitTurn = Player1SplitBeginTurn,
	Player1SplitDoubleDeal = Player1SplitDoublesDown,
	Player1SplitBustedPause = Player1SplitBusts,
	Player1DoubleSplitTurn = Player1SplitHits,
	Player1StandingPause = Player1EndTurn
}
/// <summary>
/// Max is 16, the count of slots before it; CardShape1 to CardShape12 hold 1 to 12, so CardShapeN
/// equals N.
/// </summary>
public enum TitleScreenBobs
{
	Background,
	CardShape1,
	CardShape2,
	CardShape3,
	CardShape4,
	CardShape5,
	CardShape6,
	CardShape7,
	CardShape8,
	CardShape9,
	CardShape10,
	CardShape11,
	CardShape12,
	ForeGround,
	Copyright1,
	Copyright2,
	
	Max
}

/// <summary>
/// Values count up from TableBackdrop = 0, and Bobs_Max is the total slot count; several groups
/// below are laid out so a member can be reached by adding an offset to the first one.
/// </summary>
public enum TableBobs
{
	TableBackdrop,
	Menu_Shape_PlayerBalloonTop,
	Menu_Shape_PlayerBalloonBottom,
	Menu_Shape_PlayerBalloonBlank,
	Menu_Shape_PlayerBalloonBlankHighlighted,
	UI_Shape_BetText,
	UI_Shape_JoinText,

	UI_Shape_CloseTable,

	PlayerText_Shape_Blackjack,
	PlayerText_Shape_Push,
	PlayerText_Shape_Bust,
	PlayerText_Shape_Win,
	PlayerText_Shape_Lose,
	PlayerText_Shape_5Card,

	/// <summary>
	/// Four suits, clubs, diamonds, hearts, spades, each running Ace to King, so a card's slot is
	/// Cards_Shape_ClubsAce + suit * 13 + (rank - 1) with Ace as rank 1 and clubs as suit 0: the
	/// seven of hearts gives 14 + 26 + 6 = 46, Cards_Shape_Hearts7. Cards_Shape_Back follows at 66.
	/// </summary>
	Cards_Shape_ClubsAce,
	Cards_Shape_Clubs2,
	Cards_Shape_Clubs3,
	Cards_Shape_Clubs4,
	Cards_Shape_Clubs5,
	Cards_Shape_Clubs6,
	Cards_Shape_Clubs7,
	Cards_Shape_Clubs8,
	Cards_Shape_Clubs9,
	Cards_Shape_Clubs10,
	Cards_Shape_ClubsJack,
	Cards_Shape_ClubsQueen,
	Cards_Shape_ClubsKing,
	Cards_Shape_DiamondsAce,
	Cards_Shape_Diamonds2,
	Cards_Shape_Diamonds3,
	Cards_Shape_Diamonds4,
	Cards_Shape_Diamonds5,
	Cards_Shape_Diamonds6,
	Cards_Shape_Diamonds7,
	Cards_Shape_Diamonds8,
	Cards_Shape_Diamonds9,
	Cards_Shape_Diamonds10,
	Cards_Shape_DiamondsJack,
	Cards_Shape_DiamondsQueen,
	Cards_Shape_DiamondsKing,
	Cards_Shape_HeartsAce,
	Cards_Shape_Hearts2,
	Cards_Shape_Hearts3,
	Cards_Shape_Hearts4,
	Cards_Shape_Hearts5,
	Cards_Shape_Hearts6,
	Cards_Shape_Hearts7,
	Cards_Shape_Hearts8,
	Cards_Shape_Hearts9,
	Cards_Shape_Hearts10,
	Cards_Shape_HeartsJack,
	Cards_Shape_HeartsQueen,
	Cards_Shape_HeartsKing,
	Cards_Shape_SpadesAce,
	Cards_Shape_Spades2,
	Cards_Shape_Spades3,
	Cards_Shape_Spades4,
	Cards_Shape_Spades5,
	Cards_Shape_Spades6,
	Cards_Shape_Spades7,
	Cards_Shape_Spades8,
	Cards_Shape_Spades9,
	Cards_Shape_Spades10,
	Cards_Shape_SpadesJack,
	Cards_Shape_SpadesQueen,
	Cards_Shape_SpadesKing,
	Cards_Shape_Back,

	GoldenRoyalBonus,
	GoldenRoyalBonus00,
	GoldenRoyalBonus1,
	GoldenRoyalBonus2,
	GoldenRoyalBonus3,
	GoldenRoyalBonus4,
	GoldenRoyalBonus5,
	GoldenRoyalBonus6,
	GoldenRoyalBonus7,
	GoldenRoyalBonus8,
	GoldenRoyalBonus9,

	/// <summary>
	/// Each group of four from here through Text_Player4BetAmount lists seats 1 to 4 in order, so a
	/// seat's member is the Player1 member plus the zero-based seat index: UI_Player1_GamerIcon + 2
	/// is UI_Player3_GamerIcon.
	/// </summary>
	UI_Player1_BetText,
	UI_Player2_BetText,
	UI_Player3_BetText,
	UI_Player4_BetText,

	UI_Player1_JoinText,
	UI_Player2_JoinText,
	UI_Player3_JoinText,
	UI_Player4_JoinText,

	UI_Player1_GamerIconBorder,
	UI_Player2_GamerIconBorder,
	UI_Player3_GamerIconBorder,
	UI_Player4_GamerIconBorder,

	UI_Player1_GamerIcon,
	UI_Player2_GamerIcon,
	UI_Player3_GamerIcon,
	UI_Player4_GamerIcon,

	UI_Player1_ChatIcon,
	UI_Player2_ChatIcon,
	UI_Player3_ChatIcon,
	UI_Player4_ChatIcon,
	
	UI_Player1_HostIcon,
	UI_Player2_HostIcon,
	UI_Player3_HostIcon,
	UI_Player4_HostIcon,

	Text_DealerCardsTotal,
	
	Text_Player1InsuranceCost,
	Text_Player2InsuranceCost,
	Text_Player3InsuranceCost,
	Text_Player4InsuranceCost,

	Text_Player1CardTotal,
	Text_Player2CardTotal,
	Text_Player3CardTotal,
	Text_Player4CardTotal,
	
	Text_Player1SplitCardTotal,
	Text_Player2SplitCardTotal,
	Text_Player3SplitCardTotal,
	Text_Player4SplitCardTotal,

	Text_Player1BetAmount,
	Text_Player2BetAmount,
	Text_Player3BetAmount,
	Text_Player4BetAmount,

	DealerCards_1,
	DealerCards_2,
	DealerCards_3,
	DealerCards_4,
	DealerCards_5,
	DealerCards_6,
	DealerCards_7,
	DealerCards_8,
	DealerCards_9,
	DealerCards_10,
	DealerCards_11,

	SHAPE_Chip_5,
	SHAPE_Chip_10,
	SHAPE_Chip_20,
	SHAPE_Chip_25,
	SHAPE_Chip_50,
	SHAPE_Chip_100,
	SHAPE_Chip_200,
	SHAPE_Chip_250,
	SHAPE_Chip_500,
	
	ChatOn,
	ChatOff,

	CHIPS_Player1_1,
	CHIPS_Player2_1,
	CHIPS_Player3_1,
	CHIPS_Player4_1,
	CHIPS_Player2_2,
	CHIPS_Player1_2,

	CHIPS_Player3_2,
	CHIPS_Player4_2,

	CHIPS_Player1_Split_1,
	CHIPS_Player2_Split_1,
	CHIPS_Player3_Split_1,
	CHIPS_Player4_Split_1,
	CHIPS_Player1_Split_2,
	CHIPS_Player2_Split_2,
	CHIPS_Player3_Split_2,
	CHIPS_Player4_Split_2,
	
	FavoriteAwardPlayer1,
	FavoriteAwardPlayer2,
	FavoriteAwardPlayer3,
	FavoriteAwardPlayer4,
	
	/// <summary>
	/// Each seat's card block is eleven members wide, for all four seats, so the same slot of the
	/// next seat lies eleven further on: Player1Cards_1 + 11 is Player2Cards_1.
	/// </summary>
	Player1Cards_1,
	Player1Cards_2,
	Player1Cards_3,
	Player1Cards_4,
	Player1Cards_5,
	Player1SplitCards_1,
	Player1SplitCards_2,
	Player1SplitCards_3,
	Player1Cards_9,
	Player1Cards_10,
	Player1Cards_11,

	Player2Cards_1,
	Player2Cards_2,
	Player2Cards_3,
	Player2Cards_4,
	Player2Cards_5,
	Player2SplitCards_1,
	Player2Cards_7,
	Player2Cards_8,
	Player2Cards_9,
	Player2Cards_10,
	Player2Cards_11,

	Player3Cards_1,
	Player3Cards_2,
	Player3Cards_3,
	Player3Cards_4,
	Player3Cards_5,
	Player3SplitCards_1,
	Player3Cards_7,
	Player3Cards_8,
	Player3Cards_9,
	Player3Cards_10,
	Player3Cards_11,

	Player4Cards_1,
	Player4Cards_2,
	Player4Cards_3,
	Player4Cards_4,
	Player4Cards_5,
	Player4SplitCards_1,
	Player4Cards_7,
	Player4Cards_8,
	Player4Cards_9,
	Player4Cards_10,
	Player4Cards_11,
	
	Bobs_Cards_End,


	Text_Player1Name,
	Text_Player2Name,
	Text_Player3Name,
	Text_Player4Name,

	Text_Player1Rank,
	Text_Player2Rank,
	Text_Player3Rank,
	Text_Player4Rank,

	Text_Player1TicketsAmount,
	Text_Player2TicketsAmount,
	Text_Player3TicketsAmount,
	Text_Player4TicketsAmount,

	PlayerText_Bob_1,
	PlayerText_Bob_2,
	PlayerText_Bob_3,
	PlayerText_Bob_4,
	
	PlayerSplitText_Bob_1,
	PlayerSplitText_Bob_2,
	PlayerSplitText_Bob_3,
	PlayerSplitText_Bob_4,

	DealerCardText_Bob,
	MovingCard_Bob,
	DealerSpeechBalloon_Left,
	DealerSpeechBalloon_Middle,
	DealerSpeechBalloon_Right,
	DealerSpeechBalloon_TextObject,

	/// <summary>
	/// Top, Bottom, LineTop and LineBottom each hold one member per seat, seats 1 to 4 in order.
	/// </summary>
	DynamicMenuTopPlayer1,
	DynamicMenuTopPlayer2,
	DynamicMenuTopPlayer3,
	DynamicMenuTopPlayer4,
	DynamicMenuBottomPlayer1,
	DynamicMenuBottomPlayer2,
	DynamicMenuBottomPlayer3,
	DynamicMenuBottomPlayer4,
	DynamicMenuLineTopPlayer1,
	DynamicMenuLineTopPlayer2,
	DynamicMenuLineTopPlayer3,
	DynamicMenuLineTopPlayer4,
	DynamicMenuLineBottomPlayer1,
	DynamicMenuLineBottomPlayer2,
	DynamicMenuLineBottomPlayer3,
	DynamicMenuLineBottomPlayer4,

	DynamicMenuLine1Player1,
	DynamicMenuLine1Player2,
	DynamicMenuLine1Player3,
	DynamicMenuLine1Player4,
	DynamicMenuLine2Player1,
	DynamicMenuLine2Player2,
	DynamicMenuLine2Player3,
	DynamicMenuLine2Player4,
	DynamicMenuLine3Player1,
	DynamicMenuLine3Player2,
	DynamicMenuLine3Player3,
	DynamicMenuLine3Player4,
	DynamicMenuLine4Player1,
	DynamicMenuLine4Player2,
	DynamicMenuLine4Player3,
	DynamicMenuLine4Player4,
	DynamicMenuLine5Player1,
	DynamicMenuLine5Player2,
	DynamicMenuLine5Player3,
	DynamicMenuLine5Player4,
	DynamicMenuLine6Player1,
	DynamicMenuLine6Player2,
	DynamicMenuLine6Player3,
	DynamicMenuLine6Player4,
	DynamicMenuLine7Player1,
	DynamicMenuLine7Player2,
	DynamicMenuLine7Player3,
	DynamicMenuLine7Player4,

	DynamicMenuMoreUpPlayer1,
	DynamicMenuMoreUpPlayer2,
	DynamicMenuMoreUpPlayer3,
	DynamicMenuMoreUpPlayer4,
	DynamicMenuMoreDownPlayer1,
	DynamicMenuMoreDownPlayer2,
	DynamicMenuMoreDownPlayer3,
	DynamicMenuMoreDownPlayer4,
	
	NameList_Title_Player1,
	NameList_Title_Player2,
	NameList_Title_Player3,
	NameList_Title_Player4,

	/// <summary>
	/// Same layout as the menu lines, seven lines of four seats: NameList_Line5_Player4 is
	/// NameList_Line1_Player1 + 4 * 4 + 3 = + 19.
	/// </summary>
	NameList_Line1_Player1,
	NameList_Line1_Player2,
	NameList_Line1_Player3,
	NameList_Line1_Player4,
	NameList_Line2_Player1,
	NameList_Line2_Player2,
	NameList_Line2_Player3,
	NameList_Line2_Player4,
	NameList_Line3_Player1,
	NameList_Line3_Player2,
	NameList_Line3_Player3,
	NameList_Line3_Player4,
	NameList_Line4_Player1,
	NameList_Line4_Player2,
	NameList_Line4_Player3,
	NameList_Line4_Player4,
	NameList_Line5_Player1,
	NameList_Line5_Player2,
	NameList_Line5_Player3,
	NameList_Line5_Player4,
	NameList_Line6_Player1,
	NameList_Line6_Player2,
	NameList_Line6_Player3,
	NameList_Line6_Player4,
	NameList_Line7_Player1,
	NameList_Line7_Player2,
	NameList_Line7_Player3,
	NameList_Line7_Player4,
	

	Menu_Shape_LeaveTable,
	Menu_Bob_LeaveTablePlayer1,
	Menu_Bob_LeaveTablePlayer2,
	Menu_Bob_LeaveTablePlayer3,
	Menu_Bob_LeaveTablePlayer4,

	CardBack_2,
	CardBack_3,
	CardBack_4,
	CardBack_5,
	CardBack_6,

	ResWidth,
	ResHeight,
	TestScaled1,
	TestScaled2,
	TestText,
	AwardBox,
	/// <summary>
	/// Award1 directly follows AwardBox and the numbers run on unbroken, so AwardN is AwardBox + N
	/// for N from 1 to 20.
	/// </summary>
	Award1,
	Award2,
	Award3,
	Award4,
	Award5,
	Award6,
	Award7,
	Award8,
	Award9,
	Award10,
	Award11,
	
	Award12,
	Award13,
	Award14,
	Award15,
	Award16,
	Award17,
	Award18,
	Award19,
	Award20,

	/// <summary>
	/// Equals the number of slots before it; keep it last so it stays the total.
	/// </summary>
	Bobs_Max,
}
/// <summary>
/// MAX is 9, the count of members before it with None included.
/// </summary>
public enum TutorialScreens
{
	None,
	SlotSpins,
	SelectShape,
	SelectTicket,

	GameTimed,

	ShapePlaced,
	TicketFlipped,
	MoveScratchBox,
	Multiplier,

	MAX,
}
/// <summary>
/// One is 0, so casting to int gives the zero-based seat index, with Four giving 3, and an unset
/// field holds One.
/// </summary>
public enum PlayerNumber
{
	One,
	Two,
	Three,
	Four
}
/// <summary>
/// None is last, at 4, not 0, so a MoveOption field that was never assigned holds Hit rather than
/// None.
/// </summary>
public enum MoveOption
{
	Hit,
	Stand,
	DoubleDown,
	Split,
	None
}
/// <summary>
/// Award numbers of MainGame.CreateAwardData that a natural blackjack counts: a won hand, and
/// one or two In the Green cards in it.
/// </summary>
public enum AwardTypes
{
	/// <summary>
	/// Values are set explicitly, so reordering members keeps them fixed, and they need not be
	/// contiguous.
	/// </summary>
	Award_Player_Defeated_Dealer_21 = 1,
	Award_BeatTheMachine_BaccaratBonus = 2,
	Award_BeatTheMachine_BaccaratBonusPlus = 11
}
/// <summary>
/// Award numbers of MainGame.CreateAwardData that a hand settled at payout counts.
/// </summary>
public enum Achievements
{
	/// <summary>
	/// One number can occur in more than one of these enums: Achievements.CoconutsAward and
	/// AwardTypes.Award_BeatTheMachine_BaccaratBonusPlus are both 11, so match them as numbers,
	/// which needs a cast across enum types.
	/// </summary>
	BeatTheDealer = 1,
	GoldenHand = 2,
	DoubleAtTheBar = 9,
	AceRacer = 10,
	CoconutsAward = 11
}
/// <summary>
/// Award numbers of MainGame.CreateAwardData that the dealer's lines count: a Five Card Charlie
/// counts awards 3 and 4, a blackjack 5 and 7, a loss 6 and a Charlie on both split hands 12.
/// </summary>
public enum PlayerAwards
{
	FiveCardWin = 3,
	FiveCardHand = 4,
	BlackjackWin = 5,
	HandLost = 6,
	Blackjack = 7,
	FiveCardWinBothHands = 12
}
/// <summary>
/// Option codes the title menu closes with (TitleMainMenu's OptionData).
/// </summary>
public enum TitleMenuItems
{
	/// <summary>
	/// No names exist for 1 to 7, so an option code in that range casts to an unnamed
	/// TitleMenuItems value rather than failing.
	/// </summary>
	Start = 0,
	Quit = 8
}
/// <summary>
/// The rows of the customize screen, top to bottom: three toggle rows, then two room rows and two
/// table rows.
/// </summary>
public enum MarkerLocations
{
	/// <summary>
	/// Values 0 to 6 follow the rows' top-to-bottom order, so moving down one row is + 1, and
	/// Table_20, 6, is the last row.
	/// </summary>
	Dealer,
	Player,
	Robot,
	Room_10,
	Room_20,
	Table_10,
	Table_20
}
/// <summary>
/// Child slots of the customize screen. The fourteen overlays take the background's slots from
/// Checked on, so Checked stays after its other children; Default is the background's slot in the
/// main window.
/// </summary>
public enum CUstomizeChildren
{
	/// <summary>
	/// Values 0 to 4 in declaration order; Checked is 3 and Default 4, the highest.
	/// </summary>
	Marker,
	Max7,
	Robots,
	Checked,
	Default
}
/// <summary>
/// The customize screen's sounds, by the menu sounds the other windows play.
/// </summary>
public enum SoundEffects
{
	/// <summary>
	/// Each member carries the GameSounds value it names, so (GameSounds)SoundEffects.Move gives
	/// GameSounds.Blip; C# needs the explicit cast in either direction between the two enums.
	/// </summary>
	Move = GameSounds.Blip,
	Chosen = GameSounds.ButtonClick,
	Cancel = GameSounds.MenuBadSelect
}
}
