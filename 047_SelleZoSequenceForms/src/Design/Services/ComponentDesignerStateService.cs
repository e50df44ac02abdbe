/*
 * Stores per-component designer state by key in the DesignerState dictionary of the control's
 * ControlDesignerAdapter. Components that are not controls or have no adapter read null for every
 * key, and writes to them are dropped.
 */
using System.Collections;
using System.ComponentModel.Design;
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Forms.Design.Services
{
	internal sealed class ComponentDesignerStateService : IComponentDesignerStateService
	{
		#region IComponentDesignerStateService Members

		object IComponentDesignerStateService.GetState(System.ComponentModel.IComponent component, string key)
		{
			var state = GetDesignerState(component);

			return state != null ? state[key] : null;
		}

		void IComponentDesignerStateService.SetState(System.ComponentModel.IComponent component, string key, object value)
		{
			var state = GetDesignerState(component);

			if (state != null)
			{
				state[key] = value;
			}
		}

		#endregion

		/// <summary>
		/// Returns the adapter's own dictionary, so SetState writes straight into the adapter's
		/// state.
		/// </summary>
		private IDictionary GetDesignerState(System.ComponentModel.IComponent component)
		{
			var control = component as Control;
			if (control != null)
			{
				var adapter = ControlDesignerAdapter.GetControlDesignerAdapter(control);
				if (adapter != null)
				{
					return adapter.DesignerState;
				}
			}

			return null;
		}
	}
}
