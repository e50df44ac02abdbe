/*
 * Declares storage of delegations between a user and a replacement user; delegations are written
 * as XML strings and read back as ADO.NET DataSet or DataTable results.
 */
using System;
using System.Data;

using SelleZo.Sequence.Data;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Specialized;

namespace SelleZo.Sequence.Providers
{
    internal interface IDelegationDataProvider : IDataProvider
    {
        void UpdateDelegation(string xmlDelegation);

        void EndDelegation(int id, DateTime completionDate);

        /// <summary>
        /// Returns an int, whereas the XML-only overload returns nothing; the end date is nullable.
        /// </summary>
        int UpdateDelegation(string xmlDelegation, int id, int userId, int replaceUserId, DateTime startDate, DateTime? endDate);

        DataSet SelectItemByDelegationId(int id);

        DataSet GetDelegationItemsByUserId(int id, bool showHistory, DateTime now);

        DataTable GetDelegationById(int id);

        /// <summary>
        /// The current time is passed in, not read from a clock here.
        /// </summary>
        DelegationRights GetDelegationRights(int originalUserId, int currentUserId, Guid workflowSpaceId, DateTime now);
    }
}
