namespace SelleZo.Sequence.Forms.Design.Web
{
    /// <summary>
    /// Represents the type of a <see cref="FormDocument" /> notification.
    /// </summary>
    public enum FormDocumentNotificationType
    {
        /// <summary>
        /// Information is zero, so an unset notification type reads as Information.
        /// </summary>
        Information,
        Warning,
        Error
    }
}
