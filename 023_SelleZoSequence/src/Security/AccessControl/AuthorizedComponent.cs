/*
 * Holds a built component's id, qualified name, actions and policies. The builder always supplies
 * at least one policy, and the authorization manager relies on that.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// A securable part of a module: its actions and the policies that decide them.
    /// </summary>
    public sealed class AuthorizedComponent
    {
        internal AuthorizedComponent(Guid id, string qualifiedName, IList<AuthorizedAction> actions, IList<DefaultResourceAuthorizationPolicy> policies)
        {
            Id = id;
            QualifiedName = qualifiedName;
            Actions = new AuthorizedActionCollection(actions);
            Policies = policies;
        }

        public Guid Id { get; private set; }

        public string QualifiedName { get; private set; }

        public AuthorizedActionCollection Actions { get; private set; }

        internal IList<DefaultResourceAuthorizationPolicy> Policies { get; private set; }

        /// <summary>
        /// Compares names with string equality, so case matters; returns the first action with that
        /// name, or null when none matches.
        /// </summary>
        internal AuthorizedAction FindAction(string name)
        {
            foreach (var action in Actions)
            {
                if (action.Name == name)
                    return action;
            }
            return null;
        }
    }
}
