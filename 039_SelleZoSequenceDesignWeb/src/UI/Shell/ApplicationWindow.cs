/*
 * Hosts the designer shell as one server control that renders in one of three ways, chosen by the
 * query string. With no dtewindow value it builds a main panel holding the optional ribbon
 * template, an ApplicationFrame and the optional footer, and that frame renders an iframe pointing
 * back to the same page with dteRenderMode=frameset. That second request writes a complete
 * frameset document built from the root FrameWindow and ends the response. With a dtewindow value,
 * only the named window found in the FrameWindow tree is rendered, in content mode. OnInit stores
 * the instance in HttpContext.Items so the static GetActiveWindow and GetWindow can reach it later
 * in the same request.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Shell
{
    [ParseChildren(true)]
    public class ApplicationWindow : Control, INamingContainer
    {
        /// <summary>
        /// Naming container for controls instantiated from RibbonTemplate, giving them their own ID
        /// scope; its CssClass is assigned only at render time.
        /// </summary>
        private sealed class RibbonTemplateContainer : Panel, INamingContainer
        {
            internal RibbonTemplateContainer()
            {
            }
        }

        private sealed class FooterTemplateContainer : Panel, INamingContainer
        {
            internal FooterTemplateContainer()
            {
            }
        }

        /// <summary>
        /// Outer panel of the main view; it carries the host control's ClientID as its element id,
        /// so client script that uses the ApplicationWindow's ID finds this element.
        /// </summary>
        [SupportsEventValidation]
        private sealed class MainWindow : Panel
        {
            private ApplicationWindow app;

            internal MainWindow(ApplicationWindow owner)
            {
                this.app = owner;
            }

            protected override void AddAttributesToRender(HtmlTextWriter writer)
            {
                base.AddAttributesToRender(writer);
                // The id attribute is written only when the host has an explicit ID.
                if (!String.IsNullOrEmpty(app.ID))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, app.ClientID);
                }
            }
        }

        private sealed class ApplicationFrame : Panel
        {
            private ApplicationWindow app;

            internal ApplicationFrame(ApplicationWindow owner)
            {
                this.app = owner;
            }

            /// <summary>
            /// Used only for frameset requests: the panel's children, in practice the root
            /// FrameWindow, are rendered into a buffer and wrapped in an XHTML frameset document
            /// whose head includes app.Head.
            /// </summary>
            internal void RenderFrameSet(HtmlTextWriter writer)
            {
                var frame = new StringBuilder();
                var frameWriter = new HtmlTextWriter(new System.IO.StringWriter(frame));

                // Calls the base RenderContents directly because the override below would emit the
                // iframe instead of the frameset children.
                base.RenderContents(frameWriter);

                writer.Write(@"
<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Frameset//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-frameset.dtd"">
    <html xmlns=""http://www.w3.org/1999/xhtml"">
    <head>
    <style>
    html{ height: 100%; }
    </style>
    " + app.Head + @"
    </head>" + frame);

                writer.Write("</html>");
            }

            protected override void RenderContents(HtmlTextWriter writer)
            {
                // The children still go through their render pass, but their output is thrown away
                // so that only the iframe reaches the page.
                var discardedWriter = new HtmlTextWriter(new System.IO.StringWriter(new StringBuilder()));
                base.RenderContents(discardedWriter);

                var src = app.Frame.Url;
                if (src.Length == 0)
                {
                    src = app.GetWindowUrl(app.Frame);
                }
                // Example: with Url empty on /d.aspx?x=1, GetWindowUrl gives "/d.aspx?x=1" and
                // this appends "&dteRenderMode=frameset"; with Url "f.aspx" the result is
                // "f.aspx?dteRenderMode=frameset".
                src += (src.IndexOf('?') < 0 ? "?" : "&") + "dteRenderMode=frameset";

                writer.Write("<iframe id=\"dteAppFrame\" style=\"width:100%; height:100%;\" frameborder=\"0\" src=\"" + HttpUtility.HtmlAttributeEncode(src) + "\"></iframe>");
            }
        }

        private MainWindow rootControl;
        private RibbonTemplateContainer ribbonContainer;
        private FooterTemplateContainer footerContainer;
        private ApplicationFrame applicationFrame;

        /// <summary>
        /// Guards the one-time lookup in ActiveWindow, so the result, including null, is cached for
        /// the control's lifetime.
        /// </summary>
        private bool activeWindowInitialized;
        /// <summary>
        /// Parsed copy of the request query string, built once and then edited in place by every
        /// GetWindowUrl call.
        /// </summary>
        NameValueCollection pageQueryString;

        /// <summary>
        /// Templates are kept in fields rather than view state, so they must be assigned again on
        /// every request, which markup parsing does.
        /// </summary>
        private ITemplate ribbonTemplate;
        private ITemplate footerTemplate;

        public ApplicationWindow()
        {
        }

        [
        Browsable(false),
        DefaultValue(null),
        PersistenceMode(PersistenceMode.InnerProperty),
        TemplateContainer(typeof(ApplicationWindow))
        ]
        public ITemplate RibbonTemplate
        {
            get
            {
                return ribbonTemplate;
            }
            set
            {
                ribbonTemplate = value;
                // Marks the hierarchy as stale so the next EnsureChildControls rebuilds it with
                // the new template.
                ResetChildControlsCreated();
            }
        }

        public string RibbonCssClass
        {
            // Null when unset; Render then falls back to the default class name.
            get { return ViewState["RibbonCssClass"] as string; }
            set { ViewState["RibbonCssClass"] = value; }
        }

        [
        Browsable(false),
        DefaultValue(null),
        PersistenceMode(PersistenceMode.InnerProperty),
        TemplateContainer(typeof(ApplicationWindow))
        ]
        public ITemplate FooterTemplate
        {
            get
            {
                return footerTemplate;
            }
            set
            {
                footerTemplate = value;
                ResetChildControlsCreated();
            }
        }

        public string FooterCssClass
        {
            get { return ViewState["FooterCssClass"] as string; }
            set { ViewState["FooterCssClass"] = value; }
        }

        public string CssClass
        {
            get { return ViewState["CssClass"] as string; }
            set { ViewState["CssClass"] = value; }
        }

        [Browsable(false)]
        public override ControlCollection Controls
        {
            get
            {
                // Building the children before returning means outside code never sees an empty,
                // unbuilt collection.
                EnsureChildControls();
                return base.Controls;
            }
        }

        [Themeable(false), PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public WindowCollection Windows
        {
            get
            {
                // Windows, Head and Url all delegate to the root Frame, so inner properties in
                // markup fill the FrameWindow directly.
                return Frame.Windows;
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public string Head
        {
            get
            {
                return Frame.Head;
            }
            set
            {
                Frame.Head = value;
            }
        }

        public string Url
        {
            get { return Frame.Url; }
            set { Frame.Url = value; }
        }

        private FrameWindow frame;
        internal FrameWindow Frame
        {
            get
            {
                if (frame == null)
                {
                    // Created lazily and named "AppWindow"; this one instance is shared by the
                    // delegating properties, the control tree and GetWindowUrl's root check.
                    frame = new FrameWindow();
                    frame.EnableTheming = true;
                    frame.Name = "AppWindow";
                }
                return frame;
            }
        }

        Window activeWindow;
        public Window ActiveWindow
        {
            get
            {
                if (!activeWindowInitialized)
                {
                    var name = ActiveWindowName;

                    // A missing name gives null, and so does a name that matches no window in the
                    // tree.
                    if (activeWindow == null && !String.IsNullOrEmpty(name))
                        activeWindow = FindWindow(name);

                    activeWindowInitialized = true;
                }
                return activeWindow;
            }
        }

        internal string ActiveWindowName
        {
            get
            {
                if (!DesignMode)
                    return Page.Request.QueryString["dtewindow"];

                return null;
            }
        }

        private bool IsFrameSetRenderingRequest
        {
            get
            {
                return !DesignMode && (Page.Request.QueryString["dteRenderMode"] == "frameset");
            }
        }

        public static Window GetActiveWindow()
        {
            var application = HttpContext.Current.Items["dteApplicationWindow"] as ApplicationWindow;
            // When no window is named, the root Frame stands in; when no ApplicationWindow has run
            // OnInit in this request, the result is null.
            return application != null
                ? application.ActiveWindow ?? application.Frame
                : null;
        }

        internal static Window GetWindow(string windowName)
        {
            var application = HttpContext.Current.Items["dteApplicationWindow"] as ApplicationWindow;
            return application != null
                ? application.FindWindow(windowName)
                : null;
        }

        internal void ResetChildControlsCreated()
        {
            if (ChildControlsCreated)
            {
                ChildControlsCreated = false;
            }
        }

        /// <summary>
        /// Rebuilds the current page URL with its query string minus any dtewindow and
        /// dteRenderMode entries, then adds dtewindow=name unless the window is the root frame.
        /// Example: for /d.aspx?id=5&amp;dtewindow=A and a window named B, the result is
        /// /d.aspx?id=5&amp;dtewindow=B, and for the root frame it is /d.aspx?id=5. The removals
        /// matter because the cached collection is reused, so earlier values would otherwise pile
        /// up.
        /// </summary>
        internal string GetWindowUrl(Window window)
        {
            if (!DesignMode)
            {
                if (pageQueryString == null)
                {
                    pageQueryString = HttpUtility.ParseQueryString(Page.Request.QueryString.ToString());
                }

                pageQueryString.Remove("dtewindow");
                pageQueryString.Remove("dteRenderMode");

                if (!Object.ReferenceEquals(window, frame))
                    pageQueryString.Add("dtewindow", window.Name);

                return Page.Request.Url.AbsolutePath + "?" + pageQueryString.ToString();
            }

            return String.Empty;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The key is shared with the static lookups above.
            HttpContext.Current.Items["dteApplicationWindow"] = this;
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();

            // Fields are cleared before rebuilding so that Render never uses containers from an
            // earlier hierarchy.
            rootControl = null;
            ribbonContainer = null;
            footerContainer = null;
            applicationFrame = null;

            CreateControlHierarchy();
            ClearChildViewState();
        }

        protected virtual void CreateControlHierarchy()
        {
            if (String.IsNullOrEmpty(ActiveWindowName))
            {
                rootControl = new MainWindow(this);
                Controls.Add(rootControl);

                // Ribbon, frame, footer is the order in which the children are added, and so the
                // order in which they render.
                if (ribbonTemplate != null)
                {
                    ribbonContainer = new RibbonTemplateContainer();
                    rootControl.Controls.Add(ribbonContainer);
                    ribbonTemplate.InstantiateIn(ribbonContainer);
                }

                applicationFrame = new ApplicationFrame(this);
                rootControl.Controls.Add(applicationFrame);
                applicationFrame.Controls.Add(Frame);

                if (footerTemplate != null)
                {
                    footerContainer = new FooterTemplateContainer();
                    rootControl.Controls.Add(footerContainer);
                    footerTemplate.InstantiateIn(footerContainer);
                }

                // Both calls are forwarded by FrameWindow down through every nested window.
                Frame.SetApplication(this);
                Frame.SetRenderMode(WindowRenderMode.Frame);

                if (IsFrameSetRenderingRequest)
                {
                    // Writes the frameset and calls Response.End, so none of the rest of the
                    // page's output is sent.
                    RenderFrameSetAndEndRequest();
                }
            }
            else
            {
                if (ActiveWindow != null)
                {
                    // The whole Frame joins the control tree so that the active window, a
                    // descendant of it, takes part in the page lifecycle, but only that window is
                    // switched to content mode.
                    Controls.Add(Frame);
                    Frame.SetApplication(this);
                    ActiveWindow.SetRenderMode(WindowRenderMode.Content);
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();

            if (String.IsNullOrEmpty(ActiveWindowName))
            {
                // CSS classes are applied here, late in the lifecycle, so that values set through
                // the properties win over the defaults.
                rootControl.CssClass = CssClass ?? "dteApplicationWindow";

                if (ribbonContainer != null)
                    ribbonContainer.CssClass = RibbonCssClass ?? "dteRibbonRow";

                if (footerContainer != null)
                    footerContainer.CssClass = FooterCssClass ?? "dteFooterRow";

                applicationFrame.CssClass = "dteAppFrame";

                base.Render(writer);
            }
            else
            {
                // Only the active window is rendered, not the Frame around it; if the name matched
                // nothing, the output is empty.
                var activeWindow = ActiveWindow;
                if (activeWindow != null)
                    activeWindow.RenderControl(writer);
            }
        }

        private Window FindWindow(string windowName)
        {
            return FindWindow(Frame, windowName);
        }

        /// <summary>
        /// Depth-first search in collection order, where the first match wins. Each window's own
        /// name is checked before recursing into it. Example: windows [Left (a FrameWindow holding
        /// Toolbox), Doc] with "Toolbox" skips Left's name, finds Toolbox inside Left and stops
        /// without visiting Doc.
        /// </summary>
        private Window FindWindow(FrameWindow parent, string windowName)
        {
            Window window = null;
            foreach (Window win in parent.Windows)
            {
                if (win.Name == windowName)
                {
                    window = win;
                }
                else if (win is FrameWindow)
                {
                    window = FindWindow((FrameWindow)win, windowName);
                }
                if (window != null)
                    break;
            }
            return window;
        }

        private void RenderFrameSetAndEndRequest()
        {
            var sb = new StringBuilder();
            var writer = new HtmlTextWriter(new System.IO.StringWriter(sb));

            applicationFrame.RenderFrameSet(writer);

            Context.Response.Write(sb.ToString());
            Context.Response.End();
        }
    }
}
