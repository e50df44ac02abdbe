/*
 * Base class for pages that edit a consumer definition across postbacks. On the first request the
 * definition is read from the options value in the query string. After that it travels in a hidden
 * form field serialized with LosFormatter, written in SaveViewState and read back in
 * LoadViewState. Subclasses can change the hidden field name and the way options are created.
 */
namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    using System.IO;
    using System.Web.UI;
    using SelleZo.Sequence.Design.Web.UI;
    // using SelleZo.Sequence.SAPConnector.Definitions; (no such namespace: it would hide the Definitions model class)

    public abstract class SAPConsumerPage : SequencePage
    {
        /// <summary>
        /// Read only through Definition. It is assigned only by deserializing either the initial
        /// options value or the posted hidden field.
        /// </summary>
        private SAPConsumerDefinition definition;
        private SAPConsumerPageOptions options;

        protected SAPConsumerPage()
        { }

        protected SAPConsumerDefinition Definition
        {
            get { return definition; }
        }

        /// <summary>
        /// Serves both as the hidden field name and as the LosFormatter MAC key modifier, so
        /// writing and reading must use the same name.
        /// </summary>
        protected virtual string DefinitionClientName
        {
            get { return "__SAPDefinition"; }
        }

        internal SAPConsumerPageOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = CreateWizardOptions();
                }

                return options;
            }
        }

        protected override void CreateChildControls()
        {
            // The query-string state is used only on the first request. On postbacks LoadViewState
            // supplies the definition from the form.
            if (!Page.IsPostBack)
            {
                string state = Options.Value;
                if (!string.IsNullOrEmpty(state))
                {
                    LoadStateFromString(state);
                }
            }

            base.CreateChildControls();
        }

        protected override void LoadViewState(object savedState)
        {
            // Must match the one-element array built in SaveViewState, with the base state at
            // index 0.
            object[] e = (object[])savedState;
            base.LoadViewState(e[0]);

            // The definition is read from the posted hidden field, not from view state itself. An
            // empty field leaves the definition unchanged.
            string definitionString = Page.Request.Form[DefinitionClientName];
            if (!string.IsNullOrEmpty(definitionString))
            {
                LosFormatter formatter = CreateDefinitionFormatter();
                definition = (SAPConsumerDefinition)formatter.Deserialize(definitionString);
            }
        }

        protected override object SaveViewState()
        {
            string definitionString = string.Empty;

            if (definition != null)
            {
                LosFormatter formatter = CreateDefinitionFormatter();
                StringWriter writer = new StringWriter();
                formatter.Serialize(writer, Definition);

                definitionString = writer.ToString();
            }

            // Under a ScriptManager the field is registered through it so partial postbacks keep
            // it. Otherwise the page's ClientScript registers it. An empty string is written when
            // there is no definition.
            if (ScriptManager.GetCurrent(this) != null)
            {
                ScriptManager.RegisterHiddenField(this, DefinitionClientName, definitionString);
            }
            else
            {
                this.Page.ClientScript.RegisterHiddenField(DefinitionClientName, definitionString);
            }

            return new object[] { base.SaveViewState() };
        }

        /// <summary>
        /// Virtual so subclasses can build options differently. By default the options come from
        /// the current request's query string.
        /// </summary>
        internal virtual SAPConsumerPageOptions CreateWizardOptions()
        {
            return new SAPConsumerPageOptions(this, Page.Request.Url.Query);
        }

        private LosFormatter CreateDefinitionFormatter()
        {
            // MAC is enabled, so a posted string must carry a valid MAC for this key modifier
            // before it is deserialized.
            return new LosFormatter(true, DefinitionClientName);
        }

        private void LoadStateFromString(string state)
        {
            if (state != null && state.Length > 0)
            {
                LosFormatter formatter = CreateDefinitionFormatter();
                definition = (SAPConsumerDefinition)formatter.Deserialize(state);
            }
        }
    }
}
