using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Defines a one click action
    /// </summary>
    [Serializable]
    public sealed class OneClickAction
        : WorkflowElement
    {
        private const int DefaultExpiration = 30;
    
        /// <summary>
        /// Gets or sets the expiration of the action.
        /// </summary>
        public int Expiration
        {
            // Falls back to 30 when no expiration has been set.
            get { return Get<int>("Expiration", DefaultExpiration); }
            set { Set("Expiration", value); }
        }

        /// <summary>
        /// Gets the collection of exposed commands.
        /// </summary>
        [Required(Message="At least one command should be defined for the One Click Action.")]
        public OneClickActionCommandCollection Commands
        {
            // Created on first access, so this never returns null; the Required check demands at
            // least one command.
            get { return GetOrCreate<OneClickActionCommandCollection>("Commands"); }
        }
    }
}
