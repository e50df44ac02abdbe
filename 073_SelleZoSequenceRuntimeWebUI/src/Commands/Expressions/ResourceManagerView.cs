/*
 * Gives expressions indexed access to localized strings. The indexer delegates to GetString, which
 * asks the wrapped ResourceManager, or returns the key itself when no manager was supplied.
 */
using System;
using System.Linq.Expressions;
using System.Resources;
using System.Text;
using SelleZo.Sequence.Expressions.Compilation;

namespace SelleZo.Sequence.Runtime.Web.UI.Commands.Expressions
{
    [ResourceManagerViewCustomMemberProviderAttribute]
    public sealed class ResourceManagerView
    {
        private ResourceManager resourceProvider;
        /// <summary>
        /// Leaves resourceProvider null, so every lookup returns its key. The compiler setup uses
        /// this form as its parse-time variable.
        /// </summary>
        public ResourceManagerView()
        {
        }

        public ResourceManagerView( ResourceManager resourceProvider )
        {
            this.resourceProvider = resourceProvider;
        }

        public String this[string name]
        {
            get
            {
                return GetString( name );
            }
        }
        internal string GetString(string name)
        {
            if (resourceProvider != null)
            {
                // A missing key here returns whatever ResourceManager.GetString gives; falling
                // back to name happens only when there is no manager.
                return resourceProvider.GetString(name);
            }

            return name;
        }
    }
}
