/*
 * Picks the adapter type that binds a given web control, using one shared factory built by the
 * static constructor. CreateBindableControlAdapter hands the control to the inherited
 * CreateInstance, and GetAdapterType maps a control type to an adapter type. An attribute on the
 * control type, or on its reflected type, takes precedence; otherwise fixed type checks decide,
 * and null means no adapter.
 */
namespace SelleZo.Sequence.Web.UI {
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Web.UI.Adapters;

    /// <summary>Represents a factory of <see cref="SelleZo.Sequence.Web.UI.BindableControlAdapter"/> instances.</summary>
    ///
    internal sealed class BindableControlAdapterFactory : DataControlAdapterFactory<BindableControlAdapter>{
        private static BindableControlAdapterFactory factoryInstance;

        static BindableControlAdapterFactory() {
            factoryInstance = new BindableControlAdapterFactory();
        }

        internal BindableControlAdapterFactory() {
        }

        internal static BindableControlAdapter CreateBindableControlAdapter(System.Web.UI.Control control) {
            return factoryInstance.CreateInstance(control);
        }

        protected override Type GetAdapterType(Type controlType) {
            BindableControlAdapterAttribute attribute = AttributeUtil.GetAttribute<BindableControlAdapterAttribute>(controlType);
            if (attribute == null) {
                // Only when the control type carries no attribute is its reflected type looked up
                // and checked for one.
                Type reflectedType = ControlReflection.GetReflectedType(controlType, true);
                if (reflectedType != null) {
                    attribute = AttributeUtil.GetAttribute<BindableControlAdapterAttribute>(reflectedType);
                }    
            }
            if (attribute != null) {
                // Passing true makes GetType throw when the named type cannot be loaded, instead
                // of returning null.
                return Type.GetType(attribute.TypeName, true);
            }

            // These checks run in order, so a type matching more than one gets the first adapter
            // listed.
            if (typeof(System.Web.UI.ICheckBoxControl).IsAssignableFrom(controlType)) {
                return typeof(CheckBoxControlAdapter);
            }
            if (typeof(System.Web.UI.WebControls.ListControl).IsAssignableFrom(controlType)) {
                return typeof(ListControlAdapter);
            }
            if (typeof(System.Web.UI.ITextControl).IsAssignableFrom(controlType)) {
                return typeof(TextControlAdapter);
            }
            if (typeof(System.Web.UI.WebControls.IButtonControl).IsAssignableFrom(controlType)) {
                return typeof(ButtonControlAdapter);
            }

            // Keep FileUpload handler in
            // SelleZo.Sequence.Web.UI.Adapters.FileUploadAdapter before
            // ReflectedControlAdapter for throughput sake
            if (typeof(System.Web.UI.WebControls.FileUpload).IsAssignableFrom(controlType)) {
                return typeof(FileUploadAdapter);
            }
            PropertyDescriptor defaultProperty = TypeDescriptor.GetDefaultProperty(controlType);
            // A default property named ID does not qualify, so such a control falls through to
            // null.
            if ((defaultProperty != null) && (defaultProperty.Name != "ID")) {
                return typeof(ReflectedControlAdapter);
            }
            return null;
        }


    }
}
