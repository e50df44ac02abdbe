namespace SelleZo.Sequence.Web.UI {
    /// <summary>Represents an <see cref="SelleZo.Sequence.Web.UI.BindableControlAdapter"/> object that supports strongly typed objects.</summary>
    /// <typeparam name="T">A <see cref="System.Type"/> that represents the type of the adaptive object.</typeparam>
    ///
    public abstract class BindableControlAdapter<T> : BindableControlAdapter {

        /// <summary>
        /// This keeps the control under its declared type T, alongside the base class copy held as
        /// System.Web.UI.Control.
        /// </summary>
        private T control;

        /// <summary>Initializes a new instance of the <see cref="SelleZo.Sequence.Web.UI.BindableControlAdapter&lt;T&gt;"/> base class.</summary>
        /// <param name="control">The <see cref="System.Web.UI.Control"/> to initialize the new instance with.</param>
        ///
        protected BindableControlAdapter(T control) : base(control as System.Web.UI.Control) {
            // The base constructor has already rejected a null control, so this field holds the
            // same instance typed as T.
            this.control = control;
        }

        /// <summary>Gets the control being adapted.</summary>
        /// <value>The <see cref="System.Web.UI.Control"/> being adapted.</value>
        ///
        protected T Control {
            get {
                return this.control;
            }
        }
    }
}
