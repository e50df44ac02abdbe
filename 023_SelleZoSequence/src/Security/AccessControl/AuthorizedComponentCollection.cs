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

        /// <summary>The component of the given qualified name (the designer's role pages name it so).</summary>
        public AuthorizedComponent this[string qualifiedName]
        {
            get
            {
                foreach (var component in this)
                {
                    if (component.QualifiedName == qualifiedName)
                        return component;
                }
                throw new System.Collections.Generic.KeyNotFoundException(string.Format("There is no component '{0}'.", qualifiedName));
            }
        }
    }
}
