// Stand-in of Unity's UNet networking (not the engine): a client over TCP whose frames are length, message type
// and payload; it connects in the background and its handlers run in the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public enum QosType
    {
        ReliableFragmented,
        UnreliableFragmented
    }

    public class ConnectionConfig
    {
        readonly List<QosType> channels = new List<QosType>();

        public byte AddChannel(QosType value)
        {
            channels.Add(value);
            return (byte)(channels.Count - 1);
        }
    }

    public class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkMessage
    {
        public short msgType;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var message = new TMsg();
            message.Deserialize(reader);
            return message;
        }

        // One frame from the stream, or null when the stream has ended.
        public static NetworkMessage ReadFrom(Stream stream)
        {
            var header = new byte[4];
            if (stream.ReadAtLeast(header, 4, false) < 4)
            {
                return null;
            }
            var headerReader = new NetworkReader(header);
            var payload = new byte[headerReader.ReadUInt16()];
            short type = headerReader.ReadInt16();
            stream.ReadExactly(payload);
            return new NetworkMessage { msgType = type, reader = new NetworkReader(payload) };
        }
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer)
        {
        }

        public virtual void Deserialize(NetworkReader reader)
        {
        }
    }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public NetworkWriter()
        {
            writer = new BinaryWriter(stream);
        }

        public void StartMessage(short msgType)
        {
            stream.SetLength(0);
            writer.Write((ushort)0);
            writer.Write(msgType);
        }

        // Writes the payload's length into the frame's header.
        public void FinishMessage()
        {
            long end = stream.Position;
            stream.Position = 0;
            writer.Write((ushort)(end - 4));
            stream.Position = end;
        }

        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            writer.Write((ushort)bytes.Length);
            writer.Write(bytes);
        }

        public void WritePackedUInt32(uint value)
        {
            for (; value >= 128; value >>= 7)
            {
                writer.Write((byte)(value | 128));
            }
            writer.Write((byte)value);
        }

        public byte[] ToArray()
        {
            return stream.ToArray();
        }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;

        public NetworkReader(byte[] buffer)
        {
            reader = new BinaryReader(new MemoryStream(buffer));
        }

        public ushort ReadUInt16() { return reader.ReadUInt16(); }

        public short ReadInt16() { return reader.ReadInt16(); }

        public string ReadString() { return Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16())); }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = reader.ReadByte();
                value |= (uint)(b & 127) << shift;
                if (b < 128)
                {
                    return value;
                }
            }
        }
    }

    public class NetworkClient
    {
        static readonly List<NetworkClient> clients = new List<NetworkClient>();
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        readonly ConcurrentQueue<NetworkMessage> inbox = new ConcurrentQueue<NetworkMessage>();
        readonly TcpClient tcp = new TcpClient();
        volatile NetworkStream stream;

        public bool Configure(ConnectionConfig config, int maxConnections)
        {
            // The config and connection count are ignored and success is always reported, whereas
            // Unity's Configure applies the channels and limits to the client's connection.
            return true;
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            handlers[msgType] = handler;
        }

        public void Connect(string serverIp, int serverPort)
        {
            lock (clients)
            {
                clients.Add(this);
            }
            Task.Run(() => Receive(serverIp, serverPort));
        }

        // Connect on connecting, then the server's messages; Disconnect on failure or close.
        void Receive(string serverIp, int serverPort)
        {
            try
            {
                tcp.Connect(serverIp, serverPort);
                stream = tcp.GetStream();
                inbox.Enqueue(new NetworkMessage { msgType = MsgType.Connect });
                for (NetworkMessage message; (message = NetworkMessage.ReadFrom(stream)) != null;)
                {
                    inbox.Enqueue(message);
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
            stream = null;
            inbox.Enqueue(new NetworkMessage { msgType = MsgType.Disconnect });
        }

        public bool Send(short msgType, MessageBase msg)
        {
            var writer = new NetworkWriter();
            writer.StartMessage(msgType);
            msg.Serialize(writer);
            writer.FinishMessage();
            NetworkStream connected = stream;
            try
            {
                connected?.Write(writer.ToArray());
                return connected != null;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                return false;
            }
        }

        internal static void PollAll()
        {
            lock (clients)
            {
                foreach (NetworkClient client in clients)
                {
                    while (client.inbox.TryDequeue(out NetworkMessage message))
                    {
                        try
                        {
                            if (client.handlers.TryGetValue(message.msgType, out NetworkMessageDelegate handler))
                            {
                                handler(message);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
            }
        }

        internal static void CloseAll()
        {
            lock (clients)
            {
                clients.ForEach(c => c.tcp.Close());
                clients.Clear();
            }
        }
    }
}
