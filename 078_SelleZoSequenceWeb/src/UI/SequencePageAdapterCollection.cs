/*
 * Builds, for one page, the ordered list of adapters named in the PageAdapters configuration
 * section and wraps it in a collection that SequencePageAdapterManager.Create consumes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Web.Configuration;

namespace SelleZo.Sequence.Web.UI
{
    public sealed class SequencePageAdapterCollection : Collection<SequencePageAdapter>
    {
        internal SequencePageAdapterCollection()
            : base()
        { 
        }

        private SequencePageAdapterCollection(IList<SequencePageAdapter> adapters)
            : base(adapters)
        { 
        }

        internal static SequencePageAdapterCollection GetPageDefault(SequencePageBase page)
        {
            IList<SequencePageAdapter> adapters = new List<SequencePageAdapter>();

            if (WebConfigurationSection.Current != null)
            {
                // Entries are processed in configuration order, which fixes adapter order and
                // therefore the layout of their saved view state.
                foreach (SequencePageAdapterConfigurationElement adapter in WebConfigurationSection.Current.PageAdapters)
                {
                    // With throwOnError false, an unresolvable type name yields null here instead
                    // of throwing.
                    Type adapterType = Type.GetType(adapter.Type, false);

                    if (typeof(ISequencePageAdapterFactory).IsAssignableFrom(adapterType))
                    {
                        // Factory types are created per page through their parameterless
                        // constructor, and a null result is dropped. For example, with the
                        // clickjacking factory and a disabled XSRF factory configured, the list
                        // holds one adapter.
                        SequencePageAdapter pageAdapter = ((ISequencePageAdapterFactory)Activator.CreateInstance(adapterType)).CreateAdapter(page);

                        if (pageAdapter != null)
                        {
                            adapters.Add(pageAdapter);
                        }
                    }
                    else
                    {
                        adapters.Add((SequencePageAdapter)Activator.CreateInstance(adapterType));
                    }
                }
            }

            return new SequencePageAdapterCollection(adapters);
        }
    }
}
