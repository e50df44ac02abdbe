// Stand-in for the Rebex mail library's header types (Rebex.Mime, Rebex.Mime.Headers) that part 015
// reads: a message's headers, addresses, message ids and content type, parsed from the raw header text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Rebex.Mime
{
    public sealed class MimeHeader
    {
        internal MimeHeader(string name, string raw)
        {
            Name = name;
            Raw = raw;
            // Value here is always the decoded header text as a string, whatever the header.
            // Rebex's MimeHeader.Value holds a parsed header object for the headers it knows, such
            // as Content-Type.
            Value = Headers.EncodedWords.Decode(raw.Trim());
        }

        public string Name { get; private set; }

        /// <summary>The header's value, decoded from its encoded words.</summary>
        public object Value { get; private set; }

        internal string Raw { get; private set; }
    }

    public sealed class MimeHeaderCollection : IEnumerable<MimeHeader>
    {
        readonly List<MimeHeader> headers = new List<MimeHeader>();

        public int Count { get { return headers.Count; } }

        internal void Add(MimeHeader header) { headers.Add(header); }

        /// <summary>The raw value of the first header of that name, or null.</summary>
        internal string Get(string name)
        {
            foreach (MimeHeader header in headers)
                if (string.Equals(header.Name, name, StringComparison.OrdinalIgnoreCase))
                    return header.Raw.Trim();
            return null;
        }

        /// <summary>Reads header lines up to the first empty line, unfolding continued lines.</summary>
        internal static MimeHeaderCollection Parse(string headerText)
        {
            var result = new MimeHeaderCollection();
            string name = null;
            var value = new StringBuilder();
            foreach (string line in headerText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                if (line.Length > 0 && (line[0] == ' ' || line[0] == '\t') && name != null)
                {
                    value.Append(' ').Append(line.Trim());
                    continue;
                }
                if (name != null)
                    result.Add(new MimeHeader(name, value.ToString()));
                name = null;
                int colon = line.IndexOf(':');
                if (colon > 0)
                {
                    name = line.Substring(0, colon).Trim();
                    value.Clear().Append(line.Substring(colon + 1));
                }
            }
            if (name != null)
                result.Add(new MimeHeader(name, value.ToString()));
            return result;
        }

        public IEnumerator<MimeHeader> GetEnumerator() { return headers.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace Rebex.Mime.Headers
{
    public sealed class MailAddress
    {
        public MailAddress(string address, string displayName)
        {
            Address = address;
            DisplayName = displayName;
        }

        public string Address { get; private set; }

        public string DisplayName { get; private set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(DisplayName) ? Address : "\"" + DisplayName + "\" <" + Address + ">";
        }
    }

    public sealed class MailAddressCollection : IEnumerable<MailAddress>
    {
        readonly List<MailAddress> addresses = new List<MailAddress>();

        public int Count { get { return addresses.Count; } }

        public MailAddress this[int index] { get { return addresses[index]; } }

        /// <summary>Parses an address list such as <c>"Ann" &lt;ann@x&gt;, bob@y</c>; unreadable entries are skipped.</summary>
        internal static MailAddressCollection Parse(string value)
        {
            var result = new MailAddressCollection();
            if (string.IsNullOrWhiteSpace(value))
                return result;
            foreach (string part in SplitList(EncodedWords.Decode(value)))
            {
                string text = part.Trim();
                if (text.Length == 0)
                    continue;
                int lt = text.LastIndexOf('<');
                int gt = text.LastIndexOf('>');
                if (lt >= 0 && gt > lt)
                    result.addresses.Add(new MailAddress(text.Substring(lt + 1, gt - lt - 1).Trim(), text.Substring(0, lt).Trim().Trim('"').Trim()));
                else
                    result.addresses.Add(new MailAddress(text, null));
            }
            return result;
        }

        static IEnumerable<string> SplitList(string value)
        {
            var current = new StringBuilder();
            bool quoted = false, angle = false;
            foreach (char c in value)
            {
                if (c == '"') quoted = !quoted;
                else if (c == '<' && !quoted) angle = true;
                else if (c == '>' && !quoted) angle = false;
                if (c == ',' && !quoted && !angle)
                {
                    yield return current.ToString();
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            yield return current.ToString();
        }

        public IEnumerator<MailAddress> GetEnumerator() { return addresses.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class MessageId
    {
        public MessageId(string id)
        {
            Id = id;
        }

        /// <summary>The id without its angle brackets.</summary>
        public string Id { get; private set; }

        public override string ToString() { return "<" + Id + ">"; }

        internal static MessageId Parse(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            return new MessageId(value.Trim().Trim('<', '>'));
        }
    }

    public sealed class MessageIdCollection : IEnumerable<MessageId>
    {
        readonly List<MessageId> ids = new List<MessageId>();

        public int Count { get { return ids.Count; } }

        internal static MessageIdCollection Parse(string value)
        {
            var result = new MessageIdCollection();
            if (!string.IsNullOrWhiteSpace(value))
                foreach (Match match in Regex.Matches(value, "<([^>]*)>"))
                    result.ids.Add(new MessageId(match.Groups[1].Value));
            return result;
        }

        public IEnumerator<MessageId> GetEnumerator() { return ids.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class ContentType
    {
        readonly Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal ContentType(string value)
        {
            MediaType = "text/plain";
            if (string.IsNullOrWhiteSpace(value))
                return;
            string[] parts = value.Split(';');
            MediaType = parts[0].Trim().ToLowerInvariant();
            for (int i = 1; i < parts.Length; i++)
            {
                int eq = parts[i].IndexOf('=');
                if (eq > 0)
                    parameters[parts[i].Substring(0, eq).Trim()] = EncodedWords.Decode(parts[i].Substring(eq + 1).Trim().Trim('"'));
            }
        }

        public string MediaType { get; private set; }

        internal string this[string parameter]
        {
            get { string value; return parameters.TryGetValue(parameter, out value) ? value : null; }
        }
    }

    /// <summary>RFC 2047 encoded words (=?charset?B|Q?text?=) and RFC 5322 dates.</summary>
    internal static class EncodedWords
    {
        static readonly Regex Word = new Regex(@"=\?([^?]+)\?([BbQq])\?([^?]*)\?=(\s+(?==\?))?");

        internal static string Decode(string value)
        {
            if (value == null || value.IndexOf("=?", StringComparison.Ordinal) < 0)
                return value;
            return Word.Replace(value, m =>
            {
                Encoding encoding = GetEncoding(m.Groups[1].Value);
                byte[] bytes = m.Groups[2].Value.ToUpperInvariant() == "B"
                    ? Convert.FromBase64String(m.Groups[3].Value)
                    : QuotedPrintable(m.Groups[3].Value.Replace('_', ' '));
                return encoding.GetString(bytes);
            });
        }

        internal static Encoding GetEncoding(string charset)
        {
            try { return string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset.Trim('"')); }
            catch (ArgumentException) { return Encoding.UTF8; }
        }

        internal static byte[] QuotedPrintable(string text)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '=' && i + 2 < text.Length && IsHex(text[i + 1]) && IsHex(text[i + 2]))
                {
                    bytes.Add(byte.Parse(text.Substring(i + 1, 2), NumberStyles.HexNumber));
                    i += 2;
                }
                else if (c == '=' && i + 1 < text.Length && (text[i + 1] == '\r' || text[i + 1] == '\n'))
                {
                    // A soft line break.
                    i++;
                    if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                }
                else if (c == '=' && i == text.Length - 1)
                {
                }
                else
                {
                    bytes.Add((byte)c);
                }
            }
            return bytes.ToArray();
        }

        static bool IsHex(char c)
        {
            return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F') || (c >= 'a' && c <= 'f');
        }

        /// <summary>Reads "Tue, 1 Jul 2003 10:52:37 +0200 (CEST)"; null when unreadable.</summary>
        internal static DateTimeOffset? ParseDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            Match m = Regex.Match(value, @"(\d{1,2})\s+([A-Za-z]{3})\s+(\d{2,4})\s+(\d{1,2}):(\d{2})(?::(\d{2}))?\s*([+-]\d{4}|[A-Za-z]+)?");
            if (!m.Success)
                return null;
            int month = Array.IndexOf(new[] { "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec" }, m.Groups[2].Value.ToLowerInvariant()) + 1;
            if (month == 0)
                return null;
            int year = int.Parse(m.Groups[3].Value);
            if (year < 100)
                year += year < 50 ? 2000 : 1900;
            TimeSpan offset = TimeSpan.Zero;
            string zone = m.Groups[7].Value;
            if (zone.Length == 5 && (zone[0] == '+' || zone[0] == '-'))
            {
                offset = new TimeSpan(int.Parse(zone.Substring(1, 2)), int.Parse(zone.Substring(3, 2)), 0);
                if (zone[0] == '-')
                    offset = offset.Negate();
            }
            return new DateTimeOffset(year, month, int.Parse(m.Groups[1].Value), int.Parse(m.Groups[4].Value), int.Parse(m.Groups[5].Value),
                m.Groups[6].Success ? int.Parse(m.Groups[6].Value) : 0, offset);
        }
    }
}
