/*
 * Edits a message template definition that keeps one template text per culture. The cultures come
 * from the system languages table, and Templates holds the text for each culture name in
 * ViewState, seeded from Definition. A single expression builder shows the text of
 * SelectedCulture. Switching culture, validating and saving all first copy the builder text back
 * into Templates through SaveCurrentTemplate. Save then writes the non-empty texts to a new
 * definition or updates the existing one, where empty texts remove that culture's template.
 */
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Web.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Messaging
{
    public partial class MessageTemplateEditor : SystemDefinitionObjectEditorUserControl<ISystemDefinitionObject>
    {
        public override Guid SystemTableId
        {
            get { return new Guid("7CEA03CD-A117-4DE0-98CD-0DCF24C9EA67"); }
        }

        /// <summary>
        /// Editing the definition with this id disables the name text box in OnPreRender.
        /// </summary>
        private Guid DefaultTemplateId
        {
            get { return new Guid("5a20263d-4b1b-40fb-a508-7cf0ee23b099"); }
        }

        private EntityDataModel dataModel;
        /// <summary>
        /// The model is fetched from the service the first time it is read, and the same instance
        /// is reused for the life of this control.
        /// </summary>
        private EntityDataModel DataModel
        {
            get
            {
                if (dataModel == null)
                {
                    var service = GetService<IEntityDataModelService>();
                    dataModel = service.GetDataModel((EntityNamespace)"sys:Integration");
                }

                return dataModel;
            }
        }

        public MessageTemplateDefinition Definition
        {
            get { return ViewState.Get<MessageTemplateDefinition>("Definition"); }
            set { ViewState.Set("Definition", value); }
        }

        public bool IsNew
        {
            get { return ViewState.Get<bool>("IsNew"); }
            set { ViewState.Set("IsNew", value); }
        }

        /// <summary>
        /// EnsureChildControls makes sure ExpressionBuilder exists before its Expression is read or
        /// set.
        /// </summary>
        private string Expression
        {
            get
            {
                EnsureChildControls();
                return ExpressionBuilder.Expression;
            }
            set
            {
                EnsureChildControls();
                ExpressionBuilder.Expression = value;
            }
        }

        private bool Initialized
        {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set("Initialized", value); }
        }

        private IEnumerable<System.Globalization.CultureInfo> cultures;
        /// <summary>
        /// Cached per control instance. GetCultures runs its data query once, but the projection
        /// and sorting it returns are deferred and run again each time the sequence is enumerated.
        /// </summary>
        private IEnumerable<System.Globalization.CultureInfo> Cultures
        {
            get
            {
                if (cultures == null)
                {
                    cultures = GetCultures();
                }

                return cultures;
            }
        }

        /// <summary>
        /// Contains the templates per culture.
        /// </summary>
        private Dictionary<string, string> Templates
        {
            // Each culture name has a key once EnsureTemplates has run, so indexing by a loaded
            // culture name does not fail.
            get
            {
                EnsureTemplates();
                return ViewState.Get<Dictionary<string, string>>("Templates");
            }
        }

        private string SelectedCulture
        {
            // Falls back to "en-US" when nothing is stored. Templates lookups by SelectedCulture
            // need this name to be one of the loaded cultures.
            get { return ViewState.Get<string>("SelectedCulture", "en-US"); }
            set { ViewState.Set("SelectedCulture", value); }
        }

        protected override ITextControl ControlToValidateForSpecialCharacters
        {
            get { return NameTextBox; }
        }

        /// <summary>
        /// The validator is created in code, runs only on the server because it reads the ViewState
        /// dictionary, and does not show its message inline.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            var validator = new CustomValidator();
            validator.ID = "TemplateRequiredFieldValidator";
            validator.SetFocusOnError = true;
            validator.ErrorMessage = string.Format(RsAlerts.Required, RsFieldLabels.Template);
            validator.Display = ValidatorDisplay.None;
            validator.EnableClientScript = false;
            validator.ServerValidate += TemplateValidate;

            WorkflowCodeExpressionBuilderPlaceHolder.Controls.Add(validator);
        }

        /// <summary>
        /// Load all the templates and create a dictionary instance containing the translation for each culture.
        /// </summary>
        private void EnsureTemplates()
        {
            // Built once per ViewState; later changes are made in place through the Templates
            // indexer.
            if (ViewState["Templates"] == null)
            {
                var templates = new Dictionary<string, string>();
                foreach (var culture in Cultures)
                {
                    string template = string.Empty;
                    if (Definition != null)
                    {
                        Definition.TryGetTemplate(culture.Name, out template);
                    }

                    templates.Add(culture.Name, template);
                }

                ViewState["Templates"] = templates;
            }
        }

        private IEnumerable<System.Globalization.CultureInfo> GetCultures()
        {
            DataTable cultures;
            var workflowDefinitionService = GetService<IWorkflowDefinitionService>();
            // Each row's fldCulture value becomes a CultureInfo, and the cultures are sorted by
            // display name for the drop-down list.
            workflowDefinitionService.DataManager.GetDataTable(new Guid(DbSystemTableDataSourceDefinition.TableLanguages), out cultures);
            return cultures.AsEnumerable()
                .Select(r => GlobalizationInfo.CreateCulture(r.Field<string>("fldCulture")))
                .OrderBy(c => c.DisplayName);
        }

        /// <summary>
        /// The editor text is saved first, so text typed for the current culture counts. For
        /// example, if only fr-FR has text in the builder, it is stored and the check passes.
        /// </summary>
        private void TemplateValidate(Object source, ServerValidateEventArgs args)
        {
            // Save the last template the user edited
            SaveCurrentTemplate();

            args.IsValid = Templates.Any(t => !string.IsNullOrEmpty(t.Value));
        }

        protected void OnExpressionBuilderRetrieveRuntime(object sender, RetrieveExpressionArgumentsEventArgs e)
        {
            // Setup the runtime object for the epxression editor.
            e.RuntimeArguments = new object[] { new MessageTemplateExpressionProperties() };
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Labels are localized and HTML encoded on the first request only, and postbacks keep
            // them.
            if (!IsPostBack)
            {
                NameLabel.Text = AntiXss.HtmlEncode(RsFieldLabels.Name);
                TemplateLabel.Text = AntiXss.HtmlEncode(RsFieldLabels.Template);
                CultureLabel.Text = AntiXss.HtmlEncode(RsFieldLabels.CultureLabel);
                NameRequiredFieldValidator.ErrorMessage = string.Format(RsAlerts.Required, RsFieldLabels.Name);
            }

            if (!Initialized)
            {
                try
                {
                    CultureDropDownList.DataSource = Cultures;
                    CultureDropDownList.DataTextField = "DisplayName";
                    CultureDropDownList.DataValueField = "Name";
                    CultureDropDownList.DataBind();

                    if (Definition != null)
                    {
                        NameTextBox.Text = Definition.Name;
                        NameTextBox.Enabled = Definition.Id != DefaultTemplateId;

                        // If the template is empty it means that the key doesn't exist.
                        // Try to get another culture that is not empty and assume it as the selected culture.
                        if (string.IsNullOrEmpty(Templates[SelectedCulture]))
                        {
                            var culture = Templates.FirstOrDefault(t => !string.IsNullOrEmpty(t.Value));
                            if (!string.IsNullOrEmpty(culture.Value))
                            {
                                SelectedCulture = culture.Key;
                            }
                        }
                    }

                    // The stored text is HTML decoded before it is shown, while
                    // SaveCurrentTemplate stores the builder text as it is.
                    Expression = WebUtility.HtmlDecode(Templates[SelectedCulture]);
                    CultureDropDownList.SelectedValue = SelectedCulture;
                }
                finally
                {
                    // Set in finally, so a failure during setup is not retried on later postbacks.
                    Initialized = true;
                }
            }

            SpecialCharactersErrorMessage = RsAlerts.NameSpecialCharacter2;

            // Registered on every render so the tree view's client handler is always defined.
            Page.ClientScript.RegisterStartupScript(GetType(), "MessageTemplateEditor", GetOnTreeViewClientNodeSelectedScript(), true);

            base.OnPreRender(e);
        }

        protected void OnCultureDropDownListSelectedIndexChanged(object sender, EventArgs e)
        {
            // The outgoing culture's text must be saved before SelectedCulture changes, otherwise
            // those edits would be lost.
            SaveCurrentTemplate();

            SelectedCulture = CultureDropDownList.SelectedValue;
            Expression = WebUtility.HtmlDecode(Templates[SelectedCulture]);
        }

        public void Save()
        {
            SaveCurrentTemplate();

            if (!Page.IsValid)
            {
                // Someone modified the post and disabled the javascript validation.
                // Skip saving and return to the same state so the user can see the validation errors.
                return;
            }

            try
            {
                if (IsNew)
                {
                    // A new definition gets only the cultures that have text. Afterwards
                    // Definition is stored and IsNew is cleared, so a second Save updates this
                    // definition instead of adding another.
                    var definition = new MessageTemplateDefinition(NameTextBox.Text);
                    foreach (var template in Templates)
                    {
                        if (!string.IsNullOrEmpty(template.Value))
                        {
                            definition.SetTemplate(template.Value, template.Key);
                        }
                    }

                    AddSystemDefinitionObject(definition);

                    Definition = definition;
                    IsNew = false;
                }
                else
                {
                    if (Definition == null)
                    {
                        throw new InvalidOperationException(Rs.ExMessageTemplateDefinitionRequired);
                    }

                    Definition.Name = NameTextBox.Text;

                    // In an existing definition, a culture whose text was cleared has its template
                    // removed rather than stored as empty.
                    foreach (var template in Templates)
                    {
                        if (string.IsNullOrEmpty(template.Value))
                        {
                            Definition.RemoveTemplate(template.Key);
                        }
                        else
                        {
                            Definition.SetTemplate(template.Value, template.Key);
                        }
                    }

                    UpdateSystemDefinitionObject(Definition);
                }
            }
            catch
            {
                throw;
            }
        }

        public void Delete()
        {
            if (!Page.IsValid)
            {
                // Someone modified the post and disabled the javascript validation.
                // Skip deleting and return to the same state so the user can see the validation errors.
                return;
            }

            try
            {
                var systemDefinitionObject = (ISystemDefinitionObject)Definition;
                // A definition that was never added is not deleted, so nothing happens for a new
                // template.
                if (!IsNew)
                {
                    DeleteSystemDefinitionObject(systemDefinitionObject.Id);
                }
            }
            catch
            {
                throw;
            }
        }

        private void SaveCurrentTemplate()
        {
            // Stores the builder text under the current culture's key.
            Templates[SelectedCulture] = Expression;
        }

        private static string GetOnTreeViewClientNodeSelectedScript()
        {
            // When the cursor is outside the sqcsharp and sqstringexpression modes, '@body' is
            // inserted as a block that checks @isHtmlBody. Every other value is wrapped in a {{:
            // }} tag.
            return @"function onTreeViewClientNodeSelected(value) {
                    var codeTextBox = $find(ExpressionCodeTextBox.id);
                    var mode = codeTextBox.getModeAtCursor(), modeName = mode.altName || mode.name;
                    if (modeName != 'sqcsharp' && modeName != 'sqstringexpression' && value === '@body')
                    {
                        value = '{{#if (@isHtmlBody)}}\r\n{{= @body }}\r\n{{#else}}\r\n{{: @body }}\r\n{{#endif}}';
                    }
                    else
                    {
                        value = '{{: ' + value + '}}';
                    }

                    codeTextBox.setValueAtCursor(value);
                    codeTextBox.focus();
                }";
        }
    }
}
