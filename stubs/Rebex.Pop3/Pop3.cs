// Stand-in for the Rebex POP3 client (Rebex.Net.Pop3) that part 015's POP3 listener calls; no
// registry serves the library. It talks POP3 (RFC 1939) to the server over TCP: USER/PASS, UIDL,
// LIST, RETR, DELE, QUIT; TLS at once (implicit) or after STLS (explicit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Rebex.Mail;

namespace Rebex.Net
{
    public sealed class Pop3 : IDisposable
    {
        readonly MailConnection connection = new MailConnection();

        public bool IsConnected
        {
            get { return connection.IsConnected; }
        }

        /// <summary>
        /// Connects and reads the greeting. <paramref name="security"/> is an enum whose value
        /// names None, Implicit or Explicit TLS.
        /// </summary>
        public Task<string> ConnectAsync(string serverName, int serverPort, Enum security)
        {
            return Task.Run(() =>
            {
                // Any enum is accepted here, and only its name is compared: a value named Implicit
                // or Explicit, from any type, selects TLS, and null means none. Rebex's Connect
                // takes its own SslMode type instead.
                string mode = security == null ? "None" : security.ToString();
                connection.Open(serverName, serverPort, mode == "Implicit");
                string greeting = Expect();
                if (mode == "Explicit")
                {
                    Command("STLS");
                    connection.StartTls(serverName);
                }
                return greeting;
            });
        }

        /// <summary>Connects as <see cref="ConnectAsync"/> does and waits (016's account checks).</summary>
        public string Connect(string serverName, int serverPort, Enum security)
        {
            return ConnectAsync(serverName, serverPort, security).GetAwaiter().GetResult();
        }

        public void Login(string userName, string password)
        {
            LoginAsync(userName, password).GetAwaiter().GetResult();
        }

        public Task LoginAsync(string userName, string password)
        {
            return Task.Run(() =>
            {
                // Only USER and PASS are ever sent here. Rebex's Login, by default, chooses among
                // the authentication methods the server offers.
                Command("USER " + userName);
                Command("PASS " + password);
            });
        }

        public Task<Pop3MessageCollection> GetMessageListAsync()
        {
            return Task.Run(() =>
            {
                var result = new Pop3MessageCollection();
                foreach (string line in MultiLine("UIDL"))
                {
                    string[] parts = line.Split(new[] { ' ' }, 2);
                    result.Add(new Pop3MessageInfo(int.Parse(parts[0], CultureInfo.InvariantCulture), parts[1].Trim()));
                }
                return result;
            });
        }

        public Task<MailMessage> GetMailMessageAsync(int sequenceNumber)
        {
            return Task.Run(() =>
            {
                var raw = new MemoryStream();
                foreach (string line in MultiLine("RETR " + sequenceNumber.ToString(CultureInfo.InvariantCulture)))
                {
                    byte[] bytes = MailConnection.GetBytes(line + "\r\n");
                    raw.Write(bytes, 0, bytes.Length);
                }
                var message = new MailMessage();
                message.Load(raw.ToArray());
                return message;
            });
        }

        /// <summary>The sequence number of the message with that unique id in this session, or null.</summary>
        public async Task<int?> GetMessageSequenceNumberAsync(string uniqueId)
        {
            foreach (Pop3MessageInfo info in await GetMessageListAsync().ConfigureAwait(false))
                if (info.UniqueId == uniqueId)
                    return info.SequenceNumber;
            return null;
        }

        /// <summary>Marks the message; the server deletes it when the session ends.</summary>
        public Task DeleteAsync(int sequenceNumber)
        {
            return Task.Run(() => { Command("DELE " + sequenceNumber.ToString(CultureInfo.InvariantCulture)); });
        }

        public Task<string> DisconnectAsync()
        {
            return Task.Run(() => Disconnect());
        }

        public string Disconnect()
        {
            string reply = Command("QUIT");
            connection.Dispose();
            return reply;
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        string Expect()
        {
            string line = connection.ReadLine();
            if (!line.StartsWith("+OK", StringComparison.Ordinal))
                throw new Pop3Exception(line);
            return line;
        }

        string Command(string command)
        {
            connection.WriteLine(command);
            return Expect();
        }

        IEnumerable<string> MultiLine(string command)
        {
            Command(command);
            var lines = new List<string>();
            while (true)
            {
                string line = connection.ReadLine();
                if (line == ".")
                    break;
                lines.Add(line.StartsWith("..", StringComparison.Ordinal) ? line.Substring(1) : line);
            }
            return lines;
        }
    }

    public sealed class Pop3Exception : Exception
    {
        public Pop3Exception(string message) : base(message) { }
    }

    public sealed class Pop3MessageInfo
    {
        internal Pop3MessageInfo(int sequenceNumber, string uniqueId)
        {
            SequenceNumber = sequenceNumber;
            UniqueId = uniqueId;
        }

        public int SequenceNumber { get; private set; }

        public string UniqueId { get; private set; }
    }

    public sealed class Pop3MessageCollection : IEnumerable<Pop3MessageInfo>
    {
        readonly List<Pop3MessageInfo> items = new List<Pop3MessageInfo>();

        public int Count { get { return items.Count; } }

        internal void Add(Pop3MessageInfo item) { items.Add(item); }

        public IEnumerator<Pop3MessageInfo> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
