using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    /// <summary>
    /// Event data naming which property of the selected object has just changed, as a property
    /// descriptor.
    /// </summary>
    public class PropertyValueChangedEventArgs : EventArgs
    {
        public PropertyValueChangedEventArgs(PropertyDescriptor property)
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
