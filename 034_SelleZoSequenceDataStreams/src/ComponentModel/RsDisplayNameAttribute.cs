/*
 * Display name attribute that resolves its text from resources while it is being constructed,
 * using the given name as the resource key.
 */
namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    using System;
    using System.ComponentModel;
    using System.Resources;

    internal class RsDisplayNameAttribute : DisplayNameAttribute
    {
        public RsDisplayNameAttribute(string name)
            : this(name, () => Rs.ResourceManager)
        {
            this.DisplayNameValue = Rs.ResourceManager.GetString(name);
        }

        /// <summary>
        /// The base parameterless constructor runs first. The accessor is then called once,
        /// immediately, unlike RsDescriptionAttribute, which waits for the first read.
        /// </summary>
        public RsDisplayNameAttribute(string name, Func<ResourceManager> resourceAccessor)
        {
            this.DisplayNameValue = resourceAccessor().GetString(name);
        }
    }
}
