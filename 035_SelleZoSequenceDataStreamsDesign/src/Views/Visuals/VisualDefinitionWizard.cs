using System;
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    /// <summary>
    /// The visual definition wizard page (its markup is not in the repository): the editor that the visual's
    /// designer views (filters, translator, format, KPI) reach through their page as <see cref="IVisualDefinitionEditor"/>
    /// and whose host gives them the <see cref="IVisualDefinitionWizardService"/> over the visual being edited.
    /// The selected query, the filter rows and the shared state are kept in view state across postbacks.
    /// </summary>
    public class VisualDefinitionWizard : ComponentWizard<Visual>, IVisualDefinitionEditor
    {
        private IVisualFormatterEditor visualFormatterEditor;
        private IVisualKpiEditor visualKpiEditor;

        public event EventHandler QueryChanged;

        public event EventHandler PropertyChanged;

        public override void OnHostCreated()
        {
            base.OnHostCreated();
            this.Host.AddService(typeof(IVisualDefinitionWizardService), new VisualDefinitionWizardService(this));
        }

        /// <summary>
        /// Setting another query raises <see cref="QueryChanged"/>.
        /// </summary>
        public string SelectedQueryName
        {
            get { return (string)ViewState["SelectedQueryName"]; }
            set
            {
                string current = (string)ViewState["SelectedQueryName"];
                ViewState["SelectedQueryName"] = value;
                if (current != null && !string.Equals(current, value, StringComparison.Ordinal))
                {
                    QueryChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        IVisualFormatterEditor IVisualDefinitionEditor.VisualFormatterEditor
        {
            get { return visualFormatterEditor; }
        }

        IVisualKpiEditor IVisualDefinitionEditor.VisualKpiEditor
        {
            get { return visualKpiEditor; }
        }

        List<ParameterFilterAssignment> IVisualDefinitionEditor.Assignments
        {
            get { return (List<ParameterFilterAssignment>)ViewState["Assignments"]; }
            set { ViewState["Assignments"] = value; }
        }

        IDictionary IVisualDefinitionEditor.State
        {
            get
            {
                var state = (Hashtable)ViewState["EditorState"];
                if (state == null)
                {
                    state = new Hashtable();
                    ViewState["EditorState"] = state;
                }
                return state;
            }
        }

        void IVisualDefinitionEditor.SetVisualFormatterEditor(IVisualFormatterEditor editor)
        {
            visualFormatterEditor = editor;
        }

        void IVisualDefinitionEditor.SetVisualKpiEditor(IVisualKpiEditor editor)
        {
            visualKpiEditor = editor;
        }

        void IVisualDefinitionEditor.NotifyVisualPropertyChanged()
        {
            PropertyChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
