/*
 * Links a workflow to its localization resources: GetResourceManager returns the resource manager
 * held by a workflow's globalization settings, and GenerateTemplate fills a table from the
 * workflow's elements and hands it to a ResX resource manager to build a resource template. Any
 * instance that is not a Workflow gets null from the first and is skipped by the second.
 */
using System;
using System.Collections;
using System.Resources;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Resources;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents the default <see cref="ILocalizationProvider"/> implementation for <see cref="Workflow"/> type instances.
    /// </summary>
    internal sealed class WorkflowLocalizationProvider : ILocalizationProvider
    {
        /// <summary>
        /// Retrieves the resource manager for the current instance.
        /// </summary>
        public ResourceManager GetResourceManager(Object instance)
        {
            // A null instance or one of any other type gives a null workflow and so a null result.
            Workflow workflow = instance as Workflow;
            if (workflow != null)
            {
                return workflow.Globalization.ResourceManager;
            }
            return null;
        }

        internal static void GenerateTemplate(Object instance, ResXResourceManager resourceManager)
        {
            Guard.ArgumentNotNull("instance", instance);
            Guard.ArgumentNotNull("resourceManager", resourceManager);

            Workflow workflow = instance as Workflow;
            if (workflow != null)
            {
                // Both scopes end in reverse order once the template is written, even if
                // population or generation throws.
                using (SecurityManager.RevertToSelf())
                {
                    using (GlobalizationContext.Create((LocalizationContext)null))
                    {
                        Hashtable table = new Hashtable();
                        WorkflowElementLocalizationMap map = new WorkflowElementLocalizationMap();
                        map.Populate(workflow, table);
                        resourceManager.GenerateTemplate(table);
                    }
                }
            }
        }
    }
}
