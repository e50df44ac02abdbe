/*
 * Description attribute that replaces its description text with a resource string, using the
 * constructor's text as the resource key.
 */
namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    using System;
    using System.ComponentModel;
    using System.Resources;

    [AttributeUsage(AttributeTargets.All)]
    internal class RsDescriptionAttribute : DescriptionAttribute
    {
        private Func<ResourceManager> resourceAccessor;
        /// <summary>
        /// Set on the first read of Description so that later reads skip the resource lookup.
        /// </summary>
        private bool replaced;

        public RsDescriptionAttribute(string description)
            : this(description, () => Rs.ResourceManager)
        { }

        public RsDescriptionAttribute(string description, Func<ResourceManager> resourceAccessor)
            : base(description)
        {
            this.resourceAccessor = resourceAccessor;
        }

        public override string Description
        {
            get
            {
                // The lookup is deferred until the first read, so constructing the attribute never
                // touches the resource manager.
                if (!replaced)
                {
                    replaced = true;
                    // This overwrites the stored value, so from the first read on,
                    // base.Description returns the resource text instead of the key.
                    DescriptionValue = resourceAccessor().GetString(base.Description);
                }
                return base.Description;
            }
        }
    }
}
