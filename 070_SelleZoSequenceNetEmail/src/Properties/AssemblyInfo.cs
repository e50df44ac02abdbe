using System.Runtime.CompilerServices;

// The tests build the mail that the e-mail activity sends (MailMessageExtensions.InitializeFromEmailInstance).
[assembly: InternalsVisibleTo("SelleZo.Tests")]
