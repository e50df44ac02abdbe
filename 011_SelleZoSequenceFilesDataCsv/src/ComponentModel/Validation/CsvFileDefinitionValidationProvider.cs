/*
 * Supplies validation for CSV file definitions. The nested validator first runs the inherited
 * file-definition checks, then passes the same context to the definition's own ValidateInstance,
 * so both sets of results collect in one context.
 */
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Files.Data.Activities.ComponentModel.Validation;
using System;

namespace SelleZo.Sequence.Files.Data.Csv.ComponentModel.Validation
{
	internal class CsvFileDefinitionValidationProvider : ValidationProvider
	{
		public override Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			// The as-cast yields null for an instance of another type instead of throwing here.
			return new CsvFileDefinitionValidator(instance as CsvFileDefinition);
		}

		private class CsvFileDefinitionValidator : FileDefinitionValidator
		{
			private readonly CsvFileDefinition fileDefinition;

			protected internal CsvFileDefinitionValidator(CsvFileDefinition instance) : base(instance)
			{
				this.fileDefinition = instance;
			}

			protected override void ValidateInstance(ValidationContext context)
			{
				base.ValidateInstance(context);
				fileDefinition.ValidateInstance(context);
			}
		}
	}
}
