/*
 * Reads the `sequence.engine/forms` section and turns its validation extension entries into form
 * field validation rules for a given field type. The static constructor registers the one
 * `validationExtensionTypes` property. `Properties` hands that collection to the configuration
 * system. `GetFormFieldValidationRules` filters the configured entries through
 * `GetFormFieldValidationExtensions`, then caches one list of factories per field type in
 * `rulesByType`. A shared empty sentinel stands for types with no rules, so those types are also
 * looked up only once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Threading;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Configuration
{
	public sealed class FormsConfigurationSection : ConfigurationSection
	{
		static ConfigurationPropertyCollection properties;
		static readonly ConfigurationProperty propValidationExtensionTypes = new ConfigurationProperty("validationExtensionTypes",
			typeof(FormFieldValidationExtensionConfigurationElementCollection), null, ConfigurationPropertyOptions.None);
		/// <summary>
		/// Shared sentinel stored for field types that match no extension, so a cache hit can tell
		/// "no rules" apart from "not yet looked up".
		/// </summary>
		static List<Func<IFormFieldValidationRule>> nullRule = new List<Func<IFormFieldValidationRule>>();

		/// <summary>
		/// Per-instance cache from field type to rule factories. It is created lazily on the first
		/// lookup.
		/// </summary>
		ConcurrentDictionary<Type, List<Func<IFormFieldValidationRule>>> rulesByType;
		
		static FormsConfigurationSection()
		{
			properties = new ConfigurationPropertyCollection();
			properties.Add(propValidationExtensionTypes);
		}

		public static FormsConfigurationSection Current
		{
			get
			{
				return (FormsConfigurationSection)ConfigurationManager.GetSection("sequence.engine/forms");
			}
		}

		[ConfigurationProperty("validationExtensionTypes")]
		public FormFieldValidationExtensionConfigurationElementCollection ValidationExtensionTypes
		{
			get
			{
				return (FormFieldValidationExtensionConfigurationElementCollection)this[propValidationExtensionTypes];
			}
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get { return properties; }
		}

		internal IEnumerable<IFormFieldValidationRule> GetFormFieldValidationRules(Type formFieldType)
		{
			if (rulesByType == null)
			{
				// CompareExchange installs the dictionary only if it is still null, so concurrent
				// first callers all end up using one instance.
				Interlocked.CompareExchange(ref rulesByType, new ConcurrentDictionary<Type, List<Func<IFormFieldValidationRule>>>(), null);
			}

			List<Func<IFormFieldValidationRule>> rules = null;
			if (!rulesByType.TryGetValue(formFieldType, out rules) &&
				rules == null)
			{
				// An entry matches when its `FormFieldType` is assignable from the requested type.
				// Entries registered for a base class or interface of the field type therefore
				// apply too.
				foreach (var rule in GetFormFieldValidationExtensions(formFieldType))
				{
					if (rules == null)
					{
						rules = new List<Func<IFormFieldValidationRule>>();
					}
					rules.Add(TypeSystem.CreateFactory<IFormFieldValidationRule>(rule.Type));
				}
				if (rules == null)
				{
					rules = nullRule;
				}
				// Two threads missing at once may each build a list; the later write replaces the
				// earlier one with an equivalent list.
				rulesByType[formFieldType] = rules;
			}

			if (object.ReferenceEquals(rules, nullRule))
			{
				return new IFormFieldValidationRule[0];
			}

			// The `Select` is deferred, so each enumeration of the result invokes every cached
			// factory again.
			return rules.Select(r => r.Invoke());
		}

		private IEnumerable<FormFieldValidationExtensionConfigurationElement> GetFormFieldValidationExtensions(Type formFieldType)
		{
			return ValidationExtensionTypes.Cast<FormFieldValidationExtensionConfigurationElement>()
				.Where(e => e.FormFieldType.IsAssignableFrom(formFieldType));
		}
	}
}
