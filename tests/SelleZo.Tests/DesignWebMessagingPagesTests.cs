using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio's site hosted as <see cref="StudioSite"/> hosts it, over a definition store that knows the
	/// message step, an empty message behaviour types table, so the message wizard opens a stored message step, and the
	/// message templates table that the shipped sys:Integration model reads, in the tests' memory system tables.
	/// </summary>
	public sealed class MessagingStudioSite : StudioTestSite<StudioProbe>
	{
		public MessagingStudioSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity), typeof(MessageActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemorySystemDataSourceProvider, SystemDatabase\" tables=\"tblMessageBehaviorTypes:" + MessageBehaviorType.TableDataSourceGuid + ";tblMessageTemplates:" + MessageTemplatesTable + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" groups=\"1:Head office:0\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />")
		{
		}

		/// <summary>The message templates' system table (tblMessageTemplates).</summary>
		internal static readonly Guid MessageTemplatesTable = new Guid("7cea03cd-a117-4de0-98cd-0dcf24c9ea67");
	}

	public sealed partial class StudioProbe
	{
		/// <summary>
		/// Saves a workflow whose step "Notify" sends a message, to the external address given where one is; returns
		/// the message wizard's query for the step.
		/// </summary>
		public string AddMessageWorkflow(string name, string externalEmail)
		{
			var step = new MessageActivity { Name = "Notify" };
			if (externalEmail != null)
			{
				var set = new RecipientSet();
				set.Recipients.Add(new ExternalRecipient { ExternalEmail = SqExpression.String(externalEmail) });
				step.Message.Recipients.Add(set);
			}
			Workflow workflow = TestWorkflows.Flow(name, step);
			workflow.Diagrams.Add(new WorkflowDiagram());
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
				WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
			return "workflowId=" + workflow.Id + "&activityId=" + step.Id;
		}

		/// <summary>Stores a message template of the name given in the message templates' system table.</summary>
		public void StoreMessageTemplate(string name)
		{
			SystemDatabase.MemorySystemDataSourceProvider.Tables[MessagingStudioSite.MessageTemplatesTable].Rows.Add(Guid.NewGuid(), name);
		}

		/// <summary>The message template the stored workflow's message step names.</summary>
		public string StoredMessageTemplate(string query)
		{
			Guid workflowId = new Guid(HttpUtility.ParseQueryString(query)["workflowId"]);
			return WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflowId).Activities.OfType<MessageActivity>().Single().Message.MessageTemplate;
		}

		/// <summary>The stored workflow's message step's subject and body.</summary>
		public string[] StoredSubjectAndBody(string query)
		{
			Guid workflowId = new Guid(HttpUtility.ParseQueryString(query)["workflowId"]);
			Message message = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflowId).Activities.OfType<MessageActivity>().Single().Message;
			return new[] { message.Subject.ToString(), message.Body.ToString() };
		}

		/// <summary>The external addresses the stored workflow's message step sends to, list by list.</summary>
		public string[] StoredExternalRecipients(string query)
		{
			Guid workflowId = new Guid(HttpUtility.ParseQueryString(query)["workflowId"]);
			Workflow workflow = WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflowId);
			return workflow.Activities.OfType<MessageActivity>().Single().Message.Recipients
				.SelectMany(set => set.Recipients.OfType<ExternalRecipient>()).Select(r => r.ExternalEmail.ToString()).ToArray();
		}
	}

	public class DesignWebMessagingPagesTests : IClassFixture<MessagingStudioSite>
	{
		const string Wizard = "~/Web/UI/Messaging/MessageWizard.aspx";
		readonly StudioProbe probe;

		public DesignWebMessagingPagesTests(MessagingStudioSite site)
		{
			probe = site.Probe;
		}

		/// <summary>
		/// A postback of the page as a browser sends its form: every input and text area as rendered, changed by the
		/// fields given ("name-ending=value"; the control is found by the end of its name).
		/// </summary>
		static string Post(string html, params string[] fields)
		{
			var values = Regex.Matches(html, "<input[^>]*>").Cast<Match>()
				.Where(m => !Regex.IsMatch(m.Value, "type=\"(submit|image|button|checkbox|radio)\""))
				.Select(m => new[] { Attribute(m.Value, "name"), HttpUtility.HtmlDecode(Attribute(m.Value, "value")) })
				.Concat(Regex.Matches(html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>([^<]*)</textarea>").Cast<Match>()
					.Select(m => new[] { m.Groups[1].Value, HttpUtility.HtmlDecode(m.Groups[2].Value) }))
				.Where(f => f[0].Length > 0).ToList();
			foreach (string field in fields)
			{
				int separator = field.IndexOf('=');
				string end = field.Substring(0, separator), name = Name(html, end);
				values.RemoveAll(f => f[0] == name);
				values.Add(new[] { name + Path.GetExtension(end), field.Substring(separator + 1) });
			}
			return string.Join("&", values.Select(f => Uri.EscapeDataString(f[0]) + "=" + Uri.EscapeDataString(f[1])));
		}

		/// <summary>The full name of the page's control whose name ends with the given end (less an image button's ".x" or ".y").</summary>
		static string Name(string html, string end)
		{
			string id = Path.GetFileNameWithoutExtension(end);
			if (id == "__EVENTTARGET" || id == "__EVENTARGUMENT")
				return id;
			string name = Regex.Match(html, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"").Groups[1].Value;
			return name.Length > 0 ? name : Regex.Match(html, "__doPostBack\\((?:&#39;|')([^'&]*\\$" + Regex.Escape(id) + ")").Groups[1].Value;
		}

		static string Attribute(string tag, string name)
		{
			return Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"").Groups[1].Value;
		}

		/// <summary>Opens the step's message wizard, adds an external recipient through the recipient grid's insert row.</summary>
		string AddExternalRecipient(string query, string email)
		{
			string page = probe.ProcessPageInSession(Wizard, query, null);
			// The add button's menu item, posted as its client script does (marking the add, which the empty-list check skips).
			page = probe.ProcessPageInSession(Wizard, query, Post(page, "__EVENTTARGET=" + Name(page, "ExtrenalUserRecipientItem"), "AddRecipientButtonId=1"));
			// The insert row's button, with the mark its client script sets for an insert.
			return probe.ProcessPageInSession(Wizard, query, Post(page, "ExpressionPickerTextBox=" + email, "PostBackSourceId=1", "PerformInsertButton.x=5", "PerformInsertButton.y=5"));
		}

		[Fact]
		public void ARecipientAddedThroughTheRecipientGridsInsertRowIsStoredWithTheMessageStep()
		{
			string query = probe.AddMessageWorkflow("Order notice", null);

			string page = AddExternalRecipient(query, "ann@example.org");
			probe.ProcessPageInSession(Wizard, query, Post(page, "Ok=OK"));

			Assert.Equal(new[] { "ann@example.org" }, probe.StoredExternalRecipients(query));
		}

		[Fact]
		public void TheSameRecipientAddedAgainIsRefusedAndTheStepKeepsOne()
		{
			string query = probe.AddMessageWorkflow("Order reminder", "ann@example.org");

			string page = AddExternalRecipient(query, "ann@example.org");
			Assert.Contains("The recipient is already in the list.", page);
			probe.ProcessPageInSession(Wizard, query, Post(page, "Ok=OK"));

			Assert.Equal(new[] { "ann@example.org" }, probe.StoredExternalRecipients(query));
		}

		[Fact]
		public void TheSubjectAndBodyEnteredAreStoredWithTheMessageStep()
		{
			string query = probe.AddMessageWorkflow("Order shipped", "ann@example.org");

			string page = probe.ProcessPageInSession(Wizard, query, null);
			probe.ProcessPageInSession(Wizard, query, Post(page, "subjectTextBox=Your order is on its way", "MessageBodyEditorEx=It left our store today.", "Ok=OK"));

			Assert.Equal(new[] { "Your order is on its way", "It left our store today." }, probe.StoredSubjectAndBody(query));
		}

		[Fact]
		public void AScriptTagThatIsLeftWhenANestedOneIsStrippedIsStrippedToo()
		{
			string query = probe.AddMessageWorkflow("Order delayed", "ann@example.org");

			string page = probe.ProcessPageInSession(Wizard, query, null);
			// The body as the editor posts it, encoded.
			probe.ProcessPageInSession(Wizard, query, Post(page, "subjectTextBox=Your order is late", "MessageBodyEditorEx=It left &lt;scr&lt;script&gt;ipt&gt;today.", "Ok=OK"));

			Assert.Equal("It left today.", probe.StoredSubjectAndBody(query)[1]);
		}

		[Fact]
		public void APlainTextBodySwitchedToHtmlKeepsItsLineBreaks()
		{
			string query = probe.AddMessageWorkflow("Order packed", "ann@example.org");

			string page = probe.ProcessPageInSession(Wizard, query, null);
			page = probe.ProcessPageInSession(Wizard, query, Post(page, "formatMessageDropDown=2"));
			probe.ProcessPageInSession(Wizard, query, Post(page, "formatMessageDropDown=1", "MessageBodyEditorEx=Packed today.\nShipped tomorrow.", "Ok=OK"));

			Assert.Equal("Packed today.<br />Shipped tomorrow.", probe.StoredSubjectAndBody(query)[1]);
		}

		[Fact]
		public void TheWizardListsAStoredMessageTemplateAndStoresTheMessageStepWithTheOneChosen()
		{
			probe.StoreMessageTemplate("Order letter");
			string query = probe.AddMessageWorkflow("Order letter notice", "ann@example.org");

			string page = probe.ProcessPageInSession(Wizard, query, null);
			string option = Regex.Match(page, "<option[^>]*value=\"([^\"]*)\"[^>]*>Order letter</option>").Groups[1].Value;
			Assert.True(option.Length > 0, page);
			probe.ProcessPageInSession(Wizard, query, Post(page, "MessageTemplates=" + option, "Ok=OK"));

			Assert.Equal("Order letter", probe.StoredMessageTemplate(query));
		}

		[Fact]
		public void EachRecipientOfTheStepIsShownInTheRecipientGrid()
		{
			string query = probe.AddMessageWorkflow("Order split", "ann@example.org");

			string page = AddExternalRecipient(query, "bob@example.org");
			probe.ProcessPageInSession(Wizard, query, Post(page, "Ok=OK"));

			page = probe.ProcessPageInSession(Wizard, query, null);
			Assert.Contains("title=\"ann@example.org\"", page);
			Assert.Contains("title=\"bob@example.org\"", page);
		}
	}
}
