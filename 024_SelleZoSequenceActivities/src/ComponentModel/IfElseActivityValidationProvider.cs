using System;
using System.Linq;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Validates an if/else activity: besides its members, it may lead to at most two activities,
	/// one through the true link and one through the else link.
	/// </summary>
	internal sealed class IfElseActivityValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			return new IfElseActivityValidator((IfElseActivity)instance);
		}

		private sealed class IfElseActivityValidator : ActivityValidator
		{
			internal IfElseActivityValidator(IfElseActivity instance)
				: base(instance)
			{
			}

			protected override void ValidateInstance(ValidationContext context)
			{
				base.ValidateInstance(context);

				var activity = (IfElseActivity)Instance;
				bool sameLink = activity.IfTrueLink != null && activity.ElseLink != null
					&& activity.IfTrueLink.ToId != Guid.Empty && activity.IfTrueLink.ToId == activity.ElseLink.ToId;

				if (activity.TargetLinks.Count() > 2 || sameLink)
				{
					context.Errors.Add(new ValidationError(Rs.CmValIfElseActivityInvalidLink, ValidationErrorLevel.Error, null, context.SourceFullPath, null));
				}
			}
		}
	}
}
