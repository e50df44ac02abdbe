/*
 * Web control that edits an expression either as plain text in a TextBox or as rich content in an
 * Editor, and picks between the two by ExpressionFormat. OnInit forces CreateChildControls to
 * build both children early, and most public properties call EnsureChildControls and then forward
 * to the TextBox. In OnPreRender the control registers with the page's ScriptManager, adds the
 * jQuery includes, copies its size to both children and hides the one not in use. Render then
 * registers the script descriptors, which give the client component the format and the client IDs
 * of both children.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Utility;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Client.Web.UI.Controls;

    /// <summary>
    /// ValidationProperty makes validators read Text, which returns the value of whichever child
    /// matches the current format.
    /// </summary>
    [ValidationProperty("Text")]
    public class ExpressionTextBox : WebControl, IScriptControl
    {
        /// <summary>
        /// Assigned only in CreateChildControls; the private properties below call
        /// EnsureChildControls before returning them.
        /// </summary>
        TextBox expressionTextControl;
        Editor expressionEditorControl;
        /// <summary>
        /// Filled on first read of the ScriptManager property and reused after that.
        /// </summary>
        ScriptManager scriptManager;

        /// <summary>
        /// Kept in view state and true when never set. When false, no script control or descriptors
        /// are registered, but the jQuery includes are still added.
        /// </summary>
        [DefaultValue(true)]
        public bool EnableClientScript
        {
            get { return this.ViewState.Get<bool>("EnableClientScript", true); }
            set { this.ViewState.Set<bool>("EnableClientScript", value); }
        }

        /// <summary>
        /// Stored in view state through GetProperty, so before any set it returns
        /// default(SqExpressionFormat), the enum's zero value.
        /// </summary>
        public SqExpressionFormat ExpressionFormat
        {
            get
            {
                return GetProperty<SqExpressionFormat>("ExpressionFormat");
            }
            set
            {
                SetProperty<SqExpressionFormat>("ExpressionFormat", value);
            }
        }

        /// <summary>
        /// The setter also switches the editor's active mode, Design for true and Html for false;
        /// the getter reads only the editor's flag.
        /// </summary>
        public bool EnableHtmlDesigntime
        {
            get
            {
                EnsureChildControls();

                return expressionEditorControl.EnableHtmlDesigntime;
            }
            set
            {
                EnsureChildControls();

                expressionEditorControl.EnableHtmlDesigntime = value;

                if (value)
                    ExpressionEditorControl.ActiveEditMode = EditModes.Design;
                else
                    ExpressionEditorControl.ActiveEditMode = EditModes.Html;
            }
        }
        
        /// <summary>
        /// Reads the TextBox unless the format is HtmlString, in which case it reads the Editor
        /// content. The setter writes the same value to both children.
        /// </summary>
        public string Text
        {
            get
            {
                if (!HtmlEditorMode)
                    return ExpressionTextControl.Text;
                else
                    return ExpressionEditorControl.Content;
            }
            set
            {
                ExpressionEditorControl.Content = ExpressionTextControl.Text = value;
            }
        }

        /// <summary>
        /// This property and the ones after it forward only to the plain-text TextBox and do not
        /// affect the Editor used in HtmlString mode.
        /// </summary>
        public virtual bool AutoPostBack
        {
            get
            {
                EnsureChildControls();

                return ExpressionTextControl.AutoPostBack;
            }
            set
            {
                EnsureChildControls();

                ExpressionTextControl.AutoPostBack = value;
            }
        }

        public virtual bool CausesValidation
        {
            get
            {
                EnsureChildControls();

                return ExpressionTextControl.CausesValidation;
            }
            set
            {
                EnsureChildControls();

                ExpressionTextControl.CausesValidation = value;
            }
        }

        public virtual int Columns
        {
            get
            {
                EnsureChildControls();

                return ExpressionTextControl.Columns;
            }
            set
            {
                EnsureChildControls();

                ExpressionTextControl.Columns = value;
            }
        }

        public virtual int MaxLength
        {
            get
            {
                EnsureChildControls();

                return ExpressionTextControl.MaxLength;
            }
            set
            {
                EnsureChildControls();

                ExpressionTextControl.MaxLength = value;
            }
        }

        public virtual bool ReadOnly
        {
            get
            {
                EnsureChildControls();

                return ExpressionTextControl.ReadOnly;
            }
            set
            {
                EnsureChildControls();

                ExpressionTextControl.ReadOnly = value;
            }
        }

        public virtual int Rows
        {
            get
            {
                EnsureChildControls();

                return ExpressionTextControl.Rows;
            }
            set
            {
                EnsureChildControls();

                ExpressionTextControl.Rows = value;
            }
        }

        /// <summary>
        /// In any format other than HtmlString, OnPreRender overwrites this with MultiLine, so a
        /// value set here does not survive to rendering.
        /// </summary>
        public virtual TextBoxMode TextMode
        {
            get
            {
                EnsureChildControls();

                return ExpressionTextControl.TextMode;
            }
            set
            {
                EnsureChildControls();

                ExpressionTextControl.TextMode = value;
            }
        }

        public virtual string ValidationGroup
        {
            get
            {
                EnsureChildControls();

                return ExpressionTextControl.ValidationGroup;
            }
            set
            {
                EnsureChildControls();

                ExpressionTextControl.ValidationGroup = value;
            }
        }

        public virtual bool Wrap
        {
            get
            {
                EnsureChildControls();

                return ExpressionTextControl.Wrap;
            }
            set
            {
                EnsureChildControls();

                ExpressionTextControl.Wrap = value;
            }
        }

        bool HtmlEditorMode
        {
            get { return ExpressionFormat == SqExpressionFormat.HtmlString; }
        }

        TextBox ExpressionTextControl
        {
            get
            {
                EnsureChildControls();

                return expressionTextControl;
            }
        }

        Editor ExpressionEditorControl
        {
            get
            {
                EnsureChildControls();

                return expressionEditorControl;
            }
        }

        /// <summary>
        /// Looked up once from the current page and then cached. It throws when the control has no
        /// Page yet or the page has no ScriptManager, so do not read it before the control sits in
        /// a page.
        /// </summary>
        ScriptManager ScriptManager
        {
            get
            {
                if (scriptManager == null)
                {
                    Page page = Page;

                    if (page == null)
                        throw ThrowUtilEx.WebCommonPageCannotBeNull();

                    scriptManager = ScriptManager.GetCurrent(page);

                    if (scriptManager == null)
                        throw ThrowUtilEx.WebCommonScriptManagerRequired(ID);
                }

                return scriptManager;
            }
        }

        /// <summary>
        /// Creates the children at Init so they already exist when view state and posted values are
        /// loaded.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            EnsureChildControls();
        }

        /// <summary>
        /// Adds the TextBox first and then the Editor, each with a fixed ID; both client IDs are
        /// later passed to the script component.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            expressionTextControl = new TextBox
            {
                ID = "expressionTextControl",
                CssClass = "textControl"
            };

            Controls.Add(expressionTextControl);

            expressionEditorControl = new Editor
            {
                ID = "expressionHtmlControl",
                SkinID = "DefaultEditor",
                EnableResize = false,
                CssClass = "htmlControl",
                SupportsExpressions = true
            };

            Controls.Add(expressionEditorControl);
        }

        /// <summary>
        /// Besides the base attributes, writes the current format and Text as attributes of the
        /// outer element.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);

            writer.AddAttribute("expressionFormat", ExpressionFormat.ToString());
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
        }

        /// <summary>
        /// Writes the markup first and then registers descriptors, under the same condition that
        /// made OnPreRender call RegisterScriptControl.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);

            if (EnableClientScript && !DesignMode)
                ScriptManager.RegisterScriptDescriptors(this);
        }

        /// <summary>
        /// Registration with the ScriptManager happens before base.OnPreRender. The jQuery includes
        /// are added after it whether or not client script is enabled.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (EnableClientScript && !DesignMode)
                ScriptManager.RegisterScriptControl<ExpressionTextBox>(this);

            base.OnPreRender(e);

            RegisterJQueryScripts();

            // Both children take this control's Width and Height, so set the size here rather than
            // on a child.
            ExpressionTextControl.Width = Width;
            ExpressionTextControl.Height = Height;

            ExpressionEditorControl.Width = Width;
            ExpressionEditorControl.Height = Height;

            // Only the child for the current format is rendered; plain-text mode also forces the
            // TextBox to MultiLine.
            if (HtmlEditorMode)
            {
                ExpressionEditorControl.Visible = true;
                ExpressionTextControl.Visible = false;
            }
            else
            {
                ExpressionTextControl.Visible = true;
                ExpressionEditorControl.Visible = false;
                ExpressionTextControl.TextMode = TextBoxMode.MultiLine;
            }
        }

        /// <summary>
        /// Adds three includes in a fixed order: jQuery, then jQuery UI, then a third script. Each
        /// comes from the application's Shared Resources folder unless an appSettings key supplies
        /// another URL. The method is virtual, so a subclass can change the set.
        /// </summary>
        protected virtual void RegisterJQueryScripts()
        {
            RegisterJavaScriptInclude
            (
                "sequence.jquery",
                    "jquery",
                        VirtualPathUtility.ToAbsolute("~/Shared Resources") + "/js/jQuery/jquery.min.js"
            );

            RegisterJavaScriptInclude
            (
                "sequence.jquery-ui",
                    "jquery-ui",
                        VirtualPathUtility.ToAbsolute("~/Shared Resources") + "/js/jQuery/jquery-ui.min.js"
            );

            RegisterJavaScriptInclude
            (
                    "sequence.jquery-ui-trans",
                        "jquery-ui-trans",
                            VirtualPathUtility.ToAbsolute("~/Shared Resources") + "/js/jQuery/jquery-ui-trans.js"
            );
        }

        /// <summary>
        /// Returns one descriptor for the client type with four initial properties, or an empty
        /// array when client script is disabled. For example, in HtmlString mode _htmlMode is true
        /// and _htmlEditor holds the Editor's client ID.
        /// </summary>
        protected virtual IEnumerable<ScriptDescriptor> GetScriptDescriptors()
        {
            if (EnableClientScript)
            {
                List<ScriptDescriptor> script = new List<ScriptDescriptor>();

                ScriptComponentDescriptor control = new ScriptControlDescriptor("SelleZo.Sequence.Design.Web.UI.Expressions.ExpressionTextBox", ClientID);

                control.AddProperty("_expressionFormat", ExpressionFormat.ToString());
                control.AddProperty("_htmlMode", HtmlEditorMode);
                control.AddProperty("_htmlEditor", ExpressionEditorControl.ClientID);
                control.AddProperty("_plainTextEditorId", expressionTextControl.ClientID);

                script.Add(control);

                return script;
            }

            return new ScriptDescriptor[0];
        }

        /// <summary>
        /// Points at the embedded ExpressionTextBox.js in this assembly, with NotifyScriptLoaded
        /// turned off.
        /// </summary>
        protected virtual IEnumerable<ScriptReference> GetScriptReference()
        {
            if (EnableClientScript)
            {
                ScriptReference resource = new ScriptReference("SelleZo.Sequence.Design.Web.UI.EmbeddedResources.ExpressionTextBox.js", typeof(ExpressionTextBox).Assembly.FullName);

                resource.NotifyScriptLoaded = false;

                return new ScriptReference[] { resource };
            }

            return new ScriptReference[0];
        }

        /// <summary>
        /// A non-empty appSettings value replaces the default url. With a ScriptManager on the page
        /// the include is registered through it, keyed by this control's type; otherwise it goes
        /// through the page's ClientScript, keyed by the Page type.
        /// </summary>
        void RegisterJavaScriptInclude(string appSettingsKey, string key, string url)
        {
            string externalUrl = ConfigurationManager.AppSettings[appSettingsKey];

            if (!string.IsNullOrEmpty(externalUrl))
                url = externalUrl;

            if (ScriptManager.GetCurrent(Page) != null)
                ScriptManager.RegisterClientScriptInclude(this, GetType(), key, url);
            else
                Page.ClientScript.RegisterClientScriptInclude(typeof(Page), key, url);
        }

        /// <summary>
        /// Returns default(T) when the key was never set; a stored value of another type makes the
        /// cast throw.
        /// </summary>
        T GetProperty<T>(string propertyName)
        {
            object value = ViewState[propertyName];

            if (value == null)
                return default(T);

            return (T)value;
        }

        void SetProperty<T>(string propertyName, T propertyValue)
        {
            ViewState[propertyName] = propertyValue;
        }

        /// <summary>
        /// The explicit IScriptControl members delegate to the protected virtual methods, so
        /// subclasses override those methods instead.
        /// </summary>
        IEnumerable<ScriptDescriptor> IScriptControl.GetScriptDescriptors()
        {
            return GetScriptDescriptors();
        }

        IEnumerable<ScriptReference> IScriptControl.GetScriptReferences()
        {
            return GetScriptReference();
        }
    }
}
