/*
 * Builds the host's components from the configured component list, where each entry names a type
 * that is either a component factory or a component itself. A factory is created with Activator
 * and handed the entry's parameters; a plain component must have a public parameterless
 * constructor. The base CreateComponent returns a default JobHostComponent and ignores its
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Security;
using SelleZo.Sequence.Jobs.Configuration;
using SelleZo.Sequence.Jobs.Utility;

namespace SelleZo.Sequence.Jobs
{
    //
    // IMPLEMENTATION
    //
    public class JobHostComponentFactory : IJobHostComponentFactory
    {
        //
        // PUBLIC METHODS
        //
        internal static IEnumerable<IJobHostComponent> CreateComponents(JobHostContext context)
        {
            var components = new List<IJobHostComponent>();
            foreach(JobHostComponentConfigurationElement component in JobsConfigurationSection.Current.Components) 
            {
                // Type.GetType resolves a name that is not assembly-qualified only against the
                // calling assembly and mscorlib; an unresolved name throws instead of being
                // skipped.
                Type componentType = Type.GetType(component.Type);
                if (componentType == null)
                {
                    throw ThrowUtil.JobHostComponentFactoryFailedToLoadComponentType(component.Type);
                }
                // The factory check comes first, so a type implementing both interfaces is used as
                // a factory; a type implementing neither is skipped silently.
                if (typeof(IJobHostComponentFactory).IsAssignableFrom(componentType))
                {
                    var factory = (IJobHostComponentFactory)Activator.CreateInstance(componentType);
                    components.Add(factory.CreateComponent(context, component.Parameters));
                }
                else if (typeof(IJobHostComponent).IsAssignableFrom(componentType))
                {
                    // Type.EmptyTypes finds only a public parameterless constructor.
                    ConstructorInfo ci = componentType.GetConstructor(Type.EmptyTypes);
                    if (ci == null)
                    {
                        throw ThrowUtil.JobHostComponentFactoryNoApplicableConstructor(component.Type);
                    }
                    components.Add((IJobHostComponent)ci.Invoke(null));
                }
            }
            return components;
        }

        public virtual IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
        {
            return new JobHostComponent();
        }
    }
}
