/*
 * Declares an internal editor for recipient picker definitions. It holds the picker lists and
 * adds, deletes and reorders lists through the IRecipientPickerListGrid they are shown in, then
 * saves them all.
 */
namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    using SelleZo.Sequence.Messaging;
    using System.Collections.Generic;

    internal interface IRecipientPickerDefinitionEditor 
    {
        // Properties
        List<SelleZo.Sequence.Messaging.RecipientPickerList> RecipientPickerLists { get; }

        // Methods
        void AddList(IRecipientPickerListGrid grid, SelleZo.Sequence.Messaging.RecipientPickerList list);
        void DeleteList(IRecipientPickerListGrid grid);
        /// <summary>
        /// The direction is an int chosen by the caller.
        /// </summary>
        void ReorderList(IRecipientPickerListGrid grid, int direction);
        void Save();
    }
}
