/*
 * Supplies recipient picker lists either from a shared default definition or from lists stored on
 * this element, chosen by UseDefault.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SelleZo.Sequence.Messaging
{
	[Serializable]
	public class RecipientPickerDefinition : WorkflowElement
	{
		private static RecipientPickerDefinition defaultRecipientPickerDefinition = InitializeRecipientPickerDefinition();

		private static RecipientPickerDefinition InitializeRecipientPickerDefinition()
		{
			// Read through reflection from a static Instance property of a type in another
			// assembly on first use of this class; if that type cannot be loaded, type
			// initialization fails.
			var def = (RecipientPickerDefinition)Type
				.GetType("SelleZo.Sequence.Messaging.DefaultRecipientPickerDefinition, SelleZo.Sequence.Extensions, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")
				.GetProperty("Instance", BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
				.GetValue(null, null);
			return def;
		}

		public bool UseDefault
		{
			get { return Get<bool>("UseDefault", true); }
			set
			{
				// UseDefault is true when unset; turning it on discards any custom lists, so they
				// do not survive switching back off.
				if (value)
					PropertyBag.Remove("RecipientsLists");
				Set("UseDefault", value);
			}
		}

		public virtual RecipientPickerListCollection RecipientPickerLists
		{
			get
			{
				if (UseDefault)
					return defaultRecipientPickerDefinition.RecipientPickerLists;
				return GetOrCreate<RecipientPickerListCollection>("RecipientsLists");
			}
		}
	}
}
