/*
 * Wraps a web control so the binding system can follow its life cycle. Init registers the adapter
 * with BoundControlManager, looks up a DataManagerControl for the control and hooks its
 * DataBinding, PreRender and Unload events. The lazily built BindingManager is reset on each
 * DataBinding and PreRender. When the DataManagerControl reports it cannot update, EnsureReadOnly
 * runs at PreRender, and also after DataBound during a callback aimed at this control. Unload
 * undoes the registration and the subscriptions; subclasses supply the mode, update and read-only
 * behaviour.
 */
namespace SelleZo.Sequence.Web.UI {
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using SelleZo.Sequence.Data.Modeling;
	using SelleZo.Sequence.Utility;

	public abstract class BoundControlAdapter {
		private DataManagerControl dataManagerControl;
		private Control control;
		private BindingManager bindingManager;
		private BoundControl boundControl;

		public abstract string DataSourceId { get; }
		public abstract object DataSource { get; }
		public abstract object DataSourceObject { get; }
		public abstract string[] DataKeyNames { get; }
		protected BoundControlAdapter(Control control) {
			Guard.ArgumentNotNull("control", control);

			this.control = control;
		}

		internal Control ControlInternal {
			get {
				return control;
			}
		}

		/// <summary>
		/// Built on first access with whatever dataManagerControl holds at that moment; Init sets
		/// that field, so reading this before Init caches a manager built with null.
		/// </summary>
		internal BindingManager BindingManager {
			get {
				if (bindingManager == null) {
					bindingManager = new BindingManager(this, dataManagerControl);
				}
				return bindingManager;
			}
		}

		protected BoundControl BoundControl {
			get {
				return boundControl;
			}
		}

		/// <summary>
		/// The DataManagerControl is looked up after registration and before the handlers are
		/// hooked, so every handler can rely on the field being set.
		/// </summary>
		internal void Init(BoundControl boundControl) {
			this.boundControl = boundControl;

			BoundControlManager.RegisterControl(this);

			dataManagerControl = DataManagerControl.GetCurrent(control);

			control.DataBinding += OnTargetControlDataBinding;
			control.PreRender += OnTargetControlPreRender;
			control.Unload += OnTargetControlUnload;

			Page page = control.Page;
			// DataBound is hooked only when this request is a callback whose __CALLBACKID form
			// field equals this control's UniqueID, so the read-only check also runs right after
			// the control rebinds for its own callback.
			if (page != null
				&& page.IsPostBack
				&& page.IsCallback
				&& page.Request.Form["__CALLBACKID"] == control.UniqueID) {
				BaseDataBoundControl dataBoundControl = control as BaseDataBoundControl;
				if (dataBoundControl != null) {
					dataBoundControl.DataBound += OnTargetControlDataBound;
				}
			}
		}

		protected internal virtual void HandleUpdate(bool causesValidation) {
		}

		/// <summary>
		/// By default every control is treated as read-only; adapters that support editing override
		/// this.
		/// </summary>
		protected internal virtual BoundControlMode GetMode(Control control) {
			return BoundControlMode.ReadOnly;
		}

		protected virtual void EnsureReadOnly() {
		}

		private void OnTargetControlDataBinding(object sender, EventArgs e) {
			// Reset only a manager that already exists, so data binding alone never forces one to
			// be created.
			if (bindingManager != null) {
				bindingManager.Reset();
			}
		}

		private void OnTargetControlDataBound(object sender, EventArgs e) {
			EnsureReadOnlyIfNeeded();
		}

		private void OnTargetControlPreRender(object sender, EventArgs e) {
			if (bindingManager != null) {
				bindingManager.Reset();
			}
			EnsureReadOnlyIfNeeded();
		}

		private void OnTargetControlUnload(object sender, EventArgs e) {
			BoundControlManager.UnregisterControl(this);

			// Removing the DataBound handler does nothing when Init never added it.
			BaseDataBoundControl dataBoundControl = control as BaseDataBoundControl;
			if (dataBoundControl != null) {
				dataBoundControl.DataBound -= OnTargetControlDataBound;
			}

			control.Unload -= OnTargetControlUnload;
			control.DataBinding -= OnTargetControlDataBinding;
			control.PreRender -= OnTargetControlPreRender;
			boundControl = null;
		}

		private void EnsureReadOnlyIfNeeded() {
			// With no DataManagerControl, nothing is forced read-only.
			if (dataManagerControl != null && !dataManagerControl.CanUpdate) {
				EnsureReadOnly();
			}
		}
	}

	public abstract class BoundControlAdapter<T> : BoundControlAdapter where T : Control {
		protected BoundControlAdapter(T control) : base(control) {
		}

		protected T Control {
			get {
				// The constructor accepts only a T, so this cast back from the stored control
				// succeeds.
				return (T)ControlInternal;
			}
		}
	}
}
