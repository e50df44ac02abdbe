/*
 * Renders a script element that can point at an external file through Src and carry async, defer,
 * type and any extra attributes. The attributes live in a separate case-insensitive StateBag
 * wrapped in an AttributeCollection. Both are created on first use, and the bag is saved and
 * loaded together with the base view state as a Pair. When Src is set, registration with
 * ScriptManager or ClientScript uses the resolved URL instead of the base behaviour. At render
 * time Src is rewritten to a client URL or a fingerprinted one before the attributes are written.
 */
namespace SelleZo.Sequence.Web.UI
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Extensions.Utility;

    [Designer("SelleZo.Sequence.Web.UI.Design.ScriptControlDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class ScriptControl : ScriptBlock, IAttributeAccessor
    {
        /// <summary>
        /// Created lazily and stays null until attributes are touched or loaded, which lets
        /// SaveViewState and GetAttribute skip it.
        /// </summary>
        private IStateManager attributeStorage;
        private System.Web.UI.AttributeCollection attributes;

        public ScriptControl()
        {
        }

        [UrlProperty]
        [DefaultValue("")]
        [BasicUIBrowsable(true)]
        [RsCategoryEx("CmControlCategoryBehavior")]
        public string Src
        {
            get
            {
                // Src is stored as the "src" attribute, so it is rendered with the other
                // attributes, and an unset value reads back as an empty string.
                string src = this.Attributes["src"];
                if (src == null)
                {
                    return string.Empty;
                }
                else
                {
                    return src;
                }
            }

            set
            {
                // An empty string is stored as null, so setting empty and never setting read back
                // the same way.
                if (value != null && value.Length == 0)
                {
                    value = null;
                }
                this.Attributes["src"] = value;
            }
        }

        [DefaultValue(false)]
        [BasicUIBrowsable(true)]
        [RsCategoryEx("CmControlCategoryBehavior")]
        public bool Async
        {
            // Reads false when the value was never set.
            get { return ViewState.Get<bool>("Async"); }
            set { ViewState.Set<bool>("Async", value); }
        }

        [DefaultValue(false)]
        [BasicUIBrowsable(true)]
        [RsCategoryEx("CmControlCategoryBehavior")]
        public bool Defer
        {
            get { return ViewState.Get<bool>("Defer"); }
            set { ViewState.Set<bool>("Defer", value); }
        }

        [DefaultValue("")]
        [TypeConverter(typeof(ScriptTypeTypeConverter))]
        [RsCategoryEx("CmControlCategoryBehavior")]
        public string Type
        {
            // Stored as the "type" attribute, with the same empty-to-null handling as Src.
            get
            {
                string type = this.Attributes["type"];
                if (type == null)
                {
                    return string.Empty;
                }
                else
                {
                    return type;
                }
            }

            set
            {
                if (value != null && value.Length == 0)
                {
                    value = null;
                }
                this.Attributes["type"] = value;
            }
        }

        /// <summary>
        /// Gets the collection of arbitrary attributes (for rendering only)
        /// that do not correspond to properties on the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Web.UI.AttributeCollection Attributes
        {
            get
            {
                if (attributes == null)
                {
                    if (attributeStorage == null)
                    {
                        // The true argument makes the bag ignore case. Tracking starts at once if
                        // the control already tracks view state, so changes made from now on are
                        // saved.
                        attributeStorage = new StateBag(true);
                        if (IsTrackingViewState)
                        {
                            attributeStorage.TrackViewState();
                        }
                    }
                    attributes = new System.Web.UI.AttributeCollection((StateBag)attributeStorage);
                }
                return attributes;
            }
        }

        /// <summary>
        /// Makes the control's own ViewState keys case-insensitive.
        /// </summary>
        protected override bool ViewStateIgnoresCase
        {
            get { return true; }
        }

        /// <summary>
        /// Expects the Pair built by SaveViewState: First holds the base state and Second the
        /// attribute state. The bag may be created here before the Attributes wrapper exists, and
        /// the wrapper later reuses it.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                var pair = (Pair)savedState;
                base.LoadViewState(pair.First);
                if (pair.Second != null)
                {
                    if (attributeStorage == null)
                    {
                        attributeStorage = new StateBag(true);
                        if (IsTrackingViewState)
                        {
                            attributeStorage.TrackViewState();
                        }
                    }
                    attributeStorage.LoadViewState(pair.Second);
                }
            }
        }

        protected override object SaveViewState()
        {
            Pair ret = null;
            object baseState = base.SaveViewState();
            object attributeState = null;
            if (attributeStorage != null)
            {
                attributeState = attributeStorage.SaveViewState();
            }

            // Returns null when neither part has state, so an untouched control adds nothing to
            // the page's view state.
            if (baseState == null && attributeState == null)
            {
                return ret;
            }
            else
            {
                return new Pair(baseState, attributeState);
            }
        }

        /// <summary>
        /// With a Src, the registration key defaults to the lower-cased resolved URL, so
        /// "Scripts/App.js" and "scripts/app.js" share one key for the same type. ClientScriptBlock
        /// mode registers an include of the URL; any other mode registers the startup string from
        /// GetScriptBlockString.
        /// </summary>
        protected override void RegisterScriptBlock(Control control, Type type)
        {
            string src = this.Src;
            if (string.IsNullOrEmpty(src))
            {
                base.RegisterScriptBlock(control, type);
            }
            else
            {
                src = this.ResolveClientUrl(src);
                string registrationKey = this.RegistrationKey;
                if (string.IsNullOrEmpty(registrationKey))
                {
                    registrationKey = src.ToLower();
                }

                if (this.RegistrationMode == ScriptRegistrationMode.ClientScriptBlock)
                {
                    ScriptManager.RegisterClientScriptInclude(control, type, registrationKey, src);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(control, type, registrationKey, this.GetScriptBlockString(), false);
                }
            }
        }

        /// <summary>
        /// Makes the same choice as the overload above, through Page.ClientScript instead of
        /// ScriptManager.
        /// </summary>
        protected override void RegisterScriptBlock(Type type)
        {
            string src = this.Src;
            if (string.IsNullOrEmpty(src))
            {
                base.RegisterScriptBlock(type);
            }
            else
            {
                src = this.ResolveClientUrl(src);
                string registrationKey = this.RegistrationKey;
                if (string.IsNullOrEmpty(registrationKey))
                {
                    registrationKey = src.ToLower();
                }

                if (this.RegistrationMode == ScriptRegistrationMode.ClientScriptBlock)
                {
                    this.Page.ClientScript.RegisterClientScriptInclude(type, registrationKey, src);
                }
                else
                {
                    this.Page.ClientScript.RegisterStartupScript(type, registrationKey, this.GetScriptBlockString(), false);
                }
            }
        }

        /// <summary>
        /// Writes the opening tag without closing it, adds the bare async and defer attributes,
        /// then the other attributes, then closes it with '&gt;' before the base writes the body.
        /// </summary>
        protected override void RenderScript(HtmlTextWriter writer)
        {
            writer.WriteBeginTag("script");
            if (this.Async)
            {
                writer.Write(" async");
            }

            if (this.Defer)
            {
                writer.Write(" defer");
            }
            this.RenderAttributes(writer);

            writer.Write('>');
            base.RenderScript(writer);
            writer.WriteEndTag("script");
        }

        private void RenderAttributes(HtmlTextWriter writer)
        {
            string src = this.Src;
            if (!string.IsNullOrEmpty(src))
            {
                // A src with a query string is only resolved to a client URL; otherwise the result
                // of ResolveUrl is passed through UrlUtility.GetFingerprint. The rewritten value
                // is stored back into the "src" attribute.
                if (src.Contains("?"))
                {
                    this.Attributes["src"] = this.ResolveClientUrl(src);
                }
                else
                {
                    this.Attributes["src"] = UrlUtility.GetFingerprint(ResolveUrl(src));
                }
            }

            // The id is written only when ID is set, and it uses ClientID rather than ID.
            if (this.ID != null)
            {
                writer.WriteAttribute("id", this.ClientID);
            }

            this.Attributes.Render(writer);
        }

        #region IAttributeAccessor Members

        /// <summary>
        /// Returns null without creating the storage when no attribute has ever been set or loaded.
        /// </summary>
        string IAttributeAccessor.GetAttribute(string key)
        {
            if (attributeStorage == null)
            {
                return null;
            }
            return this.Attributes[key];
        }

        void IAttributeAccessor.SetAttribute(string key, string value)
        {
            this.Attributes[key] = value;
        }
        #endregion

        /// <summary>
        /// Passes the four script MIME type strings to its base; it is the TypeConverter for the
        /// Type property.
        /// </summary>
        internal sealed class ScriptTypeTypeConverter : StandardValuesStringTypeConverter
        {
            public ScriptTypeTypeConverter()
                : base(new string[] {
                    "text/ecmascript", "text/jscript",
                    "text/javascript", "text/vbscript"
                })
            {
            }
        }
    }
}
