using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The toolbox tab a control is listed under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SelleZoRadToolboxCategoryAttribute : Attribute
    {
        public SelleZoRadToolboxCategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; private set; }
    }
}
