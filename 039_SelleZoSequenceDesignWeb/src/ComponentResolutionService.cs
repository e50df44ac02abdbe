/*
 * Resolves the component being edited from a parent object by evaluating an optional property
 * path, and builds the matching query-string fragment.
 */
using System;
using System.Web;

using SelleZo.Sequence.Runtime;
using System.ComponentModel;
using System.Web.UI;

namespace SelleZo.Sequence.Design.Web
{
    public class ComponentResolutionService : IComponentResolutionService
    {
        private readonly string property;

        public ComponentResolutionService(string property)
        {
            this.property = property;
        }

        public virtual object GetComponent(IComponentDesignerHost host, object parent)
        {
            if (parent != null && !String.IsNullOrEmpty(property))
            {
                // DataBinder.Eval accepts dotted and indexed paths and evaluates them against the
                // parent's type descriptor, so properties supplied by custom descriptors are
                // visible. It throws if the path does not resolve.
                return DataBinder.Eval(TypeDescriptor.GetProvider(parent).GetTypeDescriptor(parent), this.property);
            }
            // A null parent or an empty path returns the parent unchanged.
            return parent;
        }

        #region IComponentResolutionService Members
        string IComponentResolutionService.BaseQuery
        {
            get
            {
                if (!String.IsNullOrEmpty(this.property))
                {
                    // The path is URL-encoded. For example, "My Prop" becomes "property=My+Prop",
                    // while "Settings.Title" stays "property=Settings.Title".
                    return "property=" + HttpUtility.UrlEncode(this.property);
                }
                return String.Empty;
            }
        }
        #endregion
    }
}
