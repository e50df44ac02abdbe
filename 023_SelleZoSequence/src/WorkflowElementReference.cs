using System;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Standard base class for all references.
    /// </summary>
    /// <remarks>
    /// Any reference must have the ToId property.  This implemenation serves as the base class for the standard set of reference types defined in this reference library (as opposed to reference implementations that support a different way of addressing another element).
    ///     
    /// The ToId property should not be directly visible to the user.
    /// </remarks>
    [Serializable()]
    [DeploymentActions(CanBeSelectedForImport=false)]
    public abstract class WorkflowElementReference
        : WorkflowElement
    {
        /// <summary>
        /// Default component constructor.
        /// </summary>
        public WorkflowElementReference()
            : base()
        {

        }

        /// <summary>
        /// Constructor that allows specifying an ID value (GUID) for a referenced object.
        /// </summary>
        /// <param name="toId">A GUID corresponding to an element that this reference points to.</param>
        public WorkflowElementReference(Guid toId)
            : base()
        {
            // An empty Guid is rejected, so a reference always points at a real identifier. The
            // argument name reported is "value".
            Guard.ArgumentNotEmpty("value", toId);

            this.Set<Guid>(nameof(ToId), toId);
        }


        /// <summary>
        /// Constructor that allows specifying an ID value (String) for a referenced object.
        /// </summary>
        /// <param name="toId">A string corresponding to an element that this reference points to.</param>
        public WorkflowElementReference(string toId)
            : this(new Guid(toId))
        {

        }

        /// <summary>
        /// The reference property that connects this reference to an element in a workflow definition.
        /// </summary>
        /// <value>This value is usually a GUID that references an element in a definition.</value> 
        public Guid ToId
        {
            // Stored through the element's property bag by name, like other element properties,
            // rather than in a field.
            get { return this.Get<Guid>(nameof(ToId)); }
            set
            {
                // The setter applies the same non-empty rule as the constructor, so no reference
                // can be set to an empty Guid.
                Guard.ArgumentNotEmpty(nameof(value), value);
                this.Set<Guid>(nameof(ToId), value);
            }
        }
    }
}
