/*
 * Description attribute that swaps its text, on first read, for the resource string looked up with
 * the constructor string as key.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.Forms.Design
{
    [AttributeUsage(AttributeTargets.All)]
    internal class RsDescriptionAttribute : DescriptionAttribute
    {
        private Func<ResourceManager> resourceAccessor;
        /// <summary>
        /// Guards the lookup so it runs once; afterwards DescriptionValue holds the looked-up text.
        /// </summary>
        private bool replaced;

        public RsDescriptionAttribute(string description) : this(description, () => Rs.ResourceManager) { }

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
                    // A missing resource makes GetString return null, so Description then returns
                    // null and no lookup is retried.
                    this.DescriptionValue = resourceAccessor().GetString(base.Description);
                }

                return base.Description;
            }
        }
    }
}
