/*
 * Collects every setting of the email sender worker from one element. These cover the IEmailSender
 * type to create, timing and retry counts, the site URL, and the message template and logo
 * folders. They also cover SMTP connection details and message limits. Each property maps one
 * attribute through the base indexer, so the string in the ConfigurationProperty attribute must
 * match the one in the getter and setter. Integer attributes carry a minimum of zero that is
 * checked when the section loads.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads;
using SelleZo.Sequence.WindowsServices.BRS.Messaging;


namespace SelleZo.Sequence.WindowsServices.BRS.Configuration
{
    class EmailSenderThreadConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true, IsKey = true)]
        [SubclassTypeValidator(typeof(IEmailSender))]
        [TypeConverter(typeof(TypeNameConverter))]
        public Type Type
        {
            get { return (Type)base["type"]; }
            set { base["type"] = value; }
        }

        /// <summary>
        /// Required; any value from 0 upward passes validation.
        /// </summary>
        [ConfigurationProperty("interval", IsRequired = true)]
        [IntegerValidator(MinValue = 0)]
        public int Interval
        {
            get { return (int)base["interval"]; }
            set { base["interval"] = value; }
        }

        /// <summary>
        /// Required count; validation allows 0 but no negative number.
        /// </summary>
        [ConfigurationProperty("sendRetries", IsRequired = true)]
        [IntegerValidator(MinValue = 0)]
        public int SendRetries
        {
            get { return (int)base["sendRetries"]; }
            set { base["sendRetries"] = value; }
        }

        /// <summary>
        /// Required; StringValidator without arguments sets no length or character limit, so any
        /// text, even an empty one, passes.
        /// </summary>
        [ConfigurationProperty("siteUrl", IsRequired = true)]
        [StringValidator]
        public string SiteUrl
        {
            get { return (string)base["siteUrl"]; }
            set { base["siteUrl"] = value; }
        }

        /// <summary>
        /// Marked Obsolete, so code that reads or writes it gets a compiler warning, while the
        /// attribute is still accepted in the file.
        /// </summary>
        [ConfigurationProperty("outlookWebService", IsRequired = false)]
        [StringValidator]
        [Obsolete]
        public string OutlookWebService
        {
            get { return (string)base["outlookWebService"]; }
            set { base["outlookWebService"] = value; }
        }

        [ConfigurationProperty("messageXsltFolder", IsRequired = false)]
        [StringValidator]
        public string MessageXsltFolder
        {
            get { return (string)base["messageXsltFolder"]; }
            set { base["messageXsltFolder"] = value; }
        }

        [ConfigurationProperty("messageLogosFolder", IsRequired = false)]
        [StringValidator]
        public string MessageLogosFolder
        {
            get { return (string)base["messageLogosFolder"]; }
            set { base["messageLogosFolder"] = value; }
        }

        /// <summary>
        /// Optional; when present, the value must parse as a Boolean such as true or false, or
        /// loading fails.
        /// </summary>
        [ConfigurationProperty("sendLogos", IsRequired = false)]
        public bool SendLogos
        {
            get { return (bool)base["sendLogos"]; }
            set { base["sendLogos"] = value; }
        }
        
        [ConfigurationProperty("smtpServer", IsRequired = false)]
        public string SmtpServer
        {
            get { return (string)base["smtpServer"]; }
            set { base["smtpServer"] = value; }
        }

        [ConfigurationProperty("smtpPort", IsRequired = false)]
        [IntegerValidator(MinValue = 0)]
        [System.ComponentModel.DefaultValue(25)]
        public int SmtpPort
        {
            get { return (int)base["smtpPort"]; }
            set { base["smtpPort"] = value; }
        }

        /// <summary>
        /// Required, unlike the other flags; a missing isHtmlBody makes the section fail to load.
        /// </summary>
        [ConfigurationProperty("isHtmlBody", IsRequired = true)]
        public bool IsHtmlBody
        {
            get { return (bool)base["isHtmlBody"]; }
            set { base["isHtmlBody"] = value; }
        }

        /// <summary>
        /// Required, and any value from 0 upward passes.
        /// </summary>
        [ConfigurationProperty("attachmentLimitationSize", IsRequired = true)]
        [IntegerValidator(MinValue = 0)]
        public int AttachmentLimitationSize
        {
            get { return (int)base["attachmentLimitationSize"]; }
            set { base["attachmentLimitationSize"] = value; }
        }

        [ConfigurationProperty("enableSsl", IsRequired = false)]
        [System.ComponentModel.DefaultValue(false)]
        public bool EnableSsl
        {
            get { return (bool)base["enableSsl"]; }
            set { base["enableSsl"] = value; }
        }

        /// <summary>
        /// The useDefaultCredentials flag, username and password are independent optional
        /// attributes read as written in the file; nothing in this element checks how they combine.
        /// </summary>
        [ConfigurationProperty("useDefaultCredentials", IsRequired = false)]
        [System.ComponentModel.DefaultValue(false)]
        public bool UseDefaultCredentials
        {
            get { return (bool)base["useDefaultCredentials"]; }
            set { base["useDefaultCredentials"] = value; }
        }

        [ConfigurationProperty("username", IsRequired = false)]
        public string Username
        {
            get { return (string)base["username"]; }
            set { base["username"] = value; }
        }

        [ConfigurationProperty("password", IsRequired = false)]
        public string Password
        {
            get { return (string)base["password"]; }
            set { base["password"] = value; }
        }

        /// <summary>
        /// Optional, and 0 is the smallest value the validator accepts.
        /// </summary>
        [ConfigurationProperty("pageSize", IsRequired = false)]
        [IntegerValidator(MinValue = 0)]
        [System.ComponentModel.DefaultValue(0)]
        public int PageSize
        {
            get { return (int)base["pageSize"]; }
            set { base["pageSize"] = value; }
        }
    }
}
