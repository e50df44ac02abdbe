namespace SelleZo.Sequence.HotOperations.ComponentModel
{
    using System;
    using System.ComponentModel;
    using System.Resources;

    /// <summary>
    /// Resolves the category name using the specified resource accessor.
    /// </summary>
    internal sealed class RsCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// The resource accessor.
        /// </summary>
        private Func<ResourceManager> resourceAccessor;

        /// <inheritdoc />
        public RsCategoryAttribute(string category)
            : this(category, () => Rs.ResourceManager)
        {
        }

        /// <inheritdoc />
        public RsCategoryAttribute(string category, Func<ResourceManager> resourceAccessor)
            : base(category)
        {
            // The accessor is stored, not called, so the resource manager is only reached when the
            // category name is first localized.
            this.resourceAccessor = resourceAccessor;
        }

        /// <inheritdoc />
        protected override string GetLocalizedString(string value)
        {
            // The category string is used as a resource key; a missing key gives null from
            // GetString.
            return this.resourceAccessor().GetString(value);
        }
    }
}
