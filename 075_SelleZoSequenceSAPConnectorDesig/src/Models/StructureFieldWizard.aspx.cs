/*
 * Edits the fields of one structure parameter of an SAP function in a dialog, using a grid that
 * lists each field with a skip flag and a property name. The URL options name the function by id
 * and the parameter by row type (Exports, Imports, Changings or Tables) and row index.
 * FieldsDataManager resolves these against the page's definition model. The grid is fed through an
 * ObjectDataSource. On OK, SaveData writes each grid row back onto the matching field object, then
 * a startup script sets the window's return value and closes it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using GridView = System.Web.UI.WebControls.GridView;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.SAPConnector.Models;

namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Models
{
    public class StructureFieldWizard : SAPConsumerPage
    {

        protected WizardForm WizardForm;
        protected WizardTemplatedPage FunctionPage;

        #region Private Properties

        private WizardTemplatedPage WizardPage
        {
            get
            {
                return (WizardTemplatedPage)this.WizardForm.ActivePage;
            }
        }

        private GridView FieldsGridView
        {
            get
            {
                return this.WizardPage.FindControl<GridView>("FieldsGridView");
            }
        }

        #endregion

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            this.WizardForm.OkButtonClick += new EventHandler(OnOkButtonClick);

            ObjectDataSource dataSource = this.WizardPage.FindControl<ObjectDataSource>("FieldsDs");
            // FieldsDataManager has no parameterless constructor, so the data source cannot create
            // it alone. ObjectCreating supplies an instance bound to this page, and GetData is the
            // select method.
            dataSource.TypeName = typeof(FieldsDataManager).AssemblyQualifiedName;
            dataSource.SelectMethod = "GetData";
            dataSource.ObjectCreating += new ObjectDataSourceObjectEventHandler(OnFieldsDsObjectCreating);
            dataSource.Selecting += new ObjectDataSourceSelectingEventHandler(OnFieldsDsSelecting);

            this.FieldsGridView.RowDataBound += new GridViewRowEventHandler(OnFieldsGridViewRowDataBound);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            Button cancelButton = this.WizardPage.FindControl<Button>("Cancel");

            cancelButton.OnClientClick = "window.close(); return false;";

            base.Render(writer);
        }

        internal override SAPConsumerPageOptions CreateWizardOptions()
        {
            // The options are rebuilt from this page's own URL query, which is where DefinitionId,
            // RowType and RowIndex come from.
            return new StructureFieldWizardOptions(this, this.Request.Url.Query);
        }

        #region data source event handlers

        private void OnFieldsDsObjectCreating(object sender, ObjectDataSourceEventArgs e)
        {
            e.ObjectInstance = new FieldsDataManager(this);
        }

        private void OnFieldsDsSelecting(object sender, ObjectDataSourceSelectingEventArgs e)
        {
        }

        #endregion

        #region grid event handlers

        private void OnFieldsGridViewRowDataBound(object sender, GridViewRowEventArgs e)
        {
            GridViewRow row = e.Row;

            if (row.RowType != DataControlRowType.DataRow)
            {
                return;
            }

            StructureFieldDefinition field = (StructureFieldDefinition)row.DataItem;

            CheckBox skipCheckBox = (CheckBox)row.FindControl("SkipCheckBox");
            Literal nameLiteral = (Literal)row.FindControl("NameLiteral");
            TextBox propertyTextBox = (TextBox)row.FindControl("PropertyTextBox");

            // Skip is held as text. Convert.ToBoolean turns null into false and "True" or "False"
            // into the matching flag, and it throws FormatException on any other text.
            skipCheckBox.Checked = Convert.ToBoolean(field.Skip);
            nameLiteral.Text = field.Name;
            propertyTextBox.Text = field.Property;
        }

        #endregion

        #region button event handlers

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // Failed validators stop the save and keep the dialog open.
            if (!this.Page.IsValid)
            {
                return;
            }

            try
            {
                this.SaveData();

                // The window's return value becomes the current value of the client element whose
                // id is DefinitionClientName, then the window closes. If saving throws, the error
                // is shown and the window stays open.
                string script = "window.returnValue=document.getElementById(\"" + this.DefinitionClientName + "\").value;window.close()";
                ScriptManager.RegisterStartupScript(this, typeof(Page), "ClosePage", script, true);
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
            }
        }

        #endregion

        #region private methods

        private void SaveData()
        {
            // A fresh manager re-reads the field list, and each grid row updates the field at its
            // own row index. The grid must therefore show the whole list in the same order. Skip
            // is stored as "True" or "False", and the property text is trimmed.
            FieldsDataManager dataManager = new FieldsDataManager(this);

            IList<StructureFieldDefinition> fields = dataManager.GetData();

            foreach (GridViewRow row in this.FieldsGridView.Rows)
            {
                StructureFieldDefinition field = fields[row.RowIndex];

                CheckBox skipCheckBox = (CheckBox)row.FindControl("SkipCheckBox");
                TextBox propertyTextBox = (TextBox)row.FindControl("PropertyTextBox");

                field.Skip = skipCheckBox.Checked.ToString();
                field.Property = propertyTextBox.Text.Trim();
            }
        }

        #endregion

        #region Nested DataManager Class

        private class FieldsDataManager
        {
            private StructureFieldWizard wizard;

            public FieldsDataManager(StructureFieldWizard wizard)
            {
                this.wizard = wizard;
            }

            /// <summary>
            /// If no function has the options' definition id, or the row type is not one of the
            /// four names, an empty list is returned instead of null. For example, rowType=Tables
            /// with rowIndex=2 returns the fields of the function's third table parameter.
            /// </summary>
            public IList<StructureFieldDefinition> GetData()
            {
                List<StructureFieldDefinition> dataItems = null;

                StructureFieldWizardOptions options = (StructureFieldWizardOptions)wizard.Options;

                FunctionDefinition function = this.wizard.Definition.Model.Functions.FirstOrDefault(
                    d => d.Id == options.DefinitionId);

                if (function != null)
                {
                    int rowIndex = options.RowIndex;

                    switch (options.RowType)
                    {
                        case "Exports":
                            dataItems = function.Exports[rowIndex].StructureFields;
                            break;
                        case "Imports":
                            dataItems = function.Imports[rowIndex].StructureFields;
                            break;
                        case "Changings":
                            dataItems = function.Changings[rowIndex].StructureFields;
                            break;
                        case "Tables":
                            dataItems = function.Tables[rowIndex].StructureFields;
                            break;
                    }
                }

                if (dataItems == null)
                {
                    dataItems = new List<StructureFieldDefinition>();
                }

                return dataItems;
            }
        }

        #endregion
    }

    /// <summary>
    /// Dialog options for the structure field page, carrying the row type and row index in the
    /// query string. The owner-only constructor also sets CancelPostBack to true.
    /// </summary>
    internal class StructureFieldWizardOptions : SAPConsumerPageOptions
    {
        internal const string RowTypeKey = "rowType";
        internal const string RowIndexKey = "rowIndex";

        internal StructureFieldWizardOptions(Control owner, string query)
            : base(owner, query)
        {
        }

        internal StructureFieldWizardOptions(Control owner)
            : base(owner)
        {
            this.Url = "~/Web/UI/SAP/Models/StructureFieldWizard.aspx";
            this.CancelPostBack = true;
            this.Width = Unit.Pixel(600);
            this.Height = Unit.Pixel(550);
            this.Scrollable = false;
            this.ShowStatusBar = false;
            this.ShowStatusBar = false;
        }

        internal string RowType
        {
            get { return this.QueryString[RowTypeKey]; }
            set { this.QueryString[RowTypeKey] = value; }
        }

        internal int RowIndex
        {
            get
            {
                // A missing or non-numeric value leaves rowIndex at 0, which selects the first
                // parameter. For example, "3" gives 3 and "x" gives 0.
                int rowIndex;
                int.TryParse(this.QueryString[RowIndexKey], out rowIndex);

                return rowIndex;
            }
            // Written with invariant culture formatting.
            set { this.QueryString[RowIndexKey] = value.ToString(NumberFormatInfo.InvariantInfo); }
        }
    }
}
