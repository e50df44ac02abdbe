/*
 * Tests the client side of form and task activities: which controller the explorer builds for an
 * activity instance, which view that controller's default command opens, and how the form's
 * ASP.NET controls and template parser behave. Container takes the place of the explorer's service
 * provider, recording each navigation and creating views by name. NewInstance puts an
 * ActivityInstance together by reflection. CreateController follows the activity type's
 * ComponentController attribute to a factory builder and asks that builder for the controller.
 * Commands that open views run inside SignIn, which installs a security context for a test user
 * until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using SelleZo.Sequence;
using SelleZo.Sequence.Client;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.UI;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Forms.Activities;
using SelleZo.Sequence.Forms.Client.Controllers;
using SelleZo.Sequence.Forms.Client.ViewModels;
using SelleZo.Sequence.Forms.Client.Web.UI.Views;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Parsing;
using Xunit;

namespace SelleZo.Tests
{
	public class FormsRuntimeTests
	{
		/// <summary>
		/// The container an explorer gives its controllers: navigation is recorded, views are made by name.
		/// </summary>
		sealed class Container : IServiceProvider, INavigationService, IUIViewFactory, IGlobalResourceProvider, IWorkflowExplorerConfiguration
		{
			/// <summary>
			/// Each Navigate call is appended here, and the tests expect exactly one entry after a
			/// default view command.
			/// </summary>
			public readonly List<UIViewContext> Navigations = new List<UIViewContext>();
			public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();
			public string Name { get; set; }

			/// <summary>
			/// The container registers itself under the four interfaces it implements, and
			/// GetService returns null for any type that is not in Services.
			/// </summary>
			public Container()
			{
				Services[typeof(INavigationService)] = this;
				Services[typeof(IUIViewFactory)] = this;
				Services[typeof(IGlobalResourceProvider)] = this;
				Services[typeof(IWorkflowExplorerConfiguration)] = this;
				Services[typeof(IDelegateCommandFactory)] = new DelegateCommandFactory();
				// The root controller is given this container, so it reaches the same services as
				// the controllers under test.
				Services[typeof(RootWorkflowController)] = new RootWorkflowController(this);
				// Name selects the kind of explorer. It is Web by default; the mobile test sets
				// Mobile, and there the default mobile view is preferred.
				Name = "Web";
			}

			public object GetService(Type serviceType)
			{
				object service;
				return Services.TryGetValue(serviceType, out service) ? service : null;
			}

			public void Navigate(UIViewContext context) { Navigations.Add(context); }

			/// <summary>
			/// Any view name other than the two ASP views gives a NoticeView, which only holds a
			/// DataContext.
			/// </summary>
			public IUIView CreateView(string viewName)
			{
				switch (viewName)
				{
					case "AspFormView": return new AspFormView();
					case "AspTaskView": return new AspTaskView();
					default: return new NoticeView();
				}
			}

			public Type GetViewType(string viewName) { return CreateView(viewName).GetType(); }

			/// <summary>
			/// A resource string comes back as its name in brackets, so a test can tell which
			/// resource was used, as in [ErrorSavingData].
			/// </summary>
			public string GetResourceString(string name) { return "[" + name + "]"; }
		}

		static IDisposable SignIn(TimeZoneInfo timeZone)
		{
			var user = new TestUser { UserId = 7, UserName = "ann", DisplayName = "ann", TimeZone = timeZone };
			// The returned context ends the signed-in scope when it is disposed. The user has id
			// 7, is named ann, and has the given time zone.
			return SecurityManager.CreateContext(new AuthenticatedUser(user, user, null));
		}

		sealed class NoticeView : IUIView
		{
			public object DataContext { get; set; }
		}

		internal static ActivityInstance NewInstance(Activity activity, long id, ActivityInstanceStatus status)
		{
			var workflow = new Workflow();
			workflow.Activities.Add(activity);
			var workflowInstance = (WorkflowInstance)FormatterServices.GetUninitializedObject(typeof(WorkflowInstance));
			typeof(WorkflowInstance).GetField("engine", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(workflowInstance, new WorkflowEngine());
			typeof(WorkflowInstance).GetField("workflow", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(workflowInstance, workflow);
			// ActivityInstanceMetadata is not public. It is found by name in the engine's
			// assembly, created through its non-public constructor, and filled through its
			// non-public property setters.
			var metadataType = typeof(ActivityInstance).Assembly.GetType("SelleZo.Sequence.Data.ActivityInstanceMetadata");
			var metadata = Activator.CreateInstance(metadataType, true);
			metadataType.GetProperty("Id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(metadata, id);
			metadataType.GetProperty("ActivityId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(metadata, activity.Id);
			metadataType.GetProperty("Status", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(metadata, status);
			// The non-public constructor that takes the activity, the metadata and the workflow
			// instance is looked up by its exact parameter types and called with those three
			// objects.
			var constructor = typeof(ActivityInstance).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
				new[] { typeof(Activity), metadataType, typeof(WorkflowInstance) }, null);
			return (ActivityInstance)constructor.Invoke(new object[] { activity, metadata, workflowInstance });
		}

		/// <summary>
		/// What the explorer does for a model: the builder its activity type names, the factory it builds, the controller.
		/// </summary>
		static Controller CreateController(object model, Type modelType, Type activityType, IServiceProvider container)
		{
			// Inherited attributes are included, and exactly one attribute must name
			// IControllerFactoryBuilder as its base type, because Single throws for none or for
			// several.
			var attribute = ((ComponentControllerAttribute[])activityType.GetCustomAttributes(typeof(ComponentControllerAttribute), true))
				.Single(a => a.BaseTypeName == typeof(IControllerFactoryBuilder).AssemblyQualifiedName);
			// Type.GetType with true throws if the named builder type can't be loaded, and
			// Activator is allowed to use a non-public constructor.
			var builder = (IControllerFactoryBuilder)Activator.CreateInstance(Type.GetType(attribute.TypeName, true), true);
			var context = new ControllerFactoryBuilderContext(modelType, activityType);
			// A builder that refuses this pair of model type and activity type fails the test
			// here, rather than producing no controller later.
			Assert.True(builder.CanBuildControllerFactory(context));
			return builder.BuildControllerFactory(context).CreateController(model, container);
		}

		static FormActivity NewFormActivity(params string[] viewNames)
		{
			var activity = new FormActivity { Name = "Approve" };
			foreach (var name in viewNames)
				activity.FormTemplate.Views.Add(new AspMarkupFormViewTemplate { Name = name, Markup = "<p>" + name + "</p>" });
			return activity;
		}

		[Fact]
		public void FormActivityControllerOpensTheDefaultFormViewWithAModelOfTheInstance()
		{
			var container = new Container();
			// Summary comes before DefaultView in the template, so the default view is found by
			// its name and not by its position.
			var instance = NewInstance(NewFormActivity("Summary", "DefaultView"), 42, ActivityInstanceStatus.Pending);

			var controller = CreateController(instance, typeof(ActivityInstance), typeof(FormActivity), container);

			Assert.IsType<FormActivityController>(controller);
			Assert.IsType<FormController>(controller.Controllers.Single());
			using (SignIn(null))
				controller.DefaultViewCommand.Execute(false);

			var navigation = container.Navigations.Single();
			Assert.Equal("DefaultView", navigation.Name);
			var model = (FormViewModel)navigation.View.DataContext;
			Assert.Equal("DefaultView", model.ViewTemplate.Name);
			Assert.Same(instance, model.ActivityInstance);
			// The OData address embeds the activity instance id, 42.
			Assert.Equal("~/sequenceservices/odata/activitydata.svc/{0}/act(42)/", model.ODataServiceUrlFormatString);
			// A control added under the view finds the view's model through GetFormUIViewModel.
			var field = new Label();
			((Control)navigation.View).Controls.Add(field);
			Assert.Same(model, field.GetFormUIViewModel());
		}

		[Fact]
		public void DataboundAttributeSetsTheTargetPropertyWhenTheTargetIsBound()
		{
			var form = new FormControl();
			var label = new Label { ID = "total" };
			var binding = new DataBindingControl { TargetId = "total", AttributeName = "text", Code = " 40 + 2 " };
			form.Controls.Add(label);
			form.Controls.Add(binding);
			// OnInit is protected on Control, so it is invoked by reflection to initialise the
			// binding before the label binds. The label's DataBind then evaluates the binding's
			// Code, ignoring the surrounding spaces: 40 + 2 gives 42, written to Text as a string.
			typeof(Control).GetMethod("OnInit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(binding, new object[] { EventArgs.Empty });

			label.DataBind();

			Assert.Equal("42", label.Text);
		}

		[Fact]
		public void MobileExplorerPrefersTheDefaultMobileView()
		{
			var container = new Container { Name = "Mobile" };
			var instance = NewInstance(NewFormActivity("DefaultView", "DefaultMobileView"), 5, ActivityInstanceStatus.Pending);
			var controller = CreateController(instance, typeof(ActivityInstance), typeof(FormActivity), container);

			using (SignIn(null))
				controller.DefaultViewCommand.Execute(false);

			Assert.Equal("DefaultMobileView", container.Navigations.Single().Name);
		}

		[Fact]
		public void FailedSubmitIsKeptOnTheModelAndThrownByTheView()
		{
			var container = new Container();
			var instance = NewInstance(NewFormActivity("DefaultView"), 9, ActivityInstanceStatus.Pending);
			var controller = CreateController(instance, typeof(ActivityInstance), typeof(FormActivity), container);
			using (SignIn(null))
				controller.DefaultViewCommand.Execute(false);
			var view = (AspFormView)container.Navigations.Single().View;
			var model = (FormViewModel)((IUIView)view).DataContext;

			// Nobody is signed in, so the submit's access check fails.
			var error = Assert.Throws<InvalidOperationException>(() => view.Submit(true));

			// The view wraps the failure: its message is the ErrorSavingData resource (bracketed
			// by the container), and the exception from the access check becomes the inner
			// exception.
			Assert.Equal("[ErrorSavingData]", error.Message);
			Assert.StartsWith("An authenticated user", error.InnerException.Message);
			// The fault stays recorded on the model, and the activity is not forced to close.
			Assert.True(model.IsSubmitFaulted);
			Assert.False(model.ForceCloseActivity);
		}

		[Fact]
		public void TaskSubmitStringEndingInOneClosesTheActivityNotTheTask()
		{
			// In the string 0,1 the second value sets ForceCloseActivity, while ForceCloseTask and
			// ForceRedirect stay false.
			var options = TaskExecutor.SubmitTaskOptions.Parse("0,1");

			Assert.True(options.ForceCloseActivity);
			Assert.False(options.ForceCloseTask);
			Assert.False(options.ForceRedirect);
		}

		[Fact]
		public void TaskActivityInstanceGetsTheTaskControllerWithoutTheFormController()
		{
			var instance = NewInstance(new TaskActivity { Name = "Review" }, 3, ActivityInstanceStatus.Pending);

			var controller = CreateController(instance, typeof(ActivityInstance), typeof(TaskActivity), new Container());

			Assert.IsType<TaskActivityController>(controller);
			// Unlike the form activity, which gets a FormController as a child, the task
			// activity's controller has no children.
			Assert.Empty(controller.Controllers);
		}

		[Fact]
		public void FormTemplateParserSetsTheFormBaseAndRefusesCodeBindings()
		{
			var filter = new FormControlParserFilter();
			var directive = new System.Collections.Hashtable { { "autoeventwireup", "true" } };

			// The directive is changed in place: autoeventwireup is removed, and inherits is set
			// to FormControl's assembly-qualified name.
			filter.PreprocessDirective("Control", directive);

			Assert.False(directive.Contains("autoeventwireup"));
			Assert.Equal(typeof(FormControl).AssemblyQualifiedName, directive["inherits"]);
			// A binding expression on a control with an ID is refused with
			// InvalidOperationException. With a null ID, even a brace expression throws an
			// exception of the exact type Exception.
			Assert.Throws<InvalidOperationException>(() => filter.ProcessDataBindingAttribute("total", "Text", "Eval(\"Total\")"));
			Assert.Throws<Exception>(() => filter.ProcessDataBindingAttribute(null, "Text", "{Total}"));
		}

		[Fact]
		public void MarkupViewHashFollowsItsMarkup()
		{
			var view = new AspMarkupFormViewTemplate { Markup = "<p>a</p>" };
			var hash = view.HashString;

			// The hash is 32 lowercase hex digits and follows the current markup: changing the
			// markup changes the hash, and null markup gives a null hash.
			Assert.Matches("^[0-9a-f]{32}$", hash);
			view.Markup = "<p>b</p>";
			Assert.NotEqual(hash, view.HashString);
			view.Markup = null;
			Assert.Null(view.HashString);
		}
	}
}
