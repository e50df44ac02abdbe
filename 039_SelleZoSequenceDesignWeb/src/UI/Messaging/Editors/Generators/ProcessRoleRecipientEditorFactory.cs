namespace SelleZo.Sequence.Design.Web.UI.Messaging.Editors.Generators
{
    using SelleZo.Sequence.Messaging;

    /// <summary>
    /// A factory class for the editors of <see cref="ProcessRoleRecipient"/> recipients.
    /// </summary>
    public class ProcessRoleRecipientEditorFactory : ObsRecipientEditorFactory
    {
        /// <summary>
		/// Creates the <see cref="RecipientEditor"/> used to edict the <see cref="Recipient"/> of the <see cref="ObsRecipientEditorFactory"/> type.
        /// </summary>
        /// <param name="edit">Indicates whether or not the created <see cref="RecipientEditor"/> should be editable or readonly.</param>
        protected override RecipientEditor CreateRecipientEditor(bool edit)
        {
            // Edit mode gives the activity and process role picker.
            if (edit)
            {
                return new ProcessRoleRecipientEditor();
            }

            return new ReadonlyProcessRoleRecipientEditor();
        }
    }
}
