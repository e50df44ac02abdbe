/*
 * Changes how the RFC consumer activity's properties appear in the designer. The provider builds a
 * descriptor from the one registered for ConsumerActivity and wraps it, and the wrapper rewrites
 * the property list: FactoryName and BindingsXml get web UI editors and basic-UI visibility, the
 * two credential properties are removed, and all others pass through in their original order.
 */
using System;
using System.ComponentModel;
using SelleZo.Sequence.SAPConnector.Activities;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.SAPConnector.ComponentModel
{
	internal sealed class InvokeRFCFunctionActivityTypeDescriptionProvider : TypeDescriptionProvider
	{
		public InvokeRFCFunctionActivityTypeDescriptionProvider()
			: base(TypeDescriptor.GetProvider(typeof(RfcConsumerActivity)))
		{
		}

		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			// RfcConsumerActivity's own provider is this class, so asking it here would re-enter
			// this method.
			ICustomTypeDescriptor typeDescriptor = TypeDescriptor.GetProvider(typeof(ConsumerActivity)).GetTypeDescriptor(objectType, instance);
			return new RfcConsumerActivityTypeDescriptor(objectType, typeDescriptor);
		}
	}

	internal class RfcConsumerActivityTypeDescriptor : CustomTypeDescriptor
	{
		public RfcConsumerActivityTypeDescriptor(Type objectType, ICustomTypeDescriptor parent)
			: base(parent)
		{
		}

		public override PropertyDescriptorCollection GetProperties()
		{
			// Null means no attribute filter, so both overloads go through the same rewrite.
			return GetProperties(null);
		}

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			PropertyDescriptorCollection collection = base.GetProperties(attributes);
			System.Collections.Generic.List<PropertyDescriptor> propertyDescriptors = new System.Collections.Generic.List<PropertyDescriptor>();
			for (int i = 0; i < collection.Count; i++)
			{
				PropertyDescriptor propertyDescriptor = collection[i];
				// Names are matched exactly and case-sensitively; the replacement keeps the
				// original's value handling and adds the SAP factory editor, a resource-backed
				// display name and basic-UI visibility.
				if (propertyDescriptor.Name == "FactoryName")
				{
					propertyDescriptor = new DefaultPropertyDescriptor(propertyDescriptor, new EditorAttribute(Cm.SAPConsumerWebUITypeEditor, typeof(IWebUITypeEditor)), new RsDisplayNameAttribute("CmSAPConsumerFactoryNameDisplayName"), BasicUIBrowsableAttribute.Yes);
				}
				else if (propertyDescriptor.Name == "BindingsXml")
				{
					propertyDescriptor = new DefaultPropertyDescriptor(propertyDescriptor, new EditorAttribute(Cm.DynamicMethodActivityBindingsXmlWebUITypeEditor, typeof(IWebUITypeEditor)), BasicUIBrowsableAttribute.Yes);
				}
				else if (propertyDescriptor.Name == "CredentialName" || propertyDescriptor.Name == "CredentialType")
				{
					// Skips the Add below, so these two properties vanish from the collection.
					continue;
				}
				propertyDescriptors.Add(propertyDescriptor);
			}

			return new PropertyDescriptorCollection(propertyDescriptors.ToArray());
		}
	}
}
