using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.AppStudio;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Net.Email;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Tests.Persistence;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The workflow designer (028): its builder web service as the designer's diagram calls it. The
	/// e-mail designer (071): the expression tree of an e-mail template's parameters, found by the name 070 gives.
	/// </summary>
	public class AppStudioEmailDesignTests
	{
		sealed class UserInfo : IUserInfo
		{
			public int UserId { get { return 7; } }
			public string UserName { get { return "ann"; } }
			public string Domain { get { return null; } }
			public string DisplayName { get { return "Ann"; } }
			public string FirstName { get { return "Ann"; } }
			public string LastName { get { return null; } }
			public string Email { get { return null; } }
			public string DateFormat { get { return null; } }
			public bool IsActive { get { return true; } }
			public Guid CalendarId { get { return Guid.Empty; } }
			public CultureInfo Culture { get { return CultureInfo.InvariantCulture; } }
			public TimeZoneInfo TimeZone { get { return TimeZoneInfo.Utc; } }
			public bool Ltr { get { return true; } }
			public bool IsAdministrator { get { return false; } }
			public bool IsDeveloper { get { return true; } }
		}

		const string StartTypeId = "{9E5CEE45-8B08-4f48-A766-B7DF2EC844B4}";
		const string EndTypeId = "{BA57F332-C038-49bd-A678-B071BD268206}";

		/// <summary>An engine from a configuration listing the definition services and the tests' memory providers.</summary>
		static IWorkflowEngine Run(WorkflowRuntime runtime)
		{
			string activityTypes = StartTypeId + "=" + typeof(StartEventActivity).AssemblyQualifiedName + ";"
				+ EndTypeId + "=" + typeof(EndEventActivity).AssemblyQualifiedName;

			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><configSections>"
				+ "<sectionGroup name=\"sequence.engine\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineConfigurationSectionGroup, SelleZo.Sequence\">"
				+ "<section name=\"services\" type=\"SelleZo.Sequence.Configuration.WorkflowEngineServiceConfigurationSection, SelleZo.Sequence\" />"
				+ "<section name=\"persistence\" type=\"SelleZo.Sequence.Configuration.WorkflowEnginePersistenceConfigurationSection, SelleZo.Sequence\" />"
				+ "</sectionGroup></configSections><sequence.engine>"
				+ "<services>"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDefinitionService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.Runtime.WorkflowDesignService, SelleZo.Sequence\" />"
				+ "</services>"
				+ "<persistence><database provider=\"memory\" connectionString=\"memory\" />"
				+ "<add type=\"" + typeof(MemoryDefinitionDataProvider).AssemblyQualifiedName + "\" activityTypes=\"" + activityTypes + "\" />"
				+ "<add type=\"" + typeof(MemorySystemDataSourceProvider).AssemblyQualifiedName + "\" />"
				+ "</persistence>"
				+ "</sequence.engine></configuration>");

			var setup = (WorkflowEngineSetup)Activator.CreateInstance(typeof(WorkflowEngineSetup), true);
			setup.EngineType = typeof(WorkflowEngine);
			setup.ConfigurationFile = path;
			return runtime.Run(setup);
		}

		static AuthenticatedUser Ann()
		{
			return new AuthenticatedUser(new UserInfo(), new UserInfo(), null);
		}

		[Fact]
		public void BuilderServiceLinksTheActivitiesDrawnOnTheDiagramWithALinkOfTheDefaultRedirectAndItsShape()
		{
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = Run(runtime);
			try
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

				using (SecurityManager.Impersonate(Ann(), true))
				{
					engine.GetServiceWithCheck<IWorkflowDesignService>().AddWorkflow(workflow);

					// The diagram posts the ids of the vertices it binds and the style of the new edge.
					var proxies = new WorkflowBuilderService().QuickBindWorkflowElements(workflow.Id, Guid.Empty, start.Id + "," + end.Id, "edgeStyle;ExitX=1;EntryX=0");
					Assert.Single(proxies);
				}

				Workflow stored = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id);
				Link link = stored.Links.Single();
				Assert.Equal(start.Id, link.SourceActivityId);
				Assert.Equal(end.Id, link.TargetActivityId);
				Assert.Equal(WorkflowRedirectMode.All, link.RedirectMode);

				LinkWorkflowDiagramElement linkShape = stored.Diagram.Elements.OfType<LinkWorkflowDiagramElement>().Single();
				Assert.Equal(link.Id, linkShape.LinkRef.ToId);
				Assert.Equal(1.0, linkShape.ExitX);
				Assert.Equal(0.0, linkShape.EntryX);
				Assert.Null(linkShape.ExitY);
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		/// <summary>The expression tree the designer fills: its nodes, and the parameter nodes its factory makes.</summary>
		sealed class Node : IExpressionTreeNode
		{
			public readonly List<Node> Children = new List<Node>();
			public IExpressionTreeView Owner { get { return null; } }
			public string Text { get; set; }
			public string Expression { get; set; }
			public bool PopulateOnDemand { get; set; }
			public bool AddChildNode(IExpressionTreeNode child) { Children.Add((Node)child); return true; }
		}

		sealed class Tree : IExpressionTreeView, IExpressionTreeNodeFactory
		{
			public SelleZo.Sequence.Expressions.RuntimeExpression Runtime { get { return null; } }
			public SelleZo.Sequence.Expressions.Compilation.ExpressionParseContext ParseContext { get { return null; } }
			public IExpressionTreeNodeFactory Factory { get { return this; } }
			public ExpressionTreeViewSettings Settings { get { return null; } }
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
			var designer = (IExpressionTreeDesigner)Activator.CreateInstance(Type.GetType(attribute.DesignerTypeName, true));

			var parent = new Node();
			designer.Populate(parent, new Tree(), null, null, string.Empty);

			Assert.Equal("(parameters)", parent.Text);
			Assert.Equal(new[] { "@bcc", "@body", "@cc", "@from", "@subject", "@to" }, parent.Children.Select(n => n.Expression));
		}
	}
}
