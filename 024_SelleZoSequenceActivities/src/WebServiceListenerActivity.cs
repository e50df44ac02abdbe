/*
 * Waits for an incoming web service call and records it. Init makes sure a data source exists. The
 * first Execute pass only moves the instance to Pending. Each later pass builds a method proxy
 * from the context input data, invokes it, and saves the request and response XML through the
 * table that XmlMessagePersistenceManager describes. It then sets the output data and registers
 * the context in a WebServiceListenerActivityExecutionState shared on the workflow instance.
 * Output and fault activities later use that shared state to find this context by activity.
 */
#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Dynamic;

#endregion

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Represents activity that handles Web Service method requests. Activity may be used only once per workflow instance.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{0bdcce0b-880a-4a24-b1f9-98b45d4d0f95}", "Listener", false)]
    [ActivityImage("WebServiceListener.png")]
    [RsDisplayName("CmWebServiceListenerActivityDisplayName")]
    [RsCategory("CmIntegrationSection")]
    [Designer(AssemblyInfo.WebServiceListenerDesignerType, typeof(IWebWorkflowElementDesigner))]
    [DebuggingTypeDescriptionProvider(WmlNames.DynMethodActivityDebuggingTypeDescriptionProvider)]
    [ToolboxBitmap(typeof(WebServiceListenerActivity), "Toolbox.Bitmaps.WebServiceListenerActivity.bmp")]
    [RsDescription("CmWebServiceListenerActivityDescription")]
    [ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.All)]
    public class WebServiceListenerActivity : ListenerActivity, IDynamicMethodActivity
    {
        #region Properties

        /// <summary>
        /// Gets the webservice method of the current instance.
        /// </summary>
        [Browsable(false)]
        public MethodDefinition Method
        {
            get
            {
                // The lambda calls the virtual CreateMethodDefinition, so a subclass can supply a
                // different definition for the "Method" entry.
                return GetOrCreate("Method", () => CreateMethodDefinition());
            }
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
            // A new data source is created only when none is set, so a configured one is kept.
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
            ActivityInstance inst = ctx.CurrentInstance;

            switch (inst.Status)
            {
                // The first pass only moves to Pending (waiting for the call); the call itself is
                // handled on a later pass.
                case ActivityInstanceStatus.Created:
                    inst.SetStatus(ActivityInstanceStatus.Pending);
                    break;

                // Executed is listed with Pending and EventIssued, so a pass on an already
                // executed instance still invokes and records the call. The status check further
                // down leaves such an instance as it is.
                case ActivityInstanceStatus.Executed:
                case ActivityInstanceStatus.Pending:
                case ActivityInstanceStatus.EventIssued:
                    try
                    {
                        // The proxy comes from this pass's input data. Failures reported through
                        // the result's Error are rethrown only after any XML has been stored.
                        var methodInstance = this.CreateMethodProxy(ctx).Invoke(new MethodInvocationOptions(false, Array.Empty<object>()));
                        var ex = methodInstance.Error;

                        // Store DbData
                        string request = methodInstance.RequestXml;
                        string response = methodInstance.ResponseXml;

                        // A row is inserted on success, or on failure when either XML text is
                        // present. For example, a failed call with a captured request still logs
                        // that request. Only a failure with both texts empty skips the insert.
                        if (ex == null || !string.IsNullOrEmpty(request) || !string.IsNullOrEmpty(response))
                        {
                            var parameters = new Internal.XmlMessageTableParameters();
                            parameters.ActivityInstanceId = inst.Id;
                            parameters.RequestField = request;
                            parameters.ResponseField = response;

                            ctx.WorkflowInstance.Store.GetExecutor(DataSource).ExecuteInsert(parameters);

                            // The data key links this instance to its rows through the activity id
                            // column.
                            inst.DataKeyValue = new DataKey(AssemblyInfo.CommonTableFieldActId, inst.Id);
                        }

                        // set output data
                        if (ex != null)
                            throw ex;


                        // The output has two items, return value then out array, when there is a
                        // return value, and one item, the out array, otherwise. Readers must check
                        // the length before indexing.
                        ctx.OutputData = methodInstance.HasReturnValue
                            ? new object[] { methodInstance.ReturnValue, methodInstance.OutArray }
                            : new object[] { methodInstance.OutArray };

                        // if we were waiting, then on to executed
                        if (inst.Status == ActivityInstanceStatus.Pending)
                            inst.SetStatus(ActivityInstanceStatus.Executed);
                    }
                    catch
                    {
                        // save instance for full persistence (status and/or custom data might be modified)
                        inst.SetModified();
                        // A bare throw keeps the original stack trace. SetModified runs first so
                        // that a changed status or data key is still persisted.
                        throw;
                    }
                    finally
                    {
                        // register workflow state associated with this instance execution

                        var state = ctx.WorkflowInstance.ExecutionState[typeof(WebServiceListenerActivityExecutionState)] as WebServiceListenerActivityExecutionState;

                        // The shared state is created on the first listener pass in a workflow
                        // instance and stored under its own type, which is where the output and
                        // fault activities look it up.
                        if (state == null)
                        {
                            state = new WebServiceListenerActivityExecutionState();
                            ctx.WorkflowInstance.ExecutionState[typeof(WebServiceListenerActivityExecutionState)] = state;
                        }

                        // This runs in finally, so the context is registered even when the call
                        // failed. Dictionary.Add throws when this activity is already registered
                        // in this workflow instance.
                        state.AddExecutionContext(ctx);
                    }
                    break;
            }
        }

        protected override System.Collections.Generic.IEnumerable<IPersistenceManager> GetPersistanceManagers()
        {
            return new IPersistenceManager[]
                {
                    new XmlMessagePersistenceManager(this)
                };
        }

        
        protected virtual DynamicMethodProxy CreateMethodProxy(ActivityExecutionContext ctx)
        {
            // InputData must be an object array with at least two items: the call target at index
            // 0 and an object array of arguments at index 1. Any other shape fails on the cast or
            // the index.
            object[] input = (object[])ctx.InputData;
            return this.Method.CreateProxy(input[0], (object[])input[1], ctx.CurrentInstance);
        }

        protected virtual MethodDefinition CreateMethodDefinition()
        {
            // Ties the method to the "WebServiceListenerProvider" provider, with In as the
            // parameter direction.
            return
                new MethodDefinition()
                {
                    ProviderName = "WebServiceListenerProvider",
                    ParameterDirection = ParameterDirection.In
                };
        }
    }
}
