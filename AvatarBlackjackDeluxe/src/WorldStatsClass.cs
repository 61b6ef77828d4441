/*
 * Keeps a ranked high-score list keyed by gamer tag and stores it as XML in a file named
 * "Rankings" inside a container on MainGame.SettingsDevice. Update adds a new player or raises an
 * existing player's best score, then calls Sort to reorder the list and reassign ranks. Changed
 * marks edits not yet written. Save and Load both clear it. Save writes the file plus a "_backup"
 * copy and swallows failures. Load returns an empty list when no connected device exists, and
 * re-sorts what it reads so ranks are recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Avatar_Blackjack_Deluxe
{
    [Serializable]
    public class WorldStatsClass
    {
        /// <summary>
        /// Set when Update changes Data, so callers can tell a save is due.
        /// </summary>
        public bool Changed;

        public System.Collections.Generic.List<WorldStatData> Data = new System.Collections.Generic.List<WorldStatData>();

        /// <summary>
        /// Skips the tag "Player" and scores under 50000. An existing entry changes only for a
        /// strictly higher score: after 60000, a 55000 leaves it at 60000.
        /// </summary>
        public void Update(string GamerTag, long Score) 
        {
            if (GamerTag == "Player")
                return;

            if (Score < 50000)
                return; //no low scores

            int Index = GetGamertagsIndex(ref GamerTag);
            if (Index < 0) //player has not played before
            {
                Data.Add(new WorldStatData(GamerTag, Score));
                Sort();
                Changed = true;
                return;
            }

            if (Data[Index].Score < Score)
            {
                Data[Index].GamerTag = GamerTag;
                Data[Index].Score = Score;
                Sort();
                Changed = true;
            }
        }

        private int GetGamertagsIndex(ref string GamerTag)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i].GamerTag == GamerTag)
                    return i;
            }
            return -1;
        }

        public int GetGamertagsIndex(string GamerTag)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i].GamerTag == GamerTag)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns the stored rank for a known tag. An unknown tag gets the last entry's rank, and
        /// an empty list gives 1.
        /// </summary>
        public long GetGamertagsRank(string GamerTag)
        {
            if (Data.Count == 0)
                return 1;

            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i].GamerTag == GamerTag)
                    return Data[i].Rank;
            }

            return Data[Data.Count - 1].Rank;
        }

        public void Sort()
        {
            // Guards the Data[0] access below.
            if (Data.Count == 0)
                return;
            
            int Rank = 1;
            
            Data.Sort();
            Data[0].Rank = 1;
            // Ranks are dense over the order Data.Sort leaves. For scores 90000, 90000, 70000: i=1
            // is not lower, so it keeps rank 1; i=2 is lower, so it gets rank 2.
            for (int i = 1; i < Data.Count; i++)
            {
                if (Data[i].Score < Data[i - 1].Score)
                    Rank++;
             
                Data[i].Rank = Rank;
            }
        }

        //for storage
        public void Save()
        {
            // Trial mode writes nothing and leaves Changed as it was.
            if (MainGame.GameSystem.IsInTrial)
                return;
            string Filename = "Rankings";

            // Cleared before the device checks, so it ends false even when nothing is written.
            Changed = false;

            Microsoft.Xna.Framework.Storage.StorageDevice Storage = MainGame.SettingsDevice;

            if (Storage == null)
                return;

            if (Storage.IsConnected == false)
                return;

            Microsoft.Xna.Framework.Storage.StorageContainer Container = null;
            try
            {
                Container = Storage.OpenContainer("LANVANIA Casino Slots");
            }
            catch { return; }

            // Any exception while writing or copying is caught. The container is still disposed
            // below.
            try
            {
                string filename = System.IO.Path.Combine(Container.Path, Filename);

                System.IO.Stream stream = System.IO.File.Create(filename);
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(WorldStatsClass));

                serializer.Serialize(stream, this);

                stream.Close();

                string filename2 = System.IO.Path.Combine(Container.Path, Filename + "_backup");

                // The backup sits beside the main file and overwrites any earlier copy.
                System.IO.File.Copy(filename, filename2, true);
            }
            catch
            {
            }

            try
            {
                Container.Dispose();
            }
            catch
            { }

        }

        /// <summary>
        /// Trial mode or a missing or disconnected device reports false.
        /// </summary>
        public static bool SaveFileExists()
        {
            if (MainGame.GameSystem.IsInTrial)
                return false;
            string Filename = "Rankings";

            Microsoft.Xna.Framework.Storage.StorageDevice Storage = MainGame.SettingsDevice;
            if (Storage == null)
                return false;

            if (Storage.IsConnected == false)
                return false;

            Microsoft.Xna.Framework.Storage.StorageContainer Container = Storage.OpenContainer("LANVANIA Casino Slots");

            string filename = System.IO.Path.Combine(Container.Path, Filename);

            bool Exists = System.IO.File.Exists(filename);

            Container.Dispose();

            return Exists;
        }

        public static WorldStatsClass Load()
        {
            string Filename = "Rankings";

            Microsoft.Xna.Framework.Storage.StorageDevice Storage = MainGame.SettingsDevice;
            if (Storage == null)
                return new WorldStatsClass();

            if (Storage.IsConnected == false)
                return new WorldStatsClass();

            Microsoft.Xna.Framework.Storage.StorageContainer Container = Storage.OpenContainer("LANVANIA Casino Slots");

            string filename = System.IO.Path.Combine(Container.Path, Filename);

            // Open the file.
            System.IO.Stream stream = System.IO.File.OpenRead(filename);

            // Read the data from the file.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(WorldStatsClass));

            WorldStatsClass Data = (WorldStatsClass)serializer.Deserialize(System.Xml.XmlReader.Create(stream));
            stream.Close();
            Container.Dispose();

            // Loaded data matches the file, so it is not marked changed. Sort then recomputes
            // every Rank.
            Data.Changed = false;

            Data.Sort();

            return Data;
        }
    }
}
