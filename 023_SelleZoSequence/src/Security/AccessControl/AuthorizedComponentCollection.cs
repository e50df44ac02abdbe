using System;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The components of a module by id.
    /// </summary>
    public sealed class AuthorizedComponentCollection : KeyedCollection<Guid, AuthorizedComponent>
    {
        protected override Guid GetKeyForItem(AuthorizedComponent item)
        {
            return item.Id;
        }
    }
}
