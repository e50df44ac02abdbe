namespace SelleZo.Sequence.HotOperations.ComponentModel
{
    using System;
    using System.ComponentModel;
    using System.Resources;

    /// <summary>
    /// Resolves the description value using the specified resource accessor.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class RsDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// The resource accessor.
        /// </summary>
        private Func<ResourceManager> resourceAccessor;

        /// <summary>
        /// A value indicating whether the description value has been retrieved from the resource accessor.
        /// </summary>
        private bool replaced;

        /// <inheritdoc />
        public RsDescriptionAttribute(string description)
            : this(description, () => Rs.ResourceManager)
        {
        }

        /// <inheritdoc />
        public RsDescriptionAttribute(string description, Func<ResourceManager> resourceAccessor)
            : base(description)
        {
            // Kept as a delegate so resource lookup waits until the description is first read
            // rather than attribute construction.
            this.resourceAccessor = resourceAccessor;
        }

        /// <inheritdoc />
        public override string Description
        {
            get
            {
                // Resolves only once: afterwards DescriptionValue holds the resolved text, and
                // looking it up again would use that text as a key.
                if (!this.replaced)
                {
                    // The flag is set before the lookup, so if the lookup throws the key is not
                    // retried and the unresolved key stays as the description.
                    this.replaced = true;
                    // A key missing from the resources gives null, which then replaces the key as
                    // the description.
                    this.DescriptionValue = this.resourceAccessor().GetString(base.Description);
                }

                return base.Description;
            }
        }
    }
}
