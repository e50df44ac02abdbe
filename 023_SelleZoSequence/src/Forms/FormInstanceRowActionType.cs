namespace SelleZo.Sequence.Forms
{
    /// <summary>
    /// None comes first so the default value means no action is taken.
    /// </summary>
    public enum FormInstanceRowActionType
    {
        /// <summary>
        /// Do not execute any action
        /// </summary>
        None,

        /// <summary>
        /// Insert a new row.
        /// </summary>
        Insert,

        /// <summary>
        /// Updates an existing row.
        /// </summary>
        Update,

        /// <summary>
        /// Delete an existing row.
        /// </summary>
        Delete
    }
}
