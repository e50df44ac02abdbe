/*
 * Declares delegation operations: updating from an XML string, ending a delegation, reading
 * delegation rows as ADO.NET DataSet or DataTable, computing rights in a workflow space, and
 * setting or resetting a delegate.
 */
namespace SelleZo.Sequence.Runtime
{
    using SelleZo.Sequence.Security;
    using System;
    using System.Data;

    public interface IDelegationService
    {
        void UpdateDelegation(String xmlDelegation);        
        void EndDelegation(Int32 id);
        /// <summary>
        /// Returns an Int32 and takes a nullable end date, so a delegation can be stored with no
        /// end.
        /// </summary>
        Int32 UpdateDelegation(String xmlDelegation, Int32 id, Int32 userId, Int32 replaceUserId, DateTime startDate, DateTime? endDate);        
        DataSet SelectItemByDelegationId(Int32 id);
        DataSet GetDelegationItemsByUserId(Int32 id, Boolean showHistory);
        DataTable GetDelegationById(Int32 id);

        DelegationRights GetDelegationRights(AuthenticatedUser user, Guid workflowSpaceId);
        void SetDelegate(IUserInfo userInfo);
        void ResetDelegate();
    }

    /// <summary>
    /// Computes rights from an original user id and a current user id, instead of from an
    /// AuthenticatedUser.
    /// </summary>
    public interface IDelegationService2
    {
        DelegationRights GetDelegationRights(int originalUserId, int currentUserId, Guid workflowSpaceId);
    }
}
