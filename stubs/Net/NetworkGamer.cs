// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Net gamers and packets (see README "Stand-ins"). Every gamer
// of a session is a local gamer of this machine, which hosts it. Sent data reaches the session's gamers (the
// sender too, as in XNA) through ReceiveData; sending clears the writer, receiving refills and rewinds the
// reader.
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum SendDataOptions
    {
        None,
        Reliable,
        InOrder,
        ReliableInOrder,
        Chat
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        public int Length { get { return (int)BaseStream.Length; } }

        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag, byte id)
        {
            Gamertag = gamertag;
            Id = id;
        }

        public byte Id { get; }
        // All gamers are on this machine, which hosts the session.
        public bool IsHost { get { return true; } }
        public bool HasVoice { get { return false; } }
        public bool IsTalking { get { return false; } }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        readonly NetworkSession session;
        readonly Queue<(byte[] Data, NetworkGamer Sender)> inbox = new Queue<(byte[] Data, NetworkGamer Sender)>();

        internal LocalNetworkGamer(NetworkSession session, SignedInGamer signedInGamer, byte id)
            : base(signedInGamer.Gamertag, id)
        {
            this.session = session;
            SignedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer { get; }

        public bool IsDataAvailable { get { return inbox.Count > 0; } }

        public void SendData(PacketWriter data, SendDataOptions options)
        {
            foreach (LocalNetworkGamer gamer in session.LocalGamers)
                gamer.inbox.Enqueue((Packet(data), this));
            Clear(data);
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            ((LocalNetworkGamer)recipient).inbox.Enqueue((Packet(data), this));
            Clear(data);
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            (byte[] packet, NetworkGamer from) = inbox.Dequeue();
            data.BaseStream.SetLength(0);
            data.BaseStream.Write(packet, 0, packet.Length);
            data.BaseStream.Position = 0;
            sender = from;
            return packet.Length;
        }

        static byte[] Packet(PacketWriter data)
        {
            return ((MemoryStream)data.BaseStream).ToArray();
        }

        static void Clear(PacketWriter data)
        {
            data.BaseStream.SetLength(0);
        }
    }
}
