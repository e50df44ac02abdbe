using System;
using System.ComponentModel;
using System.Drawing;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    [ActivityMetadata("{A046175B-B33E-4a01-B632-2AF248FF2871}", "Consumer")]
    [RsDisplayName("CmExternalServiceConsumerDisplayName")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.ExternalServiceConsumer.ExternalServiceConsumerActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
    [RsCategory("CmIntegrationSection")]
    [ActivityImage("ExternalServiceConsumer.png")]
    [RsDescription("CmExternalServiceConsumerDescription")]
    [ToolboxBitmap(typeof(ExternalServiceConsumerActivity), "Toolbox.Bitmaps.ExternalServiceConsumerActivity.bmp")]
    public sealed class ExternalServiceConsumerActivity : ConsumerActivity
    {
        /// <summary>
        /// A cached delegate, so GetOrCreate does not allocate a new delegate each time Method is
        /// read.
        /// </summary>
        private static readonly Func<MethodDefinition> methodCreator = CreateMethodDefinition;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalServiceConsumerActivity"/> class.
        /// </summary>
        /// <remarks>
        /// <para>This is the default constructor to use when adding a new
        /// <see cref="ExternalServiceConsumerActivity"/> activity instance to a
        /// <see cref="WorkflowDefinition"/> and before serializing a
        /// <see cref="WorkflowDefinition">workflow definition</see> instance.</para>
        /// </remarks>
        public ExternalServiceConsumerActivity()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the call configuration method.
        /// </summary>
        /// <value>
        /// A <see cref="MethodDefinition"/> object that describes
        /// the call configuration method. This property cannot be <c>null</c>.
        /// </value>
        [Browsable(false)]
        [WorkflowElementMember("DynamicMethod")]
        public override MethodDefinition Method
        {
            // Creates the method definition on first access and stores it under "DynamicMethod",
            // so this property never returns null.
            get { return this.GetOrCreate<MethodDefinition>("DynamicMethod", methodCreator); }
        }

        /// <summary>
        /// Executes custom logic after the activity execution begins
        /// and before the execution ends.
        /// </summary>
        /// <param name="ctx">Activity execution context.</param>
        protected override void Execute(ActivityExecutionContext ctx)
        {
            // The base execution runs inside ActivityExecutionScope; the scope is disposed even
            // when the service call throws.
            using (new ActivityExecutionScope(ctx))
            {
                base.Execute(ctx);
            }
        }

        /// <summary>
        /// Default definition: the ExternalServiceConsumerProvider provider with in-out (synchronized)
        /// parameter direction.
        /// </summary>
        private static MethodDefinition CreateMethodDefinition()
        {
            return new MethodDefinition()
            {
                ProviderName = "ExternalServiceConsumerProvider",
                ParameterDirection = ParameterDirection.InOut,
            };
        }
    }
}
