using System;
using SelleZo.Sequence.Runtime;
using DiagManager = SelleZo.Sequence.Diagnostics.Manager<SelleZo.Sequence.Diagnostics.Componentmodel.CommonConstants>;

namespace SelleZo.Sequence.ComponentModel
{
    /// <summary>
    /// Determines deployment for the given member. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class DeploymentActionsAttribute : Attribute 
    {
        /// <summary>
        /// Determines deployment for the given member. 
        /// </summary>
        public DeploymentActionsAttribute()
        {

        }

        /// <summary>
        /// Dependency import flag for dependency property. If the flag is set the dependency if set as deployable member otherwise it is treated as non deployable member.
        /// </summary>
        public bool CanBeSelectedForImport { get; set; }

        /// <summary>
        /// Used for marking a specific database object or collection.
        /// </summary>
        public String DatabaseObjectField { get; set; }

        /// <summary>
        /// Name under which is member registered. 
        /// </summary>
        public String DeploymentName { get; set; }
    }
}
