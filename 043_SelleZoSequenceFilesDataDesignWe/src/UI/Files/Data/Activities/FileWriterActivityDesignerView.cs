namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities
{
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Files.Data.Activities;

    /// <summary>
    /// The state the file writer activity's wizard pages share while the activity is edited: the file
    /// data source (definition and name), the source query text and the query's field assignments.
    /// It starts from the activity being edited.
    /// </summary>
    [Serializable]
    public class FileWriterActivityEditor
    {
        private readonly List<FileFieldAssignment> queryFieldAssignments = new List<FileFieldAssignment>();

        public FileWriterActivityEditor()
        {
            FileDataSourceDefinition = new FileDataSourceDefinition();
        }

        public FileWriterActivityEditor(FileWriterActivity activity)
        {
            FileDataSourceDefinition = new FileDataSourceDefinition
            {
                FileDefinition = activity.FileDataSourceDefinition.FileDefinition,
                FileName = activity.FileDataSourceDefinition.FileName
            };
            SourceQuery = activity.SourceQuery != null ? activity.SourceQuery.ToString() : string.Empty;
            queryFieldAssignments.AddRange(activity.QueryFieldAssignments);
        }

        public FileDataSourceDefinition FileDataSourceDefinition { get; set; }

        public string SourceQuery { get; set; }

        public ICollection<FileFieldAssignment> QueryFieldAssignments
        {
            get { return queryFieldAssignments; }
        }
    }

    /// <summary>
    /// Base of the file writer activity's wizard pages: each page reads and writes the editor state
    /// shared by the pages of the wizard, kept in the session for the activity being edited.
    /// </summary>
    public class FileWriterActivityDesignerView : ActivityDesignerView
    {
        /// <summary>
        /// The activity being edited.
        /// </summary>
        public FileWriterActivity Activity
        {
            get { return Host != null ? Host.WorkflowElement as FileWriterActivity : null; }
        }

        /// <summary>
        /// The wizard the page is shown in.
        /// </summary>
        protected WizardForm WizardForm
        {
            get
            {
                for (var control = Parent; control != null; control = control.Parent)
                {
                    var wizardView = control as ActivityWizardView;
                    if (wizardView != null)
                    {
                        return wizardView.Wizard;
                    }
                    var wizard = control as WizardForm;
                    if (wizard != null)
                    {
                        return wizard;
                    }
                }
                return null;
            }
        }

        public FileWriterActivityEditor FileWriterActivityEditor
        {
            get
            {
                var activity = Host != null ? Host.WorkflowElement as FileWriterActivity : null;
                var key = "FileWriterActivityEditor_" + (activity != null ? activity.Id.ToString() : string.Empty);
                var editor = Session[key] as FileWriterActivityEditor;
                if (editor == null)
                {
                    editor = activity != null ? new FileWriterActivityEditor(activity) : new FileWriterActivityEditor();
                    Session[key] = editor;
                }
                return editor;
            }
        }
    }
}
