using System;
using System.Collections.ObjectModel;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>What the user can do with a window.</summary>
    [Flags]
    public enum WindowBehaviors
    {
        None = 0,
        Resize = 1,
        Minimize = 2,
        Close = 4,
        Pin = 8,
        Maximize = 16,
        Move = 32,
        Reload = 64,
        Default = Resize | Minimize | Close | Pin | Maximize | Move | Reload
    }

    /// <summary>
    /// The settings windows and their manager share; a manager's settings are those of the
    /// windows it opens from script.
    /// </summary>
    public abstract partial class RadWindowBase
    {
        public virtual WindowBehaviors Behaviors
        {
            get { return GetViewStateValue("Behaviors", WindowBehaviors.Default); }
            set { ViewState["Behaviors"] = value; }
        }

        public virtual bool Modal
        {
            get { return GetViewStateValue("Modal", false); }
            set { ViewState["Modal"] = value; }
        }

        public virtual bool VisibleStatusbar
        {
            get { return GetViewStateValue("VisibleStatusbar", true); }
            set { ViewState["VisibleStatusbar"] = value; }
        }

        public virtual bool VisibleOnPageLoad
        {
            get { return GetViewStateValue("VisibleOnPageLoad", false); }
            set { ViewState["VisibleOnPageLoad"] = value; }
        }

        public virtual bool ShowContentDuringLoad
        {
            get { return GetViewStateValue("ShowContentDuringLoad", true); }
            set { ViewState["ShowContentDuringLoad"] = value; }
        }

        /// <summary>The page is loaded again each time the window is shown.</summary>
        public virtual bool ReloadOnShow
        {
            get { return GetViewStateValue("ReloadOnShow", false); }
            set { ViewState["ReloadOnShow"] = value; }
        }

        /// <summary>Name of the client function called when the window closes.</summary>
        public virtual string OnClientClose
        {
            get { return GetViewStateValue("OnClientClose", string.Empty); }
            set { ViewState["OnClientClose"] = value; }
        }

        /// <summary>The client script files the window needs; none with no page to load them in.</summary>
        protected virtual System.Collections.Generic.IEnumerable<ScriptReference> GetScriptReferences()
        {
            return ScriptRegistrar.GetScriptReferences(GetType());
        }
    }

    /// <summary>
    /// A window showing the page at NavigateUrl, opened by clicking the element OpenerElementID
    /// names (or from script). It is written as a hidden element carrying its settings in data
    /// attributes for the client script; VisibleOnPageLoad writes it shown.
    /// </summary>
    [ParseChildren(true)]
    public partial class RadWindow : RadWindowBase
    {
        public virtual string NavigateUrl
        {
            get { return GetViewStateValue("NavigateUrl", string.Empty); }
            set { ViewState["NavigateUrl"] = value; }
        }

        public virtual string OpenerElementID
        {
            get { return GetViewStateValue("OpenerElementID", string.Empty); }
            set { ViewState["OpenerElementID"] = value; }
        }

        public virtual string Title
        {
            get { return GetViewStateValue("Title", string.Empty); }
            set { ViewState["Title"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute("data-navigate-url", ResolveClientUrl(NavigateUrl));
            if (!string.IsNullOrEmpty(OpenerElementID))
                writer.AddAttribute("data-opener", OpenerElementID);
            if (!string.IsNullOrEmpty(Title))
                writer.AddAttribute(HtmlTextWriterAttribute.Title, Title);
            writer.AddAttribute("data-behaviors", ((int)Behaviors).ToString(System.Globalization.CultureInfo.InvariantCulture));
            writer.AddAttribute("data-modal", Modal ? "true" : "false");
            writer.AddAttribute("data-reload-on-show", ReloadOnShow ? "true" : "false");
            if (!string.IsNullOrEmpty(OnClientClose))
                writer.AddAttribute("data-onclientclose", OnClientClose);
            if (!VisibleOnPageLoad)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }
    }

    /// <summary>
    /// Holds windows (its Windows are its child controls, written inside it) and opens further
    /// ones from script with its own settings.
    /// </summary>
    public class RadWindowManager : RadWindowBase
    {
        private WindowCollection windows;

        public WindowCollection Windows
        {
            get { return windows ?? (windows = new WindowCollection(this)); }
        }

        public sealed class WindowCollection : Collection<RadWindow>
        {
            private readonly RadWindowManager owner;

            internal WindowCollection(RadWindowManager owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, RadWindow item)
            {
                base.InsertItem(index, item);
                owner.Controls.AddAt(index, item);
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                owner.Controls.RemoveAt(index);
            }

            protected override void SetItem(int index, RadWindow item)
            {
                base.SetItem(index, item);
                owner.Controls.RemoveAt(index);
                owner.Controls.AddAt(index, item);
            }

            protected override void ClearItems()
            {
                owner.Controls.Clear();
                base.ClearItems();
            }
        }
    }
}
