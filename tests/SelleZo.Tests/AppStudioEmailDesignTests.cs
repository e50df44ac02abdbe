/*
 * Tests for the workflow designer's builder web service and the e-mail designer, run on an engine
 * built per test over in-memory definition storage. Each builder test builds a workflow whose
 * activities or comments each have a diagram shape, and stores it through the design service under
 * an impersonation scope. It then calls the builder service with the ids the diagram would post,
 * and reads the workflow back through the definition service to check the stored links and shapes.
 * The last test finds the e-mail template properties' designer through its Designer attribute and
 * populates a minimal expression tree made of the nested Node and Tree types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.AppStudio;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Net.Email;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SystemDatabase;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The workflow designer (028): its builder web service as the designer's diagram calls it. The
	/// e-mail designer (071): the expression tree of an e-mail template's parameters, found by the name 070 gives.
	/// </summary>
	public class AppStudioEmailDesignTests
	{
		/// <summary>
		/// The test user is marked as a developer, and the design-time calls below run under this
		/// identity through SecurityManager.Impersonate.
		/// </summary>
		static readonly TestUser AnnUserInfo = new TestUser { UserId = 7, UserName = "ann", DisplayName = "Ann", FirstName = "Ann", IsDeveloper = true };

		/// <summary>An engine from a configuration listing the definition services and the tests' memory providers.</summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			// Only the start and end event activity types are registered with the memory
			// definition provider, and these are the only activity types the tests put into
			// workflows.
			string activityTypes = TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity));

			// The shared services and persistence section declarations from TestEngines come
			// first. The sequence.engine section then lists the definition and design services and
			// the two memory providers, and the definition provider gets the activity type list
			// built above.
			return TestEngines.Run(runtime, TestEngines.ServicesSection + TestEngines.PersistenceSection, "<sequence.engine>"
				+ "<services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence>"
				+ "</sequence.engine>");
		}

		/// <summary>
		/// Builds the authenticated user for impersonation, passing the same user info as both of
		/// its first two arguments and null as the third.
		/// </summary>
		static AuthenticatedUser Ann()
		{
			return new AuthenticatedUser(AnnUserInfo, AnnUserInfo, null);
		}

		[Fact]
		public void BuilderServiceLinksTheActivitiesDrawnOnTheDiagramWithALinkOfTheDefaultRedirectAndItsShape()
		{
			// WithEngine receives Run as the engine factory and the test body as the callback that
			// gets the running engine.
			TestEngines.WithEngine(Run, engine =>
			{
				var workflow = new Workflow { Name = "Orders" };
				var start = new StartEventActivity { Name = "Start" };
				var end = new EndEventActivity { Name = "End" };
				workflow.Activities.Add(start);
				workflow.Activities.Add(end);
				var diagram = new WorkflowDiagram();
				workflow.Diagrams.Add(diagram);
				// Every activity gets a shape of the same position and size, so the shape's place
				// plays no part in what the builder links.
				foreach (var activity in new Activity[] { start, end })
				{
					var shape = new ActivityWorkflowDiagramElement { PointX = 10, PointY = 20, Width = 48, Height = 48 };
					diagram.Elements.Add(shape);
					// The shape's ActivityRef carries the activity's Id, and the builder is later
					// given these same activity ids.
					shape.ActivityRef.ToId = activity.Id;
				}

				using (SecurityManager.Impersonate(Ann(), true))
				{
					// The workflow is stored first because the builder service is given only the
					// workflow id, not the object.
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);

					// The diagram posts the ids of the vertices it binds and the style of the new edge.
					var proxies = new WorkflowBuilderService().QuickBindWorkflowElements(workflow.Id, Guid.Empty, start.Id + "," + end.Id, "edgeStyle;ExitX=1;EntryX=0");
					// One proxy comes back, for the single link between the two ids in the list.
					Assert.Single(proxies);
				}

				// Reading the workflow back through the definition service checks what was
				// persisted, not the objects the test built.
				Workflow stored = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id);
				Link link = stored.Links.Single();
				Assert.Equal(start.Id, link.SourceActivityId);
				Assert.Equal(end.Id, link.TargetActivityId);
				// The call named no redirect mode, so the stored link carries
				// WorkflowRedirectMode.All.
				Assert.Equal(WorkflowRedirectMode.All, link.RedirectMode);

				LinkWorkflowDiagramElement linkShape = stored.Diagram.Elements.OfType<LinkWorkflowDiagramElement>().Single();
				Assert.Equal(link.Id, linkShape.LinkRef.ToId);
				// The style "edgeStyle;ExitX=1;EntryX=0" yields ExitX 1.0 and EntryX 0.0, and
				// ExitY stays null because the style never named it, so absent points are not
				// filled in with zero.
				Assert.Equal(1.0, linkShape.ExitX);
				Assert.Equal(0.0, linkShape.EntryX);
				Assert.Null(linkShape.ExitY);
			});
		}

		[Fact]
		public void BuilderServiceKeepsFractionalLinkPointsUnderACultureWithADecimalComma()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				var workflow = new Workflow { Name = "Orders" };
				var start = new StartEventActivity { Name = "Start" };
				var end = new EndEventActivity { Name = "End" };
				workflow.Activities.Add(start);
				workflow.Activities.Add(end);
				var diagram = new WorkflowDiagram();
				workflow.Diagrams.Add(diagram);
				foreach (var activity in new Activity[] { start, end })
				{
					var shape = new ActivityWorkflowDiagramElement { PointX = 10, PointY = 20, Width = 48, Height = 48 };
					diagram.Elements.Add(shape);
					shape.ActivityRef.ToId = activity.Id;
				}

				// The current culture is saved and then switched to German, whose decimal
				// separator is a comma, so a culture-sensitive parse of "0.5" would not give 0.5.
				// The finally block restores it so later code on this thread runs under the old
				// culture.
				var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
				System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
				try
				{
					using (SecurityManager.Impersonate(Ann(), true))
					{
						engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);

						// The diagram's script writes the edge's points with a decimal point.
						var proxies = new WorkflowBuilderService().QuickBindWorkflowElements(workflow.Id, Guid.Empty, start.Id + "," + end.Id, "edgeStyle;ExitX=1;ExitY=0.5;EntryX=0;EntryY=0.5");
						// The returned style has lower-case keys, drops the leading "edgeStyle"
						// entry and keeps "0.5" with a point. This shows the values are read and
						// written independently of the comma culture.
						Assert.Equal("exitX=1;exitY=0.5;entryX=0;entryY=0.5", proxies.Single().Style);
					}
				}
				finally
				{
					System.Threading.Thread.CurrentThread.CurrentCulture = culture;
				}

				Workflow stored = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id);
				LinkWorkflowDiagramElement linkShape = stored.Diagram.Elements.OfType<LinkWorkflowDiagramElement>().Single();
				// The stored points are the numbers 0.5, which confirms the parse under the German
				// culture did not lose the fraction.
				Assert.Equal(0.5, linkShape.ExitY);
				Assert.Equal(0.5, linkShape.EntryY);
			});
		}

		[Fact]
		public void BuilderServiceDeletesACommentFromTheStoredDiagram()
		{
			TestEngines.WithEngine(Run, engine =>
			{
				var workflow = new Workflow { Name = "Orders" };
				var diagram = new WorkflowDiagram();
				workflow.Diagrams.Add(diagram);
				// The comment element refers to no activity, so the diagram holds this one element
				// and nothing else.
				var comment = new CommentWorkflowDiagramElement { Text = "Check stock", PointX = 10, PointY = 20, Width = 100, Height = 60 };
				diagram.Elements.Add(comment);

				using (SecurityManager.Impersonate(Ann(), true))
				{
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);

					// The element is deleted by its own id, and the result is checked on the
					// workflow read back after the impersonation scope ends.
					new WorkflowBuilderService().DeleteElement(workflow.Id, Guid.Empty, comment.Id);
				}

				Workflow stored = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id);
				Assert.Empty(stored.Diagram.Elements.OfType<CommentWorkflowDiagramElement>());
			});
		}

		/// <summary>The expression tree the designer fills: its nodes, and the parameter nodes its factory makes.</summary>
		sealed class Node : IExpressionTreeNode
		{
			/// <summary>
			/// The node's only state is Children, which AddChildNode fills. Owner is always null
			/// and Text, Expression and PopulateOnDemand are plain settable properties.
			/// </summary>
			public readonly List<Node> Children = new List<Node>();
			public IExpressionTreeView Owner { get { return null; } }
			public string Text { get; set; }
			public string Expression { get; set; }
			public bool PopulateOnDemand { get; set; }
			/// <summary>
			/// The cast means only Node instances, such as those this test's factory makes, can be
			/// added as children, and the method always reports success.
			/// </summary>
			public bool AddChildNode(IExpressionTreeNode child) { Children.Add((Node)child); return true; }
		}

		/// <summary>
		/// The tree serves as both the view and its own node factory. Runtime, ParseContext and
		/// Settings return null, and only CreateParameterNode is implemented, so the test fails
		/// with NotSupportedException if the designer asks for any other kind of node.
		/// </summary>
		sealed class Tree : IExpressionTreeView, IExpressionTreeNodeFactory
		{
			public SelleZo.Sequence.Expressions.RuntimeExpression Runtime { get { return null; } }
			public SelleZo.Sequence.Expressions.Compilation.ExpressionParseContext ParseContext { get { return null; } }
			public IExpressionTreeNodeFactory Factory { get { return this; } }
			public ExpressionTreeViewSettings Settings { get { return null; } }
			/// <summary>
			/// A parameter node keeps the text and expression exactly as given, which lets the test
			/// compare the expressions the designer produced.
			/// </summary>
			public IExpressionTreeNode CreateParameterNode(string text, string expression) { return new Node { Text = text, Expression = expression }; }
			public IExpressionTreeNode CreateConstantNode(string text, string expression) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateWorkflowPropertyNode(Workflow workflow, Type propertyType) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateActivityNode(Activity activity) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateActivityPropertyNode(Activity activity, Type propertyType) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateTypeNode(Type type) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateMemberNode(Type declaringType, string memberName, Type memberType, string parentExpression) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateMemberNode(Type declaringType, string memberName, Type memberType, string parentExpression, bool manuallyPopulated) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateMethodNode(Type declaringType, System.Reflection.MethodInfo method, string parentExpression, bool isGlobal) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateDataFieldNode(string fieldName) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateFormFieldNode(Activity activity, SelleZo.Sequence.Forms.FormField formField, string fieldName, string parentExpression) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateDataSourceNode(Type type) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateEntityQueryNode(SelleZo.Sequence.Data.Modeling.EntityQuery entityQuery, string parentExpression) { throw new NotSupportedException(); }
			public IExpressionTreeNode CreateEntityPropertyNode(SelleZo.Sequence.Data.Modeling.EntityProperty entityProperty, string parentExpression) { throw new NotSupportedException(); }
		}

		[Fact]
		public void TemplateParametersTreeIsTheDesignerThatTheTemplatePropertiesNameAndListsEachParameter()
		{
			// The expression tree finds a type's designer by the name in its Designer attribute (070 names 071's).
			var attribute = TypeDescriptor.GetAttributes(typeof(EmailTemplateExpressionProperties)).OfType<DesignerAttribute>()
				.Single(a => Type.GetType(a.DesignerBaseTypeName) == typeof(IExpressionTreeDesigner));
			// Passing true to Type.GetType makes the test throw if the designer type name in the
			// attribute cannot be resolved.
			var designer = (IExpressionTreeDesigner)Activator.CreateInstance(Type.GetType(attribute.DesignerTypeName, true));

			// The parent starts with no text, so the "(parameters)" text checked below can only
			// have come from Populate.
			var parent = new Node();
			// Populate gets the parent node and the tree as its view, with two null arguments and
			// an empty string for the rest.
			designer.Populate(parent, new Tree(), null, null, string.Empty);

			Assert.Equal("(parameters)", parent.Text);
			// The expected expressions are each prefixed with "@" and listed in alphabetical
			// order, and the children's texts are not checked.
			Assert.Equal(new[] { "@bcc", "@body", "@cc", "@from", "@subject", "@to" }, parent.Children.Select(n => n.Expression));
		}
	}
}
