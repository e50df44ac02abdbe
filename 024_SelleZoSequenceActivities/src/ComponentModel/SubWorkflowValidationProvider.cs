/*
 * Adds one error when a sub-workflow activity has no workflow reference or its reference resolves
 * to no workflow.
 */
using System;
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Validates a sub-workflow activity: the workflow it starts must exist.
	/// </summary>
	internal sealed class SubWorkflowValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			return new SubWorkflowActivityValidator((SubWorkflowActivity)instance);
		}

		private sealed class SubWorkflowActivityValidator : ActivityValidator
		{
			internal SubWorkflowActivityValidator(SubWorkflowActivity instance)
				: base(instance)
			{
			}

			protected override void ValidateInstance(ValidationContext context)
			{
				base.ValidateInstance(context);

				var reference = ((SubWorkflowActivity)Instance).SubWorkflowRef;
				// Both cases give the same error. Its text is taken from the exception that
				// ThrowUtil builds for the reference, which is never thrown, and the reference,
				// possibly null, is attached to the error.
				if (reference == null || reference.Workflow == null)
				{
					context.Errors.Add(new ValidationError(ThrowUtil.SubWorkflowDoesNotExist(reference).Message, ValidationErrorLevel.Error, null, context.SourceFullPath, reference));
				}
			}
		}
	}
}
