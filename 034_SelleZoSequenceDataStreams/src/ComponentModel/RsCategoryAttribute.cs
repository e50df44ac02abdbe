/*
 * Category attribute whose text is looked up in a resource manager, Rs.ResourceManager by default,
 * using the category string as the resource key.
 */
namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    using System;
    using System.ComponentModel;
    using System.Resources;

    internal class RsCategoryAttribute : CategoryAttribute
    {
        private Func<ResourceManager> resourceAccessor;

        public RsCategoryAttribute(string category)
            : this(category, () => Rs.ResourceManager)
        { }

        public RsCategoryAttribute(string category, Func<ResourceManager> resourceAccessor)
            : base(category)
        {
            this.resourceAccessor = resourceAccessor;
        }

        /// <summary>
        /// The accessor is called on each lookup rather than stored as a manager. CategoryAttribute
        /// keeps the raw key when this returns null, which ResourceManager.GetString gives for a
        /// missing key.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return resourceAccessor().GetString(value);
        }
    }
}
