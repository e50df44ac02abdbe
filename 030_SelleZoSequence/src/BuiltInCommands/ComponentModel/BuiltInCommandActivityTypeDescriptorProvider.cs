using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.BuiltInCommands.Activities;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.BuiltInCommands.ComponentModel
{
	/// <summary>
	/// Describes the built-in command activity over the default Activity provider: its own members
	/// and the inherited ones, with the method shown as the chosen command.
	/// </summary>
	internal sealed class BuiltInCommandActivityTypeDescriptorProvider : TypeDescriptionProvider
	{
		public BuiltInCommandActivityTypeDescriptorProvider()
			: base(TypeDescriptor.GetProvider(typeof(Activity)))
		{
		}

		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			return new BuiltInCommandActivityTypeDescriptor(objectType, base.GetTypeDescriptor(objectType, instance));
		}
	}

	internal sealed class BuiltInCommandActivityTypeDescriptor : DefaultOperationActivityTypeDescriptor<BuiltInCommandActivity>
	{
		public BuiltInCommandActivityTypeDescriptor(Type objectType, ICustomTypeDescriptor parent)
			: base(objectType, parent)
		{
		}

		/// <summary>
		/// The method definition, hidden on the consumer activities, is shown as "Command" and
		/// edited in the activity's details window (command page).
		/// </summary>
		protected override void SetProperties(PropertyDescriptorCollection properties, List<PropertyDescriptor> list)
		{
			base.SetProperties(properties, list);

			for (int index = 0; index < list.Count; index++)
			{
				if (list[index].Name == "Method")
				{
					list[index] = new DefaultPropertyDescriptor(list[index],
						new EditorAttribute(Cm.BuiltInCommandActivityCommandWebUITypeEditor, typeof(IWebUITypeEditor)),
						new RsDisplayNameAttribute("CmBuiltInCommandActivityMethodDisplayName"),
						BrowsableAttribute.Yes, BasicUIBrowsableAttribute.Yes);
				}
			}
		}
	}
}
