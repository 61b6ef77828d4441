// Replacement for XNA 3.1's Microsoft.Xna.Framework.Storage, backed by folders (see README "Stand-ins"). The
// device is the folder named by the setting XNA_STUB_STORAGE, by default one under the user's local application
// data folder. A container is the folder <device>/<title>/<player>, where <player> is the gamertag signed in on
// the device's controller (else "Player<n>"), so local players never overwrite each other's files.
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        readonly PlayerIndex? player;

        /// <summary>A device for that controller's player, or for all players when null.</summary>
        internal StorageDevice(PlayerIndex? player)
        {
            this.player = player;
        }

        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("XNA_STUB_STORAGE");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XnaStubStorage");
            string folder = player == null ? "AllPlayers" : Gamer.SignedInGamers[player.Value]?.Gamertag ?? "Player" + ((int)player.Value + 1);
            return new StorageContainer(Directory.CreateDirectory(Path.Combine(root, titleName, folder)).FullName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public void Dispose()
        {
        }
    }
}
