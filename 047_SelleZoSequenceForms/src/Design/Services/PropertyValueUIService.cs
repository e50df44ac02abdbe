/*
 * All registered handlers are kept in one multicast delegate. A query runs every handler, in the
 * order they were added, on a shared list, and returns the collected items as a typed array. The
 * change event is raised only when NotifyPropertyValueUIItemsChanged is called.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

namespace SelleZo.Sequence.Forms.Design.Services
{
    /// <summary>
    /// Keeps the handlers that add UI items to a property's value (such as data-binding glyphs)
    /// and asks each of them for a property's items.
    /// </summary>
    internal sealed class PropertyValueUIService : IPropertyValueUIService
    {
        /// <summary>
        /// This is null when no handler is registered.
        /// </summary>
        private PropertyValueUIHandler handlers;

        public event EventHandler PropertyUIValueItemsChanged;

        public void AddPropertyValueUIHandler(PropertyValueUIHandler newHandler)
        {
            if (newHandler == null)
            {
                throw new ArgumentNullException("newHandler");
            }
            // Combine with a null target gives just the new handler. Adding the same handler twice
            // makes it run twice.
            handlers = (PropertyValueUIHandler)Delegate.Combine(handlers, newHandler);
        }

        public void RemovePropertyValueUIHandler(PropertyValueUIHandler newHandler)
        {
            if (newHandler == null)
            {
                throw new ArgumentNullException("newHandler");
            }
            // Remove takes out the last occurrence of the handler and leaves null once the last
            // handler is gone; removing a handler that is not registered changes nothing.
            handlers = (PropertyValueUIHandler)Delegate.Remove(handlers, newHandler);
        }

        public PropertyValueUIItem[] GetPropertyUIValueItems(ITypeDescriptorContext context, PropertyDescriptor propDesc)
        {
            if (propDesc == null)
            {
                throw new ArgumentNullException("propDesc");
            }
            // With no handlers, an empty array is returned and context is never used.
            if (handlers == null)
            {
                return new PropertyValueUIItem[0];
            }
            ArrayList items = new ArrayList();
            handlers(context, propDesc, items);
            // ToArray with a typed target throws if a handler added anything that is not a
            // PropertyValueUIItem.
            return (PropertyValueUIItem[])items.ToArray(typeof(PropertyValueUIItem));
        }

        public void NotifyPropertyValueUIItemsChanged()
        {
            if (PropertyUIValueItemsChanged != null)
            {
                PropertyUIValueItemsChanged(this, EventArgs.Empty);
            }
        }
    }
}
