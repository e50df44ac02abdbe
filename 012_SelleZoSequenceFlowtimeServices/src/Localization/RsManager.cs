/*
 * Provides one lazily built ResourceManager for string and object lookups. On load it raises
 * Initializing with the shared rmCache list as sender, so handlers can add their own managers. It
 * then takes the engine's global manager and wraps it once for each cached manager. The result is
 * a chain where the last-added manager is asked first and the global one last. GetString falls
 * back to the key itself when no manager in the chain has the name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Flowtime.Services.Localization
{
    public class RsManager
    {
        /// <summary>
        /// Holds the outermost manager of the chain; it stays null until Current or LoadResources
        /// first builds it.
        /// </summary>
        static ResourceManager resource;
        /// <summary>
        /// Filled by Initializing handlers; the list is passed to them as the event's sender.
        /// </summary>
        static List<ResourceManager> rmCache = new List<ResourceManager>();
        public static event EventHandler Initializing;

        /// <summary>
        /// Layers two managers: resourceManager2 is asked first, and resourceManager1 only when
        /// that gives null. A null resourceManager2 leaves resourceManager1 as the only source.
        /// </summary>
        internal sealed class MixedResXResourceManager : ResourceManager
        {
            private ResourceManager resourceManager1, resourceManager2;

            internal MixedResXResourceManager(ResourceManager resourceManager1,
                                            ResourceManager resourceManager2)
            {
                this.resourceManager1 = resourceManager1;
                this.resourceManager2 = resourceManager2;
            }

            /// <summary>
            /// Naming and set type come only from resourceManager1, the inner manager that the
            /// global one sits at the bottom of.
            /// </summary>
            public override String BaseName
            {
                get { return resourceManager1.BaseName; }
            }

            public override Type ResourceSetType
            {
                get { return resourceManager1.ResourceSetType; }
            }

            public override String GetString(String name)
            {
                String value = null;
                if (resourceManager2 != null)
                {
                    value = resourceManager2.GetString(name);
                }
                if (value == null)
                {
                    value = resourceManager1.GetString(name);
                }
                return value;
            }

            public override String GetString(String name, CultureInfo culture)
            {
                String value = null;
                if (resourceManager2 != null)
                {
                    value = resourceManager2.GetString(name, culture);
                }
                if (value == null)
                {
                    value = resourceManager1.GetString(name, culture);
                }
                return value;
            }

            public override Object GetObject(String name)
            {
                Object value = null;
                if (resourceManager2 != null)
                {
                    value = resourceManager2.GetObject(name);
                }
                if (value == null)
                {
                    value = resourceManager1.GetObject(name);
                }
                return value;
            }

            public override Object GetObject(String name, CultureInfo culture)
            {
                Object value = null;
                if (resourceManager2 != null)
                {
                    value = resourceManager2.GetObject(name, culture);
                }
                if (value == null)
                {
                    value = resourceManager1.GetObject(name, culture);
                }
                return value;
            }

            /// <summary>
            /// Neither manager's resource sets are exposed; only the name-based lookups above are
            /// combined.
            /// </summary>
            public override ResourceSet GetResourceSet(CultureInfo culture,
                                                       Boolean createIfNotExists,
                                                       Boolean tryParents)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Builds the chain on first read; after that the cached chain is returned until
        /// LoadResources is called again.
        /// </summary>
        public static ResourceManager Current
        {
            get
            {
                if (resource == null)
                {
                    LoadResources();
                }
                return resource;
            }
        }

        public static void LoadResources()
        {
            if (Initializing != null)
                Initializing(rmCache, EventArgs.Empty);

            // Restarts the chain from the global manager, so a repeated call rebuilds from scratch
            // instead of wrapping the previous chain.
            resource = WorkflowRuntime.Engine.GetService<IResourceManagerProvider>().GetGlobalResourceManager();

            // With rmCache = [A, B] and global G, the result is Mixed(Mixed(G, A), B), so a lookup
            // tries B, then A, then G.
            foreach (var rm in rmCache)
            {
                resource = new MixedResXResourceManager(resource, rm);
            }
        }

        /// <summary>
        /// A key found in no manager comes back unchanged; for example, a missing "Save" returns
        /// "Save".
        /// </summary>
        public static string GetString(string key)
        {
            return Current.GetString(key) ?? key;
        }
    }
}
