/*
 * Holds SAP logon parameters and converts between connection strings and an ERPConnect
 * R3Connection. The string constructor first rewrites friendly keys such as Client or Username
 * into native keys such as CLIENT and USER. Parse then fills the fields, collects unknown keys
 * into Extensions and derives Type from whichever server fields are present. Validate checks the
 * fields each Type needs and gates ToString, ToR3Connection and Test. Test builds a connection
 * string, hands it to R3Connection, and opens and closes the connection.
 */
using System;
using System.Text;
using SelleZo.Sequence.SAPConnector.Utility;

using ERPConnect;
using System.Text.RegularExpressions;

namespace SelleZo.Sequence.SAPConnector.Models
{
    /// <summary>
    /// Every field except Type starts as string.Empty, so Validate and ToString see non-null values
    /// unless a caller assigns null to one of the public fields.
    /// </summary>
    class Connection
    {
        public ConnectionType Type;
        /// <summary>
        /// Holds keys that Parse did not recognise, already formatted as KEY="value" pairs
        /// separated by spaces. ToString appends it verbatim.
        /// </summary>
        public string Extensions;

        public string Client;
        public string Language;
        public string Username;
        public string Password;

        public string Host;
        public string SystemNumber;

        public string MessageServer;
        public string LogonGroup;
        public string SID;

        public string HTTPUrl;

        public Connection()
        {
            this.Type = ConnectionType.SingleApplicationServer;
            this.Extensions = string.Empty;

            this.Client = string.Empty;
            this.Language = string.Empty;
            this.Username = string.Empty;
            this.Password = string.Empty;

            this.Host = string.Empty;
            this.SystemNumber = string.Empty;

            this.MessageServer = string.Empty;
            this.LogonGroup = string.Empty;
            this.SID = string.Empty;

            this.HTTPUrl = string.Empty;
        }

        /// <summary>
        /// Friendly input is first rewritten to the native KEY=value form. A null or empty string
        /// leaves the default empty connection; anything else goes to Parse, which throws
        /// ERPException if it cannot read the string.
        /// </summary>
        public Connection(string connectionString)
            : this()
        {
            string userFrindlyConnectionString = ConvertConnectionString(connectionString);
            if (string.IsNullOrEmpty(userFrindlyConnectionString))
                return;

            Parse(userFrindlyConnectionString);
        }

        /// <summary>
        /// Example: "Client=800; Language=EN; Host=sap1" splits on commas and semicolons and
        /// becomes "CLIENT=800 LANG=EN ASHOST=sap1". Only the key is whitespace-trimmed and the
        /// value loses only surrounding quotes, so "Client= 800" yields CLIENT=" 800", which Parse
        /// later trims. Pieces without exactly one "=" are skipped, and unrecognised keys are
        /// dropped whenever at least one key was recognised.
        /// </summary>
        private string ConvertConnectionString(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return string.Empty;
            bool changed = false;
            StringBuilder sb = new StringBuilder();
            foreach (string kv in connectionString.Split(@",;".ToCharArray()))
            {
                string[] keyvalue = kv.Split(@"=".ToCharArray());
                if (keyvalue.Length == 2)
                {
                    string key = keyvalue[0].Trim().ToUpper();
                    string value = keyvalue[1].Trim(@"'""".ToCharArray());
                    switch (key)
                    {
                        case "CLIENT":
                            changed = true;
                            AddValueToConnectionString(sb, "CLIENT", value);
                            break;
                        case "LANGUAGE":
                            changed = true;
                            AddValueToConnectionString(sb, "LANG", value);
                            break;
                        case "USERNAME":
                            changed = true;
                            AddValueToConnectionString(sb, "USER", value);
                            break;
                        case "PASSWORD":
                            changed = true;
                            AddValueToConnectionString(sb, "PASSWD", value);
                            break;
                        case "HOST":
                            changed = true;
                            AddValueToConnectionString(sb, "ASHOST", value);
                            break;
                        case "SYSTEM":
                        case "SYSTEMNUMBER":
                            changed = true;
                            AddValueToConnectionString(sb, "SYSNR", value);
                            break;
                    }
                }
            }
            // With no recognised key the input is returned untouched, so native strings such as
            // "ASHOST=sap1 SYSNR=00" reach Parse intact.
            if (!changed)
                return connectionString;
            else return sb.ToString();
        }

        /// <summary>
        /// Appends KEY=value pairs separated by single spaces. A value containing a space is
        /// wrapped in double quotes after any inner double quote is replaced by "*", so my pass
        /// becomes PASSWD="my pass". A value without a space is appended as is, quotes included.
        /// value must not be null, since Contains is called on it.
        /// </summary>
        private void AddValueToConnectionString(StringBuilder sb, string key, string value)
        {
            string validValue = value;

            if (sb.Length > 0)
                sb.Append(" ");
            if (!validValue.Contains(" "))
            {
                sb.AppendFormat("{0}={1}", key, validValue);
                return;
            }
            if (validValue.Contains("\""))
                validValue = validValue.Replace("\"", "*");
            sb.AppendFormat("{0}=\"{1}\"", key, validValue);
        }


        private void Parse(string connectionString)
        {
            StringBuilder sbExtensions = new StringBuilder();
            try
            {
                // \G makes each match start where the previous one ended, so reading stops at the
                // first text that is not Key=Value and the rest is ignored. A value is either a
                // double-quoted run in which "" stands for one quote, or everything up to the next
                // space.
                MatchCollection matchCollection = new Regex("\\G\\s*(?<Key>\\w+)\\s*\\=\\s*(?<Value>(\\x22)((?!\\1).|\\1{2})*\\1|((?!\\x20).)*)\\s*").Matches(connectionString);
                if (matchCollection == null || matchCollection.Count == 0)
                    throw new ERPException("Format is not valid.");

                foreach (Match currentMatch in matchCollection)
                {
                    if (!currentMatch.Success)
                        throw new ERPException("Format is not valid.");

                    // Splitting with a limit of two keeps any "=" inside the value. The trim
                    // strips surrounding spaces and quotes but leaves doubled inner quotes as they
                    // are.
                    string[] keyvalue= currentMatch.Value.Split("=".ToCharArray(), 2);
                    string key= keyvalue[0].Trim().ToUpper();
                    string value = keyvalue[1].Trim(" \"".ToCharArray());
                    switch (key)
                    {
                        case "CLIENT":
                            this.Client = value;
                            break;
                        case "LANG":
                            this.Language = value;
                            break;

                        case "USER":
                            this.Username = value;
                            break;
                        case "PASSWD":
                            this.Password = value;
                            break;

                        case "ASHOST":
                            this.Host = value;
                            break;
                        case "SYSNR":
                            this.SystemNumber = value;
                            break;

                        case "MSHOST":
                            this.MessageServer = value;
                            break;
                        case "GROUP":
                            this.LogonGroup = value;
                            break;
                        case "R3NAME":
                            this.SID = value;
                            break;
                        case "HTTPURL":
                            this.HTTPUrl = value;
                            break;

                        // Unknown keys are re-quoted into Extensions so that ToString carries them
                        // back out.
                        default:
                            if (sbExtensions.Length > 0)
                                sbExtensions.Append(" ");
                            sbExtensions.AppendFormat("{0}=\"{1}\"", key, value);
                            break;
                    }
                }
                this.Extensions = sbExtensions.ToString();
                // A message server takes precedence over an HTTP URL, so a string with both MSHOST
                // and HTTPURL gives LoadBalancing. With neither, the type is single application
                // server.
                if (!string.IsNullOrEmpty(this.MessageServer))
                    this.Type = ConnectionType.LoadBalancing;
                else if (!string.IsNullOrEmpty(this.HTTPUrl))
                    this.Type = ConnectionType.HTTPUrl;
                else
                    this.Type = ConnectionType.SingleApplicationServer;
            }
            catch (Exception e)
            {
                // ERPExceptions from the format checks pass through unchanged. Any other failure
                // is wrapped with the original as the inner exception.
                if (e is ERPException)
                    throw e;
                else throw new ERPException("ConnectionString could not be processed.", e);
            }
        }

        /// <summary>
        /// Client, language, user and password are required for every type, and then each type
        /// needs its own fields. A single application server also needs SystemNumber to parse as an
        /// int, so "00" passes and "0a" fails.
        /// </summary>
        public bool Validate()
        {
            if (string.IsNullOrEmpty(Client) ||
                string.IsNullOrEmpty(Language) ||
                string.IsNullOrEmpty(Username) ||
                string.IsNullOrEmpty(Password))
                return false;

            switch (Type)
            {
                case ConnectionType.SingleApplicationServer:
                    int odummy;
                    return (!string.IsNullOrEmpty(Host) && !string.IsNullOrEmpty(SystemNumber) && int.TryParse(SystemNumber, out odummy));

                case ConnectionType.LoadBalancing:
                    return (!string.IsNullOrEmpty(MessageServer) && !string.IsNullOrEmpty(LogonGroup) && !string.IsNullOrEmpty(SID));

                case ConnectionType.HTTPUrl:
                    return (!string.IsNullOrEmpty(HTTPUrl));

                default:
                    return false;
            }


        }

        public bool Test()
        {
            return Test(out var _);
        }

        /// <summary>
        /// Returns true only after a live connection has been opened and closed. Invalid data gives
        /// false with a generic exception, and a failed Open gives false with its exception. If
        /// ToR3Connection returns null, the result is false and exception stays null.
        /// </summary>
        public bool Test(out Exception exception)
        {
            exception = null;
            if (Validate())
            {
                try
                {
                    var conn = ToR3Connection();
                    if (conn != null)
                    {
                        conn.Open();
                        conn.Close();
                        return true;
                    }
                }
                catch (Exception e)
                {
                    exception = e;
                }
            }
            else
                exception = new Exception("Connection data are not valid");

            return false;
        }

        /// <summary>
        /// Emits user and password as the literal text ""{0}"" and ""{1}"", so the result carries
        /// {0} and {1} placeholders in place of the credentials.
        /// </summary>
        public string ToFormatString()
        {
            return this.ToString(false, false);
        }

        public override string ToString()
        {
            return this.ToString(true, true);
        }

        public string ToString(bool encryptPassword)
        {
            return this.ToString(encryptPassword, true);
        }

        /// <summary>
        /// Returns string.Empty for data that fails Validate. The password goes to
        /// Helper.EncryptPassword when encryptPassword is true and to Helper.DecryptPassword
        /// otherwise, so ToString() and ToString(false) differ only in that value.
        /// </summary>
        public string ToString(bool encryptPassword, bool fillUserAndPasswd)
        {
            if (!Validate())
                return string.Empty;

            string password = string.Empty;
            if (fillUserAndPasswd)
            {
                password = string.IsNullOrEmpty(this.Password) ? string.Empty : this.Password;
                if (encryptPassword)
                    password = Helper.EncryptPassword(password);
                else
                    password = Helper.DecryptPassword(password);
            }

            StringBuilder sb = new StringBuilder();

            if (fillUserAndPasswd)
            {
                AddValueToConnectionString(sb, "USER", this.Username);
                AddValueToConnectionString(sb, "PASSWD", password);
            }
            else
            {
                AddValueToConnectionString(sb, "USER", "\"\"{0}\"\"");
                AddValueToConnectionString(sb, "PASSWD", "\"\"{1}\"\"");
            }

            AddValueToConnectionString(sb, "LANG", this.Language);
            AddValueToConnectionString(sb, "CLIENT", this.Client);

            switch (this.Type)
            {
                case ConnectionType.SingleApplicationServer:
                    AddValueToConnectionString(sb, "ASHOST", this.Host);
                    AddValueToConnectionString(sb, "SYSNR", this.SystemNumber);
                    break;
                case ConnectionType.LoadBalancing:
                    AddValueToConnectionString(sb, "MSHOST", this.MessageServer);
                    AddValueToConnectionString(sb, "R3NAME", this.SID);
                    AddValueToConnectionString(sb, "GROUP", this.LogonGroup);
                    break;
                case ConnectionType.HTTPUrl:
                    AddValueToConnectionString(sb, "HTTPURL", this.HTTPUrl);
                    break;
            }

            // Extensions are already in KEY="value" form from Parse, so they are appended without
            // being quoted again.
            if (!string.IsNullOrEmpty(this.Extensions))
                sb.Append(" ").Append(this.Extensions);

            return sb.ToString();
        }

        /// <summary>
        /// Uses ToString(false), so the connection gets the password as Helper.DecryptPassword
        /// returns it, and sets Protocol to ClientProtocol.NWRFC. Invalid data and a failing
        /// constructor both give null, and the constructor's exception is swallowed.
        /// </summary>
        public ERPConnect.R3Connection ToR3Connection()
        {
            if (Validate())
            {
                try
                {
                    var result = new ERPConnect.R3Connection(this.ToString(false));
                    result.Protocol = ClientProtocol.NWRFC;
                    return result;
                }
                catch
                {
                }
            }
            return null;
        }
    }
}
