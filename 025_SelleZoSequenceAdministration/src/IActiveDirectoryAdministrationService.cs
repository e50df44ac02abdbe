/*
 * Declares the public contract for directory property administration. Unlike the data provider, an
 * update takes the user and organization property lists together in one call and returns nothing.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Administration.ActiveDirectory;

namespace SelleZo.Sequence.Administration
{
    public interface IActiveDirectoryAdministrationService
    {
        IList<ActiveDirectoryPropertyInfo> GetCurrentActiveDirectoryProperties(PropertyType propertyType);

        void UpdateActiveDirectoryProperties(IList<ActiveDirectoryPropertyInfo> activeDirectoryUserProperties, IList<ActiveDirectoryPropertyInfo> activeDirectoryOrganizationProperties);

        ActiveDirectoryServiceStatus GetState();
    }
}
