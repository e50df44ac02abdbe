/*
 * Category attribute whose shown text comes from a resource manager, using the category string as
 * the key; Rs.ResourceManager is the default source.
 */
#region Using directives
using System;
using System.ComponentModel;
using System.Resources;
#endregion

namespace SelleZo.Sequence.Forms.Design
{
    internal class RsCategoryAttribute : CategoryAttribute
    {
        private static RsCategoryAttribute general = new RsCategoryAttribute("CmControlGeneralCategory");
        private Func<ResourceManager> resourceAccessor;

        /// <summary>
        /// The lambda defers reaching the resource manager until the category text is localized.
        /// </summary>
        public RsCategoryAttribute(string category) : this(category, () => Rs.ResourceManager) { }

        public RsCategoryAttribute(string category, Func<ResourceManager> resourceAccessor) : base(category) 
        {
            this.resourceAccessor = resourceAccessor;
        }

        internal static RsCategoryAttribute General
        {
            get { return general; }
        }

        protected override string GetLocalizedString(string value)
        {
            // CategoryAttribute falls back to the raw key when this returns null, such as for a
            // missing resource.
            return resourceAccessor().GetString(value);
        }
    }
}
