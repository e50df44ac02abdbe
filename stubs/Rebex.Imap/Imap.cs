// Stand-in for the Rebex IMAP client (Rebex.Net.Imap) that part 015's IMAP listener calls; no
// registry serves the library. It talks IMAP4rev1 (RFC 3501) to the server over TCP: LOGIN,
// SELECT/EXAMINE, LIST, UID FETCH, UID COPY, UID STORE \Deleted, EXPUNGE, LOGOUT; TLS at once
// (implicit) or after STARTTLS (explicit).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rebex.Mail;

namespace Rebex.Net
{
    public enum ImapAuthentication
    {
        Auto,
        ClearText
    }

    public enum ImapListFields
    {
        UniqueId,
        Fast,
        FullHeaders,
        Envelope
    }

    public sealed class ImapMessageSet
    {
        public static readonly ImapMessageSet All = new ImapMessageSet("1:*");

        readonly string set;

        ImapMessageSet(string set)
        {
            this.set = set;
        }

        public override string ToString() { return set; }
    }

    public sealed class Imap : IDisposable
    {
        readonly MailConnection connection = new MailConnection();
        int tag;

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
                string mode = security == null ? "None" : security.ToString();
                connection.Open(serverName, serverPort, mode == "Implicit");
                string greeting = connection.ReadLine();
                if (!greeting.StartsWith("* OK", StringComparison.OrdinalIgnoreCase) && !greeting.StartsWith("* PREAUTH", StringComparison.OrdinalIgnoreCase))
                    throw new ImapException(greeting);
                if (mode == "Explicit")
                {
                    Command("STARTTLS");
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
            LoginAsync(userName, password, ImapAuthentication.Auto).GetAwaiter().GetResult();
        }

        /// <summary>Whether the server lists a folder of that name (LIST "" name).</summary>
        public bool FolderExists(string folderName)
        {
            foreach (Response response in Command("LIST \"\" " + Quote(folderName)))
            {
                if (response.Line.StartsWith("* LIST ", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        public Task LoginAsync(string userName, string password, ImapAuthentication method)
        {
            // The method argument is ignored: this stub always sends a plain LOGIN with the quoted
            // name and password, unlike Rebex, where Auto picks an authentication method the
            // server offers.
            return Task.Run(() => { Command("LOGIN " + Quote(userName) + " " + Quote(password)); });
        }

        /// <summary>Selects the folder, read-only (EXAMINE) or for changes (SELECT).</summary>
        public Task SelectFolderAsync(string folderName, bool readOnly)
        {
            return Task.Run(() => { Command((readOnly ? "EXAMINE " : "SELECT ") + Quote(folderName)); });
        }

        public Task<ImapMessageCollection> GetMessageListAsync(ImapMessageSet set, ImapListFields fields)
        {
            return Task.Run(() =>
            {
                var result = new ImapMessageCollection();
                // The fields argument is ignored in this stub: only UIDs are fetched, so each
                // entry carries just its sequence number and unique ID, unlike Rebex, which also
                // fills headers or envelope when those fields are asked for.
                foreach (Response response in Command("FETCH " + set + " (UID)"))
                {
                    Match match = Regex.Match(response.Line, @"^\* (\d+) FETCH \(.*UID (\d+)", RegexOptions.IgnoreCase);
                    if (match.Success)
                        result.Add(new ImapMessageInfo(int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), match.Groups[2].Value));
                }
                return result;
            });
        }

        public Task<MailMessage> GetMailMessageAsync(string uniqueId)
        {
            return Task.Run(() =>
            {
                foreach (Response response in Command("UID FETCH " + uniqueId + " (BODY.PEEK[])"))
                {
                    if (response.Literal != null)
                    {
                        var message = new MailMessage();
                        message.Load(response.Literal);
                        return message;
                    }
                }
                throw new ImapException("The message " + uniqueId + " was not found.");
            });
        }

        public Task CopyMessageAsync(string uniqueId, string targetFolder)
        {
            return Task.Run(() => { Command("UID COPY " + uniqueId + " " + Quote(targetFolder)); });
        }

        /// <summary>Flags the message as deleted; <see cref="Purge"/> removes it.</summary>
        public Task DeleteMessageAsync(string uniqueId)
        {
            return Task.Run(() => { Command("UID STORE " + uniqueId + " +FLAGS (\\Deleted)"); });
        }

        public void Purge()
        {
            Command("EXPUNGE");
        }

        public Task<string> DisconnectAsync()
        {
            return Task.Run(() => Disconnect());
        }

        public string Disconnect()
        {
            List<Response> responses = Command("LOGOUT");
            connection.Dispose();
            return responses.Count > 0 ? responses[responses.Count - 1].Line : null;
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        static string Quote(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        sealed class Response
        {
            internal string Line;
            internal byte[] Literal;
        }

        /// <summary>Sends a tagged command and reads the untagged responses up to its tagged completion; throws unless it is OK.</summary>
        List<Response> Command(string command)
        {
            string id = "A" + (++tag).ToString("000", CultureInfo.InvariantCulture);
            connection.WriteLine(id + " " + command);
            var responses = new List<Response>();
            while (true)
            {
                string line = connection.ReadLine();
                if (line.StartsWith(id + " ", StringComparison.Ordinal))
                {
                    if (!line.Substring(id.Length + 1).StartsWith("OK", StringComparison.OrdinalIgnoreCase))
                        throw new ImapException(line);
                    responses.Add(new Response { Line = line });
                    return responses;
                }

                var response = new Response { Line = line };
                // A line ending with {n} is followed by n bytes of literal data, then the rest of the line.
                Match literal = Regex.Match(line, @"\{(\d+)\}$");
                while (literal.Success)
                {
                    byte[] data = connection.ReadBytes(int.Parse(literal.Groups[1].Value, CultureInfo.InvariantCulture));
                    if (response.Literal == null)
                        response.Literal = data;
                    string rest = connection.ReadLine();
                    response.Line += rest;
                    literal = Regex.Match(rest, @"\{(\d+)\}$");
                }
                responses.Add(response);
            }
        }
    }

    public sealed class ImapException : Exception
    {
        public ImapException(string message) : base(message) { }
    }

    /// <summary>
    /// This stub's message info holds only SequenceNumber and UniqueId, far fewer properties than
    /// the Rebex class, which also gives subject, sender, size and date.
    /// </summary>
    public sealed class ImapMessageInfo
    {
        internal ImapMessageInfo(int sequenceNumber, string uniqueId)
        {
            SequenceNumber = sequenceNumber;
            UniqueId = uniqueId;
        }

        public int SequenceNumber { get; private set; }

        public string UniqueId { get; private set; }
    }

    public sealed class ImapMessageCollection : IEnumerable<ImapMessageInfo>
    {
        readonly List<ImapMessageInfo> items = new List<ImapMessageInfo>();

        public int Count { get { return items.Count; } }

        internal void Add(ImapMessageInfo item) { items.Add(item); }

        public IEnumerator<ImapMessageInfo> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
