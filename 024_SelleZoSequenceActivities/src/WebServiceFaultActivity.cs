#region

using System;
using System.ComponentModel;
using System.Drawing;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Expressions;

#endregion

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Represents an activity that sets a fault in the Web Service Listener activity.
	/// </summary>
	[Serializable]
	[ActivityMetadata("{86ad1234-a55b-4e94-9dcb-3167eeca1d9d}", "WebServiceFault", false)]
	[ActivityImage("WebServiceOutputActivity.png")]
	[RsDisplayName("CmWebServiceFaultActivityDisplayName")]
	[RsCategory("CmIntegrationSection")]
	[Designer("SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener.WebServiceFaultActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
	[System.ComponentModel.TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<WebServiceOutputActivity>))]
	[ToolboxBitmap(typeof(WebServiceFaultActivity), "Toolbox.Bitmaps.WebServiceOutputActivity.bmp")]
	[RsDescription("CmWebServiceFaultActivityDescription")]
	[ValidationProvider(typeof(WebServiceFaultActivityValidationProvider))]
	[ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public sealed class WebServiceFaultActivity : OperationalActivity
	{
		#region Properties

		/// <summary>
		/// Gets or sets the input activity to reference the execution instance from.
		/// </summary>
		/// <value>The input activity to reference the execution instance from.</value>
		[RsDisplayName("CmWebServiceFaultActivityInputActivity")]
		[Editor(AssemblyInfo.WebServiceFaultActivityInputActivityEditorType, typeof(IWebUITypeEditor))]
		[TypeConverter(typeof(ActivityReferenceTypeConverter))]
		[BasicUIBrowsable(true)]
		public ActivityReference InputActivity
		{
			get
			{
				return Get<ActivityReference>("InputActivity");
			}
			set
			{
				Set("InputActivity", value);
			}
		}

		/// <summary>
		/// Gets or sets the fault string.
		/// </summary>
		/// <value>The fault string.</value>
		[RsDisplayName("CmWebServiceFaultActivityFaultString")]
		[Editor(AssemblyInfo.WebServiceFaultActivityFaultStringEditorType, typeof(IWebUITypeEditor))]
		[SqExpression(Format = SqExpressionFormat.String)]
		[BasicUIBrowsable(true)]
		public SqExpression FaultString
		{
			get
			{
				return Get<SqExpression>("FaultString");
			}
			set
			{
				Set("FaultString", value);
			}
		}
		#endregion

		/// <summary>
		/// Gets the view for the current activity.
		/// </summary>
		/// <returns><see cref="ActivityView"/> instance.</returns>
		public override ActivityView GetView()
		{
			return new WebServiceFaultActivityView(this);
		}

		/// <summary>
		/// Executes logic with specified context.
		/// </summary>
		/// <param name="ctx">Activity execution context.</param>
		protected override void Execute(ActivityExecutionContext ctx)
		{
			var inst = ctx.CurrentInstance;
			// Only the first pass acts; if the instance is already past Initialized, this call
			// does nothing, so the fault is built and stored once per instance.
			if (inst.Status == ActivityInstanceStatus.Created)
			{
				try
				{
					// check input activity
					var targetActivity = InputActivity.Activity;
					// The reference resolves to no activity when the chosen input activity is gone
					// from the workflow.
					if (targetActivity == null)
						throw Utility.ThrowUtil.WebServiceUnableToResolveInputActivity();

					// retrieve execution states
					var state = ctx.WorkflowInstance.ExecutionState[typeof(WebServiceListenerActivityExecutionState)] as WebServiceListenerActivityExecutionState;
                    
					// No state means no listener step has run in this workflow instance yet, so
					// there is no pending call to answer.
					if (state == null)
						throw Utility.ThrowUtil.WebServiceInputActivityNotProcessed(targetActivity.Name);

					// find input activity's
					var targetCtx = state.GetExecutionContext(targetActivity);
					// The state exists but holds nothing for this input activity, so this step has
					// no call of its own to answer.
					if (targetCtx == null)
						throw Utility.ThrowUtil.WebServiceInputActivityNotProcessed(targetActivity.Name);
					
					// get fault string
					string faultString = null;
					// A failing fault expression must not stop the fault: the error is only traced
					// and the default text is used instead.
					try
					{
						if (FaultString != null)
							faultString = FaultString.Invoke<string>(inst);
					}
					catch (Exception expEx)
					{
						if (DiagnosticUtility.Runtime.ShouldTraceError)
							DiagnosticUtility.Runtime.TraceErrorData(expEx);
					}
					finally
					{
						// Runs whether or not the expression threw, so the listener's context
						// always gets a SoapException with non-empty text and a server fault code.
						if (string.IsNullOrEmpty(faultString))
							faultString = Rs.MsgWebServiceFaultActivityDefaultFaultString;
						
						targetCtx.OutputData = new System.Web.Services.Protocols.SoapException(faultString,
							System.Web.Services.Protocols.SoapException.ServerFaultCode);
					}

					// Store DbData - faultString
					var parameters = new WebServiceFaultActivityTableParameters();
					// The stored text is the one actually sent, default included, never the raw
					// expression result.
					parameters.ActivityInstanceId = inst.Id;
					parameters.FaultString = faultString;
                    ctx.WorkflowInstance.Store.GetExecutor(DataSource).ExecuteInsert(parameters);

					// assign datakeys
					inst.DataKeyValue = new DataKey(AssemblyInfo.WebServiceFaultActivityTableFieldActId, inst.Id);

					// Ending is set only after the row is written; if the insert throws, the
					// status stays Initialized, but the finally still marks the instance modified.
					inst.SetStatus(ActivityInstanceStatus.Executed);
				}
				finally
				{
					// schedule instance's persistence
					inst.SetModified();
				}
			}
		}

		/// <summary>
		/// Gets the persistance managers.
		/// </summary>
		/// <returns>
		/// IEnumerable of <see cref="IPersistenceManager"/> instances.
		/// </returns>
		protected override System.Collections.Generic.IEnumerable<IPersistenceManager> GetPersistanceManagers()
		{
			// One row per executed instance is written through this manager into the fault table.
			return new IPersistenceManager[]
            {
                new WebServiceFaultActivityPersistenceManager(this)
            };
		}
	}
}
