/*
 * Defines the workflow consumer activity that sends a brokered message through the engine's
 * dynamic method machinery. Its attributes attach the designer, the toolbox image, the localized
 * texts and the type description provider that reshapes its property grid. The Method property
 * hands out a method definition that names the consumer provider, the client type and a Send
 * signature taking one BrokeredMessage. Execute runs the inherited consumer logic inside an
 * execution scope.
 */
using SelleZo.Sequence.AzureServiceBus.ComponentModel;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Conditions;
using SelleZo.Sequence.Dynamic;
using System;
using System.ComponentModel;
using System.Drawing;

namespace SelleZo.Sequence.AzureServiceBus.Activities
{
    [Serializable]
    [ActivityMetadata("{321afea7-72cb-411e-896f-1f4dea3741f0}", "Consumer")]
    [TypeDescriptionProvider(typeof(AzureServiceBusConsumerActivityTypeDescriptionProvider))]
    [DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.DynamicMethodActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [RsDisplayName("CmAzureServiceBusConsumerActivityDisplayName")]
    [Designer("SelleZo.Sequence.AzureServiceBus.Design.Web.UI.Activities.AzureServiceBusConsumerActivityDesigner, SelleZo.Sequence.AzureServiceBus.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
    [RsCategory("CmIntegrationSection")]
    [ActivityImage("ServiceBusConsumerActivity.png")]
    [RsDescription("CmAzureServiceBusConsumerActivityDescription")]
    [ToolboxBitmap(typeof(AzureServiceBusConsumerActivity), "Toolbox.Bitmaps.ServiceBusConsumerActivity.png")]
    public class AzureServiceBusConsumerActivity : Sequence.Activities.ConsumerActivity
    {
        /// <summary>
        /// Held in a static field, so every read of Method passes the same delegate instance
        /// instead of allocating a new one.
        /// </summary>
        private static readonly Func<MethodDefinition> methodCreator = CreateMethodDefinition;

        public AzureServiceBusConsumerActivity()
        {
        }

        [Browsable(false)]
        public override MethodDefinition Method
        {
            // The value is stored under the key "Method", and GetOrCreate is handed the creator
            // that builds the default definition.
            get { return GetOrCreate<MethodDefinition>("Method", methodCreator); }
        }

        protected override void Execute(ActivityExecutionContext ctx)
        {
            // The scope is disposed when the using block exits, including when base.Execute
            // throws.
            using (new ActivityExecutionScope(ctx))
            {
                base.Execute(ctx);
            }
        }

        private static MethodDefinition CreateMethodDefinition()
        {
            return new MethodDefinition()
            {
                ProviderName = "AzureServiceBusConsumerProvider",
                ParameterDirection = Sequence.Dynamic.ParameterDirection.In,
                TypeName = "AzureServiceBusClient",
                Signature = "Void Send(SelleZo.Sequence.AzureServiceBus.Contracts.BrokeredMessage)"
            };
        }
    }
}
