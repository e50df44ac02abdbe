/*
 * Declares internal Obs queries about groups, role assignments and group managers. Its CreateUser
 * also takes a dictionary of extended properties.
 */
namespace SelleZo.Sequence.Runtime
{
    using SelleZo.Sequence.Obs;
    using System;
    using System.Collections.Generic;

    internal interface IObsInternalService
    {        
        /// <summary>
        /// Maps string keys to int values.
        /// </summary>
        IDictionary<string, int> GetProductValues();
        
        bool IsExistsUsersWithoutRole(int groupId);

        IEnumerable<RoleAssignment> GetUserRoleAssignmentsForGroup(int groupId, int userId);

        /// <summary>
        /// Manager checks come in two forms: over a group, and over a single user, both within the
        /// Obs hierarchy.
        /// </summary>
        bool IsGroupManagerOfGroupInObsHierarchy(int userId, int groupId);

        bool IsGroupManagerOfUserInObsHierarchy(int managerId, int userId);
        IDictionary<string, object> GetUserExtendedProperties(int userId);

        /// <summary>
        /// Shares the parameters of the timeZoneId overload on IObsService, plus the extended
        /// properties.
        /// </summary>
        User CreateUser(string firstName, string lastName, string useName,
            string email, string domain, string password,
            string language, string timeZoneId, int organizationRoleId,
            bool isGlobalAdmin, bool isDeveloper, bool isActive,
            Guid calendarId, int startPageId,
            IDictionary<string, object> extendedProperties);
    }
}
