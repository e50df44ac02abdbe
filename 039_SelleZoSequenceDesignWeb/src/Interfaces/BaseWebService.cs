using System;
using System.Web;
using System.Web.Services;
using System.ComponentModel;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.Interfaces
{
    /// <summary>
    /// Base class for all SOA services
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public abstract class BaseWebService : WebService
    {
        private AuthenticatedUser sequenceAuthenticated;

        /// <summary>
        /// Gets the authenticated user.
        /// </summary>
        /// <value>The authenticated user.</value>
        public AuthenticatedUser AuthenticatedUser => sequenceAuthenticated;

        /// <summary>
        /// Initializes the service and checks that the current user is authenticated.
        /// </summary>
        public BaseWebService()
        {
            // Runs in every constructor call, and ASMX creates one instance per request, so each
            // call is checked. The exception stops any web method from running for a user who is
            // not authenticated.
            sequenceAuthenticated = WorkflowEngineHttpModule.Engine.GetCurrentUser();
            if (sequenceAuthenticated == null)
            {
                throw new Exception(DesignRs.ExTheUserIsNotAuthenticated);
            }
        }
    }
}
