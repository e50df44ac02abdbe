using System;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Activities.DataModel
{
    public class DataModelActivityDesigner : ActivityDesigner
    {
        /// <summary>
        /// Gets the arguments for commiting changes of entity <see cref="IWebComponentActionDesigner"/>.
        /// </summary>
        /// <param name="options">An <see cref="WorkflowEditContextSubmitOptions"/> object/</param>
        /// <param name="timeout">An <see cref="Int32"/> value representing timeout.</param>
        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            // Saving an activity's data model also submits the objects that depend on it and
            // applies its table changes.
            options = WorkflowEditContextSubmitOptions.DefinitionOnly | WorkflowEditContextSubmitOptions.DataTablesOnly;
            // A timeout of 0 is passed on as given. Its meaning depends on the edit context that
            // consumes it.
            timeout = 0;
        }
    }
}
