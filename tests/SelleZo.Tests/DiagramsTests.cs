/*
 * Tests that build workflows in memory, with activities, links and diagram elements, and check
 * what WorkflowDiagramElementViewFactory makes of them. They cover the views it returns, the
 * tabular JSON those views serialize to, which elements and links it leaves out, and the styles
 * given to branches and by decorators. Element views are always created before any link view is
 * asked for, as Render does. The file also checks three other things: the diagram control renders
 * nothing without a diagram, the LinkStyle type converter accepts only defined numbers, and the
 * template builder manager lists the templates of a site folder in a separate ASP.NET application
 * host.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Diagrams.Web;
using SelleZo.Sequence.Diagrams.Web.UI;
using SelleZo.Sequence.Web.Json;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// Each test builds its own workflow, so no state is shared between tests except the temporary
	/// site folder, which the template test creates and deletes.
	/// </summary>
	public class DiagramsTests
	{
		/// <summary>
		/// Adds a 48x48 activity shape at height 20, so shapes differ only by their x position, and
		/// points it at the activity's id. The id is set after the element joins the diagram's
		/// Elements collection.
		/// </summary>
		static ActivityWorkflowDiagramElement Shape(WorkflowDiagram diagram, Activity activity, int x)
		{
			// A transparent color turns into "gradientColor=none;fillColor=none" after the style
			// name in the rendered Style column, as the first test expects.
			var element = new ActivityWorkflowDiagramElement { PointX = x, PointY = 20, Width = 48, Height = 48, StyleName = "activity_CircleNoBorder", Color = Color.Transparent };
			diagram.Elements.Add(element);
			element.ActivityRef.ToId = activity.Id;
			return element;
		}

		/// <summary>
		/// Adds a link from source to target to the workflow and returns it, so tests can set its
		/// redirect mode or refer to it from an if/else activity.
		/// </summary>
		static Link Connect(Workflow workflow, Activity source, Activity target)
		{
			var link = new Link { SourceActivityId = source.Id, TargetActivityId = target.Id };
			workflow.Links.Add(link);
			return link;
		}

		// The diagram control's tables: the diagram's element views, then the workflow's link views.
		static string Render(WorkflowDiagram diagram, Workflow workflow, WorkflowDiagramElementViewFactory factory)
		{
			// Both tables go into one writer with a '|' between them, and the caller splits on
			// that character. This works only while neither table's text contains '|'.
			var text = new StringWriter();
			var options = new JsonTextWriterOptions { Mode = JsonTextWriterMode.Tabular };
			// The factory returns null for elements it leaves out, so those are dropped before the
			// table is written.
			new TabularJsonTextWriter(text, options).WriteTable(diagram.Elements.Select(factory.CreateDiagramElementView).Where(v => v != null).ToList());
			text.Write('|');
			new TabularJsonTextWriter(text, options).WriteTable(workflow.Links.Select(factory.CreateLinkView).Where(v => v != null).ToList());
			return text.ToString();
		}

		// The table up to its factory function, with the \uXXXX escapes of the string values read back.
		static string Data(string table)
		{
			// The table text goes on past the types list with a factory function. The cut is made
			// at ", factory", and the Substring throws if that marker is absent, because IndexOf
			// then returns -1.
			return Regex.Unescape(table.Substring(0, table.IndexOf(", factory", StringComparison.Ordinal)));
		}

		[Fact]
		public void DiagramOfTwoActivitiesAndALinkRendersToItsTables()
		{
			var workflow = new Workflow();
			var start = new StartEventActivity { Name = "Start", Alias = "Begin", Description = "first step" };
			var end = new EndEventActivity { Name = "End" };
			workflow.Activities.Add(start);
			workflow.Activities.Add(end);
			var link = Connect(workflow, start, end);
			// Disabled redirection shows in the expected link row as the dashed
			// "dedge;stroke-dasharray=10,2" style with Type 3, where a plain link is "edge" with
			// Type 1.
			link.RedirectMode = WorkflowRedirectMode.Disabled;
			var diagram = new WorkflowDiagram();
			workflow.Diagrams.Add(diagram);
			// Only the start shape shows its description, so its row carries "first step" and true
			// while the end row has null and false.
			Shape(diagram, start, 10).DisplayDescription = true;
			Shape(diagram, end, 200);
			// The comment's color 255,255,204 is written as hex FF, FF, CC, which gives
			// "fillColor=#FFFFCC" in the expected Style, and its TypeKind is 1 where activities
			// have 0.
			var note = new CommentWorkflowDiagramElement { Text = "a note", PointX = 5, PointY = 6, Width = 100, Height = 40, StyleName = "comment", Color = Color.FromArgb(255, 255, 204) };
			diagram.Elements.Add(note);

			// No decorators are passed, so the Decorators column stays null in both tables.
			string[] tables = Render(diagram, workflow, new WorkflowDiagramElementViewFactory(new WorkflowDiagramDecorator[0])).Split('|');

			// The activity Title is its Name, "Start", and not its Alias "Begin". This differs
			// from the container element in the third test, whose Title comes from its Alias.
			Assert.Equal("{data:[[0,"
				+ "\"" + start.Id.ToString("D") + "\",\"9e5cee45-8b08-4f48-a766-b7df2ec844b4\",10,20,48,48,\"Start\",\"first step\",true,\"activity_CircleNoBorder;gradientColor=none;fillColor=none\",null,0,null],[0,"
				+ "\"" + end.Id.ToString("D") + "\",\"ba57f332-c038-49bd-a678-b071bd268206\",200,20,48,48,\"End\",null,false,\"activity_CircleNoBorder;gradientColor=none;fillColor=none\",null,0,null],[0,"
				+ "\"" + note.Id.ToString("D") + "\",\"00000000-0000-0000-0000-000000000101\",5,6,100,40,\"a note\",null,false,\"comment;gradientColor=none;fillColor=#FFFFCC\",null,1,null]],"
				+ "types:[{type: \"Array\",members: [\"Id\",\"TypeId\",\"PointX\",\"PointY\",\"Width\",\"Height\",\"Title\",\"Description\",\"ShowDescription\",\"Style\",\"Overlay\",\"TypeKind\",\"Decorators\"]}]",
				Data(tables[0]));
			// Link rows carry the link's id, its style, its type and the source and target
			// activity ids. Their types entry reads "Object", where the element table's reads
			// "Array".
			Assert.Equal("{data:[[0,\"" + link.Id.ToString("D") + "\",\"dedge;stroke-dasharray=10,2\",3,\"" + start.Id.ToString("D") + "\",\"" + end.Id.ToString("D") + "\",null]],"
				+ "types:[{type: \"Object\",members: [\"Id\",\"Style\",\"Type\",\"SourceId\",\"TargetId\",\"Decorators\"]}]",
				Data(tables[1]));
		}

		/// <summary>
		/// Removing an activity leaves its shape pointing at an id the workflow no longer holds.
		/// That shape and every link ending on it yield null views.
		/// </summary>
		[Fact]
		public void ShapeOfAMissingActivityIsLeftOutWithItsLinks()
		{
			var workflow = new Workflow();
			var start = new StartEventActivity { Name = "Start" };
			var end = new EndEventActivity { Name = "End" };
			workflow.Activities.Add(start);
			workflow.Activities.Add(end);
			Connect(workflow, start, end);
			var diagram = new WorkflowDiagram();
			workflow.Diagrams.Add(diagram);
			Shape(diagram, start, 10);
			Shape(diagram, end, 200);
			// The activity is removed after its shape was added, so the element still carries the
			// end activity's id.
			workflow.Activities.Remove(end);

			var factory = new WorkflowDiagramElementViewFactory(new WorkflowDiagramDecorator[0]);

			// Only the start shape gets a view; the end shape's view is null and is filtered out.
			Assert.Single(diagram.Elements.Select(factory.CreateDiagramElementView).Where(v => v != null));
			Assert.Null(factory.CreateLinkView(workflow.Links.Single()));
		}

		/// <summary>
		/// A container shape stands for a whole inner diagram bounded by its own start and end
		/// event activities.
		/// </summary>
		[Fact]
		public void LinkIntoAContainerEndsOnTheContainerAndOneBetweenItsOwnEventsIsLeftOut()
		{
			var workflow = new Workflow();
			var start = new StartEventActivity { Name = "Start" };
			var enter = new StartContainerActivity { Name = "Enter" };
			var leave = new EndContainerActivity { Name = "Leave" };
			workflow.Activities.Add(start);
			workflow.Activities.Add(enter);
			workflow.Activities.Add(leave);
			var inbound = Connect(workflow, start, enter);
			var inside = Connect(workflow, enter, leave);
			var diagram = new WorkflowDiagram();
			// The inner diagram names the enter and leave activities as its start and end events.
			// The box element below refers to the inner diagram by its id.
			var inner = new ContainerWorkflowDiagram();
			workflow.Diagrams.Add(diagram);
			workflow.Diagrams.Add(inner);
			inner.StartEventActivity = new ActivityReference(enter.Id);
			inner.EndEventActivity = new ActivityReference(leave.Id);
			Shape(diagram, start, 10);
			var box = new ContainerWorkflowDiagramElement { Name = "Review", Alias = "Review step" };
			diagram.Elements.Add(box);
			box.DiagramRef.ToId = inner.Id;

			var factory = new WorkflowDiagramElementViewFactory(new WorkflowDiagramDecorator[0], true);
			var views = diagram.Elements.Select(factory.CreateDiagramElementView).ToList();
			var view = factory.CreateLinkView(inbound);

			// The container shape's Title is its Alias, "Review step", not its Name.
			Assert.Equal("Review step", views[1].Title);
			// The link ends on the enter activity, but its view ends on the box's element id, so
			// it is drawn into the container shape.
			Assert.Equal(start.Id.ToString("D"), view.SourceId);
			Assert.Equal(box.Id.ToString("D"), view.TargetId);
			Assert.Equal("edge", view.Style);
			// A link between the container's own start and end events yields no view at all.
			Assert.Null(factory.CreateLinkView(inside));
		}

		/// <summary>
		/// The if/else activity names its true and else links. Their views get type 1 with green
		/// and type 2 with red.
		/// </summary>
		[Fact]
		public void IfElseBranchesAreDrawnGreenAndRed()
		{
			var workflow = new Workflow();
			var test = new IfElseActivity();
			var yes = new EndEventActivity();
			var no = new EndEventActivity();
			workflow.Activities.Add(test);
			workflow.Activities.Add(yes);
			workflow.Activities.Add(no);
			var trueLink = Connect(workflow, test, yes);
			var elseLink = Connect(workflow, test, no);
			test.IfTrueLink = new LinkReference(trueLink.Id);
			test.ElseLink = new LinkReference(elseLink.Id);
			var diagram = new WorkflowDiagram();
			workflow.Diagrams.Add(diagram);
			Shape(diagram, test, 10);
			Shape(diagram, yes, 100);
			Shape(diagram, no, 200);

			var factory = new WorkflowDiagramElementViewFactory(new WorkflowDiagramDecorator[0]);
			// The element views are thrown away; they are created here only so that the link views
			// below are asked for after them, as in Render.
			diagram.Elements.ToList().ForEach(e => factory.CreateDiagramElementView(e));
			var views = new[] { factory.CreateLinkView(trueLink), factory.CreateLinkView(elseLink) };

			Assert.Equal(new[] { "1 edge;strokeColor=green", "2 edge;strokeColor=red" }, views.Select(v => v.Type + " " + v.Style));
		}

		/// <summary>
		/// A diagram decorator adds its link decorators through RegisterElementDecorators, and each
		/// one then amends every link view the factory makes.
		/// </summary>
		[Fact]
		public void LinkDecoratorsRegisteredByADiagramDecoratorDecorateEachLink()
		{
			var workflow = new Workflow();
			var start = new StartEventActivity();
			var end = new EndEventActivity();
			workflow.Activities.Add(start);
			workflow.Activities.Add(end);
			var link = Connect(workflow, start, end);
			var diagram = new WorkflowDiagram();
			workflow.Diagrams.Add(diagram);
			Shape(diagram, start, 10);
			Shape(diagram, end, 200);

			var factory = new WorkflowDiagramElementViewFactory(new WorkflowDiagramDecorator[] { new ThickLinks() });
			diagram.Elements.ToList().ForEach(e => factory.CreateDiagramElementView(e));

			// The default "edge" style is followed by the decorator's addition.
			Assert.Equal("edge;strokeWidth=3", factory.CreateLinkView(link).Style);
		}

		/// <summary>
		/// Serves both as the diagram decorator and as the link decorator it registers.
		/// </summary>
		sealed class ThickLinks : WorkflowDiagramDecorator, ILinkWorkflowDiagramElementDecorator
		{
			public override void RegisterElementDecorators(WorkflowDiagramElementDecoratorManager elementDecoratorManager)
			{
				// Registering itself makes its Decorate method run for each link view.
				elementDecoratorManager.LinkDecorators.Add(this);
			}

			public void Decorate(Link link, LinkView view)
			{
				// Appends to the style the factory already set, so the order in which decorators
				// run decides the order of the style parts.
				view.Style += ";strokeWidth=3";
			}
		}

		/// <summary>
		/// The workflow has no diagrams, so the control writes no markup at all, not even an empty
		/// wrapper.
		/// </summary>
		[Fact]
		public void ControlRendersNothingWithoutADiagram()
		{
			var text = new StringWriter();

			new WorkflowDiagramControl { Workflow = new Workflow() }.RenderControl(new HtmlTextWriter(text));

			Assert.Equal(string.Empty, text.ToString());
		}

		[Fact]
		public void LinkStyleConvertsFromADefinedNumberOnly()
		{
			// Uses the converter registered for LinkStyle through TypeDescriptor.
			var converter = TypeDescriptor.GetConverter(typeof(LinkStyle));

			// The number 3 is a defined value and converts to TopToBottom.
			Assert.Equal(LinkStyle.TopToBottom, converter.ConvertFrom(3));
			// An undefined number is refused with NotSupportedException rather than cast into an
			// enum value that has no name.
			Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(42));
		}

		[Fact]
		public void TemplateFolderWithABrokenTemplateFileStillListsTheOtherTemplates()
		{
			// The site folder holds the template tree the manager scans, under the System
			// templates folder.
			string site = TestSites.New("diagrams");
			string templates = Path.Combine(site, "Shared Resources", "Components", "Workflows", "DiagramElementTemplates", "System");
			Directory.CreateDirectory(Path.Combine(templates, "Broken"));
			Directory.CreateDirectory(Path.Combine(templates, "Task"));
			// The Broken template's config is cut off mid-document, so it cannot be parsed as XML.
			File.WriteAllText(Path.Combine(templates, "Broken", "TemplateInfo.config"), "<TemplateInfo><TemplateData>");
			// A well-formed config in the templates namespace with an ID and a Name, which is the
			// name the probe reports.
			File.WriteAllText(Path.Combine(templates, "Task", "TemplateInfo.config"), "<TemplateInfo xmlns=\"http://schemas.sellezo.com/sequence/2015/06/templates/diagrams\">"
				+ "<TemplateData><ID>6d1f0b6e-58b5-4f4e-9a3c-0f5ad0a1c2d3</ID><Name>Task</Name></TemplateData></TemplateInfo>");
			// Creates the probe inside a new ASP.NET application domain rooted at the site folder
			// and returns a proxy to it, so TemplateNames runs there.
			var probe = (TemplatesProbe)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(TemplatesProbe), "/", site);
			try
			{
				// Only the Task template is listed. The broken file neither stops the listing nor
				// adds a name, and an exception inside the probe would show up here as its "error:
				// " text.
				Assert.Equal("Task", probe.TemplateNames());
			}
			finally
			{
				// The probe is closed and the site folder deleted whether the assertion passes or
				// not.
				TestSites.Close(probe);
				Directory.Delete(site, true);
			}
		}

		/// <summary>Lists, within a request of the site's domain, the names of the diagram element templates found.</summary>
		public sealed class TemplatesProbe : SiteProbe
		{
			/// <summary>
			/// Collects the names of the template builders through reflection on the manager's
			/// non-public singleton.
			/// </summary>
			public string TemplateNames()
			{
				// Gives the code running inside this domain a current HttpContext built from a
				// request for Default.aspx.
				System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
				try
				{
					// The manager type is looked up by its full name in the diagrams assembly, and
					// its static Instance property and its GetTemplateBuilders method are read
					// through non-public binding flags.
					var manager = typeof(WorkflowDiagramControl).Assembly.GetType("SelleZo.Sequence.Diagrams.Templating.DiagramElementTemplateBuilderManager");
					var instance = manager.GetProperty("Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
					var builders = (System.Collections.IEnumerable)manager.GetMethod("GetTemplateBuilders", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(instance, null);
					// Each builder's Name property is read, public or not, and the names are
					// joined with commas, so two templates would give "A,B".
					return string.Join(",", builders.Cast<object>().Select(b => (string)b.GetType().GetProperty("Name", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(b)));
				}
				catch (Exception ex)
				{
					// The failure is returned as text, so it reaches the test's assertion across
					// the domain boundary instead of as an exception.
					return "error: " + ex.GetBaseException().Message;
				}
				finally
				{
					// Clears the context the method set, even when the lookup throws.
					System.Web.HttpContext.Current = null;
				}
			}
		}
	}
}
