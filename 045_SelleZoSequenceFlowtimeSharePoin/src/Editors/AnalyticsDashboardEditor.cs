/*
 * An editor part for the AnalyticsDashboard web part that holds three text boxes: data stream URL,
 * data stream name and view. SyncChanges copies the web part's values into the boxes. ApplyChanges
 * writes the boxes back to the web part. Both do nothing unless the edited part is an
 * AnalyticsDashboard.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Flowtime.SharePoint.Resources;

namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    public class AnalyticsDashboardEditor : Editor
    {
        private TextBox dataStreamNameTextBox;
        private TextBox dataStreamUrlTextBox;
        private TextBox dataStreamViewTextBox;

        /// <summary>
        /// Each wrapper property calls EnsureChildControls first, so the text box is created before
        /// it is read or written. Without that call, a SyncChanges that runs before
        /// CreateChildControls would dereference a null field.
        /// </summary>
        private string DataStreamName
        {
            get {
                EnsureChildControls();
                return dataStreamNameTextBox.Text; 
            }
            set {
                EnsureChildControls();
                dataStreamNameTextBox.Text = value; 
            }
        }

        private string DataStreamUrl
        {
            get {
                EnsureChildControls();
                return dataStreamUrlTextBox.Text; 
            }
            set {
                EnsureChildControls();
                dataStreamUrlTextBox.Text = value; 
            }
        }

        private string DataStreamView
        {
            get {
                EnsureChildControls();
                return dataStreamViewTextBox.Text; 
            }
            set {
                EnsureChildControls();
                dataStreamViewTextBox.Text = value; 
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // This validator goes only to the name box, so the name is the one field that must be
            // filled. The URL and view boxes use the overload without a validator.
            RequiredFieldValidator validator = new RequiredFieldValidator();
            validator.ErrorMessage = "We need the Data Stream Name. Please provide it.";
                        
            // The creation order decides the display order: URL, then name, then view.
            CreateTextEditorPart("dataStreamUrlTextBox", RsManager.GetString("DataStreamUrl"), out dataStreamUrlTextBox);
            CreateTextEditorPart("dataStreamNameTextBox", RsManager.GetString("DataStreamName"), true, validator, out dataStreamNameTextBox);
            CreateTextEditorPart("dataStreamViewTextBox", RsManager.GetString("DataStreamView"), out dataStreamViewTextBox);
        }

        public override bool ApplyChanges()
        {
            AnalyticsDashboard webpart = WebPartToEdit as AnalyticsDashboard;
            if (webpart != null)
            {
                webpart.DataStreamName = DataStreamName;
                webpart.DataStreamUrl = DataStreamUrl;
                // The view box is stored in the web part's Layout property, not in a property
                // named after the view.
                webpart.Layout = DataStreamView;
                return true;
            }

            // Returning false tells the editor framework that nothing was applied, because the
            // edited part is not an AnalyticsDashboard.
            return false;
        }

        public override void SyncChanges()
        {
            AnalyticsDashboard webpart = WebPartToEdit as AnalyticsDashboard;
            if (webpart != null)
            {
                DataStreamUrl = webpart.DataStreamUrl;
                DataStreamName = webpart.DataStreamName;
                DataStreamView = webpart.Layout;
            }
        }
    }
}
