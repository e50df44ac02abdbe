namespace SelleZo.Sequence.Activities
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using SelleZo.Sequence;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Dynamic;

    /// <summary>
    /// Executes an In-Process Service Client.
    /// </summary>
    [Serializable]
    [RsDisplayName("CmInProcessServiceConsumerActivityDisplayName")]
    [RsCategory("CmIntegrationSection")]
    [Designer("SelleZo.Sequence.Design.Web.UI.Activities.InProcessServiceConsumer.InProcessServiceConsumerActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
    [DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.DynamicMethodActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [ActivityMetadata("{8ce2357c-860c-4f02-b7f2-025df05cd5c5}", "Consumer")]
    [ActivityImage("InProcessServiceConsumer.png")]
    [RsDescription("CmInProcessServiceConsumerActivityDescription")]
    [ToolboxBitmap(typeof(InProcessServiceConsumerActivity), "Toolbox.Bitmaps.InProcessServiceConsumerActivity.bmp")]
    public sealed class InProcessServiceConsumerActivity : ConsumerActivity
    {
        #region Class Members
        /// <summary>
        /// The method definition creator invoked by the engine to create a default <see cref="MethodDefinition"/> instance.
        /// </summary>
        static readonly Func<MethodDefinition> methodCreator = CreateMethodDefinition;

        /// <summary>
        /// Initializes the <see cref="InProcessServiceConsumerActivity"/> class as required.
        /// </summary>
        static InProcessServiceConsumerActivity()
        {

        }

        /// <summary>
        /// Creates and returns a default <see cref="MethodDefinition"/>.
        /// </summary>
        static MethodDefinition CreateMethodDefinition()
        {
            // The provider name selects the in-process service consumer provider. Parameters
            // default to In.
            return new MethodDefinition()
            {
                ProviderName = "InProcessServiceConsumerProvider",
                ParameterDirection = ParameterDirection.In
            };
        } 
        #endregion

        /// <summary>
        /// Initializes an instance of the <see cref="InProcessServiceConsumerActivity"/> class.
        /// </summary>
        public InProcessServiceConsumerActivity()
        {

        }

        /// <summary>
        /// Gets the dynamic method instance.
        /// </summary>
        [Browsable(false)]
        [WorkflowElementMember("DynamicMethod")]
        public override MethodDefinition Method
        {
            // The definition is made on first access and stored under "DynamicMethod", so later
            // reads return that same stored instance.
            get { return GetOrCreate("DynamicMethod", methodCreator); }
        }
    }
}
