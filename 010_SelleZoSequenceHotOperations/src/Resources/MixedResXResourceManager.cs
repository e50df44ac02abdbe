/*
 * Resource manager that layers two others. Every lookup tries the second manager first and falls
 * back to the first when the second is absent or returns null. BaseName and ResourceSetType come
 * only from the first manager, which must therefore be non-null, while the second may be null. All
 * four GetString and GetObject overrides use the same order, with or without an explicit culture.
 * GetResourceSet always throws, so code that asks this manager for resource sets cannot use it.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Text;
using SelleZo.Sequence.HotOperations.Utility;

namespace SelleZo.Sequence.HotOperations.Resources
{
    internal sealed class MixedResXResourceManager : ResourceManager
    {
        private ResourceManager resourceManager1;
        private ResourceManager resourceManager2;

        internal MixedResXResourceManager(ResourceManager resourceManager1, ResourceManager resourceManager2)
        {
            this.resourceManager1 = resourceManager1;
            this.resourceManager2 = resourceManager2;
        }

        public override string BaseName
        {
            get { return resourceManager1.BaseName; }
        }

        public override Type ResourceSetType
        {
            get { return resourceManager1.ResourceSetType; }
        }

        /// <summary>
        /// If the name exists in both managers, the second's value wins. If it exists only in the
        /// first, the second returns null and the first supplies it. If it exists in neither, the
        /// result is what the first returns.
        /// </summary>
        public override string GetString(string name)
        {
            string result = null;
            if (resourceManager2 != null)
            {
                result = resourceManager2.GetString(name);
            }
            if (result == null)
            {
                result = resourceManager1.GetString(name);
            }
            return result;
        }

        /// <summary>
        /// Same order, with the caller's culture passed to both managers.
        /// </summary>
        public override string GetString(string name, CultureInfo culture)
        {
            string result = null;
            if (resourceManager2 != null)
            {
                result = resourceManager2.GetString(name, culture);
            }
            if (result == null)
            {
                result = resourceManager1.GetString(name, culture);
            }
            return result;
        }

        /// <summary>
        /// Same layering for objects: a null from the second manager, not an exception, triggers
        /// the fallback.
        /// </summary>
        public override object GetObject(string name)
        {
            object result = null;
            if (resourceManager2 != null)
            {
                result = resourceManager2.GetObject(name);
            }
            if (result == null)
            {
                result = resourceManager1.GetObject(name);
            }
            return result;
        }

        /// <summary>
        /// Culture-specific object lookup, with the same second-then-first order.
        /// </summary>
        public override object GetObject(string name, CultureInfo culture)
        {
            object result = null;
            if (resourceManager2 != null)
            {
                result = resourceManager2.GetObject(name, culture);
            }
            if (result == null)
            {
                result = resourceManager1.GetObject(name, culture);
            }
            return result;
        }

        /// <summary>
        /// Throws the exception built by ThrowUtil.NotSupportedException instead of merging the two
        /// managers' sets.
        /// </summary>
        public override ResourceSet GetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
        {
            throw ThrowUtil.NotSupportedException();
        }
    }
}
