/*
 * Declares the workflow activity that runs a built-in command. It exposes a method definition that
 * is fetched or created under the key "DynamicMethod" and sends inputs only to the built-in
 * command consumer provider. It runs the inherited execution inside an activity execution scope.
 */
using System;
using System.ComponentModel;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands.ComponentModel;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.BuiltInCommands.Activities
{
	[System.Serializable]
	[Designer("SelleZo.Sequence.Design.Web.UI.Activities.BuiltInCommand.BuiltInCommandActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
	[ActivityMetadata("{CD85654A-05BB-4039-8458-4B0933E56CAA}", "BuiltIn")]
	[RsDisplayName("CmBuiltInCommandActivityDisplayName")]
	[RsCategory("CmServerSideSection")]
    [ActivityImage("BuiltInCommandActivity.png")]
	[TypeDescriptionProvider(typeof(BuiltInCommandActivityTypeDescriptorProvider))]
    [System.Drawing.ToolboxBitmap(typeof(BuiltInCommandActivity), "Toolbox.Bitmaps.BuiltInCommandActivity.bmp")]
	[ActivityExecutionPersistenceMode(ActivityExecutionPersistenceMode.Default | ActivityExecutionPersistenceMode.InMemory)]
	public sealed class BuiltInCommandActivity : ConsumerActivity
	{
		/// <summary>
		/// Built once for the type; each call of the returned delegate builds a new
		/// MethodDefinition.
		/// </summary>
		static readonly Func<MethodDefinition> methodCreator = CreateMethodDefinition();

		[WorkflowElementMember("DynamicMethod")]
		[Browsable(false)]

		public override MethodDefinition Method
		{
			get
			{
				// Uses the same "DynamicMethod" key as the WorkflowElementMember attribute above;
				// the shared factory is handed to GetOrCreate rather than invoked here.
				return GetOrCreate("DynamicMethod", methodCreator);
			}
		}

		protected override void Execute(ActivityExecutionContext ctx)
		{
			// The scope is disposed when base.Execute returns or throws, so whatever it sets up
			// around ctx lasts only for the inherited execution.
			using (new ActivityExecutionScope(ctx))
			{
				base.Execute(ctx);
			}
		}
		static Func<MethodDefinition> CreateMethodDefinition()
		{
			return () =>
				{
					var method = new MethodDefinition();
					method.ProviderName = "BuiltInCommandConsumerProvider";
					method.ParameterDirection = ParameterDirection.In;
					return method;
				};
		}
	}
}
