/*
 * Lets a user manage the columns of a dashboard's data view in a grid. Choosing a field in the
 * expression tree adds a column. Grid commands delete a column, rename it, change its caption or
 * toggle its visibility. Every change goes through the DataColumnsEditor built in the constructor,
 * and the grid rebinds from this.Dashboard.DataView.Columns. Inline edits use the two nested
 * editor classes, which add text boxes with validators, and updates and visibility changes are
 * applied only after page validation passes. SaveTo then replaces the target dashboard's columns
 * with the edited set.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Analytics.Design.Editors;
using SelleZo.Sequence.Analytics.Extensions.Design.Dashboards.Properties.Dashboard;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Console;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;
using SelleZo.Workflow.Services;

namespace SelleZo.Sequence.Analytics.Design
{
    public class DataColumnsEditorForm : DashboardFeatureEditorFormBase
    {
        /// <summary>
        /// Created once per form instance with the form itself; every add, update, delete and
        /// visibility change is routed through it rather than touching the columns directly.
        /// </summary>
        private DataColumnsEditor editor;
      
        protected SelleZo.Sequence.Analytics.Design.Editors.DataColumnsExpressionTree DataViewExpressionTree;
        protected System.Web.UI.UpdatePanel DataViewUpdatePanel;
        protected SelleZo.Rad.Web.UI.RadGrid DataColumnsGrid;

        /// <summary>
        /// Raised only after the editor accepts a new column and the grid has been rebound.
        /// </summary>
        public event EventHandler DataColumnAdded;

        public DataColumnsEditorForm()
        {
            this.editor = new DataColumnsEditor(this);
        }
        
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Subscribed during OnInit so a field selection posted back to the tree reaches this
            // form on the same request.
            DataViewExpressionTree.FieldSelected += OnDataViewExpressionTreeFieldSelected;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Registered against the grid with the ScriptManager on each render, passing the
            // grid's client id prefixed with '#' as an id selector for AdjustToBodyHeight.
            ScriptManager.RegisterStartupScript(this.DataColumnsGrid, this.DataColumnsGrid.GetType(), "adjustDataColumnView", string.Format("AdjustToBodyHeight('#{0}');", this.DataColumnsGrid.ClientID), true);
        }


        public override void SaveTo(Dashboard component)
        {
            // Clears before copying, so the target ends with exactly the columns held by this
            // form's dashboard, and columns deleted here do not survive.
            component.DataView.Columns.Clear();
            foreach(DataColumn dataColumn in this.Dashboard.DataView.Columns)
            {
                component.DataView.Columns.Add(dataColumn);
            }
        }

        protected void OnDataColumnsGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // Sorted by Name, so rows appear alphabetically whatever order columns were added in;
            // the query is deferred and runs when the grid binds.
            DataColumnsGrid.DataSource = this.Dashboard.DataView.Columns.OrderBy(c => c.Name);
        }

        protected void OnDataColumnsGridDeleteCommand(object sender, GridCommandEventArgs e)
        {
            var gridItem = e.Item as GridDataItem;

            if (gridItem != null)
            {
                // The row's "Id" data key identifies the column; the unboxing cast throws if the
                // key is absent or not a Guid.
                Guid columnId = (Guid)gridItem.GetDataKeyValue("Id");
                this.editor.DeleteDataColumn(columnId);
            }
        }

        protected void OnDataColumnsGridUpdateCommand(object sender, GridCommandEventArgs e)
        {
            var gridItem = e.Item as GridEditableItem;
           
            if (gridItem != null)
            {
                Guid columnId = (Guid)gridItem.GetDataKeyValue("Id");

                Hashtable values = new Hashtable();
                // ExtractValues fills the table keyed by data field, so Name and Caption come from
                // the two custom editors; a missing key casts to null.
                gridItem.ExtractValues(values);
                var newName = (string)values["Name"];
                var newCaption = (string)values["Caption"];
                // The grid raises Update without validating, so the editors' validators run here.
                Page.Validate(string.Empty);
                if (!Page.IsValid)
                {
                    // Cancelling keeps the row's edit unapplied, so invalid input never reaches
                    // the editor.
                    e.Canceled = true;
                    return;
                }
                this.editor.UpdateDataColumn(columnId, newName, newCaption);
            }
        }

        protected void OnDataColumnsGridEditCommand(object sender, GridCommandEventArgs e)
        {
            var gridItem = e.Item as GridEditableItem;

            if (gridItem != null)
            {
                Guid columnId = (Guid)gridItem.GetDataKeyValue("Id");
            }
        }

        protected void OnVisibleCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // The checkbox sits in a template cell, so its naming container is the grid row it
            // belongs to.
            GridItem gridItem = (sender as Control).NamingContainer as GridItem;
            if (gridItem != null)
            {
                var checkBox = (CheckBox)sender;
                // Validates only this row's group ("VisibleVal" plus the item index, set in
                // OnDataColumnsGridItemDataBound), so the in-use validators of other rows do not
                // run.
                Page.Validate(checkBox.ValidationGroup);
                if (Page.IsValid)
                {
                    // Re-enters the grid as an ItemCommand named "Visible" carrying the new
                    // checked state, which OnDataColumnsGridItemCommand applies.
                    gridItem.FireCommandEvent("Visible", (sender as CheckBox).Checked);
                }
                else
                    checkBox.Checked = !checkBox.Checked;
            }
        }

        protected void OnDataColumnsGridItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "Visible":
                    var isVisible = (bool)e.CommandArgument;
                    var gridItem = e.Item as GridEditableItem;
                    // Rebinding redraws the rows from the updated columns after the visibility
                    // change.
                    this.editor.UpdateDataColumnVisibility((Guid)gridItem.GetDataKeyValue("Id"), isVisible);
                    this.DataColumnsGrid.Rebind();
                  
                    break;
            }
           
        }

        protected void onDataColumnsGridItemCreated(object sender, GridItemEventArgs e)
        {
            // While any row is being edited, the first control in each editable item's
            // "DeleteColumn" cell is hidden, so no column can be deleted mid-edit.
            if (DataColumnsGrid.EditIndexes.Count > 0)
            {
                if (e.Item is GridEditableItem)
                {
                    var gridItem = e.Item as GridEditableItem;
                    gridItem["DeleteColumn"].Controls[0].Visible = false;
                }
            }
        }
        protected void OnDataColumnsGridItemDataBound(object sender, GridItemEventArgs e)
        {
            var gridItem = e.Item as GridDataItem;
            if (gridItem != null)
            {
                var dataColumn  = e.Item.DataItem as DataColumn;
                if (dataColumn != null)
                {
                    var checkBox = e.Item.FindControl<CheckBox>("VisibleCheckBox");
                    checkBox.Checked = dataColumn.Visible;
                    // The checkbox and its validator share a per-row group, e.g. item index 3
                    // gives "VisibleVal3", which ties them together and keeps rows independent.
                    checkBox.ValidationGroup = string.Format("VisibleVal{0}", e.Item.ItemIndex);

                    var customValidator = e.Item.FindControl<CustomValidator>("VisibleCheckBoxInUseValidator");
                    customValidator.ErrorMessage = string.Format("The Data Column '{0}' is being used and can not be set Not Visible", dataColumn.Name);
                    customValidator.ValidationGroup = string.Format("VisibleVal{0}", e.Item.ItemIndex);

                    if (!gridItem.IsInEditMode)
                    {
                        // Encoding is applied here for display only, because the Caption column's
                        // own HtmlEncode is switched off when its editor is created.
                        gridItem["CaptionColumn"].Text = AntiXss.HtmlEncode(gridItem["CaptionColumn"].Text);
                    }
                }
            }
        }

        protected void OnVisibleCheckBoxInUseValidatorServerValidate(object source, ServerValidateEventArgs args)
        {
            // Defaults to valid: checking a box always passes, and only unchecking a column whose
            // Id is among the visuals' referenced columns fails.
            args.IsValid = true;
            GridDataItem gridItem = (source as Control).NamingContainer as GridDataItem;
            if (gridItem != null)
            {
                var checkBox = gridItem.FindControl<CheckBox>("VisibleCheckBox");
                var columnId = (Guid)gridItem.GetDataKeyValue("Id");
                if (!(checkBox).Checked)
                {
                    args.IsValid = !this.Dashboard.Visuals.GetReferencedDataColumns().Contains(columnId);
                }
                if (!args.IsValid)
                {
                    CustomValidator validator = (CustomValidator)source;
                    // The failure is also shown through the form's IUIService message service.
                    GetService<IUIService>().ShowMessage(validator.ErrorMessage);
                }
            }
        }

        protected  void OnDataColumnsGridCreateColumnEditor(object sender, GridCreateColumnEditorEventArgs e)
        {
            var gridBoundColumn = e.Column as GridBoundColumn;
            if (gridBoundColumn != null)
            {
                // Name gets the editor that checks required, uniqueness, length and pattern;
                // Caption gets the one that checks required and length.
                if (gridBoundColumn.DataField == "Name")
                {
                    e.ColumnEditor = new GridNameColumnTextBoxEditor(this);
                }
                if (gridBoundColumn.DataField == "Caption")
                {
                    (e.Column as GridBoundColumn).HtmlEncode = false;
                    e.ColumnEditor = new GridCaptionColumnTextBoxEditor(this);
                }
            }
         }
        

        void OnDataViewExpressionTreeFieldSelected(object sender, SelleZo.Sequence.Analytics.Design.Editors.DataViewExpressionTreeEventArgs e)
        {
            // A false result means the editor did not add the column, and then the grid is not
            // rebound and no event is raised.
            if(this.editor.AddDataColumn(e.DataColumn))
            {
                this.DataColumnsGrid.Rebind();
                OnDataColumnAdded();
            }
        }
        private void OnDataColumnAdded()
        {
            if(DataColumnAdded != null)
            {
                DataColumnAdded(this, EventArgs.Empty);
            }
        }

    

        /// <summary>
        /// Inline editor for the Name field. It builds a text box followed by four validators, all
        /// with Display None, so their messages appear only in a validation summary rather than
        /// inline.
        /// </summary>
        private class GridNameColumnTextBoxEditor : GridTextColumnEditor
        {
            private System.Web.UI.WebControls.TextBox textBox;
            private System.Web.UI.WebControls.RequiredFieldValidator nameRequiredValidator;
            private System.Web.UI.WebControls.CustomValidator uniqueNameValidator;
            private System.Web.UI.WebControls.CustomValidator nameLengthValidator;
            private System.Web.UI.WebControls.RegularExpressionValidator nameRegExValidator;

            private IDashboardItemForm form;

            internal GridNameColumnTextBoxEditor(IDashboardItemForm dashboardFeatureForm)
            {
                this.form = dashboardFeatureForm;
            }

            public override bool IsInitialized
            {
                // True once the text box exists, whether just created or recovered from the
                // container.
                get { return textBox != null; }
            }

            protected override void LoadControlsFromContainer()
            {
                // Relies on AddControlsToContainer adding the text box first, so it is always the
                // container's first control.
                textBox = this.ContainerControl.Controls[0] as TextBox;
            }
            public override string Text
            {
                get
                {
                    return textBox.Text;
                }
                set
                {
                    textBox.Text = value;
                }
            }

            protected override void AddControlsToContainer()
            {
                // add the Textbox
                textBox = new TextBox();
                textBox.ID = "NameTextBox";
                textBox.Width = Unit.Percentage(90);
                // The browser limit is repeated by the server-side length validator, since a
                // posted value is not bound by MaxLength.
                textBox.MaxLength = 128;
                ContainerControl.Controls.Add(textBox);

                //add the Name Required Validator
                nameRequiredValidator = new RequiredFieldValidator();
                nameRequiredValidator.ControlToValidate = textBox.ID;
                nameRequiredValidator.ID = "DataColumnNameRequiredValidator.";
                nameRequiredValidator.ErrorMessage = "Name is required";
                nameRequiredValidator.Text = "Name is required";  
                nameRequiredValidator.Display = ValidatorDisplay.None;
                ContainerControl.Controls.Add(nameRequiredValidator);
             
                //add the Unique Name Validator
                uniqueNameValidator = new CustomValidator();
                uniqueNameValidator.ID = "DataColumnUniqueNameVlidator";
                uniqueNameValidator.ControlToValidate = textBox.ID;
                uniqueNameValidator.ErrorMessage = "Data column name should be unique.";
                uniqueNameValidator.Text = "Data column name should be unique";
                uniqueNameValidator.ServerValidate += new ServerValidateEventHandler(OnUniqueNameValidatorServerValidate);
                uniqueNameValidator.Display = ValidatorDisplay.None;
                ContainerControl.Controls.Add(uniqueNameValidator);


                //add Name Length Validator
                nameLengthValidator = new CustomValidator();
                nameLengthValidator.ID = "DataColumnNameLengthValidator";
                nameLengthValidator.ErrorMessage = "Data column maximum length is 128 characters.";
                nameLengthValidator.Display = ValidatorDisplay.None;
                nameLengthValidator.ControlToValidate = textBox.ID;
                nameLengthValidator.ServerValidate += new ServerValidateEventHandler(OnNameLengthValidatorServerValidate);
                ContainerControl.Controls.Add(nameLengthValidator);
                               

                nameRegExValidator = new RegularExpressionValidator();
                nameRegExValidator.ID = "DataColumnNameRegExValidator";
                nameRegExValidator.ControlToValidate = textBox.ID;
                // Requires a letter or underscore first, then word characters only: "_total1"
                // passes, while "1total" and "my name" fail; empty input is left to the required
                // validator.
                nameRegExValidator.ValidationExpression = @"^[_a-zA-Z]+\w*$";
                nameRegExValidator.ErrorMessage = "Data Column name must be in English and can not contain special characters, spaces or start with a numeric character.";
                nameRegExValidator.Display = ValidatorDisplay.None;
                ContainerControl.Controls.Add(nameRegExValidator);

            }

            private void OnNameLengthValidatorServerValidate(object source, ServerValidateEventArgs args)
            {
                // Empty input passes here and is left to the required validator; 128 characters
                // pass, 129 fail.
                args.IsValid = String.IsNullOrEmpty(args.Value) || !(args.Value.Length > 128);
            }
            private void OnUniqueNameValidatorServerValidate(object source, ServerValidateEventArgs args)
            {
                GridEditableItem gridItem = (source as Control).NamingContainer as GridEditableItem;
                if (gridItem != null)
                {
                    Guid dataColumnId = (Guid)gridItem.GetDataKeyValue("Id");

                    // Matching the row's own current name case-insensitively is always allowed, so
                    // renaming "Total" to "TOTAL" passes; any other name fails if any column
                    // already has it, ignoring case. Single throws unless exactly one column has
                    // the row's Id.
                    if (string.Compare(this.form.Dashboard.DataView.Columns.Single(dc => dc.Id == dataColumnId).Name, args.Value, true) == 0)
                    {
                        args.IsValid = true;
                    }
                    else
                        args.IsValid = !this.form.Dashboard.DataView.Columns.Any(dc => string.Compare(dc.Name, args.Value, true) == 0);
                }
            }
        }

        /// <summary>
        /// Inline editor for the Caption field, with a 50-character text box plus required and
        /// length validators, both shown only through a summary.
        /// </summary>
        private class GridCaptionColumnTextBoxEditor : GridTextColumnEditor
        {
            private System.Web.UI.WebControls.TextBox textBox;
            private System.Web.UI.WebControls.RequiredFieldValidator captionRequiredValidator;
            private System.Web.UI.WebControls.CustomValidator captionMaxLengthValidator;

            private IDashboardItemForm form;

            internal GridCaptionColumnTextBoxEditor(IDashboardItemForm dashboardItemForm)
            {
                this.form = dashboardItemForm;
            }

            public override bool IsInitialized
            {
                get { return textBox != null; }
            }

            protected override void LoadControlsFromContainer()
            {
                // The text box is added first in AddControlsToContainer, so it is the container's
                // first control.
                textBox = this.ContainerControl.Controls[0] as TextBox;
            }

            public override string Text
            {
                get
                {
                    return textBox.Text;
                }
                set
                {
                    textBox.Text = value;
                }
            }

            protected override void AddControlsToContainer()
            {
                // add the textbox
                textBox = new TextBox();
                textBox.ID = "CaptionTextBox";
                textBox.Width = Unit.Percentage(90);
                // Repeated on the server by the max-length validator, since a posted value can
                // exceed MaxLength.
                textBox.MaxLength = 50;
                ContainerControl.Controls.Add(textBox);

                //add the required validator
                captionRequiredValidator = new RequiredFieldValidator();
                captionRequiredValidator.ID = "CaptionRequiredValidator";

                captionRequiredValidator.ControlToValidate = textBox.ID;
                captionRequiredValidator.Display = ValidatorDisplay.None;
                captionRequiredValidator.ErrorMessage = "Caption is required";
                ContainerControl.Controls.Add(captionRequiredValidator);

                //caption max length validator
                captionMaxLengthValidator = new CustomValidator();
                captionMaxLengthValidator.ID = "CaptionMaxLengthValidator";
                captionMaxLengthValidator.ControlToValidate = textBox.ID;
                captionMaxLengthValidator.Display = ValidatorDisplay.None;
                captionMaxLengthValidator.ErrorMessage = "Caption maximum length is 50 characters";
                captionMaxLengthValidator.ServerValidate += new ServerValidateEventHandler(OnCaptionMaxLengthValidatorServerValidate);
                ContainerControl.Controls.Add(captionMaxLengthValidator);
              
            }
            private void OnCaptionMaxLengthValidatorServerValidate(object source, ServerValidateEventArgs args)
            {
                // Empty input passes, leaving it to the required validator; 50 characters pass, 51
                // fail.
                args.IsValid = String.IsNullOrEmpty(args.Value) || !(args.Value.Length > 50);
            }
        }


    }
}
