/*
 * Filters the properties, attributes and events reported for components at design time, going to a
 * parent filter first when one is given. For controls it swaps the ID property for one shown as
 * "(ID)" under "(General)" with an editor that renames through the control designer, then lets the
 * control's adapter filter further; HtmlElement components are filtered by their designer.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Design.Html;

namespace SelleZo.Sequence.Forms.Design.Services
{
	internal sealed class TypeDescriptorFilterService : ITypeDescriptorFilterService
	{
		private ITypeDescriptorFilterService parent;

		internal TypeDescriptorFilterService(ITypeDescriptorFilterService parent)
		{
			this.parent = parent;
		}

		bool ITypeDescriptorFilterService.FilterAttributes(IComponent component, IDictionary attributes)
		{
			// With no parent, true is returned and the dictionary is left as it is.
			return parent == null || parent.FilterAttributes(component, attributes);
		}

		bool ITypeDescriptorFilterService.FilterEvents(IComponent component, IDictionary events)
		{
			return parent == null || parent.FilterEvents(component, events);
		}

		bool ITypeDescriptorFilterService.FilterProperties(IComponent component, IDictionary properties)
		{
			// The result comes from the parent alone; the edits below do not change it.
			var result = true;

			if (parent != null)
			{
				result = parent.FilterProperties(component, properties);
			}

			//
			//	Ugly but effective!
			//	Add support for custom editors for design-time only properties.
			//
			if (component is Control)
			{
				var control = (Control)component;

				var ID = (PropertyDescriptor)properties["ID"];
				if (ID != null)
				{
					// CreateProperty wraps the original descriptor with the added attributes, and
					// the result replaces the entry under the same key.
					properties["ID"] = TypeDescriptor.CreateProperty(control.GetType(), ID,
						new DisplayNameAttribute("(ID)"),
						new CategoryAttribute("(General)"),
						new EditorAttribute(typeof(IDWebUITypeEditor), typeof(IWebUITypeEditor)));
				}

				ControlDesignerAdapter adapt = ControlDesignerAdapter.GetControlDesignerAdapter((Control)component);
				if (adapt != null)
				{
					adapt.FilterPropertiesInternal(properties);
				}
			}
			else if (component is HtmlElement)
			{
				var designer = ((HtmlElement)component).Designer;
				if (designer != null)
				{
					designer.FilterPropertiesInternal(properties);
				}
			}

			return result;
		}

		private class IDWebUITypeEditor : WebUITypeEditor
		{
			public override object CreateValueControl(ITypeDescriptorContext context)
			{
				return new IDPropertyGridItem(context);
			}

			private class IDPropertyGridItem : PropertyGridTextBoxItem
			{
				public IDPropertyGridItem(ITypeDescriptorContext context)
					: base(context)
				{ }

				/// <summary>
				/// Sets the new ID through the control's ControlDesigner between
				/// OnComponentChanging and OnComponentChanged, which receive the old and new ID.
				/// Without a site, designer host or ControlDesigner it falls back to the base text
				/// box behavior; when the edited instance is not a control nothing is set.
				/// </summary>
				protected override void SetValueCore(object value)
				{
					string newValue = value as string;
					var control = Instance as Control;
					if (control != null)
					{
						var site = control.Site;

						if (site != null)
						{
							var designerHost = (IDesignerHost)site.GetService(typeof(IDesignerHost));

							if (designerHost != null)
							{
								System.Web.UI.Design.ControlDesigner designer = designerHost.GetDesigner(control) as System.Web.UI.Design.ControlDesigner;
								if (designer != null)
								{
									var changed = ((IComponentChangeService)designerHost.GetService(typeof(IComponentChangeService)));

									if (changed != null)
									{
										changed.OnComponentChanging(control, PropertyDescriptor);
									}

									var oldValue = control.ID;
									designer.ID = newValue;

									if (changed != null)
									{
										changed.OnComponentChanged(
											control, PropertyDescriptor, oldValue, newValue);
									}

									return;
								}
							}
						}

						base.SetValueCore(value);
					}
				}
			}
		}
	}
}
