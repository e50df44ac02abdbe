#region Using

using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Services;
using SelleZo.Sequence.Client.ViewModels;
using SelleZo.Sequence.Client.Views;

#endregion

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    /// <summary>
    ///     View for setting workflow level properties.
    /// </summary>
    public class WorkflowPropertiesView : PropertiesView, IWorkflowPropertiesUIView
    {
        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the WorkflowPropertiesView
        /// </summary>
        public WorkflowPropertiesView()
        {
        }

        #endregion
    }
}
