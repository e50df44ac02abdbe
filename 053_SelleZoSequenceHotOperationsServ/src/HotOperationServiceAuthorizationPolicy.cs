/*
 * Authorizes hot-operation web services for users who hold the operations-manager role on a group.
 * The policy reads SolutionId and GroupId from the request headers or the query string and finds
 * the solution's root resource group. It then asks IObsService3 whether the current user holds the
 * role for that group and root. If so, it adds a system-issued claim naming the service interface
 * it was constructed with. HotOperationServiceAuthorizationManager grants access only when a
 * system-issued claim of that type names an interface that the hosted service type implements;
 * without such a claim the call is refused.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.ServiceModel;
using System.ServiceModel.Web;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations.Services
{
    public sealed class HotOperationOpsManagerRoleAuthorizationPolicy : IAuthorizationPolicy
    {
        /// <summary>
        /// The engine is captured once at construction and used for every evaluation.
        /// </summary>
        private IWorkflowEngine engine;
        private string id;
        private Type serviceInterfaceType;

        public HotOperationOpsManagerRoleAuthorizationPolicy(Type serviceInterfaceType)
        {
            this.engine = WorkflowRuntime.Engine;
            // A new GUID per instance gives each policy a distinct Id.
            this.id = Guid.NewGuid().ToString();
            this.serviceInterfaceType = serviceInterfaceType;
        }

        public string Id
        {
            get { return this.id; }
        }

        public ClaimSet Issuer
        {
            get { return ClaimSet.System; }
        }

        public bool Evaluate(EvaluationContext evaluationContext, ref object state)
        {
            // Evaluate can be called more than once with the same state object. The state records
            // whether the claim was already added, so the claim is never added twice.
            OpsManagerRoleAuthorizationPolicyState policyState = null;
            if (state == null)
            {
                policyState = new OpsManagerRoleAuthorizationPolicyState();
                state = policyState;
            }
            else
            {
                policyState = (OpsManagerRoleAuthorizationPolicyState)state;
            }

            if (!policyState.ClaimAdded)
            {
                // Outside a web operation context no claim is added, and the manager below then
                // refuses access.
                if (WebOperationContext.Current != null)
                {
                    string solutionIdStr = GetIncomingParam("SolutionId");
                    string groupIdStr = GetIncomingParam("GroupId");

                    int groupId;
                    Guid solutionId;
                    // Both values must parse; a missing or malformed SolutionId or GroupId leaves
                    // the caller without the claim.
                    if (int.TryParse(groupIdStr, out groupId) && Utility.GuidUtil.TryParse(solutionIdStr, out solutionId))
                    {
                        int rootGroupId;
                        if (TryGetSolutionRootGroup(solutionId, out rootGroupId))
                        {
                            IObsService3 obsService = this.engine.GetService<IObsService3>();
                            // The role check uses the requested group, the solution's root group
                            // and the engine's current user.
                            if (obsService.IsUserInRoleForSolutionAndGroup(this.engine.GetCurrentUser().UserId, groupId, rootGroupId,
                                "HotOpsOperationManager"))
                            {
                                IList<Claim> claims = new List<Claim>();
                                // The claim's resource is the service interface Type passed to the
                                // constructor, which the manager compares with the hosted service
                                // type.
                                claims.Add(new Claim(HotOperationServiceAuthorizationManager.AllowedServiceClaimType, this.serviceInterfaceType, Rights.PossessProperty));

                                evaluationContext.AddClaimSet(this, new DefaultClaimSet(this.Issuer, claims));
                                policyState.ClaimAdded = true;
                            }
                        }
                    }
                }
            }
            // Always returns true, which tells the framework that this policy needs no further
            // evaluation, whether or not the claim was granted.
            return true;
        }

        private static string GetIncomingParam(string paramName)
        {
            // Headers are checked first. The query string of the matched URI template is only a
            // fallback, and null is returned when neither contains the name.
            string paramValue = WebOperationContext.Current.IncomingRequest.Headers[paramName];
            if (paramValue == null)
            {
                UriTemplateMatch match = WebOperationContext.Current.IncomingRequest.UriTemplateMatch;
                if (match == null)
                {
                    return null;
                }

                paramValue = match.QueryParameters[paramName];
            }
            return paramValue;
        }

        private bool TryGetSolutionRootGroup(Guid solutionId, out int rootGroupId)
        {
            IWorkflowDefinitionService workflowDefinitionService = this.engine.GetService<IWorkflowDefinitionService>();

            // Zero is the out value whenever false is returned.
            rootGroupId = 0;
            Solution solution;
            if (workflowDefinitionService.TryGetSolution(solutionId, out solution))
            {
                // Only hot-operation solutions that have a root resource group qualify; any other
                // solution type fails the lookup.
                if (solution is HotOperationSolution)
                {
                    ResourceGroup rootResourceGroup = ((HotOperationSolution)solution).RootResourceGroup;
                    if (rootResourceGroup != null)
                    {
                        rootGroupId = rootResourceGroup.Id;
                        return true;
                    }
                }
            }
            return false;
        }

        private class OpsManagerRoleAuthorizationPolicyState
        {
            private bool claimAdded;

            public OpsManagerRoleAuthorizationPolicyState()
            {
                this.claimAdded = false;
            }

            public bool ClaimAdded
            {
                get { return this.claimAdded; }
                set { this.claimAdded = value; }
            }
        }
    }

    public class HotOperationServiceAuthorizationManager : ServiceAuthorizationManager
    {
        internal const string AllowedServiceClaimType = "http://sellezo.com/claims/hotoperation/allowedservicetype";

        protected override bool CheckAccessCore(OperationContext operationContext)
        {
            foreach (ClaimSet claimSet in operationContext.ServiceSecurityContext.AuthorizationContext.ClaimSets)
            {
                // Only claim sets issued by ClaimSet.System count, and that is the issuer the
                // policy gives its claim set.
                if (claimSet.Issuer == ClaimSet.System)
                {
                    foreach (Claim claim in claimSet.FindClaims(AllowedServiceClaimType, Rights.PossessProperty))
                    {
                        Type allowedServiceInterface = claim.Resource as Type;
                        // For example, a claim naming IHotCasesService admits a host whose
                        // ServiceType is HotCasesService, because that class implements the
                        // interface.
                        if (allowedServiceInterface != null && allowedServiceInterface.IsAssignableFrom(operationContext.Host.Description.ServiceType))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
