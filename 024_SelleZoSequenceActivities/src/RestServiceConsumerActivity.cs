namespace SelleZo.Sequence.Activities
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using SelleZo.Sequence;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Dynamic;

    /// <summary>
    /// Executes an Rest Implement Client.
    /// </summary>
    [Serializable]
    [ActivityMetadata("{25F776F1-0F8D-44B2-85ED-468CAE9B663C}", "RestConsumer")]
    [RsDisplayName("CmRestServiceConsumerDisplayName")]
    [RsCategory("CmIntegrationSection")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.RestServiceConsumer.RestServiceConsumerActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
    [DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.DynamicMethodActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ActivityImage("RestServiceConsumerActivity.png")]
    [RsDescription("CmRestServiceConsumerDescription")]
    [ToolboxBitmap(typeof(RestServiceConsumerActivity), "Toolbox.Bitmaps.RestServiceConsumerActivity.bmp")]
    public sealed class RestServiceConsumerActivity : ConsumerActivity
    {
        #region Class Members
        /// <summary>
        /// The method definition creator invoked by the engine to create a default <see cref="MethodDefinition"/> instance.
        /// </summary>
        static readonly Func<MethodDefinition> methodCreator = CreateMethodDefinition;

        /// <summary>
        /// Initializes the <see cref="RestServiceConsumerActivity"/> class as required.
        /// </summary>
        static RestServiceConsumerActivity()
        {

        }

        /// <summary>
        /// Creates and returns a default <see cref="MethodDefinition"/>.
        /// </summary>
        static MethodDefinition CreateMethodDefinition()
        {
            // The provider name selects the REST service consumer provider. Parameters default to
            // In.
            return new MethodDefinition()
            {
                ProviderName = "RestWcfServiceConsumerProvider",
                ParameterDirection = ParameterDirection.In
            };
        } 
        #endregion

        /// <summary>
        /// Initializes an instance of the <see cref="RestServiceConsumerActivity"/> class.
        /// </summary>
        public RestServiceConsumerActivity()
        {

        }

        /// <summary>
        /// Gets the dynamic method instance.
        /// </summary>
        [Browsable(false)]
        [WorkflowElementMember("DynamicMethod")]
        public override MethodDefinition Method
        {
            // The definition is made on first access and stored under "DynamicMethod", so the
            // configured method survives later reads.
            get { return GetOrCreate("DynamicMethod", methodCreator); }
        }
    }
}
