/*
 * Lets a user pick a data-source parameter type and name, and shows the matching source editor for
 * it. The type list comes from an embedded XML resource bound to the type combo box. Choosing a
 * type builds a new parameter by reflection and moves the old name and default value onto it. The
 * child editors sit in ParameterEditorPanel with one visible at a time, and the visible one holds
 * the current Parameter. Changes from the name box, the type box or any child editor all come out
 * as the single ParameterChanged event.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.Parameters
{
    public partial class ParameterEditor : UserControl
    {
        #region Private Fields

        /// <summary>
        /// Read once per AppDomain from the embedded ParameterTypes.xml: one entry per parameter
        /// type the editor offers, its value the type's assembly-qualified name.
        /// </summary>
        private static readonly string parameterTypesXml = LoadFromResource();

        /// <summary>
        /// Cache of the visible child editor. It is reset to null whenever the editor may change,
        /// so ActiveEditor searches the panel again.
        /// </summary>
        private ParameterSourceEditor activeEditor;

        #endregion Private Fields

        #region Private Controls

        protected Label ParameterNameLabel;

        protected TextBox ParameterNameTextBox;

        protected Label ParametersTypeLabel;

        protected RadComboBox ParametersTypeComboBox;

        protected Panel ParameterEditorPanel;

        protected StaticParameterEditor StaticParameterEditor;

        protected ProfileParameterEditor ProfileParameterEditor;

        protected CookieParameterEditor CookieParameterEditor;

        protected FormParameterEditor FormParameterEditor;

        protected QueryStringParameterEditor QueryStringParameterEditor;

        protected SessionParameterEditor SessionParameterEditor;

        protected ControlParameterEditor ControlParameterEditor;

        protected ExpressionParameterEditor ExpressionParameterEditor;

        protected TemplateControlParameterEditor TemplateControlParameterEditor;

        protected XmlDataSource ParametersDataSource;

        #endregion Private Controls

        #region Public Properties

        /// <summary>
        /// The cache field is not kept across postbacks, so after a postback the editor is found
        /// again by its Visible flag, which controls restore from view state. SingleOrDefault
        /// relies on SetActiveEditor leaving exactly one editor visible. With none visible the
        /// result is null, and with more than one it throws.
        /// </summary>
        private ParameterSourceEditor ActiveEditor
        {
            get
            {
                if (activeEditor == null)
                {
                    activeEditor = ParameterEditorPanel.Controls.OfType<ParameterSourceEditor>()
                                        .SingleOrDefault(e => e.Visible);
                }
                return activeEditor;
            }
        }

        /// <summary>
        /// Reads from the active editor, so it is null when no editor is visible. The setter clears
        /// the cache and calls EnsureChildControls first, so the panel and its editors exist before
        /// SetActiveEditor touches them. It then sets the combo value to the assembly-qualified
        /// type name, the same form the XML list uses for its values.
        /// </summary>
        public Parameter Parameter
        {
            get
            {
                if (ActiveEditor != null)
                {
                    return ActiveEditor.Parameter;
                }
                return null;
            }

            set
            {
                activeEditor = null;
                EnsureChildControls();
                SetActiveEditor(value);
                ParametersTypeComboBox.SelectedValue = value.GetType().AssemblyQualifiedName;
                ParameterNameTextBox.Text = value.Name;
            }
        }

        /// <summary>
        /// Applied to the name, type and active editor controls in OnPreRender, so a change made
        /// while postback events run still shows on this render. true is passed as the fallback
        /// when view state holds no value.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this.ViewState.Get<bool>("enabled", true);
            }
            set
            {
                this.ViewState.Set<bool>("enabled", value);
            }
        }

        /// <summary>
        /// Shows or hides only the name label and box. It is read in OnPreRender, like Enabled.
        /// </summary>
        public bool DisplayName
        {
            get
            {
                return this.ViewState.Get<bool>("displayName", true);
            }
            set
            {
                this.ViewState.Set<bool>("displayName", value);
            }
        }

        #endregion Public Properties

        #region Public Events

        /// <summary>
        /// Raised after the name, the type or any value in the active source editor changes.
        /// </summary>
        public event EventHandler<EventArgs> ParameterChanged;

        #endregion Public Events

        #region Control Lifecycle Event Handlers

        /// <summary>
        /// Raises the <see cref="E:Load" /> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Handlers on child events are not kept between requests, so every child editor is
            // hooked up again on each load. Hidden editors are hooked too, so switching editors
            // needs no new subscription.
            foreach (var editor in ParameterEditorPanel.Controls.OfType<ParameterSourceEditor>())
            {
                editor.ParameterChanged += OnParameterSourceChanged;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            ParameterNameLabel.Visible = DisplayName;
            ParameterNameTextBox.Visible = DisplayName;
            ParametersTypeComboBox.Enabled = Enabled;
            ParameterNameTextBox.Enabled = Enabled;
            ParameterNameLabel.Enabled = Enabled;
            ParametersTypeLabel.Enabled = Enabled;
            // Only the visible editor gets the Enabled value. Hidden ones keep whatever they had
            // until they become active.
            if (ActiveEditor != null)
            {
                ActiveEditor.Enabled = Enabled;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Binds the cached type list to the data source that fills the type combo box.
            ParametersDataSource.Data = parameterTypesXml;
        }

        #endregion Control Lifecycle Event Handlers

        #region Control Event Handlers

        protected void OnParametersTypeComboBoxSelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // The selected value is an assembly-qualified name. Passing false makes Type.GetType
            // return null instead of throwing when the name cannot be resolved, and then nothing
            // changes.
            Type type = Type.GetType(ParametersTypeComboBox.SelectedValue, false);
            if (type != null)
            {
                // Activator.CreateInstance needs a public parameterless constructor on the chosen
                // type.
                Parameter p = (Parameter)Activator.CreateInstance(type);
                // The name and default value are read from the old parameter before the switch,
                // because after SetActiveEditor the Parameter property returns the new one.
                // Example: changing a static parameter named Id with default 5 to a
                // QueryStringParameter gives a QueryStringParameter still named Id with default 5.
                string name = ActiveEditor.Parameter.Name;
                string defaultValue = ActiveEditor.Parameter.DefaultValue;
                activeEditor = null;
                SetActiveEditor(p);
                // These write through Parameter into the parameter of the newly active editor.
                Parameter.Name = name;
                Parameter.DefaultValue = defaultValue;
                OnParameterChanged();
            }
        }

        protected void OnParameterNameTextBoxTextChanged(object sender, System.EventArgs e)
        {
            // Writes straight into the active editor's parameter, which that editor keeps in its
            // view state.
            Parameter.Name = ParameterNameTextBox.Text;
            OnParameterChanged();
        }

        #endregion Control Event Handlers

        /// <summary>
        /// Matches on the exact runtime type, so a subclass of a listed type finds no editor. In
        /// that case, and for null, the visibility of the editors is left untouched. Otherwise
        /// every editor in the panel is hidden, the chosen one is shown and handed the parameter,
        /// and the cache points at it.
        /// </summary>
        private void SetActiveEditor(Parameter parameter)
        {
            if (parameter != null)
            {
                activeEditor = null;
                ParameterSourceEditor editor;
                if (parameter.GetType() == typeof(Parameter))
                {
                    editor = StaticParameterEditor;
                }
                else if (parameter.GetType() == typeof(ControlParameter))
                {
                    editor = ControlParameterEditor;
                }
                else if (parameter.GetType() == typeof(FormParameter))
                {
                    editor = FormParameterEditor;
                }
                else if (parameter.GetType() == typeof(QueryStringParameter))
                {
                    editor = QueryStringParameterEditor;
                }
                else if (parameter.GetType() == typeof(CookieParameter))
                {
                    editor = CookieParameterEditor;
                }
                else if (parameter.GetType() == typeof(SessionParameter))
                {
                    editor = SessionParameterEditor;
                }
                else if (parameter.GetType() == typeof(ProfileParameter))
                {
                    editor = ProfileParameterEditor;
                }
                else if (parameter.GetType() == typeof(ExpressionParameter))
                {
                    editor = ExpressionParameterEditor;
                }
                else if (parameter.GetType() == typeof(TemplateControlParameter))
                {
                    editor = TemplateControlParameterEditor;
                }
                else
                {
                    editor = null;
                }

                if (editor != null)
                {
                    var parameterEditors = ParameterEditorPanel.Controls.OfType<ParameterSourceEditor>();
                    foreach (var e in parameterEditors)
                    {
                        e.Visible = false;
                    }
                    editor.Visible = true;
                    // The editor's setter builds its own child controls before it loads the
                    // parameter's values into them.
                    editor.Parameter = parameter;
                    activeEditor = editor;
                }
            }
        }

        private void OnParameterSourceChanged(object sender, System.EventArgs e)
        {
            OnParameterChanged();
        }

        private void OnParameterChanged()
        {
            if (ParameterChanged != null)
            {
                ParameterChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs once, from the static field initializer. GetManifestResourceStream returns null
        /// when the name is not found. The StreamReader constructor then throws, and that surfaces
        /// as a type initialization failure of this control.
        /// </summary>
        private static string LoadFromResource()
        {
            string result = null;
            string resourceName = "SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource.ParameterTypes.xml";

            using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)))
            {
                result = reader.ReadToEnd();
            }

            return result;
        }
    }
}
