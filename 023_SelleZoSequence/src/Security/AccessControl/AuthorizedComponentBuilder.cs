/*
 * Builds a component by reflection over the action set type and by running its policy builders
 * into one shared context. Each qualifying static property yields one action, and that property's
 * qualified name value is linked back to the action. When no policy builder adds a policy, a
 * default one is used, so a built component never has an empty policy list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Describes a component: its actions are the static <see cref="AuthorizedActionQualifiedName"/>
    /// properties of <see cref="ActionSetType"/> that carry an <see cref="AuthorizedActionAttribute"/>.
    /// </summary>
    public sealed class AuthorizedComponentBuilder
    {
        private readonly List<IResourceAuthorizationPolicyBuilder> policies = new List<IResourceAuthorizationPolicyBuilder>();

        public Guid ComponentId { get; set; }

        public string ComponentQualifiedName { get; set; }

        public Type ActionSetType { get; set; }

        public IList<IResourceAuthorizationPolicyBuilder> Policies
        {
            get { return policies; }
        }

        internal AuthorizedComponent Build()
        {
            var actions = new List<AuthorizedAction>();
            // ActionSetType must be set before Build; only public static properties are read.
            foreach (PropertyInfo property in ActionSetType.GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = property.GetCustomAttribute<AuthorizedActionAttribute>();
                // Properties without the attribute, or of any other type, are skipped silently
                // rather than reported.
                if (attribute == null || property.PropertyType != typeof(AuthorizedActionQualifiedName))
                    continue;

                // The static getter is called with no instance.
                var name = (AuthorizedActionQualifiedName)property.GetValue(null);
                // The display name falls back to the qualified name's Name; description and
                // category stay null when their attributes are absent.
                var action = new AuthorizedAction(name, attribute.Value,
                    property.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? name.Name,
                    property.GetCustomAttribute<DescriptionAttribute>()?.Description,
                    property.GetCustomAttribute<CategoryAttribute>()?.Category);
                // Writing the action onto the static name object connects that shared instance to
                // the built action.
                name.Action = action;
                actions.Add(action);
            }

            var context = new ResourceAuthorizationPolicyBuilderContext();
            foreach (var policy in policies)
            {
                policy.Build(context);
            }
            // The fallback keeps Policies non-empty, which the authorization manager needs because
            // it reads the first policy.
            if (context.Policies.Count == 0)
            {
                context.Policies.Add(new DefaultResourceAuthorizationPolicy());
            }

            return new AuthorizedComponent(ComponentId, ComponentQualifiedName, actions, context.Policies);
        }
    }
}
