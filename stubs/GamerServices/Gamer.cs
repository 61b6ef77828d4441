// Stand-in for XNA 3.1's gamers and sign-in in Microsoft.Xna.Framework.GamerServices (the console's profiles
// are not available here; see README "Stand-ins"). Nobody is signed in unless the setting XNA_STUB_GAMERTAG
// names a gamertag for controller One; Guide.ShowSignIn signs in local profiles. A signed-in gamer has an
// avatar, a profile with a blank picture, presence, and privileges that allow online play and purchases.
// Nobody signs out.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPresenceMode
    {
        None,
        AtMenu,
        BattlingBoss,
        Multiplayer,
        StuckOnAHardBit
    }

    public enum GamerPrivilegeSetting
    {
        Blocked,
        FriendsOnly,
        Everyone
    }

    public class GamerPrivilegeException : Exception
    {
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> list)
            : base(list)
        {
        }
    }

    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> list)
            : base(list)
        {
        }

        /// <summary>The gamer signed in on that controller, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                    if (gamer.PlayerIndex == index)
                        return gamer;
                return null;
            }
        }
    }

    public class GamerProfile
    {
        public Texture2D GamerPicture { get { return GamerServicesComponent.GamerPicture; } }
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowOnlineSessions { get { return true; } }
        public bool AllowPurchaseContent { get { return true; } }
        public GamerPrivilegeSetting AllowCommunication { get { return GamerPrivilegeSetting.Everyone; } }
    }

    public abstract class Gamer
    {
        static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection(signedIn);

        public string Gamertag { get; internal set; }

        public GamerProfile GetProfile()
        {
            return new GamerProfile();
        }

        internal static void Add(SignedInGamer gamer)
        {
            signedIn.Add(gamer);
            signedIn.Sort((a, b) => a.PlayerIndex.CompareTo(b.PlayerIndex));
        }
    }

    public class SignedInGamer : Gamer
    {
        internal const string GamertagSetting = "XNA_STUB_GAMERTAG";

        SignedInGamer(PlayerIndex index)
        {
            PlayerIndex = index;
            string setting = Environment.GetEnvironmentVariable(GamertagSetting);
            Gamertag = index == PlayerIndex.One && !string.IsNullOrEmpty(setting) ? setting : "Player " + ((int)index + 1);
        }

        public PlayerIndex PlayerIndex { get; }
        public bool IsGuest { get { return false; } }
        public bool IsSignedInToLive { get { return true; } }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();
        public AvatarDescription Avatar { get; } = AvatarDescription.CreateRandom();

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut { add { } remove { } }

        /// <summary>Signs a local profile in on that controller: named by the setting on controller One, else "Player N".</summary>
        internal static SignedInGamer SignIn(PlayerIndex index)
        {
            SignedInGamer gamer = new SignedInGamer(index);
            Add(gamer);
            return gamer;
        }

        /// <summary>Raises SignedIn for the gamer on the next update.</summary>
        internal static void Announce(SignedInGamer gamer)
        {
            GamerServicesComponent.Post(() => SignedIn?.Invoke(null, new SignedInEventArgs(gamer)));
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }
}
