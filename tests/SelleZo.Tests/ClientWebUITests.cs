/*
 * Renders the client's web views, explorer and editor controls through a full ASP.NET page request
 * and checks the markup they write. It also checks the recipient JSON converter, request query
 * parsing, dialog URLs and tab strip bounds. Each view test builds a view and hands it to a new
 * view model, whose constructor links the two. It then passes the view to Render, which hosts it
 * in HostPage over a fake HttpContext and returns the response text. Assertions search that text
 * with Contains or with CountOf, and each explorer test builds its own application.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.UI;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Web;
using SelleZo.Sequence.Client.Web.UI;
using SelleZo.Sequence.Client.Web.UI.Controls;
using SelleZo.Sequence.Client.Web.UI.Views;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.UI.Commands;
using Xunit;
using ToolBar = SelleZo.Sequence.UI.Commands.ToolBar;
using ToolBarItem = SelleZo.Sequence.UI.Commands.ToolBarItem;

namespace SelleZo.Tests
{
	public class ClientWebUITests
	{
		/// <summary>
		/// A page that runs a whole request (init, load, pre-render, render) over one control; the
		/// control goes straight onto the page, which accepts controls outside a server form.
		/// </summary>
		internal sealed class HostPage : Page
		{
			/// <summary>
			/// The single hosted control, added to the page's own Controls in OnInit, so it goes
			/// through every later lifecycle stage with the page.
			/// </summary>
			private readonly Control control;
			/// <summary>
			/// Optional callback run during the page's load; null means nothing extra runs.
			/// </summary>
			private readonly Action onLoad;

			public HostPage(Control control, Action onLoad)
			{
				this.control = control;
				this.onLoad = onLoad;
			}

			/// <summary>
			/// Left empty so that controls which check for an enclosing server form while rendering
			/// don't throw when hosted directly on the page.
			/// </summary>
			public override void VerifyRenderingInServerForm(Control control)
			{
			}

			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				// Added during init, so the control still catches up on init and takes part in
				// load, pre-render and render.
				Controls.Add(control);
			}

			protected override void OnLoad(EventArgs e)
			{
				base.OnLoad(e);
				// Runs after the page's own load handling. Since ASP.NET loads the page before its
				// child controls, it also runs before the hosted control's Load, which the
				// explorer test relies on to show a view before the root view loads.
				onLoad?.Invoke();
			}
		}

		/// <summary>
		/// Runs a complete request for the control and returns all markup written to the response;
		/// query becomes the request's query string, e.g. "_weShowTopBar=false".
		/// </summary>
		private static string Render(Control control, string query = "", Action onLoad = null)
		{
			var output = new StringWriter();
			// The response writes into output, so whatever the page renders ends up in the
			// returned string.
			var context = new HttpContext(new HttpRequest("Explorer.aspx", "http://localhost/Explorer.aspx", query), new HttpResponse(output));
			new HostPage(control, onLoad).ProcessRequest(context);
			return output.ToString();
		}

		[Fact]
		public void NotificationViewShowsTheMessageBesideTheImageOfItsKind()
		{
			var view = new NotificationView();
			// The view model isn't kept; the markup asserted below shows its data reached the view
			// through the constructor.
			new NotificationViewModel(view, new NotificationData { Message = "Saved.", ImageType = NotificationImageType.Succeeded });

			string html = Render(view);

			Assert.Contains("notif_succeed.png", html);
			Assert.Contains(">Saved.</td>", html);
		}

		[Fact]
		public void StageBarMarksTheCurrentAndTheLastStage()
		{
			var view = new WorkflowStageBarView();
			new WorkflowStageBarViewModel(view)
			{
				Stages = { new StageData { Name = "Draft" }, new StageData { Name = "Review", Selected = true }, new StageData { Name = "Done" } }
			};

			string html = Render(view);

			// Only the selected stage carries the active class. The next two checks tie it to
			// Review by requiring the Review title to follow the first active class within 200
			// characters.
			Assert.Equal(1, CountOf(html, "weStageItem weStageItemActive"));
			Assert.True(html.IndexOf("weStageItemActive", StringComparison.Ordinal) < html.IndexOf("title=\"Review\"", StringComparison.Ordinal));
			Assert.True(html.IndexOf("title=\"Review\"", StringComparison.Ordinal) < html.IndexOf("weStageItemActive", StringComparison.Ordinal) + 200);
			// The last stage's wrapper also carries the Last class, while every stage still gets
			// one wrapper, three in all.
			Assert.Contains("weStageItemWrapper weStageItemWrapperLast", html);
			Assert.Equal(3, CountOf(html, "<li class=\"weStageItemWrapper"));
		}

		[Fact]
		public void StageBarWithoutStagesWritesNothing()
		{
			var view = new WorkflowStageBarView();
			new WorkflowStageBarViewModel(view);

			// With no stages nothing but whitespace is written, so Trim leaves an empty string.
			Assert.Equal(string.Empty, Render(view).Trim());
		}

		[Fact]
		public void TabsViewWritesTheTabsWithADividerBetweenThem()
		{
			var view = new TabsView();
			new TabsViewModel(view)
			{
				Tabs = { new TabData { LocalizedName = "Form", Tag = "1", Selected = true }, new TabData { LocalizedName = "R&D", Tag = "2" } }
			};

			string html = Render(view);

			Assert.Contains("<td class=\"weTab weTabSelected\">", html);
			// Two tabs give one divider, placed between them rather than after each.
			Assert.Equal(1, CountOf(html, "wave_div.gif"));
			// The tab name is encoded, '&' becoming the numeric entity &#38;.
			Assert.Contains(">R&#38;D</a>", html);
		}

		[Fact]
		public void PropertiesViewListsOnlyTheVisibleProperties()
		{
			var view = new WorkflowPropertiesView();
			new PropertiesViewModel(view, null)
			{
				Title = "Purchase order",
				Properties = new List<PropertyData>
				{
					new PropertyData { Name = "Status", LocalizedName = "Status", Value = "Running <1>" },
					new PropertyData { Name = "Stage", LocalizedName = "Stage", Value = "Hidden", Visible = false }
				}
			};

			string html = Render(view);

			Assert.Contains("Purchase order", html);
			// Property values are HTML-encoded, so '<1>' comes out as &lt;1&gt;.
			Assert.Contains(">Running &lt;1&gt;</td>", html);
			// A property with Visible false is left out entirely, value included.
			Assert.DoesNotContain("Hidden", html);
		}

		[Fact]
		public void PropertiesViewWithoutVisiblePropertiesWritesNothing()
		{
			var view = new WorkflowPropertiesView();
			new PropertiesViewModel(view, null) { Title = "Empty", Properties = new List<PropertyData>() };

			// A list with no visible property writes nothing, not even the title.
			Assert.Equal(string.Empty, Render(view).Trim());
		}

		[Fact]
		public void ToolBarViewTurnsTheCommandsIntoItems()
		{
			var toolBar = new ToolBar { Id = "main" };
			toolBar.Items.Add(new ToolBarItem { Text = "Save", Command = new InvokeCommand { Id = "Save" } });
			// Width "400" and ShowMenuBar false become the window features
			// "width=400,menubar=no,resizable=yes," in the window.open call checked below.
			toolBar.Items.Add(new ToolBarItem { Text = "Help", Command = new OpenWindowCommand { Url = "http://help/", Width = "400", ShowMenuBar = false } });
			// The string parameter holds an embedded quote and the second parameter is a number,
			// to show how each is written into the call.
			toolBar.Items.Add(new ToolBarItem { Text = "Print", Command = new JavaScriptCommand { FunctionName = "printIt", Parameters = { new CommandParameter { Value = "a\"b" }, new CommandParameter { Value = 2 } } } });
			var view = new ToolBarView();
			new ToolBarViewModel(view) { ToolBar = toolBar };

			string html = Render(view);

			// Three items with a separator between neighbours give two separators.
			Assert.Equal(3, CountOf(html, "class=\"weToolBarItem\""));
			Assert.Equal(2, CountOf(html, "ToolbarSeparator.png"));
			// Quotes in the onclick script are attribute-encoded as &quot;, and the handler
			// returns false after opening the window.
			Assert.Contains("window.open(&quot;http://help/&quot;, &quot;_blank&quot;, &quot;width=400,menubar=no,resizable=yes,&quot;, false);return false;", html);
			// The string argument is quoted with its inner quote backslash-escaped, and the number
			// is written bare. The item's result is whether the function returned exactly true.
			Assert.Contains("return printIt(&quot;a\\&quot;b&quot;,2) === true;", html);
		}

		[Fact]
		public void MessageDetailsViewEncodesAPlainTextBody()
		{
			var view = new MessageDetailsView();
			new MessageDetailsViewModel(view)
			{
				SubjectTitle = "Subject",
				Subject = "Invoice",
				Body = "<b>pay</b>",
				BodyFormat = MessageFormat.PlainText,
				Attachments = new List<MessageAttachmentData>()
			};

			string html = Render(view);

			Assert.Contains("Subject:", html);
			// A plain-text body is encoded and wrapped in pre, so its tags show as text.
			Assert.Contains("<pre>&lt;b&gt;pay&lt;/b&gt;</pre>", html);
		}

		[Fact]
		public void MessageDetailsViewShowsAnHtmlBodyWithoutItsScript()
		{
			var view = new MessageDetailsView();
			new MessageDetailsViewModel(view)
			{
				SubjectTitle = "Subject",
				Subject = "Invoice",
				Body = "<b onclick=\"pay()\">pay</b><script>pay()</script>",
				BodyFormat = MessageFormat.Html,
				Attachments = new List<MessageAttachmentData>()
			};

			string html = Render(view);

			// An HTML body keeps its markup but loses the onclick attribute, leaving the space
			// before '>'. The script element and its content are dropped as well.
			Assert.Contains("<b >pay</b></div>", html);
			Assert.DoesNotContain("pay()", html);
		}

		[Fact]
		public void RollbackConfirmationOffersTheForcedRollbackOnlyWhenTheActivitySupportsIt()
		{
			var refused = new ActivityRollbackConfirmationView();
			new ActivityRollbackConfirmationViewModel(refused) { CancelReason = "Already sent." };
			var offered = new ActivityRollbackConfirmationView();
			new ActivityRollbackConfirmationViewModel(offered) { CancelReason = "Already sent.", SupportsForceRollback = true, ForceRollbackButtonText = "Roll back anyway" };

			// Without SupportsForceRollback the force button isn't written at all; with it, the
			// button shows ForceRollbackButtonText as its value.
			Assert.DoesNotContain("ForceRollbackButton", Render(refused));
			Assert.Contains("value=\"Roll back anyway\"", Render(offered));
		}

		[Fact]
		public void DelegationStartConfirmationShowsTheCancelReasonBesideTheImage()
		{
			var view = new DelegationStartConfirmationView();
			new DelegationStartConfirmationViewModel(view) { CancelReason = "The task is already delegated.", StartDelegationButtonText = "Start" };

			string html = Render(view);

			// The cancel reason is written as a table cell's text.
			Assert.Contains(">The task is already delegated.</td>", html);
		}

		[Fact]
		public void ExplorerLaysOutItsSideBarAndShowsViewsInItsContentFrame()
		{
			// A new application per test; its RootView is the control that Render hosts.
			var application = AspWorkflowExplorerApplication.CreateApplication(null);
			var root = (Control)application.RootView;

			// The query turns the top bar off for the root view, and ShowView runs from the page's
			// load callback, before the root view itself loads.
			string html = Render(root, "_weShowTopBar=false", () => application.ShowView("NotificationView"));

			Assert.Contains("class=\"weSideBarCell\"", html);
			Assert.Contains("class=\"weContentFrame\"", html);
			Assert.Contains("weNotificationViewTable", html);
			// ShowView also makes the shown view the application's ActiveView.
			Assert.Equal("NotificationView", application.ActiveView.Name);
		}

		[Fact]
		public void ExplorerHidesItsSideBarInAFrame()
		{
			var application = AspWorkflowExplorerApplication.CreateApplication(null);
			// IsFrame is set before rendering; in frame mode the side bar is dropped and the
			// content cell takes its simple class.
			application.RootView.IsFrame = true;

			string html = Render((Control)application.RootView);

			Assert.DoesNotContain("weSideBarCell", html);
			Assert.Contains("weContentCell weContentCellSimple", html);
		}

		[Fact]
		public void ExplorerRefusesAViewItDoesNotKnow()
		{
			// A name the factory doesn't know throws rather than returning null.
			Assert.Throws<ArgumentException>(() => new AspUIViewFactory().CreateView("NoSuchView"));
		}

		[Fact]
		public void EditorTakesItsToolsFromTheEmbeddedToolsFile()
		{
			var withClipboard = new Editor { ID = "body" };
			var withoutClipboard = new Editor { ID = "body", ShowCopyPasteButtons = false };

			// The tool list comes from the embedded tools file, and each tool is written with a
			// data-tool attribute.
			string html = Render(withClipboard);

			Assert.Contains("data-tool=\"Copy\"", html);
			Assert.Contains("data-tool=\"Bold\"", html);
			// ShowCopyPasteButtons false removes the Copy tool; both editors use ID body but
			// render in separate requests.
			Assert.DoesNotContain("data-tool=\"Copy\"", Render(withoutClipboard));
		}

		[Fact]
		public void RecipientListsAreWrittenWithTheirTypeCodes()
		{
			var serializer = new JavaScriptSerializer();
			// With the converter registered, Serialize on the list yields an object holding a List
			// array rather than a bare array.
			serializer.RegisterConverters(new[] { new RecipientListJavaScriptConverter() });
			var recipients = new List<Recipient>
			{
				new UserRecipient { Name = "Ann \"A\"", UserId = 7 },
				new DepartmentRecipient { Name = "Sales", OrgId = 3 },
				new MessageInstanceRecipient("Bob", 42L, 5)
			};

			string json = serializer.Serialize(recipients);

			// User, department and message instance recipients get type codes 0, 1 and 3. The
			// message instance's constructor values Bob, 42 and 5 come out as name,
			// messageInstanceId and organizationId, with path null. Each quote in Ann's name
			// appears as three backslashes and a quote, so the value decodes with a backslash
			// before each quote.
			Assert.Equal("{\"List\":[{\"type\":0,\"name\":\"Ann \\\\\\\"A\\\\\\\"\",\"id\":7},{\"type\":1,\"name\":\"Sales\",\"id\":3},"
				+ "{\"type\":3,\"name\":\"Bob\",\"messageInstanceId\":42,\"organizationId\":5,\"path\":null}]}", json);
		}

		[Fact]
		public void RecipientListConverterRejectsAMissingDictionary()
		{
			// A null dictionary is rejected with ArgumentNullException.
			Assert.Throws<ArgumentNullException>(() => new RecipientListJavaScriptConverter().Deserialize(null, typeof(List<Recipient>), new JavaScriptSerializer()));
		}

		[Fact]
		public void HttpRequestsNameTheInstancesOfTheirQuery()
		{
			// The query holds a number, a non-number and a number, and no workflowId.
			var context = new HttpContext(new HttpRequest("RunTime.aspx", "http://localhost/RunTime.aspx", "workflowInstanceId=12&activityInstanceId=x&messageInstanceId=9"), new HttpResponse(new StringWriter()));

			var request = new HttpWorkflowRequest(context);

			// Numeric values parse to longs. The unparsable activityInstanceId gives 0 and the
			// missing workflowId gives Guid.Empty, rather than throwing.
			Assert.Equal(12L, request.WorkflowInstanceId);
			Assert.Equal(0L, request.ActivityInstanceId);
			Assert.Equal(9L, request.MessageInstanceId);
			Assert.Equal(Guid.Empty, request.WorkflowId);
		}

		[Fact]
		public void DialogQueriesThatNameNoInstanceAreRefused()
		{
			// A query naming only a view has no instance id and throws. One with both ids gives a
			// base query of just those ids joined with '&'.
			Assert.Throws<ArgumentException>(() => ComponentResolutionService.GetComponentResolutionService(new NameValueCollection { { "view", "x" } }));
			Assert.Equal("activityInstanceId=4&workflowInstanceId=2",
				ComponentResolutionService.GetComponentResolutionService(new NameValueCollection { { "activityInstanceId", "4" }, { "workflowInstanceId", "2" } }).BaseQuery);
		}

		[Fact]
		public void DialogOptionsAppendTheirQueryToTheUrl()
		{
			var options = new WebDialogWindowOptions { Url = "/_layouts/RuntimeDialog.aspx?a=1" };
			options.QueryString["view"] = "Process Wall";

			// The URL already holds '?', so the query is appended after '&', and the space in
			// 'Process Wall' is encoded as '+'.
			Assert.Equal("/_layouts/RuntimeDialog.aspx?a=1&view=Process+Wall", options.NavigateUrl);
		}

		[Fact]
		public void TabStripRejectsASelectedIndexOutsideItsTabs()
		{
			var strip = new TabStrip();
			strip.Tabs.Add(new TabStripItem());

			// With one tab the only valid index is 0, so setting 1 throws.
			Assert.Throws<ArgumentOutOfRangeException>(() => strip.SelectedIndex = 1);
		}

		[Fact]
		public void TabStripWithoutASelectedTabHasNoSelectedTab()
		{
			var strip = new TabStrip();
			strip.Tabs.Add(new TabStripItem());

			// Adding a tab doesn't select it, so SelectedTab stays null.
			Assert.Null(strip.SelectedTab);
		}

		/// <summary>
		/// Counts ordinal, non-overlapping matches: each search resumes just past the previous
		/// match, so "aaaa" holds "aa" twice, not three times.
		/// </summary>
		private static int CountOf(string text, string part)
		{
			int count = 0;
			for (int i = text.IndexOf(part, StringComparison.Ordinal); i >= 0; i = text.IndexOf(part, i + part.Length, StringComparison.Ordinal))
				count++;
			return count;
		}
	}
}
