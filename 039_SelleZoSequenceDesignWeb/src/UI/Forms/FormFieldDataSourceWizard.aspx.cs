/*
 * A wizard page that edits a list field's data source over three pages: choose a table, configure
 * an existing source, or configure a new one. On first load it reads the field's current source
 * into view-state properties and passes them to the table-list control. Next runs that control's
 * UpdateDataSource and copies the result into the configure page. Back always returns to the list,
 * and New jumps to the new-source page. Finish saves the active configure page, copies its values
 * and writes them into the field through an edit context. If the field's data source object has
 * the wrong type, Finish replaces it before validating and submitting.
 */
using System;
using SelleZo.Sequence.Forms;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using System.Data.SqlClient;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Data.DataSources;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime.Modeling;
using SelleZo.Sequence.Data.Modeling.Emit;

namespace SelleZo.Sequence.Design.Web.UI.Forms
{
    public partial class FormFieldDataSourceWizard : FormFieldPage
    {
        /// <summary>
        /// These indexes must match the order of pages in WizardForm, since each control and button
        /// below is looked up by them.
        /// </summary>
        internal const int FormFieldDataSourceListPageIndex = 0;
        internal const int FormFieldDataSourcePageIndex = 1;
        internal const int FormFieldNewDataSourcePageIndex = 2;

        /// <summary>
        /// Each access searches that page's footer for the button by ID; nothing is cached.
        /// </summary>
        System.Web.UI.WebControls.Button NewButton
        {
            get { return ((WebControls.WizardTemplatedPage)WizardForm.WizardPages[FormFieldDataSourceListPageIndex]).FooterTemplateContainer.FindControl<WebControls.WizardButton>("New"); }
        }

        System.Web.UI.WebControls.Button DataSourceFinishButton
        {
            get { return ((WebControls.WizardTemplatedPage)WizardForm.WizardPages[FormFieldDataSourcePageIndex]).FooterTemplateContainer.FindControl<WebControls.WizardButton>("Finish"); }
        }

        System.Web.UI.WebControls.Button NewDataSourceFinishButton
        {
            get { return ((WebControls.WizardTemplatedPage)WizardForm.WizardPages[FormFieldNewDataSourcePageIndex]).FooterTemplateContainer.FindControl<WebControls.WizardButton>("Finish"); }
        }

        /// <summary>
        /// The wizard's current choice, kept in view state across the postbacks between pages.
        /// </summary>
        public string TableName
        {
            get { return ViewState.Get<string>("TableName"); }
            set { ViewState.Set<string>("TableName", value); }
        }

        public string TableFieldName
        {
            get { return ViewState.Get<string>("TableFieldName"); }
            set { ViewState.Set<string>("TableFieldName", value); }
        }

        public string TableValueFieldName
        {
            get { return ViewState.Get<string>("TableValueFieldName"); }
            set { ViewState.Set<string>("TableValueFieldName", value); }
        }

        public string TableSortFieldName
        {
            get { return ViewState.Get<string>("TableSortFieldName"); }
            set { ViewState.Set<string>("TableSortFieldName", value); }
        }

        FormFieldDataSource FormFieldDataSource
        {
            get
            {
                return WizardForm.WizardPages[FormFieldDataSourcePageIndex].FindControl<FormFieldDataSource>("FormFieldDataSourceControl");
            }
        }

        FormFieldDataSource FormFieldNewDataSource
        {
            get
            {
                return WizardForm.WizardPages[FormFieldNewDataSourcePageIndex].FindControl<FormFieldDataSource>("FormFieldNewDataSourceControl");
            }
        }

        FormFieldDataSourceList FormFieldDataSourceList
        {
            get
            {
                return WizardForm.WizardPages[FormFieldDataSourceListPageIndex].FindControl<FormFieldDataSourceList>("FormFieldDataSourceListControl");
            }
        }

        /// <summary>
        /// The handlers are attached on every request, postbacks included, because event
        /// subscriptions are not kept between requests.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            WizardForm.CancelButtonClick += new EventHandler(OnCancelButtonClick);
            WizardForm.BackButtonClick += new EventHandler<WebControls.WizardFormNavigationEventArgs>(OnBackButtonClick);
            WizardForm.NextButtonClick += new EventHandler<WebControls.WizardFormNavigationEventArgs>(OnNextButtonClick);
            WizardForm.FinishButtonClick += new EventHandler(OnFinishButtonClick);

            NewButton.Click += new EventHandler(OnNewButton);
            // Lets New jump to the new-source page without running the table-list page's
            // required-field validators.
            NewButton.CausesValidation = false;

            // The client function runs first, and if it returns false the postback does not
            // happen.
            DataSourceFinishButton.OnClientClick = "return OnFinishButtonClick()";
            NewDataSourceFinishButton.OnClientClick = "return OnFinishButtonClick()";



            if (!IsPostBack)
            {
                #region FieldInitialize

                DataBoundField boundField = (DataBoundField)FormDesigner.Field;
                if (boundField != null)
                {
                    // These casts assume the edited field is a list field backed by a table or
                    // database data source. Any other kind throws here.
                    DbTableDataSourceDefinition ds = boundField.DataSource as DbTableDataSourceDefinition;
                    // A table source gives its table name; otherwise the source is cast to
                    // DbDataSourceDefinition and its CommandText is used. The ListField casts
                    // below throw for other field kinds.
                    TableName = ds != null ? ds.TableName : ((DbDataSourceDefinition)boundField.DataSource).CommandText;
                    TableFieldName = ((ListField)boundField).DataTextField;
                    TableValueFieldName = ((ListField)boundField).DataValueField;
                    TableSortFieldName = ((ListField)boundField).DataSortField;

                    FormFieldDataSourceList.TableName = TableName;
                    FormFieldDataSourceList.TableFieldName = TableFieldName;
                    FormFieldDataSourceList.TableValueFieldName = TableValueFieldName;
                    FormFieldDataSourceList.TableSortFieldName = TableSortFieldName;
                }
                else
                    GetService<IUIService>().ShowError("Invalid operation.");
                #endregion
            }
        }

        /// <summary>
        /// Back always lands on the table list, whichever page it is pressed from.
        /// </summary>
        private void OnBackButtonClick(object sender, EventArgs e)
        {
            ((WebControls.WizardFormNavigationEventArgs)e).NextPageIndex = FormFieldDataSourceListPageIndex;
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "key", "top.closeDialog(window);", true);
        }

        /// <summary>
        /// A false result from UpdateDataSource, meaning the model lookup failed, cancels the move
        /// so the user stays on the list page.
        /// </summary>
        private void OnNextButtonClick(object sender, WebControls.WizardFormNavigationEventArgs e)
        {
            if (!FormFieldDataSourceList.UpdateDataSource())
            {
                e.Cancel = true;
                return;
            }
            if (TableName == FormFieldDataSourceList.TableName)
            {
                FormFieldDataSource.TableFieldName = FormFieldDataSourceList.TableFieldName;
            }
            // The list control's values become both the wizard's own state and the configure
            // page's inputs.
            TableName = FormFieldDataSourceList.TableName;
            TableFieldName = FormFieldDataSourceList.TableFieldName;
            TableValueFieldName = FormFieldDataSourceList.TableValueFieldName;
            TableSortFieldName = FormFieldDataSourceList.TableSortFieldName;
            FormFieldDataSource.EntityName = FormFieldDataSourceList.EntityName;
            FormFieldDataSource.TableName = TableName;
            FormFieldDataSource.TableAlias = FormFieldDataSourceList.TableAlias;
            FormFieldDataSource.TableId = FormFieldDataSourceList.TableId;
            FormFieldDataSource.TableFieldName = FormFieldDataSourceList.TableFieldName;
            FormFieldDataSource.TableValueFieldName = FormFieldDataSourceList.TableValueFieldName;
            FormFieldDataSource.TableSortFieldName = FormFieldDataSourceList.TableSortFieldName;
        }

        private void OnNewButton(object sender, EventArgs e)
        {
            WizardForm.ActivePageIndex = FormFieldNewDataSourcePageIndex;

        }

        /// <summary>
        /// Whichever configure page is active is saved, and its values replace the wizard's. From
        /// any other page, the values from load or Next are used as they are.
        /// </summary>
        private void OnFinishButtonClick(object sender, EventArgs e)
        {
            bool RequestNewQuery = false;
            try
            {
                bool IsRight2LeftLocale = FormDesigner.UICulture.TextInfo.IsRightToLeft;

                if (WizardForm.ActivePage.Owner.ActivePageIndex == FormFieldDataSourcePageIndex)
                {
                    FormFieldDataSource.Save();
                    TableName = FormFieldDataSource.TableName;
                    TableFieldName = FormFieldDataSource.TableFieldName;
                    TableValueFieldName = FormFieldDataSource.TableValueFieldName;
                    TableSortFieldName = FormFieldDataSource.TableSortFieldName;
                }
                else if (WizardForm.ActivePage.Owner.ActivePageIndex == FormFieldNewDataSourcePageIndex)
                {
                    FormFieldNewDataSource.Save();
                    TableName = FormFieldNewDataSource.TableName;
                    TableFieldName = FormFieldNewDataSource.TableFieldName;
                    TableValueFieldName = FormFieldNewDataSource.TableValueFieldName;
                    TableSortFieldName = FormFieldNewDataSource.TableSortFieldName;
                }

                // The edit context is disposed at the end of the block whether or not submitting
                // succeeds.
                using (IFormFieldEditContext editContext = FormDesigner.RequestFieldEditContext())
                {
                    ListField listField = (ListField)editContext.Field;


                    if (RequestNewQuery)
                    {
                        if ((listField.DataSource as DbTableDataSourceDefinition) == null)
                        {
                            DbTableDataSourceDefinition dbds;
                            dbds = (listField.DataSource as DbTableDataSourceDefinition);
                            dbds = new DbTableDataSourceDefinition();
                            listField.DataSource = dbds;
                        }
                    }
                    else if (TableName.StartsWith("usp", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (listField.DataSource.GetType() != typeof(DbDataSourceDefinition))
                        {
                            DbDataSourceDefinition dbds = new DbDataSourceDefinition();
                            listField.DataSource = dbds;
                        }
                    }
                    else
                    {
                        if (listField.DataSource.GetType() != typeof(DbTableDataSourceDefinition))
                        {
                            DbTableDataSourceDefinition dbds = new DbTableDataSourceDefinition();
                            listField.DataSource = dbds;
                        }
                    }
                    if (TableName != string.Empty)
                    {
                        // Cuts the text from the "(" and also the character before it. For
                        // example, "Name (text)" becomes "Name". A "(" at index 0 gives Substring
                        // a length of -1, which throws into the catch below.
                        int si = TableFieldName.IndexOf("(");
                        if (si != -1)
                        {
                            TableFieldName = TableFieldName.Substring(0, si - 1);
                        }

                        DbDataSourceDefinition dbds = (DbDataSourceDefinition)listField.DataSource;
                        dbds.UseDefaultConnection = true;
                        dbds.CommandText = TableName;
                        listField.DataValueField = "fldId";
                        listField.DataTextField = TableFieldName;
                        listField.DataValueField = TableValueFieldName;
                        listField.DataSortField = TableSortFieldName;

                        listField.TableLink = 0;

                    }

                    // An exception from validating or submitting goes to the catch, so the
                    // FinishJob script is not registered and the dialog stays open with the error.
                    editContext.Validate();
                    editContext.SubmitChanges();

                    Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "key", "<script type=\"text/javascript\">\n<!--\n\tFinishJob();\n//-->\n</script>\n");
                }
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex);
            }
        }


    }
}
