/*
 * Turns the configured list of component types into live components for JobHost.Start. Each
 * configured type is handled in one of two ways: a factory type is instantiated and asked for one
 * component, and a component type is constructed directly through its public parameterless
 * constructor. Subclasses override CreateComponent; the base version builds a plain
 * JobHostComponent around the context.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.Jobs.Design.Configuration;

namespace SelleZo.Sequence.Jobs.Design
{
    public abstract class JobHostComponentFactory : IJobHostComponentFactory
    {
        internal static IEnumerable<IJobHostComponent> CreateComponents(JobHostContext context)
        {
            var components = new List<IJobHostComponent>();

            foreach (var type in ConfigUtil.GetJobHostComponentsType())
            {
                // The factory check comes first, so a type that implements both interfaces is used
                // as a factory; a type that implements neither is ignored.
                if (typeof(IJobHostComponentFactory).IsAssignableFrom(type))
                {
                    // Activator needs a public parameterless constructor and throws if there is
                    // none; config is always passed as null here.
                    var factory = (IJobHostComponentFactory)Activator.CreateInstance(type);
                    components.Add(factory.CreateComponent(context, null));
                }
                else if (typeof(IJobHostComponent).IsAssignableFrom(type))
                {
                    var ctorInfo = type.GetConstructor(Type.EmptyTypes);
                    // A component type without a public parameterless constructor is skipped
                    // silently and does not stop the load.
                    if (ctorInfo != null)
                    {
                        var component = (IJobHostComponent)ctorInfo.Invoke(null);
                        components.Add(component);
                    }
                }
            }

            return components;
        }

        public virtual IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
        {
            // Ignores config and returns a new JobHostComponent bound to the given context.
            return new JobHostComponent(context);
        }
    }
}
