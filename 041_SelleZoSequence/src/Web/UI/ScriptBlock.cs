using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Resources;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.IO;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Web.UI
{
    /// <summary>
    /// Child content is kept as controls and treated as script. It is either rendered in place or
    /// registered under a key. The block is never visible and never themed.
    /// </summary>
    [ParseChildren(false), PersistChildren(true), NonVisualControl, Designer("SelleZo.Sequence.Web.UI.Design.ScriptBlockDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"), Themeable(false)]
    public class ScriptBlock : Control
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptBlock"/> class.
        /// </summary>
        public ScriptBlock()
        { }

        /// <summary>
        /// Gets or sets a value indicating whether the script is registered with the script manager instead of being rendered in place.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the script is registered with the script manager; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false), SelleZo.Sequence.ComponentModel.RsCategoryEx("CmControlCategoryBehavior")]
        public bool RegisterWithScriptManager
        {
            get { return ViewState.Get<bool>("RegisterWithScriptManager"); }
            set { ViewState.Set<bool>("RegisterWithScriptManager", value); }
        }

        /// <summary>
        /// Gets or sets the registration scope.
        /// </summary>
        /// <value>The registration scope.</value>
        [SelleZo.Sequence.ComponentModel.RsCategoryEx("CmControlCategoryBehavior")]
        public ScriptRegistrationScope RegistrationScope
        {
            get { return ViewState.Get<ScriptRegistrationScope>("RegistrationScope"); }
            set { ViewState.Set<ScriptRegistrationScope>("RegistrationScope", value); }
        }

        /// <summary>
        /// Gets or sets the registration key.
        /// </summary>
        /// <value>The registration key.</value>
        [DefaultValue("")]
        [SelleZo.Sequence.ComponentModel.RsCategoryEx("CmControlCategoryBehavior")]
        public string RegistrationKey
        {
            get { return ViewState.Get<string>("RegistrationKey"); }
            set { ViewState.Set<string>("RegistrationKey", value); }
        }

        /// <summary>
        /// Gets or sets the registration mode.
        /// </summary>
        /// <value>The registration mode.</value>
        [DefaultValue(ScriptRegistrationMode.ClientScriptBlock)]
        [SelleZo.Sequence.ComponentModel.RsCategoryEx("CmControlCategoryBehavior")]
        public ScriptRegistrationMode RegistrationMode
        {
            get { return ViewState.Get<ScriptRegistrationMode>("RegistrationMode"); }
            set { ViewState.Set<ScriptRegistrationMode>("RegistrationMode", value); }
        }

        /// <summary>
        /// Gets or sets the ID of the <see cref="T:System.Web.UI.UpdatePanel"/> the script is registered with.
        /// </summary>
        /// <returns>A string that contains the value of the ID property of the <see cref="T:System.Web.UI.UpdatePanel"/>.</returns>
        [DefaultValue(null)]
        [TypeConverter(typeof(ControlIDConverter<UpdatePanel>))]
        [SelleZo.Sequence.ComponentModel.RsCategoryEx("CmControlCategoryBehavior")]
        public string UpdatePanelID
        {
            get { return ViewState.Get<string>("UpdatePanelID"); }
            set { ViewState.Set<string>("UpdatePanelID", value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control will respond to AJAX callbacks.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [enable partial rendering]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false), SelleZo.Sequence.ComponentModel.RsCategoryEx("CmControlCategoryBehavior")]
        public bool EnablePartialRendering
        {
            get { return ViewState.Get<bool>("EnablePartialRendering"); }
            set { ViewState.Set<bool>("EnablePartialRendering", value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether themes apply to this control.
        /// </summary>
        /// <returns>true if themes apply to this control; otherwise, false, and the default is false.</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool EnableTheming
        {
            get { return base.EnableTheming; }
            set { }
        }

        /// <summary>
        /// Gets or sets the unique ID of the skin to apply to the control.
        /// </summary>
        /// <returns>A string that contains the skin ID. The default is <see cref="F:System.String.Empty"/>.</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string SkinID
        {
            get { return base.SkinID; }
            set { }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a server control is rendered as UI on the page.
        /// </summary>
        /// <returns>true if the control is visible; otherwise, false. The default is true.</returns>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool Visible
        {
            get { return base.Visible; }
            set { }
        }

        /// <summary>
        /// Renders the children into a trimmed string for registration.
        /// </summary>
        internal string GetScriptBlockString()
        {
            StringBuilder sb = new StringBuilder();
            HtmlTextWriter writer = new HtmlTextWriter(new StringWriter(sb));
            RenderScript(writer);
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Control.PreRender"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected sealed override void OnPreRender(EventArgs e)
        {
            // Registration runs in PreRender, and Render then writes nothing for a registered
            // block, so the script is emitted once.
            if (!this.DesignMode)
            {
                if (RegisterWithScriptManager)
                    RegisterScriptBlock();
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Sends server control content to a provided <see cref="T:System.Web.UI.HtmlTextWriter"/> object, which writes the content to be rendered on the client.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> object that receives the server control content.</param>
        protected sealed override void Render(HtmlTextWriter writer)
        {
            if (!RegisterWithScriptManager)
                RenderScript(writer);
        }

        /// <summary>
        /// Registers the script block.
        /// </summary>
        protected virtual void RegisterScriptBlock()
        {
            // With partial rendering, the ScriptManager static methods are used against a control.
            // Otherwise Page.ClientScript is used against a type.
            ScriptRegistrationScope scope = RegistrationScope;

            if (EnablePartialRendering)
            {
                Control control = null;
                string updatepanelid = this.UpdatePanelID;

                // A set UpdatePanelID forces control scope whatever RegistrationScope says.
                if (!string.IsNullOrEmpty(updatepanelid))
                    scope = ScriptRegistrationScope.Control;

                if (scope == ScriptRegistrationScope.Control)
                {
                    if (!string.IsNullOrEmpty(updatepanelid))
                    {
                        // An UpdatePanelID that FindControl cannot resolve throws rather than
                        // falling back.
                        control = FindControl(updatepanelid);
                        if (control == null)
                            throw SelleZo.Sequence.Utility.ThrowUtilEx.WebScriptControlUpdatePanelNotFound(this.ID, updatepanelid);
                    }
                    else
                    {
                        // Without an ID, the nearest enclosing UpdatePanel is used, and failing
                        // that, the block itself.
                        control = FindUpdatePanel();
                    }

                    if (control == null)
                        control = this;
                }
                else
                {
                    control = this.Page;
                }

                RegisterScriptBlock(control, control.GetType());
            }
            else
            {
                // The type is part of the registration identity, so the same key under control
                // scope and page scope registers twice.
                Type type = (scope == ScriptRegistrationScope.Control ? this.GetType() : this.Page.GetType());
                RegisterScriptBlock(type);
            }
        }

        /// <summary>
        /// Registers the script block.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="type">The type.</param>
        protected virtual void RegisterScriptBlock(Control control, Type type)
        {
            RegisterScriptBlock(control, type, this.RegistrationMode);
        }

        /// <summary>
        /// Registers the script block.
        /// </summary>
        /// <param name="type">The type.</param>
        protected virtual void RegisterScriptBlock(Type type)
        {
            RegisterScriptBlock(type, this.RegistrationMode);
        }

        /// <summary>
        /// When overridden in a derived class, sends script content to a provided <see cref="T:System.Web.UI.HtmlTextWriter"/> object, which writes the content to be rendered on the client.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> object that receives the script content.</param>
        protected virtual void RenderScript(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }

        private Control FindUpdatePanel()
        {
            for (Control parent = this.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is UpdatePanel)
                    return parent;
            }

            return null;
        }

        private void RegisterScriptBlock(Control control, Type type, ScriptRegistrationMode mode)
        {
            // The key defaults to UniqueID so that each instance registers its own script. Blocks
            // given the same explicit key share one registration.
            string key = this.RegistrationKey;

            if (string.IsNullOrEmpty(key))
                key = this.UniqueID;

            string scriptString = (GetScriptBlockString());
            
            // An empty block is replaced with an empty script element. Because script tags are not
            // added here (last argument false), the children must supply their own script element.
            if (string.IsNullOrEmpty(scriptString))
                scriptString = "<script></script>";

            if (mode == ScriptRegistrationMode.ClientScriptBlock)
            {
                ScriptManager.RegisterClientScriptBlock(
                    control,
                    type,
                    key,
                    scriptString,
                    false);
            }
            else
            {
                ScriptManager.RegisterStartupScript(
                    control,
                    type,
                    key,
                    scriptString,
                    false);
            }
        }

        private void RegisterScriptBlock(Type type, ScriptRegistrationMode mode)
        {
            string key = this.RegistrationKey;

            if (string.IsNullOrEmpty(key))
                key = this.UniqueID;

            // As above, the rendered content must contain its own script element, because
            // ClientScript is told not to add one.
            string scriptString = GetScriptBlockString();

            if (mode == ScriptRegistrationMode.ClientScriptBlock)
            {
                this.Page.ClientScript.RegisterClientScriptBlock(
                    type,
                    key,
                    scriptString,
                    false);
            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(
                    type,
                    key,
                    scriptString,
                    false);
            }
        }
    }
}
