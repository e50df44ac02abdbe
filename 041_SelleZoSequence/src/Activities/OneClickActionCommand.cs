using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions;
using System;

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Defines a one click action command.
    /// </summary>
    [Serializable]
    [ValidationProvider(typeof(OneClickActionCommandValidationProvider))]
    public sealed class OneClickActionCommand
        : WorkflowElement
    {
        /// <summary>
        /// Parameterless so the element can be built by serialization and designers.
        /// </summary>
        public OneClickActionCommand()
        {
        }
    
        /// <summary>
        /// Gets or sets the name of the command.
        /// </summary>
        [Required]
        public String Name
        {
            get { return Get<String>("Name"); }
            set { Set<String>("Name", value); }
        }
    
        /// <summary>
        /// Gets or sets the alias of the command.
        /// </summary>
        [Required]
        public String Alias
        {
            get { return Get<String>("Alias"); }
            set { Set<String>("Alias", value); }
        }
    
        /// <summary>
        /// Gets or sets the description of the command.
        /// </summary>
        public String Description
        {
            get { return Get<String>("Description"); }
            set { Set<String>("Description", value); }
        }

        /// <summary>
        /// Gets the collection of OneClickActionCommand assignments.
        /// </summary>
        public AssignExpressionCollection Assignments
        {
            // Created on first access, so callers can add assignments without a null check.
            get { return GetOrCreate<AssignExpressionCollection>("Assignments"); }
        }
    }
}
