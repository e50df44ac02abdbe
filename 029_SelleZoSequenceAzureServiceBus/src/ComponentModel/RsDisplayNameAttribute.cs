/*
 * A display-name attribute that resolves its key through a resource manager in the constructor, so
 * the translated name is fixed when the attribute is created. The one-argument form uses
 * Rs.ResourceManager.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace SelleZo.Sequence.AzureServiceBus.ComponentModel
{
    internal sealed class RsDisplayNameAttribute : DisplayNameAttribute
    {
        public RsDisplayNameAttribute(string name)
            : this(name, () => Rs.ResourceManager)
        {
            DisplayNameValue = Rs.ResourceManager.GetString(name);
        }

        public RsDisplayNameAttribute(string name, Func<ResourceManager> resourceAccessor)
        {
            ResourceManager manager = resourceAccessor();
            DisplayNameValue = manager.GetString(name);
        }
    }
}
