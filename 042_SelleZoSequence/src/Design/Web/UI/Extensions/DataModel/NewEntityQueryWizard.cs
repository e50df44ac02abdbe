/*
 * Lets the user pick the kind of data source for a new entity query, then opens the matching
 * editor wizard in a modal dialog. Every pre-render rebinds the type list from GetSourceTypeData,
 * where each type carries dialog options. Each type's client callback writes the returned entity
 * model into the EntityModelClientName field, stores the new query name and clicks the OK button.
 * That click posts back to OnOkButtonClick, which, when TrySave succeeds, replaces the response
 * with a script that returns the query name to the opener and closes the dialog. SaveTo copies the
 * working model's data sources and the serialized entity model fragment onto the component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.IO;
using System.Web;
using SelleZo.Sequence.Design.Web.UI.Extensions.Wizards;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Data;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{    
    public class NewEntityQueryWizard : DataModelBasePage, IComponentWizardView
    {
        /// <summary>
        /// One row of the type list: a display name, an icon file, and the dialog options to open,
        /// which are null for a type that has no dialog.
        /// </summary>
        private class SourceType
        {
            public String TypeName { get; private set; }
            public String ImageName { get; private set; }

            public DataSourcesOptions Options { get; private set; }

            public String ImageUrl
            {
                get
                {
                    // Builds the icon path by appending ImageName to a fixed relative folder, so
                    // query-table.png gives ../../UXStudio/Resources/Images/query-table.png.
                    return Path.Combine("../../UXStudio/Resources/Images/", ImageName);
                }
            }

            /// <summary>
            /// Leaves Options null, so a row bound to this type gets no click handler.
            /// </summary>
            public SourceType(String typeName, String imageName)
            {
                this.TypeName = typeName;
                this.ImageName = imageName;
            }

            public SourceType(String typeName, String imageName, DataSourcesOptions options)
            {
                this.TypeName = typeName;
                this.ImageName = imageName;
                this.Options = options;
            }
        }

        protected WizardForm WizardForm;
        protected WizardTemplatedPage DataSourceTypePage;
        protected HiddenField SelectedType;
        protected HiddenField NewQueryName;

        private ListView QueryTypeListView
        {
            get
            {
                return WizardForm.WizardPages[0].FindControl<ListView>("QueryTypeListView");
            }
        }

        private WizardButton OkButton
        {
            get
            {
                return WizardForm.WizardPages[0].FindControl<WizardButton>("OkButton");
            }
        }

        public override WebDesignerWindowType WindowType
        {
            get { return WebDesignerWindowType.WizardWindow; }
        }

        protected override IComponentResolutionService CreateComponentResolutionService()
        {
            return new ComponentResolutionService("DataModel");
        }

        /// <summary>
        /// The component is cloned into DataModel only on the first request, so edits stay on the
        /// copy until SaveTo transfers them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!IsPostBack)
            {
                DataModel = (EntityDataModel)this.Component.Clone(true);
            }

            // Registers the OK button and the hidden fields with the client side, so client script
            // such as the dialog callback can reach them.
            this.RegisterControlOnClient(OkButton);
            this.RegisterControlOnClient(SelectedType);
            this.RegisterControlOnClient(NewQueryName);
        }

        /// <summary>
        /// Rebinds the type list on every request, including postbacks, after the base pre-render
        /// has run.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            QueryTypeListView.DataSource = GetSourceTypeData();
            QueryTypeListView.DataBind();
        }

        #region QueryTypeListView_ItemDataBound
        protected void QueryTypeListView_ItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                var dataItem = e.Item as ListViewDataItem;
                Label QueryTypeLabel = e.Item.FindControl<Label>("QueryTypeLabel");

                Panel itemPanel = dataItem.FindControl<Panel>("QueryTypePanel");

                var type = (SourceType)dataItem.DataItem;

                var queryType = e.Item.FindControl<HtmlGenericControl>("openQueryDialog");

                QueryTypeLabel.Text = type.TypeName;
                // The type's icon is shown as the panel's CSS background image.
                itemPanel.Style.Add("background-image", String.Format("url('{0}')", type.ImageUrl));
                
                // Only types with options get an onclick, which wraps the modal dialog call in
                // openWindowClick.
                if (type.Options != null)
                {
                    queryType.Attributes["onclick"] = "openWindowClick(function () { " + Page.ClientScript.GetShowModalDialogReference(type.Options) + "})";
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs when the client callback clicks OK after an editor dialog returns. On success, the
        /// response becomes only a script that sets window.returnValue to the JS-escaped new query
        /// name and closes the dialog, and Response.End stops the rest of the page. If TrySave
        /// fails, the page renders normally.
        /// </summary>
        protected void OnOkButtonClick(object sender, EventArgs e)
        {
            if (TrySave())
            {
                Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                Response.Write("window.returnValue=");
                Response.Write(SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(NewQueryName.Value));
                Response.Write(";\n");
                Response.Write("top.closeDialog(window)\n");
                Response.Write("\n//-->\n</script></head><body></body></html>");
                Response.End();
            }
        }

        #region Libs

        /// <summary>
        /// Gets the Data Source Types
        /// </summary>
        /// <returns>Returns the Data Source Types</returns>
        private List<SourceType> GetSourceTypeData()
        {

            var sourceTypes = new List<SourceType>();
            var namespc = (EntityNamespace)DataModel.EntityModelNamespace;
            var connection = Host.ComponentQuery;

            // One callback shared by every dialog: when the dialog returns a value, element 1 goes
            // into the entity model field, and element 0 becomes the new query name and return
            // value before OK is clicked. An undefined value does nothing.
            StringBuilder jsBeginOkButtonClickFunction = new StringBuilder();
            jsBeginOkButtonClickFunction.Append("function(val) { if (val != undefined) {");
            jsBeginOkButtonClickFunction.AppendFormat("{0}.value=val[1];", EntityModelClientName);
            jsBeginOkButtonClickFunction.Append("NewQueryName.value = val[0]; window.returnValue = val[0]; OkButton.click(); return false;}}");

            // Each type gets its own options object with the same connection, an empty query name
            // and the new-query-only flags; the objects differ in editor page and dialog size.
            DataSourcesOptions tableOptions = new DataSourcesOptions(this, connection);
            tableOptions.QueryName = String.Empty;
            tableOptions.Height = 580;
            tableOptions.IsNew = true;
            tableOptions.IsNewQueryOnly = true;
            tableOptions.Url = "~/Web/UI/Extensions/DataModel/TableDataSourceEditorWizard.aspx";
            tableOptions.ClientCallback = jsBeginOkButtonClickFunction.ToString();
            // Only the table options set CancelPostBack explicitly.
            tableOptions.CancelPostBack = false;
            tableOptions.ClientValueControl = EntityModelClientName;

            DataSourcesOptions lookupTableOptions = new DataSourcesOptions(this, connection);
            lookupTableOptions.QueryName = String.Empty;
            lookupTableOptions.IsNew = true;
            lookupTableOptions.IsNewQueryOnly = true;
            lookupTableOptions.ClientCallback = jsBeginOkButtonClickFunction.ToString();
            lookupTableOptions.Url = "~/Web/UI/Extensions/DataModel/LookupTableDataSourceEditorWizard.aspx";
            lookupTableOptions.ClientValueControl = EntityModelClientName;

            sourceTypes.Add(new SourceType("Table", "query-table.png", tableOptions));
            sourceTypes.Add(new SourceType("Lookup Table", "query-lookup.png", lookupTableOptions));

            // Table and Lookup Table are always offered. Stored procedure, service and file
            // sources are added only when the model namespace is null or its scheme is not "user",
            // so a user-scheme model gets two types and any other model gets five.
            if (namespc == null || namespc.Scheme != "user")
            {
                DataSourcesOptions storedProcOptions = new DataSourcesOptions(this, connection);
                storedProcOptions.Height = 600;
                storedProcOptions.Width = 800;
                storedProcOptions.QueryName = String.Empty;
                storedProcOptions.IsNew = true;
                storedProcOptions.IsNewQueryOnly = true;
                storedProcOptions.ClientCallback = jsBeginOkButtonClickFunction.ToString();
                storedProcOptions.Url = "~/Web/UI/Extensions/DataModel/StoredProcedureDataSourceEditorWizard.aspx";
                storedProcOptions.ClientValueControl = EntityModelClientName;

                DataSourcesOptions serviceOptions = new DataSourcesOptions(this, connection);
                serviceOptions.QueryName = String.Empty;
                serviceOptions.IsNew = true;
                serviceOptions.IsNewQueryOnly = true;
                serviceOptions.ClientCallback = jsBeginOkButtonClickFunction.ToString();
                serviceOptions.Url = "~/Web/UI/Extensions/DataModel/ServiceDataSourceEditorWizard.aspx";
                serviceOptions.Height = 620;
                serviceOptions.Width = 800;
                serviceOptions.ClientValueControl = EntityModelClientName;

                DataSourcesOptions fileOptions = new DataSourcesOptions(this, connection);
                fileOptions.QueryName = String.Empty;
                fileOptions.IsNew = true;
                fileOptions.IsNewQueryOnly = true;
                fileOptions.ClientCallback = jsBeginOkButtonClickFunction.ToString();
                fileOptions.Url = "~/Web/UI/Files/Data/FileDataSourceEditorWizard.aspx";
                fileOptions.Height = 620;
                fileOptions.Width = 800;
                fileOptions.ClientValueControl = EntityModelClientName;

                sourceTypes.Add(new SourceType("Stored Procedure", "query-sp.png", storedProcOptions));
                sourceTypes.Add(new SourceType("Service", "query-service.png", serviceOptions));
                sourceTypes.Add(new SourceType("File", "query-file.png", fileOptions));
            }

            return sourceTypes;
        }

        #endregion

        #region IComponentWizardView Members

        public bool AutoAttachSaveEvents
        {
            get { return false; }

        }

        public bool AutoAttachCancelEvents
        {
            get { return false; }
        }

        public WizardForm Wizard
        {
            get
            {
                return this.WizardForm;
            }
        }

        /// <summary>
        /// Clears the component's data sources before copying in those of the working clone, so
        /// none is duplicated. It then serializes the factory's entity model as XML into
        /// EntityModelFragment.
        /// </summary>
        public void SaveTo(object component)
        {
            var model = (EntityDataModel)component;

            model.DataSources.Clear();

            foreach (var t in this.DataModel.DataSources)
            {
                model.DataSources.Add(t);
            }

            var fragmentBuilder = new StringBuilder();

            // Disposing the writer before the builder is read flushes all of the XML into it.
            using (var writer = XmlWriter.Create(fragmentBuilder))
            {
                EntityModelFactory.WriteTo(writer);
            }

            model.EntityModelFragment = fragmentBuilder.ToString();
            // Flags the current edit context so that data table changes are applied when the
            // changes are submitted.
            Host.CurrentEditContext.SubmitChangesOptions.ApplyDataTableChanges = true;
        }
        #endregion

    }
}
