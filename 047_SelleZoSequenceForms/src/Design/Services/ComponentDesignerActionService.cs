/*
 * Builds designer action lists for controls that have a ControlDesignerAdapter; other components
 * get none. Outside template mode it adds the base Web Forms actions first, then those of the data
 * control extender and control action services found on the adapter's designer host, skipping any
 * service the host does not supply.
 */
using System;
using System.ComponentModel.Design;
using System.Web.UI;

using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Forms.Design.Services
{
	internal sealed class ComponentDesignerActionService : System.Web.UI.Design.WebFormsDesignerActionService
	{
		internal ComponentDesignerActionService(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{ }

		protected override void GetComponentDesignerActions(System.ComponentModel.IComponent component, DesignerActionListCollection actionLists)
		{
			Control control = component as Control;
			if (control != null)
			{
				var adapt = ControlDesignerAdapter.GetControlDesignerAdapter(control);
				if (adapt != null)
				{
					if (!adapt.InTemplateMode)
					{
						base.GetComponentDesignerActions(component, actionLists);

						var dcs = (IDataControlExtenderService)adapt.DesignerHost.
							GetService(typeof(IDataControlExtenderService));
						if (dcs != null)
						{
							dcs.GetComponentDesignerActions(component, actionLists);
						}

						var cas = (IControlDesignerActionService)adapt.DesignerHost.
							GetService(typeof(IControlDesignerActionService));
						if (cas != null)
						{
							cas.GetComponentDesignerActions(control, actionLists);
						}
					}

					// Checked outside the template-mode test, so the template editing list appears
					// in both modes whenever the adapter has that UI.
					if (adapt.TemplateEditingUI != null)
					{
						actionLists.Add(new TemplateEditingActionList(adapt.TemplateEditingUI));
					}
				}
			}
		}
	}
}
