/*
 * Declares an internal grid that exposes its selected index, lets callers set it and raises an
 * event when it changes.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    using System;

    internal interface IRecipientPickerListGrid 
    {
        // Events
        event EventHandler<EventArgs> SelectedIndexChanged;

        // Properties
        int SelectedIndex { get; }

        // Methods
        void SetSelectedIndex(int index);
    }
}
