/*
 * A designer category attribute whose display text is looked up by key in the Forms.Web.Rs
 * resource manager.
 */
namespace SelleZo.Sequence.ComponentModel
{
    using System.Security.Permissions;
    using System.ComponentModel;

    internal sealed class RsCategoryAttribute : CategoryAttribute
    {
        public RsCategoryAttribute(string category) : base(category) { }
        protected override string GetLocalizedString(string value)
        {
            return Forms.Web.Rs.ResourceManager.GetString(value);
        }
    }
}
