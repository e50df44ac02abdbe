/*
 * A category attribute whose text is a resource key; GetLocalizedString looks that key up in a
 * resource manager supplied by a delegate.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.AzureServiceBus.ComponentModel
{
    internal sealed class RsCategoryAttribute : CategoryAttribute
    {
        private Func<ResourceManager> resourceAccessor;

        /// <summary>
        /// Defaults to Rs.ResourceManager. The lambda defers fetching the manager until a lookup
        /// actually happens.
        /// </summary>
        public RsCategoryAttribute(string category) : this(category, () => Rs.ResourceManager)
        {
        }

        public RsCategoryAttribute(string category, Func<ResourceManager> resourceAccessor) : base(category)
        {
            this.resourceAccessor = resourceAccessor;
        }

        protected override string GetLocalizedString(string value)
        {
            ResourceManager manager = resourceAccessor();
            return manager.GetString(value);
        }
    }

}
