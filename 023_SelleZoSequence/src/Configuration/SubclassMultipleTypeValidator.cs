/*
 * Configuration validator that accepts a `Type` value only if it derives from, or is assignable
 * to, at least one of several base types. A null value passes without checks. On failure it throws
 * with a message listing every base type.
 */
using System;
using System.Configuration;
using System.Text;

namespace SelleZo.Sequence.Configuration
{
	public sealed class SubclassMultipleTypeValidator : ConfigurationValidatorBase
	{
		Type[] baseClasses;

		/// <summary>
		/// Rejects a null or empty array up front, so `Validate` always has at least one base type
		/// to test.
		/// </summary>
		public SubclassMultipleTypeValidator(Type[] baseClasses)
		{
			if (baseClasses == null)
			{
				throw new ArgumentNullException("baseClasses");
			}

			if (baseClasses.Length == 0)
			{
				throw new ArgumentException("baseClass is an empty array.");
			}

			this.baseClasses = baseClasses;
		}

		public override bool CanValidate(Type type)
		{
			return type == typeof(Type);
		}

		public override void Validate(object value)
		{
			// A null value is accepted as valid.
			if (value != null)
			{
				bool valid = false;

				if (!(value is Type))
				{
					HelperParamValidation(value, typeof(Type));
				}

				// Stops at the first base type that is assignable from the value.
				for (int i = 0; i < baseClasses.Length && !valid; i++)
				{
					if (baseClasses[i].IsAssignableFrom((Type)value))
					{
						valid = true;
					}
				}

				if (!valid)
				{
					// For bases A and B and value X, the message reads "The type 'X' must be
					// derived from the type 'A' or from the type 'B'."
					StringBuilder sb = new StringBuilder();

					for (int i = 0; i < baseClasses.Length; i++)
					{
						if (i == 0)
						{
							sb.AppendFormat("from the type '{0}'", baseClasses[i].FullName);
						}
						else
						{
							sb.AppendFormat(" or from the type '{0}'", baseClasses[i].FullName);
						}
					}

					throw new ArgumentException(string.Format("The type '{0}' must be derived {1}.", ((Type)value).FullName, sb.ToString()));
				}
			}
		}

		public static void HelperParamValidation(object value, Type allowedType)
		{
			if ((value != null) && (value.GetType() != allowedType))
			{
				throw new ArgumentException("The supplied value is not of type which the validator can process.", String.Empty);
			}
		}
	}
}
