using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.SAPConnector.Activities.RfcConsumer;
using SelleZo.Sequence.SAPConnector.Activities.RfcConsumer.CustomAttributes;
using SelleZo.Sequence.SAPConnector.ComponentModel;
using SelleZo.Sequence.SAPConnector.Utility;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.SAPConnector
{
    /// <summary>
    /// Enumerates the available methods of establishing an RFCContext
    /// </summary>
    [Serializable]
    public enum SAPContextOpenBehavior
    {
        /// <summary>
        /// Will establish ant RFCContext with the proper sever, 
        /// login credentilas and the specifued destination
        /// </summary>
        Open = 0,
        /// <summary>
        /// Will reuse an existing context. That is a context with 
        /// the same properties. This will reuse an open context just like 
        /// the one described above
        /// </summary>
        Reuse,
        /// <summary>
        /// This will use a context that has already been 
        /// opened via the Scope or to open an ned one 
        /// iff there are no clots that exist with the proper parameters
        /// </summary>
        OpenOrReuse,
    }

    /// <summary>
    /// Enumerates the available dispouing methods, by the caller code contract
    /// </summary>
    [Serializable]
    public enum SAPContextCloseBehavior
    {
        /// <summary>
        /// The code will always call RFCContext.Close() and the actual RFC API 
        /// Close method in the release process of WF Scope
        /// </summary>
        Close = 0,
        /// <summary>
        /// The behavior will react different in the scope release based on the 
        /// RFCContext.RefCount property
        /// if the RFC couner is 1, then the code will close and dispose the connection
        /// else it will just decrement the ref count by 1 and deosnt take any other action
        /// </summary>
        KeepOpen,
    }
}

namespace SelleZo.Sequence.SAPConnector.Activities
{
    /// <summary>
    /// Defines logic for the InvokeRFCFunction logix for sequence Enterprise
    /// </summary>
    [Serializable]
    [ActivityMetadata("9dc04fef-85ab-4d50-afa0-61ebab14ac69", "RFCConsumer")]
    [RsDisplayName("CmRfcConsumerActivityDisplayName")]
    [Designer(Cm.RfcConsumerActivityDesigner, typeof(IWebWorkflowElementDesigner))]
    [RsCategory("CmERPConnectivitySection")]
    [RsDescription("CmRfcConsumerActivityDescription")]
    [ActivityImage("RfcConsumerActivity.png")]
    [TypeDescriptionProvider(typeof(InvokeRFCFunctionActivityTypeDescriptionProvider))]
	[System.Drawing.ToolboxBitmap(typeof(RfcConsumerActivity),
"Toolbox.Bitmaps.RfcConsumerActivity.bmp")]
	public sealed class RfcConsumerActivity : ConsumerActivity
    {
        /// <summary>
        /// Cached delegate so the default method definition is built only when none is stored yet.
        /// </summary>
        static readonly Func<MethodDefinition> methodCreator = new Func<MethodDefinition>(CreateMethodDefinition);

        private static MethodDefinition CreateMethodDefinition()
        {
            return new MethodDefinition
            {
                ProviderName = "SAPConsumerFactoryProvider",
                ParameterDirection = ParameterDirection.InOut,
            };
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public RfcConsumerActivity()
            : base()
        {
        }


        [Browsable(false)]
        [WorkflowElementMember("DynamicMethod")]
        public override MethodDefinition Method
        {
            get
            {
                // Created on first access and stored under "DynamicMethod", so later reads return
                // the same instance.
                return GetOrCreate<MethodDefinition>("DynamicMethod", methodCreator);
            }
        }

        /// <summary>
        /// Gets or sets the Context Open Behavior
        /// </summary>
        [RsDisplayName("CmRfcConsumerActivityOpenBehaviorDisplayName")]
        [BasicUIBrowsable(true)]
        public SAPContextOpenBehavior OpenBehavior
        {
            get { return Get("OpenBehavior", SAPContextOpenBehavior.Open); }
            set { Set("OpenBehavior", value); }
        }

        /// <summary>
        /// Gets or sets the Context Close Behavior
        /// </summary>
        [RsDisplayName("CmRfcConsumerActivityCloseBehaviorDisplayName")]
        [BasicUIBrowsable(true)]
        public SAPContextCloseBehavior CloseBehavior
        {
            get { return Get("CloseBehavior", SAPContextCloseBehavior.Close); }
            set { Set("CloseBehavior", value); }
        }

        /// <summary>
        /// Resolves an existing SAP Context, based on the 
        /// command to prevent multiple attempts for context clonsing
        /// </summary>
        /// <param name="ctx"></param>
        protected override void Execute(ActivityExecutionContext ctx)
        {
            try
            {
                // The scope is disposed when the base execution finishes or throws, which releases
                // the context according to CloseBehavior.
                using (var scope = new SAPContextScope(OpenBehavior, CloseBehavior))
                {
                    base.Execute(ctx);
                }
            }
            finally
            {
                // Runs even if execution failed, so kept-open contexts still get released when the
                // workflow instance finishes executing.
                if (CloseBehavior == SAPContextCloseBehavior.KeepOpen)
                {
                    // A new handler is added on each execution, so an activity that runs several
                    // times subscribes several times.
                    ctx.WorkflowInstance.Executed += new EventHandler<WorkflowInstanceExecutedEventArgs>(OnWorkflowInstanceExecuted);
                }
            }
        }

        private void OnWorkflowInstanceExecuted(object sender, WorkflowInstanceExecutedEventArgs e)
        {
            // Releases every context held by the manager, not only the one opened by this
            // activity.
            SAPContextManager.ReleaseAll();
        }
    }
}
