// Stand-in part of the Rebex mail library (see Pop3.cs): the text connection of a POP3 or IMAP
// client, over TCP, with TLS at once (implicit) or after the protocol's STARTTLS (explicit).
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;

namespace Rebex.Net
{
    internal sealed class MailConnection : IDisposable
    {
        static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        TcpClient client;
        Stream stream;

        internal bool IsConnected
        {
            get { return client != null && client.Connected; }
        }

        internal void Open(string host, int port, bool implicitTls)
        {
            client = new TcpClient();
            client.Connect(host, port);
            client.ReceiveTimeout = 60000;
            stream = client.GetStream();
            if (implicitTls)
                StartTls(host);
        }

        internal void StartTls(string host)
        {
            var ssl = new SslStream(stream, false);
            ssl.AuthenticateAsClient(host);
            stream = ssl;
        }

        internal void WriteLine(string line)
        {
            byte[] bytes = Latin1.GetBytes(line + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        /// <summary>One line without its CRLF; throws when the server closed the connection.</summary>
        internal string ReadLine()
        {
            var line = new MemoryStream();
            while (true)
            {
                int b = stream.ReadByte();
                if (b < 0)
                    throw new IOException("The server closed the connection.");
                if (b == '\n')
                    break;
                line.WriteByte((byte)b);
            }
            byte[] bytes = line.ToArray();
            int length = bytes.Length > 0 && bytes[bytes.Length - 1] == '\r' ? bytes.Length - 1 : bytes.Length;
            return Latin1.GetString(bytes, 0, length);
        }

        internal byte[] ReadBytes(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    throw new IOException("The server closed the connection.");
                read += n;
            }
            return buffer;
        }

        internal static byte[] GetBytes(string text)
        {
            return Latin1.GetBytes(text);
        }

        public void Dispose()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }
    }
}
