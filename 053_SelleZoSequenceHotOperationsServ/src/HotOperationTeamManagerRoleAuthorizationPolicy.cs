/*
 * Adds an authorization claim only for callers who hold the HotOpsGroupManager role in the group
 * named by the request. On its first pass, Evaluate reads GroupId from the request header, or from
 * the query string when the header is absent. It then asks the engine's IObsService3 whether the
 * current user has that role in the group. If so, it adds a claim whose resource is the service
 * interface type given to the constructor. The ref state object records when the claim set has
 * been added.
 */
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.ServiceModel.Web;

namespace SelleZo.Sequence.HotOperations.Services
{
    public sealed class HotOperationTeamManagerRoleAuthorizationPolicy : IAuthorizationPolicy
    {
        /// <summary>
        /// Evaluate keeps this object in its ref state argument and uses it to remember whether
        /// this policy has already added its claim set.
        /// </summary>
        class TeamManagerRoleAuthorizationPolicyState
        {
            private bool claimAdded;

            public TeamManagerRoleAuthorizationPolicyState()
            {
                claimAdded = false;
            }

            public bool ClaimAdded
            {
                get { return claimAdded; }
                set { claimAdded = value; }
            }
        }

        IWorkflowEngine engine;

        String id;
        public string Id
        {
            get { return id; }
        }

        public ClaimSet Issuer
        {
            get { return ClaimSet.System; }
        }

        private Type serviceInterfaceType;

        public HotOperationTeamManagerRoleAuthorizationPolicy(Type serviceInterfaceType)
        {
            this.engine = WorkflowRuntime.Engine;
            id = Guid.NewGuid().ToString();
            this.serviceInterfaceType = serviceInterfaceType;
        }

        public bool Evaluate(EvaluationContext evaluationContext, ref object state)
        {
            TeamManagerRoleAuthorizationPolicyState policyState = null;

            bool result = false;
            if (state == null)
            {
                policyState = new TeamManagerRoleAuthorizationPolicyState();
                state = policyState;
            }
            else
            {
                policyState = (TeamManagerRoleAuthorizationPolicyState)state;
            }

            // We add an authorization claim only on the first call and avoid adding a new claim every time the authorization manager goes through the pipeline
            if (!policyState.ClaimAdded)
            {
                IList<Claim> claims = new List<Claim>();

                if (WebOperationContext.Current != null)
                {
                    int groupId;
                    // The header wins over the query string. If GroupId is missing or not numeric,
                    // no claim set is added and ClaimAdded stays false, so a later call tries
                    // again.
                    if (int.TryParse(WebOperationContext.Current.IncomingRequest.Headers["GroupId"] ?? WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters["GroupId"], out groupId))
                    {
                        if (engine.GetService<IObsService3>().IsUserInRoleInGroup(groupId, engine.GetCurrentUser().UserId, "HotOpsGroupManager"))
                        {
                            claims.Add(new Claim("http://sellezo.com/claims/hotoperation/allowedservicetype", serviceInterfaceType, Rights.PossessProperty));
                        }

                        // The claim set is added even when the role check failed and the list is
                        // empty, and it is still marked as added.
                        evaluationContext.AddClaimSet(this, new DefaultClaimSet(Issuer, claims));
                        policyState.ClaimAdded = true;
                    }
                }

                // The method returns true only on a call that began with no claim set added; later
                // calls add nothing and return false.
                result = true;
            }

            return result;
        }
    }
}
