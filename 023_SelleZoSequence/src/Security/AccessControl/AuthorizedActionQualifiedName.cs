using System;
using System.Collections.Concurrent;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Names an action of an authorized component. One instance exists per name and component, so
    /// names compare by reference.
    /// </summary>
    public sealed class AuthorizedActionQualifiedName
    {
        private static readonly ConcurrentDictionary<Tuple<string, string>, AuthorizedActionQualifiedName> names =
            new ConcurrentDictionary<Tuple<string, string>, AuthorizedActionQualifiedName>();

        private AuthorizedActionQualifiedName(string name, string componentQualifiedName)
        {
            Name = name;
            ComponentQualifiedName = componentQualifiedName;
        }

        public string Name { get; private set; }

        public string ComponentQualifiedName { get; private set; }

        /// <summary>
        /// The action as the component that declares it was built with (set by
        /// <see cref="AuthorizedComponentBuilder"/>).
        /// </summary>
        internal AuthorizedAction Action { get; set; }

        public static AuthorizedActionQualifiedName Get(string name, string componentQualifiedName)
        {
            return names.GetOrAdd(Tuple.Create(name, componentQualifiedName), key => new AuthorizedActionQualifiedName(key.Item1, key.Item2));
        }

        public override string ToString()
        {
            return ComponentQualifiedName + "." + Name;
        }
    }
}
