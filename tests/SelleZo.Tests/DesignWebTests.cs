/*
 * Tests of the designer's web parts, run in process with no web server. The source-control and
 * statistics tests each get a fresh engine from Run through TestEngines.WithEngine. Each saves a
 * workflow while impersonating Ann, calls the handler or web service, and then reads the stored
 * state back through the engine's own services. Handle wraps an XML POST in an HttpContext that
 * carries Ann as the authenticated user, and returns whatever the handler wrote. The remaining
 * tests build editors and handlers directly, reach their non-public members by reflection, and use
 * ConditionalGet and SchemaNode as the smallest request and tree node those objects accept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.AppStudio.DesignerOption;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Design.Web.UI.Messaging.Editors;
using SelleZo.Sequence.Design.Web.UI.SourceControl;
using SelleZo.Sequence.Design.Web.UI.Xml.Schemas;
using SelleZo.Sequence.Messaging;
using StatisticsWebService = SelleZo.Sequence.Design.Web.UI.Statistics.WorkflowStatisticsService;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Utility;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The designer's web UI (039): its source-control handler as the designer's client posts to it,
	/// its statistics web service, its designer options, its recipient editors.
	/// </summary>
	public class DesignWebTests
	{
		/// <summary>
		/// Ann's user id of 7 is the value the check-out test expects to find as the checking-out
		/// user, so the two must stay in step.
		/// </summary>
		static readonly TestUser Ann = new TestUser { UserId = 7, UserName = "ann", DisplayName = "Ann", FirstName = "Ann", IsDeveloper = true };

		/// <summary>
		/// An engine from a configuration listing the definition services, source control and, for
		/// persistence, the tests' memory providers.
		/// </summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// The definition store is told only of start and end event steps, so a workflow saved
			// here must not use other step types.
			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity));

			// The section names the design, definition and source-control services, with memory
			// providers behind each. Without the source-control provider, IsCheckedOut would have
			// no store to read.
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine>"
				+ "<services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.SourceControl.SourceControlService, SelleZo.Sequence\" />"
				+ "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "<add type=\"" + typeof(MemorySourceControlDataProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence>"
				+ "</sequence.engine>");
		}

		/// <summary>
		/// Runs the handler synchronously on a text/xml POST and returns the response text, which
		/// is empty when nothing was written.
		/// </summary>
		static string Handle(IHttpHandler handler, string body)
		{
			var output = new StringWriter();
			var context = new HttpContext(new FormPost("CheckOutHandler.asmx", "", "text/xml", body, output));
			// The handler's request runs as Ann, and the check-out test relies on this to see user
			// id 7 recorded.
			context.Items["AuthenticatedUser"] = new AuthenticatedUser(Ann, Ann, null);
			handler.ProcessRequest(context);
			// The response is buffered, so it must be flushed before the writer is read; otherwise
			// the returned text could miss output.
			context.Response.Flush();
			return output.ToString();
		}

		/// <summary>
		/// Builds a workflow by name and stores it under Ann's identity, so it has an id for source
		/// control to act on.
		/// </summary>
		static Workflow SavedWorkflow(IWorkflowEngine engine, string name)
		{
			Workflow workflow = TestWorkflows.Flow(name);
			Save(engine, workflow);
			return workflow;
		}

		static void Save(IWorkflowEngine engine, Workflow workflow)
		{
			// AddWorkflow runs inside an impersonation of the developer Ann, and the impersonation
			// ends when the using block closes.
			using (SecurityManager.Impersonate(new AuthenticatedUser(Ann, Ann, null), true))
			{
				engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);
			}
		}

		[Fact]
		public void CheckOutHandlerChecksThePostedWorkflowOutToTheSignedInUser()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				Workflow workflow = SavedWorkflow(engine, "Leave request");

				// The element id is the workflow's own id and the type is the Workflow type id, so
				// the workflow itself is checked out, recursively.
				string response = Handle(new CheckOutHandler(), "<root><workflowId>" + workflow.Id + "</workflowId>"
					+ "<workflowElementId>" + workflow.Id + "</workflowElementId>"
					+ "<workflowElementType>" + WfUtil.GetWorkflowTypeId(typeof(Workflow)) + "</workflowElementType>"
					+ "<recursive>true</recursive></root>");

				// An empty response marks success, while the failing-request test expects
				// non-empty error text.
				Assert.Equal("", response);
				Assert.Equal(7, engine.GetServiceWithCheck<ISourceControlService>().IsCheckedOut(workflow).CheckedOutByUserId);
			});
		}

		[Fact]
		public void CheckOutHandlerAnswersARequestItCannotReadWithTheErrorAndChecksNothingOut()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				Workflow workflow = SavedWorkflow(engine, "Leave request");

				// Only workflowId is posted; the element id, element type and recursive elements
				// are left out.
				string response = Handle(new CheckOutHandler(), "<root><workflowId>" + workflow.Id + "</workflowId></root>");

				Assert.NotEqual("", response);
				// IsCheckedOut being false shows the unreadable request left no check-out behind.
				Assert.False(engine.GetServiceWithCheck<ISourceControlService>().IsCheckedOut(workflow).IsCheckedOut);
			});
		}

		[Fact]
		public void StatisticsServiceDeletesTheStatisticFromTheStoredWorkflow()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				// Two statistics are saved so the test can show that only the one whose id is
				// passed gets removed.
				var workflow = new Workflow { Name = "Claims" };
				var late = new WorkflowStatisticItem { Name = "Late" };
				var open = new WorkflowStatisticItem { Name = "Open" };
				workflow.Statistics.StatisticItems.Add(late);
				workflow.Statistics.StatisticItems.Add(open);
				Save(engine, workflow);

				using (SecurityManager.Impersonate(new AuthenticatedUser(Ann, Ann, null), true))
				{
					// The web service call is made under Ann's identity, as the save was.
					Assert.True(new StatisticsWebService().DeleteStatistic(workflow.Id, late.Id));
				}

				Workflow stored = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id);
				// Only "Open" remaining proves the delete matched late.Id and left its sibling
				// alone.
				Assert.Equal(new[] { "Open" }, stored.Statistics.StatisticItems.Select(i => i.Name));
			});
		}

		/// <summary>
		/// A user's workflow designer options as the SQL store keeps them (GetDesignerOptionData) and reads them back
		/// (LoadDesignerOption).
		/// </summary>
		[Fact]
		public void SavedDesignerOptionsLoadBackWithTheirPageAndValues()
		{
			var saved = new WorkflowDesignerOptionService();
			((WorkflowDesignerOptions)saved.DesignerOptions).ShowGridLines = true;
			// GetDesignerOptionData is called on an instance and LoadDesignerOption on the type
			// with a null target, so the flags cover both non-public instance and static methods.
			var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance;
			string data = (string)typeof(DesignerOptionServiceBase).GetMethod("GetDesignerOptionData", flags).Invoke(saved, null);

			// The serialized string is fed straight back in, making this a round trip through the
			// store's format.
			var loaded = (DesignerOptionServiceBase)typeof(DesignerOptionServiceBase).GetMethod("LoadDesignerOption", flags).Invoke(null, new object[] { data });

			// The page name is not set by the test, so "AppStudio" must come from the service and
			// survive the round trip.
			Assert.Equal("AppStudio", loaded.PageName);
			Assert.True(((WorkflowDesignerOptions)loaded.DesignerOptions).ShowGridLines);
		}

		[Fact]
		public void ADesignerOptionChangeIsReportedOnce()
		{
			var service = new WorkflowDesignerOptionService();
			var changes = new List<string>();
			// Each PropertyChanged event adds its property name, so exactly one entry means the
			// change was announced once.
			service.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

			((WorkflowDesignerOptions)service.DesignerOptions).ShowGridLines = true;

			Assert.Equal(new[] { "ShowGridLines" }, changes);
		}

		/// <summary>A toolbox image the browser cached an hour ago is answered as not modified.</summary>
		[Fact]
		public void ToolboxImageHandlerAnswersARecentIfModifiedSinceWithNotModified()
		{
			// An hour in the past, formatted with "R" (RFC 1123), which is the date form HTTP
			// headers use.
			var context = new HttpContext(new ConditionalGet("ToolboxImageHandler.ashx", DateTime.UtcNow.AddHours(-1).ToString("R"), new StringWriter()));

			new SelleZo.Sequence.Design.Web.UI.Shell.ToolboxImageHandler().ProcessRequest(context);

			// A 304 Not Modified status is expected instead of the image bytes.
			Assert.Equal(304, context.Response.StatusCode);
		}

		/// <summary>A GET with an If-Modified-Since header, for an application at "/" in the temporary folder.</summary>
		sealed class ConditionalGet : System.Web.Hosting.SimpleWorkerRequest
		{
			readonly string ifModifiedSince;

			/// <summary>
			/// The application is rooted at "/" over the temporary folder, for the page given, with
			/// an empty query string.
			/// </summary>
			public ConditionalGet(string page, string ifModifiedSince, TextWriter output)
				: base("/", Path.GetTempPath(), page, "", output)
			{
				this.ifModifiedSince = ifModifiedSince;
			}

			public override string GetKnownRequestHeader(int index)
			{
				// Only the If-Modified-Since slot is answered from the field; every other known
				// header falls back to the base request.
				return index == HeaderIfModifiedSince ? ifModifiedSince : base.GetKnownRequestHeader(index);
			}
		}

		/// <summary>
		/// The process role recipient's editor saving while nothing is chosen in its list.
		/// </summary>
		[Fact]
		public void AProcessRoleRecipientSavedWithNothingChosenIsTheRecipientRole()
		{
			// The role starts as Creator so that the editor's change to Recipient can be seen.
			var recipient = new ProcessRoleRecipient { ProcessRole = ProcessRole.Creator };

			new ProcessRoleRecipientEditor().Save(recipient);

			Assert.Equal(ProcessRole.Recipient, recipient.ProcessRole);
		}

		/// <summary>
		/// The predefined users' list editor reading the recipients that its selection dialog posts back in the
		/// hidden field: the list's own with a new one, then a posted list of another type.
		/// </summary>
		[Fact]
		public void ThePredefinedUsersEditorReadsThePostedRecipientsAndRefusesAnotherTypeUnread()
		{
			var editor = new SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker.PredefinedUserRecipientsPickerListEditor();
			var list = new PredefinedUserRecipientsPickerList { Name = "Managers" };
			list.Recipients.Add(new UserRecipient { UserId = 7, Name = "Ann" });
			// The list being edited, as the editor keeps it in its view state.
			var state = (System.Web.UI.StateBag)typeof(System.Web.UI.Control).GetProperty("ViewState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(editor, null);
			state["List"] = list;
			var hidden = (System.Web.UI.WebControls.HiddenField)editor.FindControl("SelectedRecipientsHidden");

			// The hidden field holds base64 binary-serialized recipients: Ann from the list plus
			// the new Bob.
			hidden.Value = Serialized(list.Recipients.Concat(new[] { new UserRecipient { UserId = 8, Name = "Bob" } }).ToList());
			((System.Web.UI.IPostBackDataHandler)hidden).RaisePostDataChangedEvent();
			Assert.Equal(new[] { "Ann", "Bob" }, list.Recipients.Select(r => r.Name));

			// An ArrayList of strings is a list of another type, and reading it is expected to
			// throw SerializationException.
			hidden.Value = Serialized(new System.Collections.ArrayList { "Carl" });
			Assert.Throws<System.Runtime.Serialization.SerializationException>(() => ((System.Web.UI.IPostBackDataHandler)hidden).RaisePostDataChangedEvent());
		}

		static string Serialized(object graph)
		{
			using (var stream = new MemoryStream())
			{
				// The base64 form of a BinaryFormatter stream is the text the hidden field
				// carries.
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, graph);
				return Convert.ToBase64String(stream.ToArray());
			}
		}

		/// <summary>
		/// The Fixed value of an attribute with no default value cleared in the schema editor's property grid, as its
		/// text box posts the change to the attribute's node.
		/// </summary>
		[Fact]
		public void AnAttributesFixedValueClearedWithNoDefaultValueIsRemoved()
		{
			// Only a fixed value is set here, with no DefaultValue, which is the case the test
			// covers.
			var attribute = new System.Xml.Schema.XmlSchemaAttribute { Name = "code", FixedValue = "A1" };
			var node = new SchemaNode { SchemaObject = attribute };

			// The value is set through the provider's FixedValue property descriptor on the node,
			// as the property grid would, using an empty string.
			new XmlSchemaObjectTypeDescriptionProvider().GetTypeDescriptor(node.GetType(), node).GetProperties()["FixedValue"].SetValue(node, "");

			// The cleared value must come back as null, meaning the attribute was removed, and not
			// as an empty string.
			Assert.Null(attribute.FixedValue);
		}

		/// <summary>A node of the schema editor's tree over the schema object given, editable.</summary>
		sealed class SchemaNode : IXmlSchemaObjectTreeNode
		{
			/// <summary>
			/// Only SchemaObject carries data; the other members return empty, null or None values
			/// and do nothing.
			/// </summary>
			public System.Xml.Schema.XmlSchemaObject SchemaObject { get; set; }
			public string Value { get { return ""; } }
			public string Text { get { return ""; } }
			public bool Edit { get; set; }
			public XmlSchemaObjectTreeNodeEditMode EditMode { get { return XmlSchemaObjectTreeNodeEditMode.None; } }
			public IXmlSchemaObjectTreeNode Parent { get { return null; } }
			public bool IsReadOnly { get; set; }
			public bool IsReadOnlyRecursive { get; set; }
			public IXmlSchemaTreeView Owner { get { return null; } }
			public bool TryGetByValue(string value, out IXmlSchemaObjectTreeNode node) { node = null; return false; }
			public void Refresh() { }
			public void Populate() { }
			public void PopulateTo(System.Web.UI.WebControls.TreeNodeCollection coll) { }
			public XmlSchemaObjectTreeNodeAction GetSupportedActions() { return XmlSchemaObjectTreeNodeAction.None; }
			public void AddChild(Type schemaObjectType, out IXmlSchemaObjectTreeNode treeNode) { treeNode = null; }
			public void RemoveChild(IXmlSchemaObjectTreeNode node) { }
		}
	}
}
