/*
 * Holds one player's saved progress: money starting at 500, 13 content unlock flags and 13 award
 * records. UpdateAward adds progress against the required amounts in MainGame.AwardData and
 * unlocks the linked content when an award completes. Save writes the object as XML into the
 * game's storage container and then copies the file to a "_backup" file. Load and SaveFileExists
 * open and dispose the container on each call. Errors end up as defaults or false rather than
 * exceptions, and trial mode neither saves nor reports existing files.
 */
using System;
using System.IO;

using Microsoft.Xna.Framework.Storage;


namespace Avatar_Blackjack_Deluxe
{
        
    /// <summary>
    /// One award's saved state; XmlSerializer needs the public parameterless constructor and public
    /// fields to read and write it.
    /// </summary>
    [Serializable]
    public class PlayerAwardSaveData
    {
        public int Number;
        public int Progress;
        public bool Complete;

        public PlayerAwardSaveData()
        {

        }
    }

    public class PlayerSaveData
    {
        public int FavoriteAward; 
        public ulong Money;
        /// <summary>
        /// Both arrays are indexed 0 to 12 by award or content number; any other index throws.
        /// </summary>
        public Boolean[] ContentUnlocked = new Boolean[13];
        public PlayerAwardSaveData[] AwardSaveData = new PlayerAwardSaveData[13];

        public PlayerSaveData()
        {
            Money = 500;
             
            for (int i = 0; i < 13; i++)
            {
                AwardSaveData[i] = new PlayerAwardSaveData();
            }
        }

        public Boolean IsContentUnlocked(int Which)
        {
            return ContentUnlocked[Which];
        }

        public Boolean IsAwardCompleted(int Which)
        {
            return AwardSaveData[Which].Complete;
        }

        /// <summary>
        /// Progress is capped at the required amount: with 10 required, progress 8 plus 5 gives 13,
        /// which is set to 10, marks the award complete and unlocks its content. The result is also
        /// true if the award was already complete.
        /// </summary>
        public Boolean UpdateAward(int Which, int HowMuch)
        {
            AwardSaveData[Which].Progress += HowMuch;

            if (AwardSaveData[Which].Progress >= MainGame.AwardData[Which].Required)
            {
                AwardSaveData[Which].Progress = MainGame.AwardData[Which].Required;
                AwardSaveData[Which].Complete = true;
                ContentUnlocked[(int)MainGame.AwardData[Which].Unlocks] = true;
            }

            return AwardSaveData[Which].Complete;
        }

        public int GetAwardProgress(int Which)
        {
            return AwardSaveData[Which].Progress;
        }

        public void ResetAwards()
        {
            // The loop starts at 1, so the award record at index 0 keeps its progress.
            for (int i = 1; i < 13; i++)
            {
                AwardSaveData[i] = new PlayerAwardSaveData();
            }
        }

        public void Save(StorageDevice Storage, string SaveFileName)
        {
            if (MainGame.GameSystem.IsInTrial)
                return;

            try
            {
                if (Storage == null)
                {
                    return;
                }

                if (!Storage.IsConnected)
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            StorageContainer TheContainer = null;

            try
            {                
                TheContainer = Storage.OpenContainer("Avatar Blackjack Deluxe");
            }
            catch
            {
                return;
            }

            try
            {
                // Serialization fails before the copy, so the copy only runs after the main file
                // is fully written, and a failed save leaves the earlier backup in place.
                string MainPath = Path.Combine(TheContainer.Path, SaveFileName);
               
                Stream stream = File.Create(MainPath);

                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PlayerSaveData));
                serializer.Serialize(stream, this);
                stream.Close();

                string BackupPath = Path.Combine(TheContainer.Path, SaveFileName + "_backup");
                File.Copy(MainPath, BackupPath, true);
            }
            catch
            {

            }

            try
            {
                TheContainer.Dispose();

            }
            catch
            {

            }

            
        }

        /// <summary>
        /// Returns false in trial mode, with no device, with a disconnected device or on any
        /// storage error, so Load also returns defaults in those cases.
        /// </summary>
        public static Boolean SaveFileExists(StorageDevice Storage, string SaveFileName)
        {
            if (MainGame.GameSystem.IsInTrial)
                return false;

            try
            {
                if (Storage == null)
                {
                    return false;
                }

                if (!Storage.IsConnected)
                {
                    return false;
                }

                StorageContainer TheContainer = Storage.OpenContainer("Avatar Blackjack Deluxe");
                
                string FilePath = Path.Combine(TheContainer.Path, SaveFileName);           

                Boolean Result = File.Exists(FilePath);
                
                TheContainer.Dispose();
                
                return Result;
            }
            catch
            {
                return false;
            }
            
        }


        public static PlayerSaveData Load(StorageDevice Storage, string FileName)
        {
            try
            {
                if (Storage == null)
                {
                    return new PlayerSaveData();
                }

                if (!Storage.IsConnected)
                {
                    return new PlayerSaveData();
                }

                // Load gives a fresh PlayerSaveData (500 money, nothing unlocked) on every failure
                // path: no device, disconnected, missing file, or an error in reading or
                // deserializing through the outer catch.
                if (!SaveFileExists(Storage, FileName))
                {
                    return new PlayerSaveData();
                }   

                StorageContainer TheContainer = Storage.OpenContainer("Avatar Blackjack Deluxe");
                
                string FilePath = Path.Combine(TheContainer.Path, FileName);

                
                Stream stream = null;
                System.Xml.XmlReader reader = null;
                PlayerSaveData ReturnSaveData;
                try
                {
                    stream = File.OpenRead(FilePath);
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PlayerSaveData));

                    // A throw here closes the reader, stream and container before the outer catch runs.
                    reader = System.Xml.XmlReader.Create(stream);
                    ReturnSaveData = (PlayerSaveData)serializer.Deserialize(reader);
                }
                catch
                {
                    if (reader != null)
                        reader.Close();
                    if (stream != null)
                        stream.Close();
                    TheContainer.Dispose();
                    throw;
                }

                stream.Close();
                
                TheContainer.Dispose();

                return ReturnSaveData;

            }
            catch
            {
                return new PlayerSaveData();
            }
        }
    }
}
