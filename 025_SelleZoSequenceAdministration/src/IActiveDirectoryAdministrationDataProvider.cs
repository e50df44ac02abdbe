/*
 * Declares the data-access contract for directory property administration, on top of the members
 * of IDataProvider. It covers reading and replacing the property list for one PropertyType per
 * call, and reading the sync status.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Administration.ActiveDirectory;

namespace SelleZo.Sequence.Administration
{
    interface IActiveDirectoryAdministrationDataProvider : IDataProvider
    {
        IList<ActiveDirectoryPropertyInfo> GetCurrentActiveDirectoryProperties(PropertyType propertyType);

        IList<ActiveDirectoryPropertyInfo> UpdateActiveDirectoryProperties(PropertyType propertyType, IList<ActiveDirectoryPropertyInfo> activeDirectoryProperties);

        ActiveDirectoryServiceStatus GetState();
    }
}
