/*
 * Describes a web service consumer proxy binding to the property grid with a Timeout property and
 * a Dynamic URL property. Each is backed by a member binding of the proxy that is created on
 * demand. The attributes filter passed to GetProperties is not used.
 */
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Services.Proxies;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence.Dynamic.ComponentModel
{
	public sealed class WebServiceConsumerBindingTypeDescriptor : CustomTypeDescriptor
	{
		private TypeTypeBinding proxyBinding;

		public WebServiceConsumerBindingTypeDescriptor(TypeTypeBinding proxyBinding)
			: base()
		{
			this.proxyBinding = proxyBinding;
		}

		public override PropertyDescriptorCollection GetProperties()
		{
			return this.GetProperties(null);
		}

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			var properties = new List<PropertyDescriptor>();

			{
				// Timeout is shown in seconds and stored in milliseconds through
				// TimeoutPropertyDescriptor, in the General category.
				var pd = new TimeoutPropertyDescriptor(proxyBinding.GetOrCreateMember("Timeout"),
					new Attribute[] { new CategoryAttribute("General") });
				properties.Add(pd);
			}

			{
				// The Url member appears as Dynamic URL and is edited with the type binding
				// expression editor.
				var pd = new MethodBindingEditorBindingPropertyDescriptor(proxyBinding.GetOrCreateMember("Url"),
					new Attribute[] 
					{
						new DisplayNameAttribute("Dynamic URL"),
						new EditorAttribute(typeof(TypeBindingExpressionWebUITypeEditor), typeof(SelleZo.Sequence.ComponentModel.IWebUITypeEditor))
					});
				properties.Add(pd);
			}

			return new PropertyDescriptorCollection(properties.ToArray());
		}
	}
}
