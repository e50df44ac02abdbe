using System;
using System.Collections.Generic;
using System.Globalization;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Supplies the validator for form steps; the instance must be a FormActivity.
	/// </summary>
	internal class FormActivityValidationProvider : ValidationProvider
	{
		#region ValidationProvider implementation

		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			Guard.ArgumentNotNull("instance", instance);
			Guard.ArgumentIsOfType("instance", typeof(FormActivity), instance);

			return new FormActivityValidator((FormActivity)instance);
		}

		#endregion
	}

	internal class FormActivityValidator : ActivityValidator
	{
		public FormActivityValidator(FormActivity activity)
			: base(activity)
		{
			//empty
		}

		private FormActivity Instance
		{
			get { return (FormActivity) base.Instance; }
		}


		/// <summary>
		/// Performs object instance validation on a specified value.
		/// </summary>
		/// <param name="name">The name of the instance property being validated.</param>
		/// <param name="rules">The collection of validation rules the object instance property must be validated against.</param>
		/// <param name="value">The object instance property value to validate.</param>
		/// <param name="context">The object instance validation context used to validate the specified <see paramref="value"/>.</param>
		protected override void Validate(string name, IEnumerable<IValidationRule> rules, object value, ValidationContext context)
		{
			// A missing form reference or form is an error; an existing form is validated with its
			// own validator in the same context, so its errors join this list.
			if (name == "FormRef")
			{
				FormReference form = value as FormReference;
				if (form == null || form.Form == null)
				{
					var error = new ValidationError(String.Format(CultureInfo.InvariantCulture, Rs.CmValFormDoesNotExistMessage, Instance.Name), ValidationErrorLevel.Error, null, Instance.Name, value);
					context.Errors.Add(error);
				}
				else
				{
					var validator = Validator.GetValidator(form.Form, context.Provider);
					validator.Validate(context); 
				}
			}
			else if (name == "DataSource")
			{
				base.Validate(name, rules, value, context);
				ValidateExternalDataSource(context);
			}
			else
			{
				base.Validate(name, rules, value, context); 
			}

		}

		/// <summary>
		/// External table data sources only add an information entry naming the step; they never
		/// block validation.
		/// </summary>
		private void ValidateExternalDataSource(ValidationContext context)
		{
			if (Instance.DataSource is DbExternalTableDataSourceDefinition)
			{
				var error = new ValidationError(String.Format(CultureInfo.InvariantCulture, Rs.CmValExternalDataSourceFormActivity, Instance.Name), ValidationErrorLevel.Information, null, Instance.Name, Instance.DataSource.Name);
				context.Errors.Add(error);
			}
		}
	}
}
