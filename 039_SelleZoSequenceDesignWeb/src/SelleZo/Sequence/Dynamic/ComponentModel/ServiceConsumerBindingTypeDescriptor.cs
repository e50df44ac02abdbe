/*
 * Describes a service consumer proxy binding to the property grid with a single EndPoint property.
 * The property is a string custom member of the proxy binding, shown in the General category and
 * edited with the WCF consumer end point editor.
 */
using SelleZo.Sequence.Design.Web.UI.Editors;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Services.Proxies;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
	public sealed class ServiceConsumerBindingTypeDescriptor : CustomTypeDescriptor
	{
		private TypeTypeBinding proxyBinding;

		public ServiceConsumerBindingTypeDescriptor(TypeTypeBinding proxyBinding)
			: base()
		{
			this.proxyBinding = proxyBinding;
		}

		public override PropertyDescriptorCollection GetProperties()
		{
			return this.GetProperties(null);
		}

		/// <summary>
		/// The attributes filter is not used; the same single property is returned every time.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			var properties = new List<PropertyDescriptor>();

			{
				// The EndPoint member is created on the proxy binding if it does not exist yet, so
				// listing the properties can add it.
				var pd = new MethodBindingEditorExtensionBindingPropertyDescriptor(proxyBinding.GetOrCreateCustomMember("EndPoint", typeof(string)),
					new Attribute[] 
					{
						new DisplayNameAttribute("EndPoint"),
						new CategoryAttribute("General"),
						new EditorAttribute(typeof(WcfConsumerEndPointWebUITypeEditor), typeof(SelleZo.Sequence.ComponentModel.IWebUITypeEditor))
					});
				properties.Add(pd);
			}

			return new PropertyDescriptorCollection(properties.ToArray());
		}
	}
}
