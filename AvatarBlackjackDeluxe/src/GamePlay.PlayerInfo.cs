/*
 * Defines the record the blackjack table keeps for each seat: the controller and network identity
 * behind it, money and the several bets, the main and split hands as card arrays with separate
 * counts, and flags for turn state and hand results.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

using System.Xml.Serialization;

using TalviTro;

namespace Avatar_Blackjack_Deluxe
{
    public partial class GamePlay : Screen
    {
        /// <summary>
        /// Being a struct, a PlayerInfo is copied on assignment and when passed by value, yet Cards
        /// and SplitCards are arrays, so such copies still point at the same card storage.
        /// </summary>
        public struct PlayerInfo
        {
            public PlayerIndex Controller;
            public byte MultiplayerID;
            public bool IsPlaying;
            /// <summary>
            /// Money is unsigned, so it cannot hold a negative balance, unlike the signed int bets.
            /// </summary>
            public UInt64 Money;
            public int Bet;
            public int FavoriteAward;
            public string Name;
            public Texture2D GamertagIcon;
            public Texture2D FavoriteIcon;
            public NetworkGamer GamerInfo;
            public AvatarDescription Avatar;
            public int[] Cards;
            public int[] SplitCards;
            public int NumberOfMainCards;
            public int NumberOfSplitCards;
            public bool IsStanding;
            public bool IsWaiting;

            public bool IsLocalPlayer;
            public int LocalPlayerUIPosition;
            public int PlayerNumber;

            public bool IsComputerPlayer;
            public int ComputerPlayerNumber;

            public int PreviousBet;

            public bool PlayingSplit;
            public bool Soft;
            public bool SplitSoft;
            public int SplitBet;
            public int InsuranceBet;

            public bool MainHandWon;
            public bool MainHandCharlie;
            public bool MainHandDoubled;
            public bool SplitHandDoubled;
        }


    }
}
