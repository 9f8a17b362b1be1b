// Stand-in for the shared-dictionary server: one process that serves every dictionary NAME on
// SharedDictionary.Port, keeps its values and relays each write to the other clients of that NAME.
//   Stubs.exe                    serves until stopped, one line a changed value (images aside)
//   Stubs.exe set URL KEY VALUE  writes one value (true/false: bool, whole number: int, else string)
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EasyImages;

namespace GroupLab.GTNetworking
{
    public class SharedDictionaryServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Any, SharedDictionary.Port);
        private readonly Dictionary<string, Dictionary<string, object>> dictionaries = new Dictionary<string, Dictionary<string, object>>();
        private readonly Dictionary<TcpClient, string> clients = new Dictionary<TcpClient, string>();

        public static void Main(string[] args)
        {
            if (args.Length == 4 && args[0] == "set")
            {
                SharedDictionary dictionary = new SharedDictionary { Url = args[1] };
                dictionary.Open();
                dictionary[args[2]] = Parse(args[3]);
                dictionary.Close();
                return;
            }
            using (SharedDictionaryServer server = new SharedDictionaryServer())
            {
                server.Start();
                Console.WriteLine("Serving shared dictionaries on port " + SharedDictionary.Port + ".");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private static object Parse(string value)
        {
            bool flag;
            int number;
            if (bool.TryParse(value, out flag))
                return flag;
            if (int.TryParse(value, out number))
                return number;
            return value;
        }

        public void Start()
        {
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // Dispose stopped the listener
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                string name = (string)Frames.Read(client.GetStream());
                Dictionary<string, object> values;
                lock (clients)
                {
                    if (!dictionaries.TryGetValue(name, out values))
                        dictionaries[name] = values = new Dictionary<string, object>();
                    Frames.Write(client.GetStream(), new Dictionary<string, object>(values));
                    clients[client] = name;
                }
                while (true)
                {
                    object[] write = (object[])Frames.Read(client.GetStream());
                    string key = (string)write[0];
                    lock (clients)
                    {
                        object old;
                        if ((!values.TryGetValue(key, out old) || !Equals(old, write[1])) && !(write[1] is JPEG))
                            Console.WriteLine(name + " " + key + " = " + write[1]);
                        values[key] = write[1];
                        foreach (KeyValuePair<TcpClient, string> other in clients)
                            if (other.Key != client && other.Value == name)
                                try
                                {
                                    Frames.Write(other.Key.GetStream(), write);
                                }
                                catch (Exception)
                                {
                                    // that client is going away; its own thread drops it
                                }
                    }
                }
            }
            catch (Exception)
            {
                // the client went away
            }
            lock (clients)
                clients.Remove(client);
            client.Close();
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
                foreach (TcpClient client in clients.Keys)
                    client.Close();
        }
    }
}
