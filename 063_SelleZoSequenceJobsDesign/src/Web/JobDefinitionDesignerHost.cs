/*
 * Defines an internal designer host type for job definitions that adds no behaviour of its own
 * beyond what the base host provides.
 */
using System.Web;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Jobs.Design.Web
{
    #region Imports

    #endregion

    #region JobDefinitionDesignerHost
    internal class JobDefinitionDesignerHost : ComponentDesignerHost
    {
        #region Constructors

        /// <summary>
        /// Passes the HTTP context and service container unchanged to the base host's constructor
        /// and does no other work.
        /// </summary>
        internal JobDefinitionDesignerHost(HttpContext context, System.ComponentModel.Design.IServiceContainer serviceContainer)
            : base(context, serviceContainer)
        {
        }

        #endregion 
    }
    #endregion
}
