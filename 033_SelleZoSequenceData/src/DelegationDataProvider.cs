using System;
using System.Collections.Specialized;
using System.IO;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Class DelegationDataProvider is the abstract base class that represents the data access methods for delegations.
    /// Implements the <see cref="SelleZo.Sequence.Providers.IDelegationDataProvider" />
    /// </summary>
    /// <seealso cref="SelleZo.Sequence.Providers.IDelegationDataProvider" />
    internal abstract class DelegationDataProvider : IDataProvider, IDelegationDataProvider
    {
        /// <summary>
        /// Stays null until Initialize runs, so derived classes must not touch Provider before
        /// initialization.
        /// </summary>
        private DataProvider provider;
        /// <summary>
        /// Gets the <see cref="DataProvider" /> associated with this instance.
        /// </summary>
        /// <value>The <see cref="DataProvider" /> associated with this instance.</value>
        protected DataProvider Provider
        {
            get { return provider; }
        }

        /// <summary>
        /// Initialize the DataProvider.
        /// </summary>
        /// <param name="config">Configuration parameters.</param>
        public void Initialize(NameValueCollection config)
        {
            // Each call builds a new provider from configuration and replaces any earlier one;
            // nothing is shared between provider instances.
            provider = DataProviderFactory.Create(config);
        }

        /// <summary>
        /// Updates the delegation.
        /// It works with a string input which contaisn an XML, so that we allow batch delegation creation.
        /// Sample XmlDelegation:
        /// <DelegationsToUpdate>
        ///     <Delegation> -- this one will replace any already existing delegation in the db.
        ///         <Id>the_id_which_determines_update_instead_of_insert</Id>
        ///         <UserId>user_id</UserId>
        ///         <ReplaceUserId>replace_user_id</ReplaceUserId>
        ///         <IsActive>1</IsActive>
        ///         <StartDate>x</StartDate>
        ///         <EndDate>y</EndDate>
        ///     </Delegation>
        ///     <Delegation>
        ///         <UserId></UserId>
        ///         <ReplaceUserId>replace_user_id</ReplaceUserId>
        ///         <IsActive>1</IsActive>
        ///         <StartDate>x</StartDate>
        ///         <EndDate>y</EndDate>
        ///     </Delegation>
        /// </DelegationsToUpdate>
        /// </summary>
        /// <param name="xmlDelegation">An XML string containing the list of delegations we need to update, or insert.</param>
        internal abstract void UpdateDelegation(string xmlDelegation);

        /// <summary>
        /// Ends the delegation by specifying the Completion date as a parameter.
        /// </summary>
        /// <param name="id">The id of the delegation.</param>
        /// <param name="completionDate">The date the person returned from delegation or we want to stop delegation.</param>
        internal abstract void EndDelegation(int id, DateTime completionDate);

        /// <summary>
        /// Gets the delegation by id.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        internal abstract System.Data.DataTable GetDelegationById(int id);

        /// <summary>
        /// Updates the delegation.
        /// </summary>
        /// <param name="xmlDelegation">The XML delegation.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="replaceUserId">The replace user identifier.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns>Returns the created Delegation entity ID.</returns>
        public abstract int UpdateDelegation(string xmlDelegation, int id, int userId, int replaceUserId, DateTime startDate, DateTime? endDate);

        /// <summary>
        /// Gets the delegations (with their items) by delegation id.
        /// </summary>
        /// <param name="id">The id of delegation.</param>
        /// <returns>A <see cref="System.Data.DataSet"/> containing an <see cref="System.Data.DataTable">Delegation</see> and an <see cref="System.Data.DataTable">Item</see>.</returns>
        public abstract System.Data.DataSet SelectItemByDelegationId(int id);

        /// <summary>
        /// Gets the delegations (with their items) by the user's id.
        /// Showhistory determines whether we will get back history info,
        /// or only the entities that are related to the present moment.
        /// </summary>
        /// <param name="id">The user id.</param>
        /// <param name="showHistory">A switch which must be used in order to get back historical delegation items.</param>
        /// <param name="now">The DataTime of the current day used for determining which delegations are from history.</param>
        /// <returns>A <see cref="System.Data.DataSet"/> containing an <see cref="System.Data.DataTable">Delegation</see> and an <see cref="System.Data.DataTable">Item</see>.</returns>
        public abstract System.Data.DataSet GetDelegationItemsByUserId(int id, bool showHistory, DateTime now); 

        /// <summary>
        ///     Gets the delegation rights of the current user on behalf of the specified original user.
        /// </summary>
        /// <param name="originalUserId">The original user id.</param>
        /// <param name="currentUserId">The current user id.</param>
        /// <param name="workflowSpaceId">The workflow space id.</param>
        /// <param name="now">The current time.</param>
        /// <returns>
        /// 	The <see cref="DelegationRights"/> of the current user.
        /// </returns>
        internal abstract DelegationRights GetDelegationRights(int originalUserId, int currentUserId, Guid workflowSpaceId, DateTime now);
        #region IDelegationDataProvider Members

        /// <summary>
        /// The interface members are implemented explicitly and forward to internal abstract
        /// members, so callers outside the assembly reach them only through the interface.
        /// </summary>
        void IDelegationDataProvider.UpdateDelegation(string xmlDelegation)
        {
            // Derived classes implement the internal abstract overload; this wrapper only adapts
            // it to the interface.
            this.UpdateDelegation(xmlDelegation);
        }

        void IDelegationDataProvider.EndDelegation(int id, DateTime completionDate)
        {
            this.EndDelegation(id, completionDate);
        }

        System.Data.DataTable IDelegationDataProvider.GetDelegationById(int id)
        {
            return this.GetDelegationById(id);
        }

        /// <summary>
        /// The current time is passed in rather than read here, so the rules for active delegations
        /// depend on the caller's clock.
        /// </summary>
        DelegationRights IDelegationDataProvider.GetDelegationRights(int originalUserId, int currentUserId, Guid workflowSpaceId, DateTime now)
        {
            return this.GetDelegationRights(originalUserId, currentUserId, workflowSpaceId, now);
        }

        #endregion
    }
}
