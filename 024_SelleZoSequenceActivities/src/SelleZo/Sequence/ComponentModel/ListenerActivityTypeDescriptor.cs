using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.ComponentModel
{
	/// <summary>
	/// Represents type information about the <see cref="SelleZo.Sequence.Activities.ListenerActivity"/> object.
	/// </summary>
	public class ListenerActivityTypeDescriptor : DefaultOperationActivityTypeDescriptor<ListenerActivity>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SelleZo.Sequence.ComponentModel.ListenerActivityTypeDescriptor"/> class.
		/// </summary>
		/// <param name="objectType"></param>
		/// <param name="parent">Parent component's custom type descriptor.</param>
		public ListenerActivityTypeDescriptor(Type objectType, ICustomTypeDescriptor parent)
			: base(objectType, parent)
		{

		}

		
		/// <summary>
		/// Sets up the properties to be returned as a collection of <see cref="SelleZo.Sequence.ComponentModel.BasicPropertyDescriptor"/> objects.
		/// </summary>
		/// <param name="properties">Collection of properties to be cast to <see cref="SelleZo.Sequence.ComponentModel.BasicPropertyDescriptor"/> objects.</param>
		/// <param name="list">Collection of properties to which additional <see cref="System.ComponentModel.PropertyDescriptor"/> objects can be added.</param>
		protected override void SetProperties(PropertyDescriptorCollection properties, List<PropertyDescriptor> list)
		{
			// The base properties are set up first so the synthetic toggle is appended after them.
			base.SetProperties(properties, list);

			//add synthetic property for Message.Enabled that controls visibility of other properties
			var allowMessagePd = new ListenerActivityMessagePropertyDescription("AllowMessage", new Attribute[]
			                              	{
												new RsDisplayNameAttribute("CmListenerActivityAllowMessageDisplayName"),
												new EditorAttribute("SelleZo.Sequence.Design.Web.UI.Editors.ListenerActivityMessageWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor)),
												new DesignOnlyAttribute(true),
			                              		BasicUIBrowsableAttribute.No
			                              	});

			// The toggle is design-only and hidden from the basic UI, and is edited through the
			// named web editor.
			list.Add(allowMessagePd);
		}

		/// <summary>
		/// Reads and writes Message.Enabled directly, so the toggle stores nothing of its own and
		/// is never serialized.
		/// </summary>
		sealed class ListenerActivityMessagePropertyDescription : PropertyDescriptor
		{
			internal ListenerActivityMessagePropertyDescription(string name, Attribute[] attributes): base(name, attributes)
			{ }

			public override bool DesignTimeOnly
			{
				get { return true; }
			}

			#region PropertyDescriptor members
			public override bool IsReadOnly
			{
				get { return false; }
			}

			public override Type ComponentType
			{
				get { return typeof(ListenerActivity); }
			}

			public override Type PropertyType
			{
				get { return typeof(bool); }
			}

			public override object GetValue(object component)
			{
				return ((ListenerActivity)component).Message.Enabled;
			}

			public override bool CanResetValue(object component)
			{
				return false;
			}

			public override void ResetValue(object component)
			{
			}

			/// <summary>
			/// Values that are not booleans are ignored and leave Message.Enabled unchanged.
			/// </summary>
			public override void SetValue(object component, object value)
			{
				if (value is bool)
				{
					((ListenerActivity)component).Message.Enabled = (bool)value;
				}
			}

			/// <summary>
			/// Returning false keeps the synthetic property out of serialization, since its state
			/// already lives in Message.Enabled.
			/// </summary>
			public override bool ShouldSerializeValue(object component)
			{
				return false;
			}
			#endregion //PropertyDescriptor members
		}
	}
}
