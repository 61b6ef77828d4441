using System;

using Microsoft.Xna.Framework.Storage;


using System.IO;
using System.Xml.Serialization;


namespace Avatar_Blackjack_Deluxe
{
    /// <summary>
    /// Settings saved as XML; XmlSerializer writes only public fields, so new settings need to be
    /// public to be kept.
    /// </summary>
    [Serializable]
    public class SoundConfigData
    {
        const string configFilename = "Config";
        /// <summary>
        /// The container name decides where settings are stored; renaming it leaves previously
        /// saved settings unread.
        /// </summary>
        const string containerName = "LANVANIA Casino Slots";

        public float MusicVolume = 1f;
        public float SoundVolume = 1f;

        //Number of locked theme pieces.
        public bool[] LockedTables = new bool[8];
        public bool[] LockedChairs = new bool[8];
        public bool[] LockedFloors = new bool[8];
        public SoundConfigData()
        {
            MusicVolume = 1f;
            SoundVolume = 1.0f;
            for (int i = 0; i < 8; i++)
            {
                LockedChairs[i] = true;
                LockedTables[i] = true;
                LockedFloors[i] = true;
            }

            // Defaults unlock only chair 0, tables 3 and 4 and floor 0; everything else starts
            // locked.
            LockedChairs[0] = false;
            LockedTables[3] = false;
            LockedTables[4] = false;
            LockedFloors[0] = false;

            UseSmallNameplates = false;
        }

        public bool DisableAutoVibrate;
        public bool UseSmallNameplates;

        //Save sound config.
        public void Save()
        {
            string filename = configFilename;


            // With no storage device chosen, or one that has been removed, saving is silently
            // skipped.
            if (MainGame.SettingsDevice == null)
            {
                return;
            }
            if (!MainGame.SettingsDevice.IsConnected)
            {
                return;
            }

            StorageContainer container = MainGame.SettingsDevice.OpenContainer(containerName);

            //Get the path of the save game.
            string fullpath = Path.Combine(container.Path, filename);

            //Open the file, creating it if necessary.
            Stream stream = File.Create(fullpath);

            //Convert the object to XML data and put it in the stream.
            XmlSerializer serializer = new XmlSerializer(typeof(SoundConfigData));
            serializer.Serialize(stream, this);

            //Close the file.
            stream.Close();

            //Dispose of the container.
            container.Dispose();
        }



        public bool SaveFileExists()
        {
            //File name.
            string filename = configFilename;

            if (MainGame.SettingsDevice == null)
            {
                return false;
            }
            if (!MainGame.SettingsDevice.IsConnected)
            {
                return false;
            }

            //Open the device.
            StorageContainer container = MainGame.SettingsDevice.OpenContainer(containerName);

            //Get the path of the save game.
            string fullpath = Path.Combine(container.Path, filename);

            bool ReturnValue = File.Exists(fullpath);

            container.Dispose();
            return ReturnValue;
        }

        //Load sound and config file.
        public static SoundConfigData Load()
        {
            //File name.
            string filename = configFilename;

            if (MainGame.SettingsDevice == null)
            {
                // With no usable device the defaults are returned instead of reading a file.
                return new SoundConfigData();
            }
            if (!MainGame.SettingsDevice.IsConnected)
            {
                return new SoundConfigData();
            }

            //Open the device.
            StorageContainer container = MainGame.SettingsDevice.OpenContainer(containerName);

            //Get the path of the save game.
            string fullpath = Path.Combine(container.Path, filename);

            // File.OpenRead throws if the file is missing, so callers check SaveFileExists first.
            Stream stream = File.OpenRead(fullpath);

            //Desrialize object.
            XmlSerializer serializer = new XmlSerializer(typeof(SoundConfigData));

            //Put data in ConfigData class.
            SoundConfigData MyData;
            // XmlSerializer runs the constructor first and then overwrites the fields present in
            // the file, so fields missing from an older file keep their constructor defaults.
            MyData = (SoundConfigData)serializer.Deserialize(stream);

            stream.Close();
            container.Dispose();
            return MyData;
        }
    }
}
