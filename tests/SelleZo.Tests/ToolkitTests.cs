/*
 * Drives the toolkit's work methods without their windows: encryption round trips, licence request
 * files, LDAP queries written to CSV, SMTP test mail and port probes. The LDAP tests share one
 * LdapServer fixture, which xUnit creates once for the class and disposes afterwards; its Path
 * starts the server on first use. The SMTP tests talk to SmtpServer, a scripted single-connection
 * server on a loopback port. The port tests use FreePort to get a port that nothing listens on.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using SelleZo.Licensing.Activation;
using SelleZo.Sequence.Toolkit;
using SelleZo.Sequence.Toolkit.Configuration;
using Xunit;

namespace SelleZo.Tests
{
    /// <summary>
    /// The Sequence Toolkit's tool windows, through the work methods their buttons call. The LDAP
    /// tests need Debian's slapd and ldap-utils; the server is started by
    /// 018_SelleZoSequenceToolkit/test/ldap-server.sh in a temp folder on a free port.
    /// </summary>
    public class ToolkitTests : IClassFixture<ToolkitTests.LdapServer>
    {
        readonly LdapServer ldap;

        public ToolkitTests(LdapServer ldap)
        {
            this.ldap = ldap;
        }

        /// <summary>
        /// Only builds a unique path in the temp folder; the file itself is not created here.
        /// </summary>
        static string TempFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        static int FreePort()
        {
            // Port 0 lets the operating system pick a free port. The listener is stopped at once,
            // so the returned port is free and closed.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void EncryptedTextDecryptsBackToTheClearText()
        {
            // Encrypting must change the text, and decrypting with false must give back exactly
            // the original.
            string encrypted = frmEncryptDecrypt.EncryptDecrypt("Server=db;User Id=sa;Password=P@ss", true);

            Assert.NotEqual("Server=db;User Id=sa;Password=P@ss", encrypted);
            Assert.Equal("Server=db;User Id=sa;Password=P@ss", frmEncryptDecrypt.EncryptDecrypt(encrypted, false));
        }

        [Fact]
        public void EncryptingAnEmptyFieldIsRefused()
        {
            // An empty input is rejected with ArgumentException instead of being encrypted.
            Assert.Throws<ArgumentException>(() => frmEncryptDecrypt.EncryptDecrypt("", true));
        }

        [Fact]
        public void LicenseRequestFileHoldsOneActivationRequestPerTickedProduct()
        {
            var studio = new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff");
            var runtime = new Guid("1b4e28ba-2fa1-11d2-883f-0016d3cca427");
            string file = TempFile(".xml");

            // The file must hold one request per product GUID, in list order, each with the given
            // key and a non-empty machine hash.
            frmLicenseRequestGenerator.GenerateLicenseRequest("KEY-1234", new List<Guid> { studio, runtime }, file);

            LicenseRequestPackage package;
            using (var stream = File.OpenRead(file))
                package = (LicenseRequestPackage)new XmlSerializer(typeof(LicenseRequestPackage)).Deserialize(stream);
            Assert.Equal(new[] { studio, runtime }, Array.ConvertAll(package.ActivationRequests, r => r.ProductGuid));
            Assert.All(package.ActivationRequests, r => Assert.Equal("KEY-1234", r.ProductKey));
            Assert.NotEmpty(package.ActivationRequests[0].MachineHash);
        }

        [Fact]
        public void LicenseRequestWithNoProductTickedIsRefused()
        {
            string file = TempFile(".xml");

            // An empty product list throws before anything is written, so no file exists
            // afterwards.
            Assert.Throws<ArgumentException>(() => frmLicenseRequestGenerator.GenerateLicenseRequest("KEY-1234", new List<Guid>(), file));
            Assert.False(File.Exists(file));
        }

        static LDAPQueryTesterConfig LdapConfig(params string[] attributes)
        {
            string path = TempFile(".config");
            // Adds one ADAttribute element per requested attribute; for example cn, mail and title
            // give three elements, which become the CSV columns in that order.
            var xml = new StringBuilder("<?xml version=\"1.0\"?><configuration><configSections>"
                + "<section name=\"LDAPQueryTesterConfig\" type=\"SelleZo.Sequence.Toolkit.Configuration.LDAPQueryTesterConfig, SelleZo.Sequence.Toolkit.Configuration\" />"
                + "</configSections><LDAPQueryTesterConfig>");
            foreach (string attribute in attributes)
                xml.AppendFormat("<ADAttribute ADAttributeName=\"{0}\" />", attribute);
            File.WriteAllText(path, xml.Append("</LDAPQueryTesterConfig></configuration>").ToString());
            var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
            return (LDAPQueryTesterConfig)config.GetSection("LDAPQueryTesterConfig");
        }

        [Fact]
        public void LdapQueryWritesTheConfiguredAttributesOfEachResultToCsv()
        {
            string csv = TempFile(".csv");

            // Reading ldap.Path starts the server on first use; the filter matches the two entries
            // in the directory that have a surname.
            int count = frmLDAPQueryTester.RunQuery(LdapConfig("cn", "mail", "title"), ldap.Path,
                LdapServer.Admin, LdapServer.Password, "(&(objectClass=inetOrgPerson)(sn=*))", csv);

            Assert.Equal(2, count);
            string[] lines = File.ReadAllLines(csv);
            // The header lists the attribute names quoted. A result that lacks an attribute gets
            // an empty quoted field, as the second expected row shows.
            Assert.Equal("\"cn\",\"mail\",\"title\"", lines[0]);
            Assert.Contains("\"John Doe\",\"jdoe@toolkit.local\",\"Clerk\"", lines);
            Assert.Contains("\"Ann Smith\",\"asmith@toolkit.local\",\"\"", lines);
        }

        [Fact]
        public void LdapQueryWithAWrongPasswordIsRefused()
        {
            Assert.ThrowsAny<Exception>(() => frmLDAPQueryTester.RunQuery(LdapConfig("cn"), ldap.Path,
                LdapServer.Admin, "wrong", "(objectClass=inetOrgPerson)", TempFile(".csv")));
        }

        [Fact]
        public void TestEmailReachesTheSmtpServerFromTheConfiguredSender()
        {
            var server = new SmtpServer("tester", "secret");
            var config = new SMTPTesterConfig { FromAddress = "toolkit@localhost", Subject = "Toolkit test" };

            // Sends with SSL off through the class's SmtpServer, which records the envelope
            // addresses with their angle brackets.
            frmSMTPTester.SendTestEmail(config, "127.0.0.1", server.Port.ToString(), "tester", "secret", false, "admin@localhost");

            // Received completes when the server's session ends; waiting at most ten seconds keeps
            // a hung session from stalling the test.
            Assert.True(server.Received.Wait(10000));
            Assert.Equal("<toolkit@localhost>", server.MailFrom);
            Assert.Equal("<admin@localhost>", server.RcptTo);
            Assert.Contains("Subject: Toolkit test", server.Data);
        }

        [Fact]
        public void TestEmailWithARefusedLoginFails()
        {
            var server = new SmtpServer("tester", "secret");
            var config = new SMTPTesterConfig { FromAddress = "toolkit@localhost", Subject = "Toolkit test" };

            // The server answers the wrong password with 535, which SmtpClient surfaces as
            // SmtpException. Data stays null because the session never reached DATA.
            Assert.Throws<SmtpException>(() =>
                frmSMTPTester.SendTestEmail(config, "127.0.0.1", server.Port.ToString(), "tester", "wrong", false, "admin@localhost"));
            Assert.Null(server.Data);
        }

        [Fact]
        public void PortTesterFindsAListeningPortOpen()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // A listener on a port the operating system chose stays open during the call, so
                // TestPort must report true.
                Assert.True(frmPortTester.TestPort("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port.ToString()));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void PortTesterFindsAPortNobodyListensOnClosed()
        {
            // FreePort's listener has already stopped, so the connection is refused and TestPort
            // must report false.
            Assert.False(frmPortTester.TestPort("127.0.0.1", FreePort().ToString()));
        }

        /// <summary>
        /// Stands in for the mail server the SMTP Tester sends through: takes one connection on a
        /// loopback port, asks for AUTH LOGIN and records the envelope and message it receives.
        /// </summary>
        internal class SmtpServer
        {
            /// <summary>
            /// Port 0 lets the operating system choose; Port reads the chosen port after Start.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Completes when the single session ends, by QUIT or by the client closing; the tests
            /// wait on it before reading the recorded fields.
            /// </summary>
            public readonly Task Received;
            /// <summary>
            /// Written by the session task and read by the test after Received; each stays null if
            /// its step is never reached.
            /// </summary>
            public string MailFrom, RcptTo, Data;

            public SmtpServer(string user, string password)
            {
                listener.Start();
                // Accepts exactly one connection and then stops the listener.
                Received = Task.Run(() =>
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                    using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                    {
                        // Sends its greeting first, then answers one command per line read.
                        writer.WriteLine("220 localhost ESMTP");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Commands are matched in upper case, but the MAIL FROM and RCPT TO
                            // values are cut from the original line, so the address keeps its
                            // case.
                            string command = line.ToUpperInvariant();
                            if (command.StartsWith("EHLO"))
                                writer.Write("250-localhost\r\n250 AUTH LOGIN\r\n");
                            else if (command.StartsWith("AUTH LOGIN"))
                            {
                                // The exchange sends two base64 prompts, each answered by a base64
                                // line that the server decodes as UTF-8. It then replies 235 when
                                // both values match and 535 otherwise.
                                writer.WriteLine("334 VXNlcm5hbWU6");
                                string givenUser = Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadLine()));
                                writer.WriteLine("334 UGFzc3dvcmQ6");
                                string givenPassword = Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadLine()));
                                writer.WriteLine(givenUser == user && givenPassword == password
                                    ? "235 Authentication successful" : "535 Authentication credentials invalid");
                            }
                            else if (command.StartsWith("MAIL FROM:"))
                            {
                                // Substring(10) drops the MAIL FROM: prefix, and Trim leaves a
                                // value such as <toolkit@localhost>.
                                MailFrom = line.Substring(10).Trim();
                                writer.WriteLine("250 OK");
                            }
                            else if (command.StartsWith("RCPT TO:"))
                            {
                                // Substring(8) drops the RCPT TO: prefix, leaving the bracketed
                                // address.
                                RcptTo = line.Substring(8).Trim();
                                writer.WriteLine("250 OK");
                            }
                            else if (command == "DATA")
                            {
                                writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                                var data = new StringBuilder();
                                // Collects message lines up to the lone "." terminator, or up to
                                // the end of the stream.
                                while ((line = reader.ReadLine()) != null && line != ".")
                                    data.AppendLine(line);
                                Data = data.ToString();
                                writer.WriteLine("250 OK queued");
                            }
                            else if (command == "QUIT")
                            {
                                // Leaves the loop after QUIT, so the session closes and Received
                                // completes.
                                writer.WriteLine("221 Bye");
                                break;
                            }
                            else
                                writer.WriteLine("250 OK");
                        }
                    }
                    // Stops listening once the session loop has ended.
                    listener.Stop();
                });
            }

            public int Port
            {
                get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
            }
        }

        /// <summary>
        /// Debian's slapd with a small directory of its own, started on first use and stopped when
        /// the class's tests are done.
        /// </summary>
        public class LdapServer : IDisposable
        {
            public const string Admin = "cn=admin,dc=toolkit,dc=local";
            public const string Password = "secret";
            /// <summary>
            /// CallerFilePath gives this source file's path when the code is compiled, so the
            /// script is found relative to the test sources rather than the output folder.
            /// </summary>
            readonly string script = System.IO.Path.Combine(SourceFolder(), "..", "..", "018_SelleZoSequenceToolkit", "test", "ldap-server.sh");
            /// <summary>
            /// Each fixture instance gets its own data folder, which is passed to the script.
            /// </summary>
            readonly string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "toolkit-ldap-" + Guid.NewGuid().ToString("N"));
            string path;

            static string SourceFolder([CallerFilePath] string file = "")
            {
                return System.IO.Path.GetDirectoryName(file);
            }

            public string Path
            {
                get
                {
                    // Starts the server lazily: the first read picks a free port, runs the
                    // script's start verb and caches the address, and later reads reuse it.
                    if (path == null)
                    {
                        int port = FreePort();
                        Run("start", port.ToString());
                        // The path is host and port followed by the directory's base DN.
                        path = "127.0.0.1:" + port + "/dc=toolkit,dc=local";
                    }
                    return path;
                }
            }

            void Run(string verb, string port)
            {
                // Runs the script through bash as script, verb, folder and port, with the script
                // and folder quoted.
                var process = Process.Start(new ProcessStartInfo("bash", string.Format("\"{0}\" {1} \"{2}\" {3}", script, verb, folder, port)) { UseShellExecute = false });
                process.WaitForExit();
                // A non-zero exit throws with the verb and code, so a failed start fails the test
                // that read Path.
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("ldap-server.sh " + verb + " exited with " + process.ExitCode);
            }

            public void Dispose()
            {
                // Stops the server only if Path was ever read, so a run that never touched LDAP
                // never calls the script.
                if (path != null)
                    Run("stop", "");
            }
        }
    }
}
