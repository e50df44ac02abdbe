/*
 * Tests designer pieces of the hot operations and the connector, along with the debugger's web
 * visualizers. Small subclasses create the controls the editors read, so the editors' logic runs
 * without a page. Context stands in for the property grid's ITypeDescriptorContext. Debugger
 * supplies an evaluator that knows one variable, and Trace collects the host's messages.
 * StudioProbe.SapFunctionWizard builds the query string the function wizard page reads and
 * processes that page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DebuggerVisualizers;
using SelleZo.Sequence.DebuggerVisualizers.Web.UI.Common;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.HotOperations;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Design.Web.UI.Editors;
using SelleZo.Sequence.HotOperations.Design.Web.UI.Solutions;
using SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The designers of the hot operations (005) and of the SAP connector (075): the editors the
	/// property grid opens for a dynamic task, the solution wizard's container page, the SAP
	/// connection editor's connection test; the debugger's web visualizers (036): the quick watch's
	/// rows of an evaluated expression, the visualizers offered for a value.
	/// </summary>
	public class DesignerPartsTests
	{
		/// <summary>
		/// A minimal type-descriptor context: only Instance and PropertyDescriptor carry data,
		/// there is no container or service, and OnComponentChanging returns true so changes may
		/// proceed.
		/// </summary>
		sealed class Context : ITypeDescriptorContext
		{
			public Context(object instance, PropertyDescriptor property)
			{
				Instance = instance;
				PropertyDescriptor = property;
			}

			public IContainer Container { get { return null; } }
			public object Instance { get; private set; }
			public PropertyDescriptor PropertyDescriptor { get; private set; }
			public object GetService(Type serviceType) { return null; }
			public bool OnComponentChanging() { return true; }
			public void OnComponentChanged() { }
		}

		[Fact]
		public void DynamicTaskPropertyOpensTheDynamicTaskWizardOfItsActivity()
		{
			var workflow = new Workflow { Name = "Orders" };
			var activity = new DynamicTaskActivity { Name = "Check order" };
			workflow.Activities.Add(activity);

			// The property grid finds the editor the activity's property names (010) by its type name.
			PropertyDescriptor subject = TypeDescriptor.GetProperties(activity)["Subject"];
			// GetEditor resolves the web editor declared for the Subject property from the
			// property's metadata.
			var editor = (IWebUITypeEditor)subject.GetEditor(typeof(IWebUITypeEditor));
			Assert.IsType<DynamicTaskActivityWebUITypeEditor>(editor);

			// The expected URL carries the id of the workflow the activity was added to and the
			// activity's own id, both taken from the context's instance.
			var item = (PropertyGridWindowOpenItem)editor.CreateValueControl(new Context(activity, subject));
			Assert.Equal("~/Web/UI/HotOperations/Activities/DynamicTask/DynamicTaskActivityWizard.aspx?workflowId="
				+ workflow.Id + "&activityId=" + activity.Id, item.OpenWindowOptions.Url);
		}

		/// <summary>
		/// Creates the drop-down the container editor reads; List exposes that inherited field to
		/// the test.
		/// </summary>
		sealed class ContainerPage : ContainerEditor
		{
			public ContainerPage(params string[] items)
			{
				ContainersDropDownList = new DropDownList();
				foreach (string item in items)
					ContainersDropDownList.Items.Add(item);
			}

			public DropDownList List { get { return ContainersDropDownList; } }
		}

		[Fact]
		public void ContainerPageSavesTheChosenContainerButNotOneMarkedMissing()
		{
			var solution = new HotOperationSolution();
			// A new solution's Container defaults to "HotOperations".
			Assert.Equal("HotOperations", solution.Container);

			var page = new ContainerPage("Sales", "?Retired?");
			// An item wrapped in question marks counts as missing, so SaveTo leaves the container
			// at its default.
			page.List.SelectedValue = "?Retired?";
			page.SaveTo(solution);
			Assert.Equal("HotOperations", solution.Container);

			page.List.SelectedValue = "Sales";
			page.SaveTo(solution);
			Assert.Equal("Sales", solution.Container);
		}

		/// <summary>
		/// Creates every text box, radio button and placeholder the connection editor reads, so it
		/// can run with no page markup.
		/// </summary>
		sealed class ConnectionEditor : SAPConnectionStringEditor
		{
			public ConnectionEditor()
			{
				ClientTextBox = new TextBox();
				UsernameTextBox = new TextBox();
				PasswordTextBox = new TextBox();
				NewPasswordPlaceHolder = new PlaceHolder();
				NewPasswordTextBox = new TextBox();
				LanguageTextBox = new TextBox();
				ExtensionsTextBox = new TextBox();
				SingleAppServerRadioButton = new RadioButton();
				HostTextBox = new TextBox();
				SystemNumberTextBox = new TextBox();
				LoadBalancingRadioButton = new RadioButton();
				MessageServerTextBox = new TextBox();
				LogonGroupTextBox = new TextBox();
				SIDTextBox = new TextBox();
				HttpUrlRadioButton = new RadioButton();
				HttpUrlTextBox = new TextBox();
			}

			public void Fill(string host, string password)
			{
				ClientTextBox.Text = "800";
				LanguageTextBox.Text = "EN";
				UsernameTextBox.Text = "ann";
				SingleAppServerRadioButton.Checked = true;
				HostTextBox.Text = host;
				SystemNumberTextBox.Text = "00";
				PasswordTextBox.Text = password;
				// Calls the password box's change handler directly, since nothing raises
				// TextChanged here.
				OnPasswordTextBoxTextChanged(PasswordTextBox, EventArgs.Empty);
			}
		}

		[Fact]
		public void ConnectionEditorTestsTheEnteredConnectionAgainstTheSapSystem()
		{
			var editor = new ConnectionEditor();
			// A complete set of parameters is expected to connect; the message is passed to
			// Assert.True so a failure shows the reason.
			editor.Fill("127.0.0.1", "secret");
			string message;
			Assert.True(editor.TestConnection(out message), message);
			Assert.StartsWith("The application connected successfully", message);

			var incomplete = new ConnectionEditor();
			// An empty host makes TestConnection return false with the "Not all parameters were
			// filled." message.
			incomplete.Fill("", "secret");
			Assert.False(incomplete.TestConnection(out message));
			Assert.Equal("Not all parameters were filled.", message);
		}

		/// <summary>
		/// The SAP function wizard opened on a function its consumer doesn't have (here a new
		/// consumer's empty model) says so and closes.
		/// </summary>
		[Fact]
		public void FunctionWizardOnAFunctionItsConsumerLacksSaysSoAndCloses()
		{
			using (var site = new UXStudioSite())
			{
				// A fresh GUID serves as the function id, which the new consumer's empty model
				// cannot contain.
				string page = site.Probe.SapFunctionWizard(Guid.NewGuid().ToString());
				Assert.Contains("The application could not read structure of the function.", page);
				Assert.Contains("window.close()", page);
			}
		}

		public sealed class Order
		{
			public string Number { get { return "42"; } }
			public int[] Lines { get { return new[] { 7, 8 }; } }
			/// <summary>
			/// Total throws, so the quick watch shows the exception message in braces and traces it
			/// as an error.
			/// </summary>
			public decimal Total { get { throw new InvalidOperationException("not priced yet"); } }
		}

		/// <summary>The debugger the test's visualizer window was opened from: it knows one variable.</summary>
		sealed class Debugger : IVisualizerServiceProviderFactory, IDebuggeeExpressionEvaluator
		{
			/// <summary>
			/// Registers this object as the expression evaluator service of the provider the host
			/// asks for.
			/// </summary>
			public VisualizerServiceProvider CreateProvider(Page page)
			{
				var provider = new VisualizerServiceProvider();
				provider.AddService(typeof(IDebuggeeExpressionEvaluator), this);
				return provider;
			}

			public object Evaluate(string expression, IVisualizerTrace trace)
			{
				// Only "order" evaluates; any other expression throws ArgumentException.
				if (expression == "order")
					return new Order();
				throw new ArgumentException("Unknown variable " + expression);
			}
		}

		sealed class Trace : IVisualizerTrace
		{
			/// <summary>
			/// Messages and errors are kept in arrival order, with errors prefixed "error: ".
			/// </summary>
			public readonly List<string> Lines = new List<string>();
			public void TraceMessage(string message) { Lines.Add(message); }
			public void TraceError(Exception exception) { Lines.Add("error: " + exception.Message); }
		}

		static HttpContext Window(string query)
		{
			// A request for QuickWatch.aspx whose query string carries the visualizer parameters.
			return new HttpContext(new SimpleWorkerRequest("/", Path.GetTempPath(), "QuickWatch.aspx", query, new StringWriter()));
		}

		[Fact]
		public void QuickWatchListsTheEvaluatedExpressionAndItsMembers()
		{
			// Registered under "tests", the name the query "vis.f=tests" selects.
			VisualizerServiceProviderFactories.Register("tests", new Debugger());
			var trace = new Trace();
			var host = new WebVisualizerHost("order", Window("vis.f=tests"), null, trace);
			var views = new DebuggeeObjectViewManager(host);

			// "(result)" at the empty path is the evaluated expression itself.
			DebuggeeObjectView result = views.GetMember(host.DebuggeeObjectSource, "", "(result)");
			Assert.Equal(typeof(Order).FullName, result.Type);
			Assert.True(result.CanExpandCollapse);

			var members = views.GetMembers(result.RawValue, result.Path).ToList();
			// Members come back sorted by name with "/" paths. Number is shown quoted and cannot
			// expand. Total's exception becomes "{not priced yet}" and is traced after "Evaluating
			// order".
			Assert.Equal(new[] { "/Lines", "/Number", "/Total" }, members.Select(m => m.Path));
			Assert.Equal("\"42\"", members[1].Value);
			Assert.False(members[1].CanExpandCollapse);
			Assert.Equal("{not priced yet}", members[2].Value);
			Assert.Equal(new[] { "Evaluating order", "error: not priced yet" }, trace.Lines);

			// Expanding Lines yields indexed entries; keeping only names that start with "["
			// leaves the elements 7 and 8.
			Assert.Equal(new[] { "[0]=7", "[1]=8" }, views.GetMembers(members[0].RawValue, members[0].Path)
				.Where(m => m.Name.StartsWith("[")).Select(m => m.Name + "=" + m.Value));

			// A window opened with no debugger behind it can't evaluate.
			Assert.Throws<InvalidOperationException>(() => new WebVisualizerHost(Window("vis.e=order"), null).DebuggeeObject);
		}

		[Fact]
		public void TextValuesOfferTheTextAndXmlVisualizersAndCollectionsTheTable()
		{
			// A string gets two visualizers, text and then XML, each identified by its dialog page
			// URL.
			IList<WebDebuggerVisualizerInfo> forText = WebDebuggerVisualizerFactory.GetVisualizers(typeof(string));
			Assert.Equal(new[] { "~/Debugger/Visualizers/Common/TextWebDebuggerVisualizer.aspx", "~/Debugger/Visualizers/Common/XmlStringWebDebuggerVisualizer.aspx" },
				forText.Select(v => v.Visualizer.GetModalDialogOptions("<a/>").Url));

			// A list of Order gets only the tabular visualizer, and a plain Order gets none.
			Assert.IsType<TabularDataDebuggerVisualizer>(WebDebuggerVisualizerFactory.GetVisualizers(typeof(List<Order>)).Single().Visualizer);
			Assert.Empty(WebDebuggerVisualizerFactory.GetVisualizers(typeof(Order)));
		}
	}

	public sealed partial class StudioProbe
	{
		/// <summary>
		/// Processes the SAP function wizard for the function id given, over a new consumer's
		/// definition handed over in the query as the consumer editor's field holds it.
		/// </summary>
		public string SapFunctionWizard(string functionId)
		{
			// The consumer definition type is looked up by name, throwing if absent, and created
			// with non-public constructors allowed.
			object consumer = Activator.CreateInstance(typeof(SelleZo.Sequence.SAPConnector.SAPRuntime).Assembly.GetType("SelleZo.Sequence.SAPConnector.SAPConsumerDefinition", true), true);
			var state = new StringWriter();
			// LosFormatter with the MAC enabled and the "__SAPDefinition" key modifier serializes
			// the consumer into the form the consumer editor's field holds.
			new LosFormatter(true, "__SAPDefinition").Serialize(state, consumer);
			// The query passes the function id as defId and the escaped serialized consumer as
			// value.
			return ProcessPage("~/Web/UI/SAP/Models/FunctionWizard.aspx", "defId=" + functionId + "&value=" + Uri.EscapeDataString(state.ToString()), true);
		}
	}
}
