/*
 * Reads the design-time job host section from the application configuration and resolves each
 * listed component's type name into a runtime Type.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace SelleZo.Sequence.Jobs.Design.Configuration
{
    internal static class ConfigUtil
    {
        internal static IEnumerable<Type> GetJobHostComponentsType()
        {
            List<Type> types = new List<Type>();
            var jobHostComponentsConfigArr = ((DesigntimeJobHostConfigurationSection)System.Configuration.ConfigurationManager.GetSection("sequence.engine/jobs.designtime")).Components;
            foreach (DesigntimeJobHostComponentConfigurationElement item in jobHostComponentsConfigArr)
            {
                // Type.GetType with only a name returns null when the type cannot be found, so
                // entries that do not resolve are dropped instead of failing the whole list.
                Type componentType = Type.GetType(item.Type);
                if (componentType != null)
                {
                    types.Add(componentType);
                }
            }

            return types;
        }
    }
}
