/*
 * Base validator for data stream elements that only narrows the inherited Instance to
 * DataStreamElement.
 */
namespace SelleZo.Sequence.DataStreams.ComponentModel
{
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Utility;

    public abstract class DataStreamElementValidator : WorkflowElementValidator
    {
        public DataStreamElementValidator(DataStreamElement instance)
            : base(instance)
        { }

        /// <summary>
        /// The constructor accepts only a DataStreamElement, so this cast holds for the instance
        /// passed there.
        /// </summary>
        public new DataStreamElement Instance { get { return (DataStreamElement) base.Instance; } }
    }
}
