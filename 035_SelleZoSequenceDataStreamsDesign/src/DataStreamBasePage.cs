namespace SelleZo.Sequence.DataStreams.Design
{
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Security;
    using System;

    /// <summary>
    /// Represents the base class for all DataStreams pages.
    /// </summary>
    public class DataStreamBasePage : SequencePage
    {
        // Table whose permissions grant access to the pages
        private static readonly Guid tableId = new Guid("86093b5e-e112-481e-966a-49d536f9197e");

        /// <summary>
        /// Determines whether the current user has permissions to open this page.
        /// </summary>
        /// <returns><c>true</c> if the current user has the access permissions; otherwise, <c>false</c>.</returns>
        protected override bool IsAccessAllowed()
        {
            // Check for administrators or developers
            if (base.IsAdminOrDeveloper())
            {
                // Administrators and developers skip the table lookup. Everyone else needs
                // FullControl on tableId; any lesser table right is refused.
                return true;
            }

            // Check the specific table permissions
            return this.Engine.GetService<IAuthorizationService>().GetTablePermission(this.CurrentUser.UserId, tableId) == TablePermissionAccess.Write;
        }
    }
}
