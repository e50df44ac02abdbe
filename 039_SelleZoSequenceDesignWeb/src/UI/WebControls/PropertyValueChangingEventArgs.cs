using System.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    /// <summary>
    /// Cancelable event data for a property about to change; the one-argument constructor starts
    /// with Cancel false, and a handler sets Cancel to stop the change.
    /// </summary>
    public class PropertyValueChangingEventArgs : CancelEventArgs
    {
        public PropertyValueChangingEventArgs(PropertyDescriptor property)
            : this(property, false)
        {
        }

        public PropertyValueChangingEventArgs(PropertyDescriptor property, bool cancel)
            : base(cancel)
        {
            this.property = property;
        }

        private PropertyDescriptor property;

        public PropertyDescriptor Property
        {
            get
            {
                return property;
            }
        }
    }
}
