/*
 * Declares a consumer activity whose dynamic method definition is bound to the WCF service
 * consumer provider. The Method property returns the definition stored under "DynamicMethod". When
 * none is stored, it uses a shared static factory to build a default with that provider name and
 * out parameter direction.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Diagnostics.ComponentModel;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.Activities
{
	[Serializable]
	[ActivityMetadata("{E4F00FA7-1CD5-42dd-A3AA-D4CEDE774AF3}", "Consumer")]
	[RsDisplayName("CmWcfServiceConsumerDisplayName")]
	[Designer("SelleZo.Sequence.Design.Web.UI.Activities.WcfServiceConsumer.WcfServiceConsumerActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
	[DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.DynamicMethodActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	[RsCategory("CmIntegrationSection")]
	[ActivityImage("WcfServiceConsumer.png")]
	[RsDescription("CmWcfServiceConsumerDescription")]
	[ToolboxBitmap(typeof(WcfServiceConsumerActivity), "Toolbox.Bitmaps.WcfServiceConsumerActivity.bmp")]
	public sealed class WcfServiceConsumerActivity : ConsumerActivity
	{
		/// <summary>
		/// Keeping the delegate in a static field lets every read reuse one Func instead of
		/// converting the method group again.
		/// </summary>
		private static readonly Func<MethodDefinition> methodCreator = CreateMethodDefinition;
		public WcfServiceConsumerActivity()
		{
		}

		[Browsable(false)]
		[WorkflowElementMember("DynamicMethod")]
		public override MethodDefinition Method
		{
			get { return GetOrCreate<MethodDefinition>("DynamicMethod", methodCreator); }
		}

		private static MethodDefinition CreateMethodDefinition()
		{
			// Defaults for a new definition: the WCF consumer provider name and out parameter
			// direction. Later changes to the stored definition are not reset by this factory.
			return new MethodDefinition
			{
				ProviderName = "WcfServiceConsumerProvider",
				ParameterDirection = ParameterDirection.Out
			};
		}
	}
}
