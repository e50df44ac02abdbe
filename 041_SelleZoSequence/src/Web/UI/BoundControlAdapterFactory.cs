/*
 * Picks the adapter class for a control type and exposes that choice through static helpers, which
 * share one instance built in the static constructor. An explicit BoundControlAdapterAttribute
 * wins, looked up first on the control type and then on the type
 * ControlReflection.GetReflectedType returns for it. Otherwise the first matching built-in data
 * control family selects a stock adapter.
 */
namespace SelleZo.Sequence.Web.UI {
	using System;
	using System.Reflection;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SelleZo.Sequence.Utility;
	using UIAdapters = SelleZo.Sequence.Web.UI.Adapters;

	internal sealed class BoundControlAdapterFactory : DataControlAdapterFactory<BoundControlAdapter> {
		private static BoundControlAdapterFactory factoryInstance;

		static BoundControlAdapterFactory() {
			factoryInstance = new BoundControlAdapterFactory();
		}

		internal BoundControlAdapterFactory() {
		}

		internal static bool CanCreateBoundControlAdapter(Type controlType) {
			return factoryInstance.CanCreateInstance(controlType);
		}

		internal static BoundControlAdapter CreateBoundControlAdapter(Control control) {
			return factoryInstance.CreateInstance(control);
		}

		protected override Type GetAdapterType(Type controlType) {
			BoundControlAdapterAttribute adapterAttribute = AttributeUtil.GetAttribute<BoundControlAdapterAttribute>(controlType);
			if (adapterAttribute == null) {
				Type reflectedType = ControlReflection.GetReflectedType(controlType, true);
				if (reflectedType != null) {
					adapterAttribute = AttributeUtil.GetAttribute<BoundControlAdapterAttribute>(reflectedType);
				}
			}
			if (adapterAttribute != null) {
				// Passing true makes Type.GetType throw when the named type cannot be loaded,
				// instead of returning null.
				return Type.GetType(adapterAttribute.TypeName, true);
			}

			// Each check accepts subclasses, so a custom GridView subclass without the attribute
			// still gets GridViewAdapter.
			if (typeof(ListView).IsAssignableFrom(controlType)) {
				return typeof(UIAdapters.ListViewAdapter);
			}
			if (typeof(GridView).IsAssignableFrom(controlType)) {
				return typeof(UIAdapters.GridViewAdapter);
			}
			if (typeof(FormView).IsAssignableFrom(controlType)) {
				return typeof(UIAdapters.FormViewAdapter);
			}
			if (typeof(DetailsView).IsAssignableFrom(controlType)) {
				return typeof(UIAdapters.DetailsViewAdapter);
			}
			if (typeof(Repeater).IsAssignableFrom(controlType)) {
				return typeof(UIAdapters.RepeaterAdapter);
			}

			return null;
		}
	}
}
