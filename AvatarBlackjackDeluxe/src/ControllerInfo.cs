/*
 * Keeps one controller's gamer tag, its save data and the storage device that data is read from
 * and written to. Update throws away the device and data when the tag changes, so a new tag starts
 * from default data until a device is set again. Load tries the main file, then the backup copy,
 * and falls back to defaults.
 */
using Microsoft.Xna.Framework.Storage;


namespace Avatar_Blackjack_Deluxe
{
    public class ControllerInfo
    {
        public string GamerTag = "Unknown";
        public PlayerSaveData SaveData = new PlayerSaveData();
        public StorageDevice Storage;

        public ControllerInfo()
        {}        

        public void Update(string NewTag)
        {
            if (NewTag == GamerTag)
                return;

            GamerTag = NewTag;
            // With Storage null, Save does nothing and Load gives defaults until a device is
            // picked for the new tag.
            Storage = null;
            SaveData = new PlayerSaveData();            
        }

        public void Save()
        {
            
            if (Storage != null)
            {                
                SaveData.Save(Storage, "SavedData");
            }
        }

        public void Load()
        {
            if (Storage == null)
            {
                SaveData = new PlayerSaveData();
                return;
            }

            if (PlayerSaveData.SaveFileExists(Storage, "SavedData"))
            {
                SaveData = PlayerSaveData.Load(Storage, "SavedData");                
                return;
            }

            // The backup is only read when the main file is absent; a main file that exists but
            // fails to load yields defaults from PlayerSaveData.Load instead.
            if (PlayerSaveData.SaveFileExists(Storage, "SavedData_backup"))
            {
                SaveData = PlayerSaveData.Load(Storage, "SavedData_backup");
                return;
            }

                SaveData = new PlayerSaveData();
        }
    }
}
