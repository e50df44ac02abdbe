using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
	/// <summary>
	/// Validates the data manipulation activities (insert, update, delete): an activity that runs
	/// in a transaction needs a transaction timeout of more than two seconds. The validators of the
	/// single activities derive from <see cref="DataManipulationActivityValidator"/>.
	/// </summary>
	internal sealed class DataManipulationActivityValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			var activity = instance as DataManipulationActivity;
			if (activity == null)
				throw new InvalidOperationException(Rs.CmValDataManipulationNotOfInstance);

			return new DataManipulationActivityValidator(activity);
		}

		internal class DataManipulationActivityValidator : ActivityValidator
		{
			internal DataManipulationActivityValidator(DataManipulationActivity instance)
				: base(instance)
			{
			}

			protected new DataManipulationActivity Instance
			{
				get { return (DataManipulationActivity)base.Instance; }
			}

			protected override void ValidateInstance(ValidationContext context)
			{
				base.ValidateInstance(context);

				if (Instance.EnableTransaction && Instance.TransactionTimeout <= 2)
				{
					context.Errors.Add(new ValidationError(Rs.CmValDataManipulationTransactionTooShort, ValidationErrorLevel.Error, null, context.SourceFullPath, null));
				}
			}
		}
	}
}
