using System.Runtime.CompilerServices;

// The tests build the mail that the e-mail activity sends (MailMessageExtensions.InitializeFromEmailInstance).
[assembly: InternalsVisibleTo("SelleZo.Tests")]
// The background runtime service sends through the default SMTP connection (SmtpConnectionDefinition.GetConnections).
[assembly: InternalsVisibleTo("SelleZo.Sequence.WindowsServices.BRS")]
