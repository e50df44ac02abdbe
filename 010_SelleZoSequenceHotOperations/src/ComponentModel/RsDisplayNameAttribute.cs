/*
 * A display name attribute whose text is looked up as a resource key when the attribute is
 * constructed.
 */
namespace SelleZo.Sequence.HotOperations.ComponentModel
{
    using System;
    using System.ComponentModel;
    using System.Resources;

    /// <summary>
    /// Resolves the display value using the specified resource accessor.
    /// </summary>
    internal sealed class RsDisplayNameAttribute : DisplayNameAttribute
    {
        /// <inheritdoc />
        public RsDisplayNameAttribute(string name)
            : this(name, () => Rs.ResourceManager)
        {
            DisplayNameValue = Rs.ResourceManager.GetString(name);
        }

        /// <inheritdoc />
        public RsDisplayNameAttribute(string name, Func<ResourceManager> resourceAccessor)
        {
            // ResourceManager.GetString returns null for a key it does not find, so an unknown key
            // leaves the display name null.
            DisplayNameValue = resourceAccessor().GetString(name);
        }
    }
}
