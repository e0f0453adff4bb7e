// Stand-in for the yIRC chat plug-in's client: a small IRC client over TCP (RFC 1459 lines).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace yIRC
{
    public enum SendType
    {
        Message,
    }

    public enum ReceiveType
    {
        Unknown,
        ChannelMessage,
        QueryMessage,
        ChannelNotice,
        QueryNotice,
        Join,
        Part,
        Name,
        List,
        Error,
    }

    /// <summary>One line received from the server, split into its parts.</summary>
    public class IrcMessageData
    {
        public string RawMessage;
        public string From;
        public string Nick;
        public string Command;
        public string[] Params;
        public string Channel;
        public string Message;
        public ReceiveType Type;
    }

    public class IrcEventArgs : EventArgs
    {
        public IrcMessageData Data { get; private set; }

        public IrcEventArgs(IrcMessageData data)
        {
            Data = data;
        }
    }

    public class NamesEventArgs : IrcEventArgs
    {
        public string Channel { get; private set; }
        public string[] UserList { get; private set; }

        public NamesEventArgs(IrcMessageData data, string channel, string[] userList) : base(data)
        {
            Channel = channel;
            UserList = userList;
        }
    }

    public class ErrorEventArgs : IrcEventArgs
    {
        public string ErrorMessage { get; private set; }

        public ErrorEventArgs(IrcMessageData data, string errorMessage) : base(data)
        {
            ErrorMessage = errorMessage;
        }
    }

    public delegate void IrcEventHandler(object sender, IrcEventArgs e);
    public delegate void NamesEventHandler(object sender, NamesEventArgs e);
    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);

    public class ConnectionException : Exception
    {
        public ConnectionException(string message) : base(message) { }
        public ConnectionException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>A channel from the server's LIST reply.</summary>
    public class ChannelInfo
    {
        public string Channel;
        public int UserCount;
        public string Topic;
    }

    public class IrcClient
    {
        public interface IListConsumer<T>
        {
            void Add(T entry);
            void Clear();
            void Finished();
        }

        public Encoding Encoding = new UTF8Encoding(false);
        /// <summary>Kept as set; lines go out at once.</summary>
        public int SendDelay;
        /// <summary>Kept as set; channel state is not tracked.</summary>
        public bool ActiveChannelSyncing;

        public event IrcEventHandler OnRawMessage;
        public event NamesEventHandler OnNames;
        public event ErrorEventHandler OnError;

        TcpClient tcp;
        NetworkStream stream;
        bool connected;
        readonly List<byte> received = new List<byte>();
        IListConsumer<ChannelInfo> channelListConsumer;

        public bool IsConnected
        {
            get { return connected; }
        }

        public void RegisterChannelListConsumer(IListConsumer<ChannelInfo> consumer)
        {
            channelListConsumer = consumer;
        }

        public void Connect(string host, int port)
        {
            if (connected)
                throw new ConnectionException("already connected");
            try
            {
                tcp = new TcpClient();
                tcp.Connect(host, port);
                stream = tcp.GetStream();
            }
            catch (Exception ex)
            {
                tcp.Close();
                tcp = null;
                throw new ConnectionException("could not connect to " + host + ":" + port + ": " + ex.Message, ex);
            }
            received.Clear();
            connected = true;
        }

        public void Login(string nick, string realname, int usermode, string username)
        {
            WriteLine("NICK " + nick);
            WriteLine("USER " + username + " " + usermode + " * :" + realname);
        }

        public void Join(string channel)
        {
            WriteLine("JOIN " + channel);
        }

        public void Part(string channel)
        {
            WriteLine("PART " + channel);
        }

        public void SendMessage(SendType type, string destination, string message)
        {
            WriteLine("PRIVMSG " + destination + " :" + message);
        }

        public void Disconnect()
        {
            if (!connected)
                return;
            try
            {
                WriteLine("QUIT");
            }
            catch (ConnectionException)
            {
            }
            Close();
        }

        /// <summary>
        /// Reads what the server has sent and raises the events for each whole line. Without
        /// blocking it returns at once when nothing is waiting; with it, it waits for one line.
        /// </summary>
        public void ListenOnce(bool blocking)
        {
            if (!connected)
                return;
            try
            {
                do
                {
                    bool readable = tcp.Client.Poll(blocking ? -1 : 0, SelectMode.SelectRead);
                    if (!readable)
                        break;
                    int available = tcp.Client.Available;
                    if (available == 0)
                    {
                        // Readable with nothing to read: the server closed the connection.
                        Close();
                        RaiseError(null, "connection closed by the server");
                        return;
                    }
                    byte[] buffer = new byte[available];
                    int n = stream.Read(buffer, 0, buffer.Length);
                    for (int i = 0; i < n; i++)
                        received.Add(buffer[i]);
                }
                while (blocking && received.IndexOf((byte)'\n') < 0);
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
            {
                Close();
                RaiseError(null, ex.Message);
                return;
            }

            int end;
            while (connected && (end = received.IndexOf((byte)'\n')) >= 0)
            {
                string line = Encoding.GetString(received.GetRange(0, end).ToArray()).TrimEnd('\r');
                received.RemoveRange(0, end + 1);
                if (line.Length > 0)
                    Handle(Parse(line));
            }
        }

        void WriteLine(string line)
        {
            if (!connected)
                throw new ConnectionException("not connected");
            byte[] bytes = Encoding.GetBytes(line + "\r\n");
            try
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
            {
                Close();
                throw new ConnectionException("connection lost: " + ex.Message, ex);
            }
        }

        void Close()
        {
            connected = false;
            if (tcp != null)
                tcp.Close();
            tcp = null;
            stream = null;
        }

        static IrcMessageData Parse(string line)
        {
            var data = new IrcMessageData { RawMessage = line, Type = ReceiveType.Unknown };
            string rest = line;
            if (rest.StartsWith(":"))
            {
                int space = rest.IndexOf(' ');
                data.From = space < 0 ? rest.Substring(1) : rest.Substring(1, space - 1);
                rest = space < 0 ? string.Empty : rest.Substring(space + 1);
                int bang = data.From.IndexOf('!');
                data.Nick = bang < 0 ? data.From : data.From.Substring(0, bang);
            }
            string trailing = null;
            int colon = rest.IndexOf(" :");
            if (colon >= 0)
            {
                trailing = rest.Substring(colon + 2);
                rest = rest.Substring(0, colon);
            }
            var parts = new List<string>(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            data.Command = parts.Count > 0 ? parts[0].ToUpperInvariant() : string.Empty;
            if (parts.Count > 0)
                parts.RemoveAt(0);
            if (trailing != null)
                parts.Add(trailing);
            data.Params = parts.ToArray();
            data.Message = trailing;

            string first = data.Params.Length > 0 ? data.Params[0] : null;
            switch (data.Command)
            {
                case "PRIVMSG":
                case "NOTICE":
                    bool notice = data.Command == "NOTICE";
                    if (IsChannel(first))
                    {
                        data.Channel = first;
                        data.Type = notice ? ReceiveType.ChannelNotice : ReceiveType.ChannelMessage;
                    }
                    else
                    {
                        data.Type = notice ? ReceiveType.QueryNotice : ReceiveType.QueryMessage;
                    }
                    break;
                case "JOIN":
                    data.Channel = first;
                    data.Type = ReceiveType.Join;
                    break;
                case "PART":
                    data.Channel = first;
                    data.Type = ReceiveType.Part;
                    break;
                case "353": // RPL_NAMREPLY: me, channel type, channel, names
                    data.Channel = data.Params.Length > 2 ? data.Params[2] : null;
                    data.Type = ReceiveType.Name;
                    break;
                case "321":
                case "322":
                case "323":
                    data.Type = ReceiveType.List;
                    break;
                case "ERROR":
                    data.Type = ReceiveType.Error;
                    break;
            }
            return data;
        }

        static bool IsChannel(string target)
        {
            return !string.IsNullOrEmpty(target) && (target[0] == '#' || target[0] == '&');
        }

        void Handle(IrcMessageData data)
        {
            if (data.Command == "PING")
            {
                WriteSafe("PONG :" + (data.Message ?? (data.Params.Length > 0 ? data.Params[0] : string.Empty)));
            }

            if (OnRawMessage != null)
                OnRawMessage(this, new IrcEventArgs(data));

            switch (data.Command)
            {
                case "353":
                    if (OnNames != null)
                    {
                        string[] users = (data.Message ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        OnNames(this, new NamesEventArgs(data, data.Channel, users));
                    }
                    break;
                case "321":
                    if (channelListConsumer != null)
                        channelListConsumer.Clear();
                    break;
                case "322": // RPL_LIST: me, channel, visible users, topic
                    if (channelListConsumer != null && data.Params.Length > 2)
                    {
                        int count;
                        int.TryParse(data.Params[2], out count);
                        channelListConsumer.Add(new ChannelInfo { Channel = data.Params[1], UserCount = count, Topic = data.Message ?? string.Empty });
                    }
                    break;
                case "323":
                    if (channelListConsumer != null)
                        channelListConsumer.Finished();
                    break;
                case "ERROR":
                    Close();
                    RaiseError(data, data.Message ?? string.Empty);
                    break;
            }
        }

        void WriteSafe(string line)
        {
            try
            {
                WriteLine(line);
            }
            catch (ConnectionException ex)
            {
                RaiseError(null, ex.Message);
            }
        }

        void RaiseError(IrcMessageData data, string message)
        {
            if (OnError != null)
                OnError(this, new ErrorEventArgs(data ?? new IrcMessageData { Type = ReceiveType.Error, Message = message, Params = new string[0] }, message));
        }
    }
}
