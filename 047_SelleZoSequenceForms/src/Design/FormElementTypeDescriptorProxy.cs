/*
 * Implements ICustomTypeDescriptor by forwarding each query to TypeDescriptor for the wrapped
 * instance, so attributes, events, converter and editors are reported as the instance's own.
 * GetProperties is the one exception: when the instance is a sited component and its site offers
 * an ITypeDescriptorFilterService, the property set is run through that service before it is
 * returned. GetPropertyOwner returns the wrapped instance for any descriptor, so edits made
 * through the proxy land on that object.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

namespace SelleZo.Sequence.Forms.Design {
	internal class FormElementTypeDescriptorProxy : ICustomTypeDescriptor {
		private object instance;

		public FormElementTypeDescriptorProxy(object instance)
		{
			this.instance = instance;
		}

		public AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this.instance);
		}

		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this.instance);
		}

		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this.instance);
		}

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this.instance);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this.instance);
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this.instance);
		}

		public object GetEditor(System.Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this.instance, editorBaseType);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this.instance, attributes);
		}

		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this.instance);
		}

		public PropertyDescriptorCollection GetProperties()
		{
			// Passing null attributes sends the parameterless call through the same filtering path
			// as the attribute overload.
			return GetProperties((Attribute[])null);
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			var propertyDescriptors = TypeDescriptor.GetProperties(this.instance, attributes);

			var component = this.instance as IComponent;
			if ( component != null && component.Site != null ) {
				var typeService = (ITypeDescriptorFilterService)component.Site.GetService(typeof(ITypeDescriptorFilterService));
				if ( typeService != null ) {
					// FilterProperties works on a dictionary, so the descriptors are copied into a
					// Hashtable keyed by property name; a later descriptor with a duplicate name
					// replaces an earlier one.
					var hashtable = new Hashtable(propertyDescriptors.Count);
					foreach ( PropertyDescriptor propertyDescriptor in propertyDescriptors ) {
						hashtable[propertyDescriptor.Name] = propertyDescriptor;
					}
					typeService.FilterProperties(component, hashtable);
					// The rebuilt collection follows the Hashtable's value order, so it does not
					// keep the order TypeDescriptor returned.
					propertyDescriptors = new PropertyDescriptorCollection(
						hashtable.Values
							.OfType<PropertyDescriptor>()
							.ToArray()
						);
				}
			}

			return propertyDescriptors;
		}

		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this.instance;
		}
	}
}
