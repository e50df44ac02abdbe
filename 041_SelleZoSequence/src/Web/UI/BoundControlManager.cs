using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// This class cannot be inherited from.
	/// </summary>
	internal sealed class BoundControlManager
	{
		/// <summary>
		/// Maps each control to the adapter registered for it.
		/// </summary>
		private HybridDictionary registeredControls;

		/// <summary>
		/// Initializes a new instance of the <see cref="BoundControlManager"/> class.
		/// </summary>
		internal BoundControlManager()
		{
			this.registeredControls = new HybridDictionary();
		}

		/// <summary>
		/// Registers the specified control.
		/// </summary>
		/// <param name="adapter">The bound control adapter.</param>
		internal static void RegisterControl(BoundControlAdapter adapter)
		{
			Guard.ArgumentNotNull("adapter", adapter);

			BoundControlManager manager = GetBoundControlManager(adapter.ControlInternal);
			if (manager != null)
			{
				// The control is the key, so registering a second adapter for the same control
				// replaces the first rather than adding a duplicate.
				manager.registeredControls[adapter.ControlInternal] = adapter;
			}
		}

		/// <summary>
		/// Unregisters the specified control.
		/// </summary>
		/// <param name="adapter">The bound control adapter.</param>
		internal static void UnregisterControl(BoundControlAdapter adapter)
		{
			Guard.ArgumentNotNull("adapter", adapter);

			BoundControlManager manager = GetBoundControlManager(adapter.ControlInternal);
			if (manager != null)
			{
				manager.registeredControls.Remove(adapter.ControlInternal);
			}
		}

		/// <summary>
		/// Determines whether the specified control is registered.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns>
		///     <c>true</c> if the specified control is registered; otherwise, <c>false</c>.
		/// </returns>
		internal static bool IsControlRegistered(Control control)
		{
			Guard.ArgumentNotNull("control", control);

			BoundControlManager manager = GetBoundControlManager(control);
			return (manager != null) && manager.registeredControls.Contains(control);
		}

		/// <summary>
		/// Gets the bound control adapter.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns></returns>
		internal static BoundControlAdapter GetBoundControlAdapter(Control control)
		{
			Guard.ArgumentNotNull("control", control);

			BoundControlManager manager = GetBoundControlManager(control);
			if (manager == null)
			{
				return null;
			}

			// The walk starts at the control itself and climbs through its parents, so an adapter
			// registered on a container also answers for every control nested inside it.
			Control current = control;
			// The walk stops at the page, so the page itself is never looked up, and a control
			// without a parent ends the search with null.
			while ((current != null) && (current.Page != current))
			{
				BoundControlAdapter result = manager.registeredControls[current] as BoundControlAdapter;
				if (result != null)
				{
					return result;
				}

				current = current.Parent;
			}

			return null;
		}

		/// <summary>
		/// Clears the manager.
		/// </summary>
		internal void Clear()
		{
			this.registeredControls.Clear();
		}

		/// <summary>
		/// Gets the bound control adapters.
		/// </summary>
		/// <returns></returns>
		internal ICollection GetBoundControlAdapters()
		{
			// Values are the adapters keyed by their controls; the collection follows the live
			// dictionary, so enumerating it while registering or unregistering adapters is
			// invalid.
			return this.registeredControls.Values;
		}

		private static BoundControlManager GetBoundControlManager(Control control)
		{
			if (control != null)
			{
				// A data manager on the page owns the registry when present; otherwise a single
				// registry is kept per request in Page.Items under this type as key.
				DataManagerControl dataManagerControl = DataManagerControl.GetCurrent(control);
				if (dataManagerControl != null)
				{
					return dataManagerControl.BoundControls;
				}

				Page page = control.Page;
				if (page != null)
				{
					BoundControlManager manager = page.Items[typeof(BoundControlManager)] as BoundControlManager;
					if (manager == null)
					{
						manager = new BoundControlManager();
						page.Items[typeof(BoundControlManager)] = manager;
					}

					return manager;
				}
			}

			// A null control or a control not yet on a page has no registry, so register and
			// unregister do nothing and lookups report not found.
			return null;
		}
	}
}
