/*
 * Sends the reply for a call received by an earlier listener activity. On the Created pass it
 * resolves InputActivity and finds that listener's context in the shared execution state. It
 * rebuilds a proxy from that context's input data with a behavior that drops the request
 * formatter, then invokes it. The response XML is stored, and the result is written into the
 * listener's OutputData, not this activity's. Later passes do nothing, and the instance is marked
 * modified whether the pass succeeds or fails.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;

#endregion

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Represents the Web Service 'output' method executed by activity. This activity returns an output to an input method.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{b0be5342-1b8d-429c-a4e3-6158d45d1310}", "WebServiceOutput", false)]
    [ActivityImage("WebServiceOutputActivity.png")]
    [RsDisplayName("CmWebServiceOutputActivityDisplayName")]
    [RsCategory("CmIntegrationSection")]
    [Designer(AssemblyInfo.WebServiceOutputDesignerType, typeof(IWebWorkflowElementDesigner))]
    [System.ComponentModel.TypeDescriptionProvider(typeof(ActivityTypeDescriptionProvider<WebServiceOutputActivity>))]
    [DebuggingTypeDescriptionProvider(WmlNames.DynMethodActivityDebuggingTypeDescriptionProvider)]
    [ToolboxBitmap(typeof(WebServiceOutputActivity), "Toolbox.Bitmaps.WebServiceOutputActivity.bmp")]
    [RsDescription("CmWebServiceOutputActivityDescription")]
    [ValidationProvider(typeof(WebServiceOutputActivityValidationProvider))]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public sealed class WebServiceOutputActivity : OperationalActivity, ICompensatableActivity, IDynamicMethodActivity
    {
        #region Properties

        /// <summary>
		/// Gets or sets the input activity to reference the execution instance from.
		/// </summary>
		/// <value>The input activity to reference the execution instance from.</value>
		[RsDisplayName("CmWebServiceOutputActivityInputActivity")]
		[BasicUIBrowsable(true)]
		public ActivityReference InputActivity
		{
            // References the listener activity whose pending call this activity answers.
            get { return Get<ActivityReference>("InputActivity"); }
            set { Set("InputActivity", value); }
		}

        /// <summary>
        /// Gets the webservice method of the current instance.
        /// </summary>
        [Browsable(false)]
        public MethodDefinition Method
        {
            get
            {
                // Created on demand by the private CreateMethodDefinition, which a subclass cannot
                // override, unlike the listener's virtual version.
                return GetOrCreate("Method", () => CreateMethodDefinition());
            }
        }

        [Browsable(false)]
        public bool HasCompensatingActivity
        {
            // True whenever a compensating activity reference has been set.
            get { return this.CompensatingActivity != null; }
        }

        [Browsable(false)]
        public ActivityReference CompensatingActivity
        {
            get { return Get<ActivityReference>("CompensatingActivity"); }
            set { Set("CompensatingActivity", value); }
        }
        #endregion

        /// <summary>
        /// Gets the view for the current activity.
        /// </summary>
        /// <returns><see cref="ActivityView"/> instance.</returns>
        public override ActivityView GetView()
        {
            return new DynamicMethodActivityView(this);
        }

        /// <summary>
        /// Called when activity instance is initialized (instance state <see cref="ActivityInstanceStatus.Created"/>).
        /// </summary>
        protected override void Init()
        {
            base.Init();
            // As in the listener, a data source is created only when none is configured.
            if (DataSource == null)
            {
                var ds = CreateDataSource();
                Set<DbDataSourceDefinition>("DataSource", ds);
            }
        }

        /// <summary>
        /// Executes the activity.
        /// </summary>
        /// <param name="ctx">Activity execution context.(<see cref="ActivityExecutionContext"/>).</param>
        protected override void Execute(ActivityExecutionContext ctx)
        {
            var inst = ctx.CurrentInstance;
            // Only the Created status does any work, so the reply is produced at most once per
            // instance.
            if (inst.Status == ActivityInstanceStatus.Created)
            {
                try
                {
                    // find input activity
                    var targetActivity = InputActivity.Activity;
                    // The reference could not be resolved to an activity.
                    if (targetActivity == null)
                        throw Utility.ThrowUtil.WebServiceUnableToResolveInputActivity();

                    // retrieve execution state
                    var state = ctx.WorkflowInstance.ExecutionState[typeof(WebServiceListenerActivityExecutionState)] as WebServiceListenerActivityExecutionState;

                    // No listener has run in this workflow instance, so the shared state was never
                    // created.
                    if (state == null)
                        throw Utility.ThrowUtil.WebServiceInputActivityNotProcessed(targetActivity.Name);

                    // find input activity's execution context
                    var targetCtx = state.GetExecutionContext(targetActivity);
                    // The state exists, but this particular listener has not registered a context,
                    // so there is no call to answer.
                    if (targetCtx == null)
                        throw Utility.ThrowUtil.WebServiceInputActivityNotProcessed(targetActivity.Name);

                    // The listener's input data is reused, in the same two-item layout, so the
                    // proxy addresses the same call, while inst ties the invocation to this
                    // activity's instance.
                    object[] input = (object[])targetCtx.InputData;
                    var proxy = this.Method.CreateProxy(input[0], (object[])input[1], inst);
                    // The behavior removes the request formatter, so this invocation produces only
                    // the response side.
                    proxy.Proxy.Behaviors.Add(new WebServiceOutputActivityProxyBehavior());
                    var methodInstance = proxy.Invoke(new MethodInvocationOptions(false, Array.Empty<object>()));
                    // Any error is kept and rethrown after storage, so a partial response can
                    // still be recorded.
                    var ex = methodInstance.Error;

                    // Store DbData

                    string response = methodInstance.ResponseXml;

                    // Only the response is stored; the request column stays null. The row is
                    // skipped only when the call failed and produced no response XML.
                    if (ex == null || !string.IsNullOrEmpty(response))
                    {
                        var parameters = new Internal.XmlMessageTableParameters();
                        parameters.ActivityInstanceId = inst.Id;
                        parameters.ResponseField = response;

                        ctx.WorkflowInstance.Store.GetExecutor(DataSource).ExecuteInsert(parameters);

                        // Links this instance to its stored row through the activity id column.
                        inst.DataKeyValue = new DataKey(AssemblyInfo.CommonTableFieldActId, inst.Id);
                    }

                    // set output data
                    if (ex != null)
                        throw ex;


                    // The result goes onto the listener's context, not this one's, with the same
                    // one- or two-item layout the listener uses.
                    targetCtx.OutputData = methodInstance.HasReturnValue
                        ? new object[] { methodInstance.ReturnValue, methodInstance.OutArray }
                        : new object[] { methodInstance.OutArray };

                    // Executed is set only after success. After an exception the status stays
                    // Created, and the finally still schedules persistence.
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
        /// Uses the same XML message table layout as the listener; only the response column gets
        /// filled.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<IPersistenceManager> GetPersistanceManagers()
        {
            return new IPersistenceManager[]
                {
                    new XmlMessagePersistenceManager(this)
                };
        }

        /// <summary>
        /// Gives the same provider name and parameter direction as the listener's definition, so
        /// both resolve methods the same way.
        /// </summary>
        private MethodDefinition CreateMethodDefinition()
        {
            return
                new MethodDefinition()
                {
                    ProviderName = "WebServiceListenerProvider",
                    ParameterDirection = ParameterDirection.In
                };
        }
    }
}
