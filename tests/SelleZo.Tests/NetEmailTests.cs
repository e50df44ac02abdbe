/*
 * Checks e-mail messages whose sender, recipients, subject and body are expressions evaluated
 * against named parameters. A message definition becomes an instance for a given context, is
 * copied onto a mail message and sent to a local SMTP test server, whose captured envelope and
 * data are then compared. Cloning a template and refusing a recipient that is not an address are
 * covered too.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Net.Email;
using Xunit;

namespace SelleZo.Tests
{
	public class NetEmailTests
	{
		static EmailMessageContext Context(string customer, object order)
		{
			// The expressions refer to these values as $customer and $order; the second
			// constructor argument is null here.
			return new EmailMessageContext(new SqExpressionParameters(new Dictionary<string, object>
			{
				{ "customer", customer },
				{ "order", order },
			}), null);
		}

		static EmailMessage Message(string to)
		{
			var message = new EmailMessage
			{
				From = SqExpression.Object("\"shop@localhost\""),
				Subject = SqExpression.Object("\"Order \" + $order + \" shipped\""),
				Body = SqExpression.Object("\"Dear \" + $customer"),
			};
			// The recipient is itself an expression, so each test chooses how the address is
			// built.
			message.To.Add(new EmailAddress { Email = SqExpression.Object(to) });
			return message;
		}

		[Fact]
		public void MessageBuiltFromItsExpressionsReachesTheSmtpServer()
		{
			var server = new ToolkitTests.SmtpServer("tester", "secret");
			// The recipient expression yields the customer name followed by @localhost, and the
			// subject embeds order 42.
			EmailInstance email = Message("$customer + \"@localhost\"").CreateInstance(Context("ann", 42));

			// As the e-mail activity sends it: a mail message from the instance, through an SMTP client.
			using (var mail = new MailMessage())
			using (var client = new SmtpClient("127.0.0.1", server.Port))
			{
				mail.InitializeFromEmailInstance(email);
				client.Send(mail);
			}

			// Waits up to ten seconds for the server to receive the message.
			Assert.True(server.Received.Wait(10000));
			Assert.Equal("<shop@localhost>", server.MailFrom);
			Assert.Equal("<ann@localhost>", server.RcptTo);
			Assert.Contains("Subject: Order 42 shipped", server.Data);
			Assert.Contains("Dear ann", server.Data);
		}

		[Fact]
		public void EditedCopyOfAUsedTemplateRendersItsNewText()
		{
			var values = new EmailTemplateExpressionProperties(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "body", "Dear ann" } });
			var stored = new EmailTemplateDefinition(Guid.NewGuid(), "Shipped", "<p>Shipped</p>");
			Assert.Contains("Shipped", stored.TemplateInvoker.Invoke(values, true));

			// As the template editor edits a stored template: a copy, then its new text.
			var copy = (EmailTemplateDefinition)stored.Clone();
			copy.Template = "<p>Delivered</p>";
			Assert.Contains("Delivered", copy.TemplateInvoker.Invoke(values, true));
		}

		[Fact]
		public void RecipientThatIsNotAnAddressIsRefused()
		{
			// $order evaluates to 42, which is not an e-mail address, so CreateInstance throws
			// with the library's resource text.
			var error = Assert.Throws<InvalidOperationException>(() => Message("$order").CreateInstance(Context("ann", 42)));
			Assert.Equal(SelleZo.Sequence.Net.Email.Resources.Rs.ExEmailAddressInvalid, error.Message);
		}
	}
}
