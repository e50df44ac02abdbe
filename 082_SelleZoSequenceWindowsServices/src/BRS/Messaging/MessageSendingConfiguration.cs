/*
 * Immutable settings for sending messages: retry count, site and service URLs, template and logo
 * folders, SMTP host, port, security and credentials, attachment size limit and page size. The
 * constructors form a chain. Each shorter overload fills one more default and forwards to the next
 * one, until the last constructor assigns every property. The values cannot change after
 * construction, because the setters are private and PageSize is get-only.
 */
using System.Collections.Concurrent;

namespace SelleZo.Sequence.WindowsServices.BRS.Messaging
{
    public sealed class MessageSendingConfiguration
    {
        /// <summary>
        /// Shortest overload. It sets the SMTP port to 25 and then picks up the defaults added by
        /// the later overloads.
        /// </summary>
        public MessageSendingConfiguration(int sendRetries, string siteUrl, string outlookWebService, string messageXsltFolder,
            string messageLogosFolder, bool sendLogos, string smtpServer, bool isHtmlBody)
            : this(sendRetries, siteUrl, outlookWebService, messageXsltFolder, messageLogosFolder, sendLogos, smtpServer, 25, isHtmlBody)
        {

        }
        /// <summary>
        /// Adds an explicit SMTP port and sets the attachment limitation size to 2048.
        /// </summary>
        public MessageSendingConfiguration(int sendRetries, string siteUrl, string outlookWebService, string messageXsltFolder,
            string messageLogosFolder, bool sendLogos, string smtpServer, int smtpPort, bool isHtmlBody)
            : this(sendRetries, siteUrl, outlookWebService, messageXsltFolder, messageLogosFolder, sendLogos, smtpServer, smtpPort, isHtmlBody, 2048)
        {

        }
        /// <summary>
        /// Adds the attachment limit. SSL and default credentials are turned off, and the username
        /// and password are null.
        /// </summary>
        public MessageSendingConfiguration(int sendRetries, string siteUrl, string outlookWebService, string messageXsltFolder,
            string messageLogosFolder, bool sendLogos, string smtpServer, int smtpPort, bool isHtmlBody, int attachmentLimitationSize)
            : this(sendRetries, siteUrl, outlookWebService, messageXsltFolder, messageLogosFolder, sendLogos, smtpServer, smtpPort, isHtmlBody, attachmentLimitationSize, false, false, null, null)
        {

        }
        /// <summary>
        /// Adds the SSL and credential settings. Taking SMTP settings from the email sender thread
        /// configuration is turned off.
        /// </summary>
        public MessageSendingConfiguration(int sendRetries, string siteUrl, string outlookWebService, string messageXsltFolder,
            string messageLogosFolder, bool sendLogos, string smtpServer, int smtpPort, bool isHtmlBody, int attachmentLimitationSize,
            bool enableSsl, bool useDefaultCredentials, string username, string password)
            : this(sendRetries, siteUrl, outlookWebService, messageXsltFolder, messageLogosFolder, sendLogos, smtpServer, smtpPort, isHtmlBody, attachmentLimitationSize, enableSsl, useDefaultCredentials, username, password, false)
        {

        }
        /// <summary>
        /// Adds that flag and sets PageSize to 0.
        /// </summary>
        public MessageSendingConfiguration(int sendRetries, string siteUrl, string outlookWebService, string messageXsltFolder,
            string messageLogosFolder, bool sendLogos, string smtpServer, int smtpPort, bool isHtmlBody, int attachmentLimitationSize,
            bool enableSsl, bool useDefaultCredentials, string username, string password, bool useSmtpSettingsFromEmailSenderThreadConfiguration)
            : this(sendRetries, siteUrl, outlookWebService, messageXsltFolder, messageLogosFolder, sendLogos, smtpServer, smtpPort, isHtmlBody, attachmentLimitationSize, enableSsl, useDefaultCredentials, username, password, useSmtpSettingsFromEmailSenderThreadConfiguration, 0)
        {

        }
        /// <summary>
        /// The only constructor that assigns properties. It performs no validation, so a negative
        /// retry count, port or page size, or null strings, are stored exactly as given.
        /// </summary>
        public MessageSendingConfiguration(int sendRetries, string siteUrl, string outlookWebService, string messageXsltFolder,
            string messageLogosFolder, bool sendLogos, string smtpServer, int smtpPort, bool isHtmlBody, int attachmentLimitationSize,
            bool enableSsl, bool useDefaultCredentials, string username, string password, bool useSmtpSettingsFromEmailSenderThreadConfiguration, int pageSize)
        {
            this.SendRetries = sendRetries;
            this.SiteUrl = siteUrl;
            this.OutlookWebService = outlookWebService;
            this.MessageXsltFolder = messageXsltFolder;
            this.MessageLogosFolder = messageLogosFolder;
            this.SendLogos = sendLogos;
            this.SmtpServer = smtpServer;
            this.SmtpPort = smtpPort;
            this.IsHtmlBody = isHtmlBody;
            this.AttachmentLimitationSize = attachmentLimitationSize;
            this.EnableSsl = enableSsl;
            this.UseDefaultCredentials = useDefaultCredentials;
            this.Username = username;
            this.Password = password;
            // Whether the SMTP values stored here or the ones from the email sender thread
            // configuration win is decided by the code that reads this flag.
            this.UseSmtpSettingsFromEmailSenderThreadConfiguration = useSmtpSettingsFromEmailSenderThreadConfiguration;
            this.PageSize = pageSize;
        }

        public int SendRetries { get; private set; }
        public string SiteUrl { get; private set; }
        public string OutlookWebService { get; private set; }
        public string MessageXsltFolder { get; private set; }
        public string MessageLogosFolder { get; private set; }
        public bool SendLogos { get; private set; }
        public string SmtpServer { get; private set; }
        public int SmtpPort { get; private set; }
        public bool IsHtmlBody { get; private set; }
        public int AttachmentLimitationSize { get; private set; }
        public bool EnableSsl { get; private set; }
        public bool UseDefaultCredentials { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
        public bool UseSmtpSettingsFromEmailSenderThreadConfiguration { get; private set; }
        /// <summary>
        /// Get-only auto-property, so the constructor is the only place it can be set. The 0 from
        /// the shorter overloads is stored unchanged.
        /// </summary>
        public int PageSize { get; }
    }
}
