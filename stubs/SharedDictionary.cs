// Stand-in for GroupLab.GTNetworking's shared dictionary: a client of the stand-in server
// (SharedDictionaryServer.cs). A URL "tcp://HOST:NAME" names the dictionary NAME on the server at HOST.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Net.Sockets;

namespace GroupLab.GTNetworking
{
    // Both ends see an open client connection, whichever name their code uses for it.
    public enum ConnectionStatus { Closed, Open, Connected = Open }
    public enum ConnectionType { Client, Connect = Client }

    public class SharedDictionary
    {
        public const int Port = 7410;

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private TcpClient client;
        private SynchronizationContext context;
        private string storeFile;

        public string Url { get; set; }
        public ConnectionStatus Status { get; private set; }
        public ConnectionType ConnectionType { get { return ConnectionType.Client; } }
        public event EventHandler Opened;
        public event EventHandler Closed;
        // A write by another client, raised on the thread that called Open.
        internal event Action<string, object> Changed;

        public void Open()
        {
            string hostAndName = Url.Substring(Url.IndexOf("//") + 2);
            int colon = hostAndName.LastIndexOf(':');
            TcpClient c = new TcpClient(hostAndName.Substring(0, colon), Port);
            Frames.Write(c.GetStream(), hostAndName.Substring(colon + 1));
            Dictionary<string, object> snapshot = (Dictionary<string, object>)Frames.Read(c.GetStream());
            lock (values)
            {
                values.Clear();
                foreach (KeyValuePair<string, object> pair in snapshot)
                    values[pair.Key] = pair.Value;
            }
            context = SynchronizationContext.Current ?? new SynchronizationContext();
            client = c;
            Status = ConnectionStatus.Open;
            new Thread(() => Listen(c)) { IsBackground = true }.Start();
            if (Opened != null)
                Opened(this, EventArgs.Empty);
        }

        public void Close()
        {
            if (client == null)
                return;
            client.Close();
            client = null;
            Status = ConnectionStatus.Closed;
            if (Closed != null)
                Closed(this, EventArgs.Empty);
        }

        private void Listen(TcpClient c)
        {
            try
            {
                while (true)
                {
                    object[] write = (object[])Frames.Read(c.GetStream());
                    string key = (string)write[0];
                    lock (values)
                        values[key] = write[1];
                    context.Post(delegate
                    {
                        if (client == c && Changed != null)
                            Changed(key, write[1]);
                    }, null);
                }
            }
            catch (Exception)
            {
                // the server went away or Close ended the connection
            }
            context.Post(delegate
            {
                if (client == c)
                    Close();
            }, null);
        }

        public object this[string key]
        {
            get
            {
                lock (values)
                {
                    object value;
                    values.TryGetValue(key, out value);
                    return value;
                }
            }
            set
            {
                lock (values)
                    values[key] = value;
                TcpClient c = client;
                if (c == null)
                    return;
                try
                {
                    Frames.Write(c.GetStream(), new object[] { key, value });
                }
                catch (Exception)
                {
                    // the connection is closing; Listen raises Closed
                }
            }
        }

        public bool Contains(string key)
        {
            lock (values)
                return values.ContainsKey(key);
        }

        // The SQL Server that the connection string names can't be had here: the stand-in store is
        // StoredValues.txt in the working directory, one KEY=VALUE a line.
        public void ConnectToSQLServer(string connectionString)
        {
            storeFile = "StoredValues.txt";
        }

        public void LoadStoredValues()
        {
            if (storeFile == null || !File.Exists(storeFile))
                return;
            foreach (string line in File.ReadAllLines(storeFile))
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                    this[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
        }
    }

    // What crosses the connection: one serialized object a frame, after its length.
    internal static class Frames
    {
        public static void Write(Stream stream, object message)
        {
            MemoryStream buffer = new MemoryStream();
            buffer.Write(new byte[4], 0, 4);
            new BinaryFormatter().Serialize(buffer, message);
            byte[] frame = buffer.ToArray();
            BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
            lock (stream)
                stream.Write(frame, 0, frame.Length);
        }

        public static object Read(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            int length = reader.ReadInt32();
            byte[] frame = reader.ReadBytes(length);
            if (frame.Length < length)
                throw new EndOfStreamException();
            return new BinaryFormatter().Deserialize(new MemoryStream(frame));
        }
    }
}
