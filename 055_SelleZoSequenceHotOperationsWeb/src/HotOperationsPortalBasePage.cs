/*
 * Base for the Hot Operations portal pages. OnPreInit builds a HotOperationSolutionContext tagged
 * with the subclass's RoleName and IncludeRootGroup. OnLoad asks the subclass's ValidateAccess: on
 * success it adds the solution selector to the master page's first section, otherwise it transfers
 * to the error page. ExecuteError hands a resource key to Error.aspx through HttpContext.Items,
 * and the general error path uses it after tracing any exception.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.Runtime.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence;
using System.Resources;
using SelleZo.Sequence.Web;
using System.Transactions;
using System.Threading;
using System.Web;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.HotOperations.Web
{
    // Diagnostics below is the core's (SelleZo.Sequence.Diagnostics), not 010's internal SelleZo.Sequence.HotOperations.Diagnostics.
    using Diagnostics = SelleZo.Sequence.Diagnostics;

    public abstract class HotOperationsPortalBasePage : PortalBasePage
    {
        private HotOperationSolutionContext solutionContext;

        protected internal abstract bool ValidateAccess();

        protected virtual string RoleName { get { return null; } }

        public virtual bool IncludeRootGroup { get { return false; } }
        /// <summary>
        /// Rebuilt when ?solutionId parses to an id other than the current context's, so any read
        /// follows the solution named in the query string.
        /// </summary>
        public HotOperationSolutionContext SolutionContext 
        { 
            get
            {
                Guid solutionId;
                if (ShouldInitSolutionContext(out solutionId))
                {
                    CreateHotOperationSolutionContext(solutionId);
                }
                return solutionContext; 
            }
        }

        private ResourceManager resourceManager;
        protected override ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = Engine.GetService<IHotOperationRuntime>()
                        .ResourceManager;
                }
                return resourceManager;
            }
        }

        private bool ShouldInitSolutionContext(out Guid solutionId)
        {
            solutionId = Guid.Empty;

            // With no parseable ?solutionId the existing context is kept, even when it is null.
            if(!GuidUtil.TryParse(HttpContext.Current.Request.QueryString["solutionId"], out solutionId))
            {
                return false;
            }
            return solutionContext == null || solutionContext.SolutionId != solutionId;
        }

        protected override void OnPreInit(EventArgs e)
        {
            Initialize();
            base.OnPreInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {            
            base.OnLoad(e);
            try
            {
                // ValidateAccess may itself redirect and complete the request, as RoleSelection
                // does; a false result shows "UserIsNotMemberOfSolution".
                if(ValidateAccess())
                {
                    // The master page must hold a FirstSectionPlaceHolder control; if it is
                    // missing, the null reference ends in the general error below.
                    var content = Master.FindControl("FirstSectionPlaceHolder");
                    var userControl = LoadControl("~/HotOperations/UserControls/HotOperationSolutionSelector.ascx");
                    content.Controls.Add(userControl);
                }
                else
                {
                    ExecuteError("UserIsNotMemberOfSolution");
                }
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception ex)
            {
                if (Diagnostics.DiagnosticUtility.Runtime.ShouldTraceError)
                {
                    Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(ex);
                }
                ExecuteError("HotOperationsGeneralError");
            }
        }

        /// <summary>
        /// Reading SolutionContext first may already build a context from the query string, and the
        /// one built next keeps its id. Example: with no ?solutionId the getter returns null and
        /// the context starts with Guid.Empty.
        /// </summary>
        protected virtual void Initialize()
        {
            CreateHotOperationSolutionContext(SolutionContext == null ? Guid.Empty : SolutionContext.SolutionId);
        }

        /// <summary>
        /// Server.Transfer ends the request by throwing ThreadAbortException, which the calling try
        /// blocks catch and ignore.
        /// </summary>
        internal static void ExecuteError( string key)
        {
            HttpContext.Current.Items["__HotOperationsErrorMessageKey"] = key;
            HttpContext.Current.Server.Transfer("~/HotOperations/Error.aspx");
        }

        private void CreateHotOperationSolutionContext(Guid solutionId)
        {
            solutionContext = new HotOperationSolutionContext(Engine, Context, solutionId);
            solutionContext.RoleName = RoleName;            
            solutionContext.IncludeRootGroup = IncludeRootGroup;
        }
    }
}
