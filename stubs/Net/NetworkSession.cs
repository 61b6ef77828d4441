// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Net sessions (Xbox LIVE and other consoles cannot be reached
// here; see README "Stand-ins"). A created session lives in this process and holds the local gamers that made
// it; no session can be found, so every join fails with a NetworkException. Begin* calls complete on a later
// GamerServicesComponent update.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked
    }

    public class NetworkException : Exception
    {
        public NetworkException(string message)
            : base(message)
        {
        }
    }

    public class NetworkSessionProperties
    {
        readonly int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }
    }

    public class AvailableNetworkSession
    {
        public string HostGamertag { get; }
        public int CurrentGamerCount { get; }
        public int OpenPublicGamerSlots { get; }
        public int OpenPrivateGamerSlots { get; }
        public NetworkSessionProperties SessionProperties { get; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection()
            : base(new List<AvailableNetworkSession>())
        {
        }

        public void Dispose()
        {
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
    }

    public sealed class NetworkSession : IDisposable
    {
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        int announcedGamers;

        NetworkSession(IEnumerable<SignedInGamer> gamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            MaxGamers = maxGamers;
            PrivateGamerSlots = privateGamerSlots;
            SessionProperties = sessionProperties ?? new NetworkSessionProperties();
            LocalGamers = new GamerCollection<LocalNetworkGamer>(localGamers);
            AllGamers = new GamerCollection<NetworkGamer>(allGamers);
            // Ids start at 1: the game uses 0 for "no network gamer".
            foreach (SignedInGamer gamer in gamers)
            {
                LocalNetworkGamer g = new LocalNetworkGamer(this, gamer, (byte)(localGamers.Count + 1));
                localGamers.Add(g);
                allGamers.Add(g);
            }
        }

        // Nobody can invite a gamer here, and nobody leaves a session that only holds this machine's gamers.
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted { add { } remove { } }
        public event EventHandler<GamerLeftEventArgs> GamerLeft { add { } remove { } }
        public event EventHandler<GamerJoinedEventArgs> GamerJoined;

        public GamerCollection<LocalNetworkGamer> LocalGamers { get; }
        public GamerCollection<NetworkGamer> AllGamers { get; }
        public int MaxGamers { get; }
        public int PrivateGamerSlots { get; }
        public NetworkSessionProperties SessionProperties { get; }
        /// <summary>
        /// Only stored; no host can migrate in this stub.
        /// </summary>
        public bool AllowHostMigration { get; set; }
        // This machine made the session, so it is the host.
        public bool IsHost { get { return true; } }
        public bool IsDisposed { get; private set; }

        /// <summary>Raises GamerJoined for each gamer not yet announced.</summary>
        public void Update()
        {
            while (announcedGamers < allGamers.Count)
                GamerJoined?.Invoke(this, new GamerJoinedEventArgs(allGamers[announcedGamers++]));
        }

        /// <summary>
        /// Only marks the session disposed; in XNA, disposing also leaves the session.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        /// <summary>
        /// The session type is ignored: every session is created the same way in this process,
        /// while XNA creates a Local, SystemLink, PlayerMatch or Ranked session as asked.
        /// </summary>
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            return new StubAsyncResult(() => new NetworkSession(localGamers, maxGamers, privateGamerSlots, sessionProperties), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return (NetworkSession)StubAsyncResult.End(result);
        }

        /// <summary>No other console can be reached, so no session is found.</summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return new StubAsyncResult(() => new AvailableNetworkSessionCollection(), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return (AvailableNetworkSessionCollection)StubAsyncResult.End(result);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return new StubAsyncResult(() => Join(availableSession), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return (NetworkSession)StubAsyncResult.End(result);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            throw new NetworkException("The session cannot be reached.");
        }

        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            throw new NetworkException("There is no invitation to accept.");
        }
    }
}
