/*
 * Attribute form of `SubclassMultipleTypeValidator`. It keeps the listed base types and builds a
 * new validator from them each time `ValidatorInstance` is read.
 */
using System;
using System.Configuration;
using System.Drawing.Design;

namespace SelleZo.Sequence.Configuration
{
	[AttributeUsage(AttributeTargets.Property)]
	[CLSCompliant(false)]
	public class SubclassMultipleTypeValidatorAttribute : ConfigurationValidatorAttribute
	{
		Type[] baseClasses;

		public SubclassMultipleTypeValidatorAttribute(params Type[] baseClasses)
		{
			this.baseClasses = baseClasses;
		}

		public Type[] BaseClasses
		{
			get { return this.baseClasses; }
		}

		public override ConfigurationValidatorBase ValidatorInstance
		{
			get
			{
				// An empty or null list surfaces here, since the validator constructor throws for
				// either.
				return new SubclassMultipleTypeValidator(baseClasses);
			}
		}
	}
}
