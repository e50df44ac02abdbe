using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Validates an object: every member is checked against the validation rules (attributes
	/// implementing <see cref="IValidationRule"/>) it carries, and, when the options ask for it,
	/// the validatable values it holds are validated in turn with their own validators.
	/// </summary>
	public class Validator
	{
		private readonly object instance;

		protected internal Validator(object instance)
		{
			this.instance = instance;
		}

		protected object Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Returns the validator for the instance: the one made by the provider named by the
		/// type's <see cref="ValidationProviderAttribute"/>, else a plain rule-checking validator.
		/// </summary>
		public static Validator GetValidator(object instance, IServiceProvider serviceProvider)
		{
			if (instance == null)
				throw new ArgumentNullException("instance");

			var attribute = (ValidationProviderAttribute)TypeDescriptor.GetAttributes(instance)[typeof(ValidationProviderAttribute)];
			if (attribute != null)
			{
				var providerType = Type.GetType(attribute.TypeName, true);
				var provider = (ValidationProvider)Activator.CreateInstance(providerType, true);
				return provider.GetValidator(instance, serviceProvider);
			}

			return new Validator(instance);
		}

		public void Validate(ValidationContext context)
		{
			PreProcessValidation(context);
			try
			{
				ValidateInstance(context);
			}
			finally
			{
				PostProcessValidation(context);
			}
		}

		protected virtual void PreProcessValidation(ValidationContext context)
		{
		}

		protected virtual void PostProcessValidation(ValidationContext context)
		{
		}

		protected virtual void ValidateInstance(ValidationContext context)
		{
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(instance).Cast<PropertyDescriptor>().OrderBy(ValidationOrderAttribute.GetOrder))
			{
				var attributes = property.Attributes.Cast<Attribute>().ToList();
				object value = property.GetValue(instance);

				if (CanValidateMember(property.Name, attributes, value, context))
				{
					Validate(property.Name, attributes.OfType<IValidationRule>(), value, context);
				}
			}
		}

		/// <summary>
		/// Checks a value for the named member against that member's rules (as if it were set),
		/// adding the errors to the context; an unknown member has no rules.
		/// </summary>
		public void ValidateMember(string name, object value, ValidationContext context)
		{
			PropertyDescriptor property = TypeDescriptor.GetProperties(instance)[name];
			if (property == null)
				return;

			var attributes = property.Attributes.Cast<Attribute>().ToList();
			if (CanValidateMember(name, attributes, value, context))
			{
				Validate(name, attributes.OfType<IValidationRule>(), value, context);
			}
		}

		protected virtual bool CanValidateMember(string name, IEnumerable<Attribute> attributes, object value, ValidationContext context)
		{
			// Members marked [IgnoreValidation] are skipped.
			return !attributes.OfType<IgnoreValidationAttribute>().Any();
		}

		protected virtual void Validate(string name, IEnumerable<IValidationRule> rules, object value, ValidationContext context)
		{
			foreach (var rule in rules)
			{
				rule.Validate(instance, name, value, context);
			}

			if (context.Options.IsRecursive)
			{
				ValidateRecursive(value, context);
			}
		}

		/// <summary>
		/// Validates a value whose type names a validation provider, or each such item of a
		/// collection.
		/// </summary>
		protected virtual void ValidateRecursive(object value, ValidationContext context)
		{
			if (value == null || value is string)
				return;

			if (TypeDescriptor.GetAttributes(value)[typeof(ValidationProviderAttribute)] != null)
			{
				GetValidator(value, context.Provider).Validate(context);
			}
			else if (value is IEnumerable)
			{
				foreach (var item in (IEnumerable)value)
				{
					if (item != null && !(item is string) && TypeDescriptor.GetAttributes(item)[typeof(ValidationProviderAttribute)] != null)
					{
						GetValidator(item, context.Provider).Validate(context);
					}
				}
			}
		}
	}
}
