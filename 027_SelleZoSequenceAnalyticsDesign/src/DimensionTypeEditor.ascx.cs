/*
 * Edits a dashboard dimension's caption and kind. The kind combo switches between an explicit
 * dimension and a data source dimension, and each kind is edited by its own source editor in
 * DimensionTypeEditorPanel. One of those editors is visible at a time, and the visible one is
 * treated as holding the current Dimension. Setting Dimension chooses and fills that editor;
 * picking a new kind in the combo builds a fresh dimension of that type, carries over the caption
 * and operator, and raises DimensionTypeChanged. Caption edits reach the dimension only after the
 * page validates.
 */
#region Using Directives

using System;
using System.Web.UI;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using System.Xml.Serialization;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Web;

using SelleZo.Sequence.Analytics;
using System.Text.RegularExpressions;

#endregion

namespace SelleZo.Sequence.Analytics.Design
{
    /// <summary>
    /// Control to change the dimension caption and type
    /// </summary>
    public class DimensionTypeEditor : SequenceUserControl
    {
        public event EventHandler<EventArgs> DimensionTypeChanged;
        /// <summary>
        /// Cache of the visible source editor; it is cleared whenever a different editor may become
        /// active.
        /// </summary>
        DimensionTypeSourceEditor activeEditor;
        IDashboardState dashboardState;
        protected Label DimensionCaptionLabel;
        protected RadTextBox DimensionCaptionRadTextBox;
        protected RequiredFieldValidator CaptionRequiredValidator;
        protected CustomValidator DimensionCaptionRegExValidator;
        protected Label DimensionTypeLabel;
        protected RadComboBox DimensionTypeComboBox;
        protected Panel DimensionTypeEditorPanel;
        protected InputDimensionTypeSourceEditor InputDimensionTypeSourceEditor;
        protected DataSourceDimensionTypeSourceEditor DataSourceDimensionTypeSourceEditor;

        Dashboard Dashboard
        {
            get 
            {
                if (dashboardState == null)
                {
                    dashboardState = GetService<IDashboardState>();
                }
                return dashboardState.Dashboard;
            }
        }

        DimensionTypeSourceEditor ActiveEditor
        {
            get 
            {
                if(activeEditor == null)
                {
                    // The choice is not stored between requests; it is found again from which
                    // editor is visible. SingleOrDefault gives null when all editors are hidden,
                    // as after ResetControls, and throws if more than one is visible, which
                    // SetActiveEditor avoids by hiding the rest.
                    activeEditor = DimensionTypeEditorPanel.Controls.OfType<DimensionTypeSourceEditor>().SingleOrDefault(c => c.Visible);
                }
                return activeEditor;
            }
        }

        /// <summary>
        /// Indicates that the dimension controls are enabled
        /// </summary>
        public bool Enabled
        {
            // Defaults to true when nothing is stored in view state.
            get { return ViewState.Get<bool>("Enabled", true); }
            set 
            {
                // Stored in view state so the value survives postbacks; the setter also switches
                // the caption box, its required validator and the kind combo.
                ViewState.Set<bool>("Enabled", value);
                DimensionCaptionRadTextBox.Enabled = value;
                CaptionRequiredValidator.Enabled = value;
                DimensionTypeComboBox.Enabled = value;
            }
        }

        /// <summary>
        /// The current dimension. Sets the dimension caption and type, and where it comes from
        /// </summary>
        public Dimension Dimension
        {
            get
            {
                // Returns null when no source editor is visible, for example after the controls
                // were reset.
                if (ActiveEditor != null)
                {
                    return ActiveEditor.Dimension;
                }
                return null;
            }
            set
            {
                if (value != null)
                {
                    activeEditor = null;
                    SetActiveEditor(value);
                    // The runtime type name, such as ExplicitDimension, is the combo value, which
                    // matches the cases handled in OnDimensionTypeComboBoxSelectedIndexChanged.
                    DimensionTypeComboBox.SelectedValue = value.GetType().Name;
                    DimensionCaptionRadTextBox.Text = value.Caption;
                }
                else
                {
                    // A null dimension clears and disables the controls and hides every source
                    // editor.
                    ResetControls();
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Child controls are built during load so that the source editors exist before
            // postback event handlers run.
            EnsureChildControls();
        }

        protected void OnDimensionCaptionTextBoxTextChanged(object sender, EventArgs e)
        {
            // Runs every validator on the page, including the caption's required and regex
            // validators; an invalid caption stays in the box and is not copied to the dimension.
            Page.Validate();
            if (Page.IsValid)
            {
                Dimension.Caption = DimensionCaptionRadTextBox.Text;
            }
        }

        protected void OnDimensionTypeComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            Dimension dimension = null;

            switch (DimensionTypeComboBox.SelectedValue)
            {
                case "ExplicitDimension":
                    dimension = new ExplicitDimension();
                    break;
                case "DataSourceDimension":
                    dimension = new DataSourceDimension();
                    break;
            }

            // The new dimension keeps the old one's caption and operator, so switching the kind
            // changes only which source editor handles it.
            ComparisonOperator oldOperator = ActiveEditor.Dimension.Operator;
            string dimCaption = ActiveEditor.Dimension.Caption;
            activeEditor = null;
            
            dimension.Caption = dimCaption;
            dimension.Operator = oldOperator;
            SetActiveEditor(dimension);
            OnDimensionTypeChanged();
        }

        protected void OnDimensionCaptionRegExValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            // A caption must start with one or more letters or underscores and may then hold
            // letters, digits, underscores or whitespace. Example: Region 2 passes, 2nd fails on
            // its first character, and Sales-Total fails on the hyphen.
            Regex rx = new Regex(@"^[^\d\W]+[\w\s]*$");
            args.IsValid = rx.IsMatch(args.Value);
        }

        void OnDimensionTypeChanged()
        {
            if (DimensionTypeChanged != null)
            {
                DimensionTypeChanged(this, EventArgs.Empty);
            }
        }

        void SetActiveEditor(Dimension dimension)
        {
            // The field is cleared first; the local variable with the same name holds the new
            // choice until all editors are hidden.
            this.activeEditor = null;
            DimensionTypeSourceEditor activeEditor = null;
            if (dimension is ExplicitDimension)
            {
                activeEditor = InputDimensionTypeSourceEditor;
            }
            else if (dimension is DataSourceDimension)
            {
                activeEditor = DataSourceDimensionTypeSourceEditor;
            }
            foreach (var editor in DimensionTypeEditorPanel.Controls.OfType<DimensionTypeSourceEditor>())
            {
                // Every editor is hidden before one is shown, so only one stays visible for
                // ActiveEditor to find.
                editor.Visible = false;
            }
            activeEditor.Visible = true;
            // Assigning the dimension makes the editor ensure its child controls exist and
            // initialize them from the dimension.
            activeEditor.Dimension = dimension;
            this.activeEditor = activeEditor;
        }

        void ResetControls()
        {
            // Discards the child controls' view state so that earlier values are not restored into
            // the cleared controls.
            ClearChildViewState();
            Enabled = false;
            DimensionCaptionRadTextBox.Text = String.Empty;
            DimensionTypeComboBox.SelectedIndex = 0;
  
            foreach (var editor in DimensionTypeEditorPanel.Controls.OfType<DimensionTypeSourceEditor>())
            {
                editor.Visible = false;
            }
        }
    }
}
