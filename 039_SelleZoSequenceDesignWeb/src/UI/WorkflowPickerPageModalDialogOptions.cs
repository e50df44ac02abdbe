/*
 * Dialog options that open WorkflowPickerPage.aspx centered, scrollable, resizable and 600 by 500
 * pixels. The picker control builds these options with an empty query, and the page builds them
 * with its request query. The selectedWorkflow and selectedSpace keys match the parameters that
 * the picker's client URL modifier appends.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI
{
    public class WorkflowPickerPageModalDialogOptions : ShowModalDialogOptions
    {
        // Page properties
        private const string InitialPathKey = "defaultUrl";
        private const string BasePathKey = "baseUrl";

        internal const string SelectedWorkflowKey = "selectedWorkflow";
        internal const string SelectedWorkflowSpaceKey = "selectedSpace";

        public WorkflowPickerPageModalDialogOptions(Control owner)
            : this(owner, string.Empty)
        {
        }

        public WorkflowPickerPageModalDialogOptions(Control owner, string query)
            : base(owner, query)
        {
            Url = "~/Web/UI/WorkflowPickerPage.aspx";
            Center = true;
            Scrollable = true;
            Resizable = true;
            Width = Unit.Pixel(600);
            Height = Unit.Pixel(500);
        }

        public string BasePath
        {
            get { return QueryString[BasePathKey]; }
            set { QueryString[BasePathKey] = value; }
        }

        /// <summary>
        /// Returns Guid.Empty when the key is missing or empty. A value that isn't a guid makes the
        /// Guid constructor throw FormatException; SelectedWorkflowSpace follows the same rules.
        /// </summary>
        public Guid SelectedWorkflow
        {
            get
            {
                var value = QueryString[SelectedWorkflowKey];
                if (!string.IsNullOrEmpty(value))
                {
                    return new Guid(value);
                }

                return Guid.Empty;
            }
        }

        public Guid SelectedWorkflowSpace
        {
            get
            {
                var value = QueryString[SelectedWorkflowSpaceKey];
                if (!string.IsNullOrEmpty(value))
                {
                    return new Guid(value);
                }

                return Guid.Empty;
            }
        }
    }
}
