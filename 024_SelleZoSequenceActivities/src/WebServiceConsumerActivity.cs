/*
 * Declares a consumer activity whose dynamic method definition is bound to the web service
 * consumer provider. Method returns the definition stored under "DynamicMethod" and builds a
 * default through a shared static factory when none exists. The class is not sealed, so subclasses
 * can override Method again.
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
	[ActivityMetadata("{BB2F530D-2513-4ca3-A170-E28452908DA8}", "Consumer")]
	[DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.DynamicMethodActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	[RsDisplayName("CmWebServiceConsumerActivityDisplayName")]
	[Designer("SelleZo.Sequence.Design.Web.UI.Activities.WebServiceConsumer.WebServiceConsumerActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
	[RsCategory("CmIntegrationSection")]
	[ActivityImage("WebServiceConsumer.png")]
	[RsDescription("CmWebServiceConsumerActivityDescription")]
	[ToolboxBitmap(typeof(WebServiceConsumerActivity), "Toolbox.Bitmaps.WebServiceConsumerActivity.bmp")]
	public class WebServiceConsumerActivity : ConsumerActivity
	{
		/// <summary>
		/// One cached delegate serves every read of Method, so no new Func is made per call.
		/// </summary>
		private static readonly Func<MethodDefinition> methodCreator = CreateMethodDefinition;
		public WebServiceConsumerActivity()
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
			// Defaults for a new definition: the web service consumer provider name and out
			// parameter direction. These apply only when no definition is stored yet.
			return new MethodDefinition
			{
				ProviderName = "WebServiceConsumerProvider",
				ParameterDirection = ParameterDirection.Out
			};
		}
	}
}
