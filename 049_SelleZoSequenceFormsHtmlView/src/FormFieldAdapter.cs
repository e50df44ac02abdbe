namespace SelleZo.Sequence.Forms.HtmlView
{
    /// <summary>
    /// Represents the FormField adapter to other HtmlView Form Field
    /// </summary>
    public abstract class FormFieldAdapter<T> where T : FormField
    {
        /// <summary>
        /// Stays null until SetOwner is called, so Field returns null before then.
        /// </summary>
        private T field;

        /// <summary>
        /// Gets the form field
        /// </summary>
        protected T Field
        {
            get { return this.field; }
        }

        /// <summary>
        /// setter of field, to allow derivation
        /// </summary>
        internal virtual void SetOwner(T field)
        {
            // Calling again replaces the owner; no null check is made.
            this.field = field;
        }
    }
}
