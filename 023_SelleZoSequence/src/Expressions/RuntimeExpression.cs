using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Dynamic.Data;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Expressions
{
	/// <summary>
	/// Holds the context an expression sees at run time as the rt object. This covers views of the
	/// workflow, activity and message, along with the data source, input dictionary, HTTP request,
	/// and the engine that supplies users and dates. Create sorts its loose arguments by type,
	/// fills gaps from related objects and from the current engine context, and then wraps domain
	/// objects in view classes. Clone rebuilds a fresh instance from the stored argument array, so
	/// a data source or input set later through SetDataSource or SetInput is not carried over.
	/// </summary>
	public sealed class RuntimeExpression
	{
		/// <summary>
		/// Original arguments given to Create, kept so Clone can rebuild the context.
		/// </summary>
		object[] args;
		IHttpContext httpContext;
		WorkflowView workflowInstance;
		ActivityView activityInstance;
		MessageView messageInstance;
		object dataSource;
		IDictionary<string, object> input;
		IWorkflowEngine engine;
		Type dataSourceType;
		Form form;

		internal RuntimeExpression()
		{
		}

		[RuntimeExpressionWorkflowExpressionNormalizer]
		public WorkflowView WorkflowInstance
		{
			get { return workflowInstance; }
		}

		[RuntimeExpressionMasterWorkflowExpressionNormalizer]
		public WorkflowView MasterWorkflowInstance
		{
			// Builds a new view on each read and dereferences workflowInstance.Owner, so a
			// workflow instance view must be present.
			get { return new WorkflowView(workflowInstance.Owner.MasterWorkflowInstance); }
		}

		[RuntimeExpressionActivityExpressionNormalizer]
		public ActivityView ActivityInstance
		{
			get { return activityInstance; }
		}

		public MessageView MessageInstance
		{
			get { return messageInstance; }
		}

		[DataSourceExpressionNormalizer]
		public object DataSource
		{
			get { return dataSource; }
		}

		public IHttpRequest HttpRequest
		{
			get
			{
				return httpContext != null ? httpContext.Request : null;
			}
		}

		[RuntimeExpressionInputNormalizer]
		public IDictionary<string, object> Input
		{
			get { return input; }
		}

		public UserView CurrentUser
		{
			get
			{
				// CurrentUser and OriginalUser both read the engine's current user and return null
				// when none is set; they rely on the engine field being non-null.
				var user = engine.GetCurrentUser();
				return user != null ? new UserView(user.CurrentUserInfo) : null;
			}
		}

		public UserView OriginalUser
		{
			get
			{
				var user = engine.GetCurrentUser();
				return user != null ? new UserView(user.OriginalUserInfo) : null;
			}
		}

		public DateTime CurrentDate
		{
			get
			{
				return engine.GetEngineTime();
			}
		}

		public string CurrentDateString
		{
			get
			{
				// Formats with the date pattern from GlobalizationInfo.Current;
				// CurrentUserDateString does the same for the user's time.
				return CurrentDate.ToString(GlobalizationInfo.Current.DateFormat);
			}
		}

		public DateTime CurrentUserDate
		{
			get
			{
				return engine.EngineTimeToCurrentUserTime();
			}
		}

		public string CurrentUserDateString
		{
			get
			{
				return CurrentUserDate.ToString(GlobalizationInfo.Current.DateFormat);
			}
		}

		public string GetAppVariable(string key)
		{
			return GetAppVariable(key, null);
		}

		public string GetAppVariable(string key, string defaultValue)
		{
			// Passes key and default value straight to the application variable lookup; the
			// one-argument overload passes null as the default.
			return ConfigUtil.GetAppVariablesValue(key, defaultValue);
		}

		internal IWorkflowEngine Engine
		{
			get { return engine; }
		}

		internal Type DataSourceType
		{
			get { return dataSourceType; }
			set { dataSourceType = value; }
		}

		internal Form Form
		{
			get { return form; }
			set { form = value; }
		}

		public string GetResourceString(string key)
		{
			return GetResourceString(key, null);
		}

		/// <summary>
		/// Returns null when there is no workflow view or its workflow has no resource manager.
		/// </summary>
		public string GetResourceString(string key, System.Globalization.CultureInfo culture)
		{
			if (workflowInstance != null)
			{
				var manager = workflowInstance.Workflow.Globalization.ResourceManager;
				if (manager != null)
				{
					return manager.GetString(key, culture);
				}
			}

			return null;
		}

		/// <summary>
		/// Returns an empty context for a null array, and the same object when the only argument is
		/// already a RuntimeExpression.
		/// </summary>
		public static RuntimeExpression Create(params object[] args)
		{
			if (args == null)
			{
				return new RuntimeExpression();
			}
			else if (args.Length == 1 && args[0] is RuntimeExpression)
			{
				return (RuntimeExpression)args[0];
			}

			var result = new RuntimeExpression();
			result.args = args;
			IWorkflowEngine engine = null;
			Workflow workflow = null;
			Activity activity = null;
			Message message = null;
			Form form = null;
			WorkflowInstance workflowInstance = null;
			ActivityInstance activityInstance = null;
			MessageInstance messageInstance = null;
			IHttpContext httpContext = null;
			IMethodDataReader dataSource = null;
			Type dataSourceType = null;
			IDictionary<string, object> input = null;

			// Arguments are matched by type in the order of these checks, and a later argument of
			// the same kind overwrites an earlier one; null entries and unmatched objects are
			// ignored. A WorkflowInstance also sets the workflow, and an ActivityInstance also
			// sets the activity.
			foreach (var arg in args)
			{
				if (arg != null)
				{
					if (arg is IWorkflowEngine)
					{
						engine = (IWorkflowEngine)arg;
					}
					else if (arg is Workflow)
					{
						workflow = (Workflow)arg;
					}
					else if (arg is Activity)
					{
						activity = (Activity)arg;
					}
					else if (arg is Message)
					{
						message = (Message)arg;
					}
					else if (arg is Form)
					{
						form = (Form)arg;
					}
					else if (arg is WorkflowInstance)
					{
						workflowInstance = (WorkflowInstance)arg;
						workflow = workflowInstance.Workflow;
					}
					else if (arg is ActivityInstance)
					{
						activityInstance = (ActivityInstance)arg;
						activity = activityInstance.Activity;
					}
					else if (arg is MessageInstance)
					{
						messageInstance = (MessageInstance)arg;
						if (messageInstance.ActivityInstance != null)
						{
							// The message definition is taken from the instance's activity, which
							// must implement IMessageActivity for this cast to succeed.
							message = ((IMessageActivity)messageInstance.ActivityInstance.Activity).Message;
						}
					}
					else if (arg is IHttpContext)
					{
						httpContext = (IHttpContext)arg;
					}
					else if (arg is IMethodDataReader)
					{
						dataSource = (IMethodDataReader)arg;
					}
					else if (arg is IDictionary<string, object>)
					{
						input = (IDictionary<string, object>)arg;
					}
					else if (arg is Type && typeof(IMethodDataReader).IsAssignableFrom((Type)arg))
					{
						dataSourceType = (Type)arg;
					}
				}
			}

			// Missing pieces are derived in order: the activity instance from the message
			// instance, then the workflow instance from the activity instance, then the workflow
			// from the activity. For example, a lone MessageInstance with an ActivityInstanceId
			// yields both an activity instance and a workflow instance.
			if (activityInstance == null && messageInstance != null)
			{
				if (messageInstance.ActivityInstanceId.HasValue)
				{
					activityInstance = messageInstance.ActivityInstance;
				}
			}

			if (workflowInstance == null && activityInstance != null)
			{
				workflowInstance = activityInstance.WorkflowInstance;
			}

			if (workflow == null && activity != null)
			{
				workflow = activity.Workflow;
			}

			// Obtenemos el motor y el contexto HTTP actuales
			var currentEngineContext = WorkflowEngineContext.Current;
			// Passed arguments take precedence; the ambient engine context fills in only an HTTP
			// context or engine that was not passed.
			if (currentEngineContext != null)
			{
				if (httpContext == null)
				{
					httpContext = currentEngineContext.RuntimeContext.HttpContext;
				}

				if (engine == null)
				{
					engine = currentEngineContext.Engine;
				}

			}

			result.engine = engine;
			result.httpContext = httpContext;
			result.dataSourceType = dataSourceType;
			result.dataSource = dataSource;
			result.form = form;
			result.input = input;

			// A data source instance overrides any Type argument with its own runtime type.
			if (dataSource != null)
			{
				result.dataSourceType = dataSource.GetType();
			}

			// Instances win over definitions when views are built: each view wraps the instance if
			// there is one, otherwise the definition.
			if (workflowInstance != null)
			{
				result.workflowInstance = new WorkflowView(workflowInstance);

				// Last fallback for the engine is the one that owns the workflow instance.
				if (engine == null)
				{
					result.engine = result.workflowInstance.Owner.Engine;
				}
			}
			else if (workflow != null)
			{
				result.workflowInstance = new WorkflowView(workflow);
			}

			if (activityInstance != null)
			{
				result.activityInstance = activityInstance.GetView();
			}
			else if (activity != null)
			{
				result.activityInstance = activity.GetView();
			}

			if (messageInstance != null)
			{
				result.messageInstance = new MessageView(messageInstance);
			}
			else if (message != null)
			{
				result.messageInstance = new MessageView(message);
			}

			return result;
		}

		/// <summary>
		/// Keeps DataSourceType in step with the new data source, clearing it for null.
		/// </summary>
		internal void SetDataSource(object ds)
		{
			dataSource = ds;
			dataSourceType = dataSource == null ? null : dataSource.GetType();
		}

		internal void SetInput(IDictionary<string, object> input)
		{
			this.input = input;
		}

		/// <summary>
		/// Repeats Create on the stored arguments, so views are rebuilt and the ambient engine
		/// context is read again.
		/// </summary>
		internal RuntimeExpression Clone()
		{
			return Create(args);
		}
	}
}
