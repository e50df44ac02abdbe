/*
 * Event data wrapping a list of property descriptors; Properties returns the very list passed to
 * the constructor, so a handler that edits it edits the caller's list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public sealed class PropertyGridFilterEventArgs : EventArgs
    {
        IList<PropertyDescriptor> properties;

        public PropertyGridFilterEventArgs(IList<PropertyDescriptor> properties)
        {
            this.properties = properties;
        }

        public IList<PropertyDescriptor> Properties
        {
            get { return properties; }
        }
    }
}
