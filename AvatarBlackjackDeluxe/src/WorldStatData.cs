/*
 * Stores one leaderboard entry: gamer tag, score and rank. CompareTo sorts higher scores first: a
 * score of 300 against 200 returns −1. Equal scores fall back to an ordinal-insensitive
 * string.Compare of the tags, and null or a different type throws ArgumentException.
 */
using System;

namespace Avatar_Blackjack_Deluxe
{
    [Serializable]
    public class WorldStatData : IComparable
    {
        public long Score;
        public long Rank;
        public string GamerTag = "Unknown Gamer";

        public WorldStatData()
        {
        }

        public WorldStatData(String Name, long NewScore)
        {
            GamerTag = Name;
            Score = NewScore;
            // Rank starts at 0 and is not set anywhere in this class.
            Rank = 0;
        }

        public int CompareTo(object obj)
        {   
            if (obj == null)
            {
                throw new ArgumentException
                    ("Can't compare Data to null");
            }

            WorldStatData theWorldStatData = obj as WorldStatData;

            if (theWorldStatData == null)
            {
                throw new ArgumentException
                       ("Tried to compare a World Stats Data with a " + obj.GetType().Name);
            }

            if (Score == theWorldStatData.Score)
            {
                return string.Compare(GamerTag, theWorldStatData.GamerTag);
            }

            if (Score > theWorldStatData.Score) 
            {
                return -1;
            }
           
           return 1;
        }
    }
}
