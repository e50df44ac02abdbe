/*
 * Lets a form designer choose how a new view is created: either generated from a query in the
 * entity model container, or built from a template. OnPreRender fills the query drop-down once,
 * rebinds both builder lists on every request, and writes default selections into two hidden
 * fields that are passed to RegisterControlOnClient. SaveTo later reads those hidden fields. A
 * non-empty generation id picks a generation builder, which is given the selected query; otherwise
 * the template id picks the builder. The built FormViewTemplate is then exposed to the caller. The
 * data model comes from the page or the nearest ancestor control, and the builder helpers are
 * created lazily and cached on this instance.
 */
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.Design.Web.UI.Extensions;
using SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design.UIGeneration;
using SelleZo.Sequence.Forms.Utility;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Forms.Activities
{
    public class CreationModeSelection : ComponentDesignerView<IFormDefinition>
    {
        #region Fields

        /// <summary>
        /// Template id written as the default selection on every pre-render, unless fast track
        /// finds a generation builder for the selected query.
        /// </summary>
        private readonly Guid BlankForm = new Guid("00000000-0000-0000-0000-000000000000");
        private const string imagePath = "UXStudio/Resources/Images/";
        /// <summary>
        /// Assigned only by SaveTo, so it stays null until SaveTo has run.
        /// </summary>
        private FormViewTemplate formViewTemplate;
        private List<IDesigntimeEntityModelInspector> inspectors;
        private IUIGenerationMetadataProvider generationMetadata;
        private DesigntimeEntityModelFactory uiGenerationModelFactory;
        private ModelUIBuilder modelBuilder;
        private IDataModel model;

        protected Literal templateWrapperSelectedCss;
        protected Panel CompatibilityPanel;
        protected RadComboBox CompatibilityComboBox;
        protected HtmlTableRow descriptionRow;
        protected Label descriptionLable;
        protected HtmlTableRow generationHeaderRow;
        protected DropDownList queriesDropDown;
        protected HtmlTableRow generationDescriptionRow;
        protected HtmlTableRow generationListRow;
        protected ListView viewGeneration;
        protected HtmlTableRow templateHeaderRow;
        protected Label templateHeaderLabel;
        protected HtmlTableRow templateDescriptionRow;
        protected HtmlTableRow templateListRow;
        protected ListView viewTemplates;
        protected HiddenField selectedGeneration;
        protected HiddenField selectedTemplate;
        #endregion

        #region Properties

        /// <summary>
        /// Stored in view state and false by default; when true, pre-render tries to preselect the
        /// default generation builder for the selected query instead of the template.
        /// </summary>
        public bool UseFastTrack
        {
            get { return ViewState.Get("UseFastTrack", false); }
            set { ViewState.Set("UseFastTrack", value); }
        }


        /// <summary>
        /// Uses the user's choice in the combo box only when the configured level is below the
        /// default; EnsureChildControls guarantees the combo box exists before it is read. Feeds
        /// both GenerationMetadata and FormViewTemplateBuilderManager.
        /// </summary>
        private string Compatibility
        {
            get
            {
                var defaultLevel = FormConfigurationUtility.DefaultCompatibilityLevel;
                if (FormConfigurationUtility.CompatibilityLevel < defaultLevel)
                {
                    EnsureChildControls();
                    return CompatibilityComboBox.SelectedValue;
                }
                else
                {
                    return defaultLevel.ToString();
                }
            }
        }

        public string ViewName
        {
            get { return ViewState.Get<string>("ViewName"); }
            set { ViewState.Set("ViewName", value); }
        }

        public string DefaultQueryName
        {
            get { return ViewState.Get<string>("DefaultQueryName"); }
            set { ViewState.Set("DefaultQueryName", value); }
        }

        internal FormViewTemplate FormViewTemplate
        {
            get { return formViewTemplate; }
        }

        protected EntityDataModel DataModel
        {
            get { return this.Model.DataModel; }
        }

        protected DesigntimeEntityModelFactory EntityModelFactory
        {
            get { return this.Model.EntityModelFactory; }
        }

        /// <summary>
        /// SaveTo treats Guid.Empty here as no generation selected and then falls back to
        /// TemplateType.
        /// </summary>
        protected Guid GenerationType
        {
            get
            {
                Guid generationType;
                GuidUtil.TryParse(selectedGeneration.Value, out generationType);
                return generationType;
            }
            private set
            {
                selectedGeneration.Value = value.ToString();
            }
        }

        protected Guid TemplateType
        {
            get
            {
                Guid templateType;
                GuidUtil.TryParse(selectedTemplate.Value, out templateType);
                return templateType;
            }
            private set
            {
                selectedTemplate.Value = value.ToString();
            }
        }

        protected string SelectedQuery
        {
            get { return this.queriesDropDown.SelectedValue; }
        }

        /// <summary>
        /// Created on first use with a single UIGenerationEntityModelInspector and handed to
        /// UIGenerationModelFactory.
        /// </summary>
        private List<IDesigntimeEntityModelInspector> Inspectors
        {
            get
            {
                if (inspectors == null)
                {
                    inspectors = new List<IDesigntimeEntityModelInspector>();
                    inspectors.Add(new UIGenerationEntityModelInspector());
                }

                return inspectors;
            }
        }

        /// <summary>
        /// Chosen from Compatibility on first access and cached, so a later change of Compatibility
        /// on this instance does not replace it.
        /// </summary>
        private IUIGenerationMetadataProvider GenerationMetadata
        {
            get
            {
                if (generationMetadata == null)
                {
                    this.generationMetadata = UIGenerationMetadataProviderFactory.GetProvider(this.Compatibility);
                }

                return generationMetadata;
            }
        }

        /// <summary>
        /// Built over DataModel with the inspectors and this control; ModelBuilder depends on it.
        /// </summary>
        private DesigntimeEntityModelFactory UIGenerationModelFactory
        {
            get
            {
                if (uiGenerationModelFactory == null)
                {
                    uiGenerationModelFactory = new DesigntimeEntityModelFactory(this.DataModel, Inspectors, this);
                }
                return uiGenerationModelFactory;
            }
        }

        /// <summary>
        /// Combines the factory and metadata; GetQuery and SaveTo resolve query names through it.
        /// </summary>
        private ModelUIBuilder ModelBuilder
        {
            get
            {
                if (modelBuilder == null)
                {
                    modelBuilder = ModelUIBuilder.Create(UIGenerationModelFactory, GenerationMetadata);
                }

                return modelBuilder;
            }
        }

        /// <summary>
        /// Resolved through EnsureModel on every access; DataModel and EntityModelFactory read
        /// through it.
        /// </summary>
        private IDataModel Model
        {
            get
            {
                this.EnsureModel();

                return model;
            }
        }

        /// <summary>
        /// True when the container has at least one query or query reference.
        /// </summary>
        private bool ShowGenerationSection
        {
            get
            {
                return EntityModelFactory.Builder.Container.Queries.Count() > 0
                    || EntityModelFactory.Builder.Container.QueryReferences.Count() > 0;
            }
        }

        /// <summary>
        /// Gets the form view template builder manager appropriate for the current compatibility level.
        /// </summary>
        private FormViewTemplateBuilderManager FormViewTemplateBuilderManager
        {
            // Not cached: the manager is fetched again on each access, for the current
            // Compatibility.
            get { return FormViewTemplateBuilderManagerFactory.GetBuilderManager(Compatibility); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clearing Initialized makes the next pre-render rebind the query drop-down and
        /// re-evaluate compatibility panel visibility.
        /// </summary>
        public void Invalidate()
        {
            Initialized = false;
        }

        public override void SaveTo(IFormDefinition formActivity)
        {
            FormViewTemplateBuilder builder = null;
            FormViewTemplateBuilderContext context = new FormViewTemplateBuilderContext(formActivity, EntityModelFactory, this);
            // Generation takes precedence whenever its hidden field holds a non-empty id; the
            // query builder for the selected query is attached so the generation builder knows
            // what to generate from.
            if (GenerationType != Guid.Empty)
            {
                builder = FormViewTemplateBuilderManager.GetFormViewTemplateBuilder(GenerationType);
                context.QueryUIBuilder = this.ModelBuilder.GetQuery(SelectedQuery);
            }
            else
            {
                builder = FormViewTemplateBuilderManager.GetFormViewTemplateBuilder(TemplateType);
            }

            // Set after both branches so either kind of builder receives the view name.
            context.ViewName = ViewName;

            builder.Build(context);

            // The result is read from the context after Build and exposed through the
            // FormViewTemplate property.
            this.formViewTemplate = context.FormViewTemplate;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Handlers are attached here so that every DataBind in LoadTemplates and
            // LoadGenerations fills the item cells.
            viewGeneration.ItemDataBound += this.OnViewGenerationItemDataBound;
            viewTemplates.ItemDataBound += this.OnViewTemplateItemDataBound;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Runs only until Initialized is set; Invalidate re-enables it.
            if (!this.Initialized)
            {
                if (FormConfigurationUtility.CompatibilityLevel < FormConfigurationUtility.DefaultCompatibilityLevel)
                    this.CompatibilityPanel.Visible = true;

                // Query and query reference names are merged and sorted case-insensitively, e.g.
                // queries "Orders" and reference "accounts" give "accounts", "Orders". Duplicates
                // are not removed, so a name present in both collections appears twice.
                this.queriesDropDown.DataSource = this.EntityModelFactory.Builder.Container.Queries
                    .Select(q => q.Name)
                    .Concat(this.EntityModelFactory.Builder.Container.QueryReferences.Select(q => q.Name))
                    .OrderBy(q => q, StringComparer.OrdinalIgnoreCase);

                this.queriesDropDown.DataBind();
                // With no queries, the drop-down is disabled.
                this.queriesDropDown.Enabled = (this.queriesDropDown.Items.Count > 0);

                queriesDropDown.TrySetSelectedValue(this.DefaultQueryName);

                this.Initialized = true;
            }

            // Both lists are rebound on every pre-render; the generation list depends on
            // SelectedQuery, so changing the query changes the builders offered.
            LoadTemplates();
            LoadGenerations();
            
            this.templateHeaderLabel.Text = this.ShowGenerationSection ? "Option 2 - Create View from Template" : "Create View from Template";
            generationDescriptionRow.Visible = generationHeaderRow.Visible = generationListRow.Visible = this.ShowGenerationSection;
            
            // Defaults are reset on every pre-render, overwriting any posted value, so SaveTo must
            // run earlier in the request to see the user's choice.
            GenerationType = Guid.Empty;
            TemplateType  = BlankForm;

            // When a default builder exists for the selected query, generation is selected and the
            // template id is cleared, so SaveTo takes the generation branch.
            if (UseFastTrack)
            {
                var query = GetQuery(SelectedQuery);
                if (query != null)
                {
                    var builder = FormViewTemplateBuilderManager.GetDefaultFormViewTemplateBuilder(query);

                    if (builder != null)
                    {
                        GenerationType = builder.Id;
                        TemplateType = Guid.Empty;
                    }
                }
            }

            this.RegisterControlOnClient(this.selectedGeneration);
            this.RegisterControlOnClient(this.selectedTemplate);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Doubled braces escape the CSS block in string.Format; the URL resolves from
            // "~/Web/UI/UXStudio/Resources/Images/formTemplate_over.png".
            this.templateWrapperSelectedCss.Text = string.Format(@"
<style type=""text/css"">
    .templateWrapperSelected
    {{
        background-image: url('{0}');
    }}
</style>
", ResolveUrl("~/Web/UI/" + imagePath + "formTemplate_over.png"));

            base.Render(writer);
        }

        /// <summary>
        /// Non-data items are skipped. For each template builder, this fills the name and icon,
        /// stores its id in the cell's templateId attribute, and builds a tooltip from display name
        /// plus description after a blank line, e.g. "Contact" and "Simple layout" give
        /// "Contact\n\nSimple layout".
        /// </summary>
        private void OnViewTemplateItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType != ListViewItemType.DataItem)
                return;

            var item = (ListViewDataItem) e.Item;
            var template = (FormViewTemplateBuilder) item.DataItem;
            item.FindControl<Label>("templateName").Text = template.DisplayName;
            item.FindControl<Image>("templateIcon").ImageUrl = ResolveUrl(template.LargeIconPath);

            var wrapper = item.FindControl<HtmlTableCell>("templateWrapper");

            wrapper.Attributes["templateId"] = template.Id.ToString();
            var title = template.DisplayName;
            if (!string.IsNullOrEmpty(template.Description))
            {
                title += "\n\n" + template.Description;
            }
            wrapper.Attributes["title"] = title;
        }

        /// <summary>
        /// Mirrors the template handler for the generation list, but writes the builder id to the
        /// typeId attribute of the typeWrapper cell.
        /// </summary>
        private void OnViewGenerationItemDataBound(object sender, ListViewItemEventArgs e)
        {
            if (e.Item.ItemType != ListViewItemType.DataItem)
                return;

            var item = (ListViewDataItem) e.Item;
            var template = (FormViewTemplateBuilder) item.DataItem;
            item.FindControl<Label>("typeName").Text = template.DisplayName;
            item.FindControl<Image>("templateIcon").ImageUrl = ResolveUrl(template.LargeIconPath);

            var wrapper = item.FindControl<HtmlTableCell>("typeWrapper");
            wrapper.Attributes["typeId"] = template.Id.ToString();
            String title = template.DisplayName;
            if (!string.IsNullOrEmpty(template.Description))
            {
                title += "\n\n" + template.Description;
            }
            wrapper.Attributes["title"] = title;
        }

        /// <summary>
        /// When no query matches the selection, the list is bound to null so it renders no items.
        /// </summary>
        private void LoadGenerations()
        {
            var entityQuery = this.GetQuery(SelectedQuery);
            if (entityQuery != null)
            {
                viewGeneration.DataSource = FormViewTemplateBuilderManager.GetApplicableFormViewTemplateBuilders(entityQuery);
                viewGeneration.DataBind();
            }
            else
            {
                viewGeneration.DataSource = null;
                viewGeneration.DataBind();
            }
        }

        private void LoadTemplates()
        {
            // Builders whose id is Guid.Empty are left out of the template list.
            viewTemplates.DataSource = FormViewTemplateBuilderManager.GetFormViewTemplateBuilders(false).Where(tb => tb.Id != Guid.Empty);
            viewTemplates.DataBind();
        }

        /// <summary>
        /// Returns the EntityQuery of the named query, or null when ModelBuilder returns no query
        /// for that name.
        /// </summary>
        private EntityQuery GetQuery(string queryName)
        {
            var query = this.ModelBuilder.GetQuery(queryName);
            if (query != null)
                return query.EntityQuery;

            return null;
        }

        /// <summary>
        /// Checks the page first, then walks from this control up the Parent chain and caches the
        /// first IDataModel found. If none is found, model stays null and the search repeats on the
        /// next access.
        /// </summary>
        private void EnsureModel()
        {
            if (this.model == null)
            {
                if (this.Page is IDataModel)
                {
                    this.model = (IDataModel) this.Page;
                    return;
                }

                for (var parent = (Control) this; parent != null; parent = parent.Parent)
                {
                    if (parent is IDataModel)
                    {
                        this.model = (IDataModel) parent;
                        return;
                    }
                }
            }
        }
        #endregion
    }
}
