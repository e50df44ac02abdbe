/*
 * Holds the roles and role assignments that apply to one workflow instance. For each assignment
 * that belongs to the current user, it ORs that role's allow and deny bits for the current
 * component into the policy's masks.
 */
namespace SelleZo.Sequence.Security.AccessControl
{
    using System.Collections.Generic;

    internal sealed class WorkflowInstanceAuthorizationState
    {
        private readonly RoleCollection roles;
        /// <summary>
        /// Read again on every call; it is not copied into a list here.
        /// </summary>
        private readonly IEnumerable<RoleAssignmentEntry> roleAssignments;

        internal WorkflowInstanceAuthorizationState(
            RoleCollection roles,
            IEnumerable<RoleAssignmentEntry> roleAssignments)
        {
            this.roles = roles;
            this.roleAssignments = roleAssignments;
        }

        internal void GetEffectiveAccessRights(ResourceAuthorizationPolicyContext context, ref int allowMask, ref int denyMask)
        {
            var componentId = context.Component.Id;
            var userId = context.User.UserId;

            foreach (var roleAssignment in this.roleAssignments)
            {
                // An assignment with no user id is compared as the default value of its type.
                if (roleAssignment.UserId.GetValueOrDefault() == userId)
                {
                    // Bits from several roles add up: if one role allows 0x40 and another allows
                    // 0x80, allowMask gains 0xC0. Deny bits gather in the same way, independent of
                    // the allow bits.
                    var ruleEntry = this.roles[roleAssignment.RoleInternalId].RuleSet[componentId].Entry;
                    allowMask |= ruleEntry.AllowMask;
                    denyMask |= ruleEntry.DenyMask;
                }
            }
        }
    }
}
