/*
 * Display name attribute whose value is resolved from resources immediately at construction, with
 * the given name used as the key.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.Forms.Design
{
    internal class RsDisplayNameAttribute : DisplayNameAttribute
    {
        public RsDisplayNameAttribute(String name) : this(name, () => Rs.ResourceManager) 
        {
            this.DisplayNameValue = Rs.ResourceManager.GetString(name);
        }

        public RsDisplayNameAttribute(String name, Func<ResourceManager> resourceAccessor)
        {
            this.DisplayNameValue = resourceAccessor().GetString(name);
        }
    }
}
