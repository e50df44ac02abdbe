namespace SelleZo.Sequence.Forms
{
    /// <summary>
    /// Base class for forms that have no owning workflow. The Workflow property is always null
    /// here, so callers must not assume a form has a parent workflow.
    /// </summary>
    public abstract class StandaloneForm : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StandaloneForm" /> class.
        /// </summary>
        public StandaloneForm()
            : base()
        {
        }

        /// <summary>
        /// Gets the workflow.
        /// </summary>
        /// <value>The workflow.</value>
        /// <remarks>
        /// A standalone form is not part of a workflow.
        /// </remarks>
        public override Workflow Workflow
        {
            get { return null; }
        }
    }
}
