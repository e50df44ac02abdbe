using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Arguments of the <see cref="SubWorkflowActivityOutputDataSourceUpdateEventHandler" />.
    /// </summary>
    public sealed class SubWorkflowActivityOutputDataSourceUpdateArguments : FormActivityDataSourceUpdateArguments 
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubWorkflowActivityOutputDataSourceUpdateArguments" /> class.
        /// </summary>
        /// <param name="data">The form instance.</param>
        public SubWorkflowActivityOutputDataSourceUpdateArguments(FormInstance data) : base(data, false)
        {
        }
    }
}
