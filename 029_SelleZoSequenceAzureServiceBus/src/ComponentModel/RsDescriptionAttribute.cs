/*
 * A description attribute whose constructor argument is a resource key. That key is replaced by
 * the looked-up text the first time Description is read.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.AzureServiceBus.ComponentModel
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class RsDescriptionAttribute : DescriptionAttribute
    {
        private Func<ResourceManager> resourceAccessor;

        /// <summary>
        /// Set before the lookup, so later reads skip the lookup and return the stored text.
        /// </summary>
        private bool replaced;

        public RsDescriptionAttribute(string description) : this(description, () => Rs.ResourceManager)
        {
        }

        public RsDescriptionAttribute(string description, Func<ResourceManager> resourceAccessor) : base(description)
        {
            this.resourceAccessor = resourceAccessor;
        }

        public override string Description
        {
            get
            {
                if (!replaced)
                {
                    replaced = true;

                    ResourceManager manager = resourceAccessor();
                    // ResourceManager.GetString returns null for a missing key, and the
                    // description then becomes null.
                    DescriptionValue = manager.GetString(base.Description);
                }
                return base.Description;
            }
        }

    }
}
