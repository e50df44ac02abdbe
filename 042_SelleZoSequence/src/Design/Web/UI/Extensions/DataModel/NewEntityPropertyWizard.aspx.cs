using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Xml;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Design.Web;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    /// <summary>
    /// Dialog that adds one property to an entity of the data model and returns the new field's
    /// name and the query's associations to the form designer.
    /// </summary>
    public class NewEntityPropertyWizard : DataModelBasePage, IComponentWizardView, IComponentDesignerView
    {
        #region Fields

        private ITableDataSourceEntityTypeEditor editor;

        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;
        protected WizardForm NewFieldWizard;
        protected WizardTemplatedPage EntityEditorPage;
        protected UpdateProgress UpdateProgress1;
        #endregion

        #region Properties

        /// <summary>
        /// Gets <see cref="ITableDataSourceEntityTypeEditor"/> control.
        /// </summary>
        private ITableDataSourceEntityTypeEditor Editor
        {
            // Cached after the first lookup. The editor control must be on wizard page 0.
            get
            {
                if (editor == null)
                {
                    editor = NewFieldWizard.WizardPages[0].FindControl<TableDataSourceEntityEditor>("TableDataSourceEntityEditorControl");
                }

                return editor;
            }
        }

        /// <summary>
        /// Gets type kind.
        /// </summary>
        private EntityTypeKind EntityTypeKind
        {
            // A missing or unrecognised typeKindName falls back to EntityTypeKind.None instead of
            // throwing.
            get
            {
                EntityTypeKind entityTypeKind = EntityTypeKind.None;

                try
                {
                    entityTypeKind = (EntityTypeKind)Enum.Parse(typeof(EntityTypeKind), Request.QueryString["typeKindName"]);
                }
                catch 
                { }

                return entityTypeKind;
            }
        }

        /// <summary>
        /// Gets data source query name.
        /// </summary>
        private string DataSourceQueryName
        {
            // Returns an empty string when the parameter is missing, so the association comparison
            // below never compares against null.
            get { return Request.QueryString["dsQueryName"] == null ? string.Empty : Request.QueryString["dsQueryName"]; }
        }

        /// <summary>
        /// Gets the type of window.
        /// </summary>
        /// <returns>
        /// One of the values defined in <see cref="WebDesignerWindowType" />.
        /// </returns>
        public override WebDesignerWindowType WindowType
        {
            get { return WebDesignerWindowType.DesignerWindow; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the <see cref="IComponentResolutionService" />.
        /// </summary>
        /// <returns>The <see cref="IComponentResolutionService" />.</returns>
        protected override IComponentResolutionService CreateComponentResolutionService()
        {
            return new ComponentResolutionService("DataModel");
        }

        /// <summary>
        /// Called when this instance is loaded.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs" /> object that contains event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // The model is cloned only on the first request, so edits go to a copy and Component
            // stays untouched until SaveTo runs. The base page is relied on to keep DataModel
            // across postbacks.
            if (!IsPostBack)
            {
                DataModel = (EntityDataModel)Component.Clone(true);
            }
        }

        /// <summary>
        /// Called when this instance is pre rendered.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs" /> object that contains event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            // The property is added only when the dialog first opens. Adding it again on a
            // postback would add it twice.
            if (!IsPostBack)
            {
                Editor.QueryName = Request.QueryString["queryName"];
                Editor.AddProperty(Request.QueryString["elementName"], EntityTypeKind);
            }

            base.OnPreRender(e);
        }
        #endregion

        #region
        /// <summary>
        /// Called when OK button clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void OkButtonOnClick(object sender, EventArgs e)
        {
            // Nothing is written back when the save fails, so the dialog stays open.
            if (TrySave())
            {
                FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                response.SelectedElementId = Request.QueryString["elementId"];
                response.ActionName = "ShowActionList";

                // This reads the saved component's model, so the new property is already included.
                // Association-query members are left out.
                var associationMembers = Component.GetDefaultEntityModel().GetQuery(Editor.QueryName).ElementType.Members.Where(m => m.IsAssociation && m.TypeKind != EntityTypeKind.Query);

                List<string> membersWithBindings = new List<string>();
                List<string> associationNames = new List<string>();

                foreach (EntityProperty associationMember in associationMembers)
                {
                    associationNames.Add(associationMember.Name);

                    // Associations whose related query cannot be resolved throw here. They are
                    // still listed in associations but are never marked as bound.
                    try
                    {
                        // The match ignores case. For example, "Orders" matches a related query
                        // named "orders".
                        if (associationMember.Association.RelatedQuery.Name.LocalName.Equals(DataSourceQueryName, StringComparison.OrdinalIgnoreCase))
                        {
                            membersWithBindings.Add(associationMember.Name);
                        }
                    }
                    catch
                    {
                    }
                }

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                string associations = serializer.Serialize(associationNames.ToArray());
                string options = serializer.Serialize(membersWithBindings.ToArray());

                // The opener receives the array [fieldName, associationNames,
                // boundAssociationNames, actionResponse].
                WriteResponse(response, Editor.SelectedPropertyName, associations, options);
            }
        }

        private void WriteResponse(FormDocumentDesignerActionResponse response, string dataFieldName, string associations, string options)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");            
            Response.Write("window.returnValue=");
            Response.Write("[" + JsUtil.EncloseJsValueString(dataFieldName) + "," + associations + "," + options + ",");
            Response.Write(response.ToJSonString() + "];");
            Response.Write(";\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
        #endregion

                #region IComponentWizardView members
        /// <summary>
        /// Gets or sets a value indicating whether the Save events should be automatically attached to local handlers.
        /// </summary>
        /// <value>
        /// <c>true</c> if the Save events should be automatically attached; otherwise, <c>false</c>.
        /// </value>
        bool IComponentWizardView.AutoAttachSaveEvents
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Cancel events should be automatically attached to local handlers.
        /// </summary>
        /// <value>
        /// <c>true</c> if the Cancel events should be automatically attached; otherwise, <c>false</c>.
        /// </value>
        bool IComponentWizardView.AutoAttachCancelEvents
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the <see cref="WizardForm"/> for UI.
        /// </summary>
        WizardForm IComponentWizardView.Wizard
        {
            get { return NewFieldWizard; }
        }
        #endregion

        #region IComponentDesignerView members
        /// <summary>
        /// Serializes the specified component.
        /// </summary>
        /// <param name="component">The component to serialize.</param>
        void IComponentDesignerView.SaveTo(object component)
        {
            // The target's data sources are replaced completely by those of the edited copy, so
            // any source that was removed in the dialog is dropped.
            EntityDataModel model = (EntityDataModel)component;

            model.DataSources.Clear();

            foreach (DataSourceDefinition dataSource in DataModel.DataSources)
            {
                model.DataSources.Add(dataSource);
            }

            // The entity model fragment is rebuilt from the factory's current state and stored as
            // an XML string.
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb))
            {
                EntityModelFactory.WriteTo(writer);
            }
            model.EntityModelFragment = sb.ToString();

            // Data table changes are applied when the edit is submitted, so the edited schema
            // reaches the database.
            Host.CurrentEditContext.SubmitChangesOptions.ApplyDataTableChanges = true;
        }
        #endregion
    }
}
