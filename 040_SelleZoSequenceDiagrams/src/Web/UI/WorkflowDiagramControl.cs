/*
 * A server control that writes a client-side mxGraph diagram into the page. Display options live
 * in ViewState with their defaults, while Workflow, Diagram and DiagramDecorators are plain fields
 * that do not survive postbacks. Render emits, in order: the stylesheet, the container div, the
 * mxGraph path globals, the client scripts, the resource handler script, and the decorators'
 * scripts. After those come a dgOptions object holding the options and a model of elements and
 * links, and finally the startup script. Element and link views come from
 * WorkflowDiagramElementViewFactory, which is built from the decorators.
 */
#pragma warning disable 1591

namespace SelleZo.Sequence.Diagrams.Web.UI
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Web;
    using System.Web.UI;

    using SelleZo.Sequence.Web;
    using SelleZo.Sequence.Web.Json;
    using SelleZo.Sequence.Web.Utility;

    public sealed class WorkflowDiagramControl : Control
    {
        /// <summary>
        /// Not stored in ViewState, so it must be assigned on each request before Render.
        /// </summary>
        private Workflow workflow;
        private WorkflowDiagram diagram;
        private Collection<WorkflowDiagramDecorator> diagramDecorators;

        public WorkflowDiagramControl() { }

        public bool ShowGridLines
        {
            // Defaults to false when unset, while ShowDescription, ShowComments, ShowSwimlanes and
            // ShowLabels default to true.
            get { return ViewState.Get<bool>("ShowGridLines"); }
            set { ViewState.Set("ShowGridLines", value); }
        }

        public bool ShowDescription
        {
            get { return ViewState.Get("ShowDescription", true); }
            set { ViewState.Set("ShowDescription", value); }
        }

        public bool ShowComments
        {
            get { return ViewState.Get("ShowComments", true); }
            set { ViewState.Set("ShowComments", value); }
        }

        public bool ShowSwimlanes
        {
            get { return ViewState.Get("ShowSwimlanes", true); }
            set { ViewState.Set("ShowSwimlanes", value); }
        }

        public bool ShowLabels
        {
            get { return ViewState.Get("ShowLabels", true); }
            set { ViewState.Set("ShowLabels", value); }
        }

        public bool ReadOnly
        {
            get { return ViewState.Get<bool>("ReadOnly"); }
            set { ViewState.Set("ReadOnly", value); }
        }

        public decimal Zoom
        {
            get { return ViewState.Get("Zoom", 1m); }
            set { ViewState.Set("Zoom", value); }
        }

        public LinkStyle LinkStyle
        {
            // Defaults to the enum's zero value when unset.
            get { return ViewState.Get<LinkStyle>("LinkStyle"); }
            set { ViewState.Set("LinkStyle", value); }
        }

        public bool UseRuntimeBehavior
        {
            get { return ViewState.Get<bool>("UseRuntimeBehavior"); }
            set { ViewState.Set("UseRuntimeBehavior", value); }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Workflow Workflow
        {
            get { return workflow; }
            set { workflow = value; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public WorkflowDiagram Diagram
        {
            get { return diagram; }
            set { diagram = value; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Collection<WorkflowDiagramDecorator> DiagramDecorators
        {
            get
            {
                if (diagramDecorators == null)
                {
                    diagramDecorators = new Collection<WorkflowDiagramDecorator>();
                }

                return diagramDecorators;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Without a diagram the control renders nothing at all, not even the container div.
            if (diagram == null)
            {
                return;
            }

            var appPath = VirtualPathUtility.ToAbsolute("~/");

            // A query string value of exactly "1" serves the unminified CSS and JS. Any other
            // value uses the ".min" files.
            var debbugMode = Page.Request.QueryString["__ds__debugMode"] == "1";
            var jsMinExtension = debbugMode ? "" : ".min";

            writer.WriteLineNoTabs(string.Empty);

            writer.WriteLineNoTabs(string.Format(
                  @"<link href=""{0}"" rel=""stylesheet"" />"
                , UrlUtility.GetFingerprint("~/Shared Resources/Components/mxGraph/css/mxStyles" + jsMinExtension + ".css")
            ));

            var diagramClass = "dgContainer";

            if (ShowGridLines)
            {
                diagramClass += " dgGridLines";
            }

            writer.WriteLineNoTabs(string.Format(
                  @"<div id=""{0}"" class=""{1}"" tabindex=""0""></div>"
                , ClientID
                , diagramClass
            ));

            // Sets the global mxGraph path and loading flags before the mxClient script tags that
            // follow.
            writer.WriteLineNoTabs(string.Format(@"
<script>
    var mxAppPath = ""{0}"",
        mxBasePath = mxAppPath + ""Shared Resources/Components/mxGraph"",
        mxLoadResources = false,
        mxLoadStylesheets = false;
</script>",
            appPath));

            var browser = Page.Request.Browser;

            // Internet Explorer 8 and older receive a separate mxClient.IE8 build.
            var mxClientName = browser.Browser == "IE" && browser.MajorVersion <= 8 ? "mxClient.IE8" : "mxClient";

            writer.WriteLineNoTabs(string.Format(@"
<script src=""{0}""></script>
<script src=""{1}""></script>",
                  UrlUtility.GetFingerprint("~/Shared Resources/Components/mxGraph/js/" + mxClientName + ".js")
                , UrlUtility.GetFingerprint("~/Shared Resources/Components/mxGraph/js/mxClientExt" + jsMinExtension + ".js")
            ));

            writer.WriteLineNoTabs(string.Format(
                  @"<script src=""{0}""></script>"
                , WorkflowDiagramResourceHttpHandler.HandlerUrl));

            // Each decorator appends to a shared list, and the list is written out in order as raw
            // lines, so entries must already be complete markup.
            var decorators = DiagramDecorators;
            var loadScrips = new List<string>();

            foreach (var decorator in decorators)
            {
                decorator.RegisterScrips(loadScrips);
            }

            foreach (var script in loadScrips)
            {
                writer.WriteLineNoTabs(script);
            }

            var factory = new WorkflowDiagramElementViewFactory(decorators, UseRuntimeBehavior);

            // Literal braces are doubled because this is a string.Format template. The model is
            // written after "model: " by the code that follows, and the object is closed later.
            writer.WriteLineNoTabs(string.Format(@"
<script>
    var dgOptions = {{
        container: document.getElementById(""{0}""),
        zoom: {1},
        linkStyle: {2},
        readOnly: {3},
        showDescription: {4},
        showComments: {5},
        showSwimlanes: {6},
        showLabels: {7},
        model: ",
                  ClientID
                , Zoom.ToString(CultureInfo.InvariantCulture)
                , JsUtil.EnumToJsNumberString(this.LinkStyle)
                , JsUtil.BooleanToJsBooleanString(ReadOnly)
                , JsUtil.BooleanToJsBooleanString(ShowDescription)
                , JsUtil.BooleanToJsBooleanString(ShowComments)
                , JsUtil.BooleanToJsBooleanString(ShowSwimlanes)
                , JsUtil.BooleanToJsBooleanString(ShowLabels)
            ));

            // The model is an object literal holding two tabular JSON tables: elements, then
            // links.
            writer.Write("{");

            writer.Write("elements:");
            RenderElements(writer, factory);


            writer.Write(", links:");
            RenderLinks(writer, factory);

            writer.Write("}");

            writer.WriteLineNoTabs(@"
};
</script>");

            // Written after dgOptions is complete, so the options object already exists on the
            // page when this script tag is reached.
            writer.WriteLineNoTabs(string.Format(
                  @"<script src=""{0}""></script>"
                , UrlUtility.GetFingerprint("~/Shared Resources/Components/mxGraph/js/startup" + jsMinExtension + ".js")
            ));
        }

        private void RenderElements(HtmlTextWriter writer, WorkflowDiagramElementViewFactory factory)
        {
            var options = new JsonTextWriterOptions
            {
                Mode = JsonTextWriterMode.Tabular
            };

            var jsonWriter = new TabularJsonTextWriter(writer, options);

            // Elements the factory returns no view for are dropped, and the rest are sorted by
            // their view's Order.
            IEnumerable elements = diagram == null
                         ? (IEnumerable)Enumerable.Empty<WorkflowDiagramElement>()
                         : from e in diagram.Elements
                           select factory.CreateDiagramElementView(e)
                           into v
                           where v != null
                           orderby v.Order
                           select v;

            jsonWriter.WriteTable(elements);
        }

        private void RenderLinks(HtmlTextWriter writer, WorkflowDiagramElementViewFactory factory)
        {
            var options = new JsonTextWriterOptions
            {
                Mode = JsonTextWriterMode.Tabular
            };

            var jsonWriter = new TabularJsonTextWriter(writer, options);

            // Without a workflow, the links table is written empty even though the diagram has
            // elements. Links keep the workflow's order, with no sorting.
            IEnumerable links = workflow == null
                      ? (IEnumerable)Enumerable.Empty<Link>()
                      : from l in workflow.Links
                        select factory.CreateLinkView(l)
                        into v
                        where v != null
                        select v;

            jsonWriter.WriteTable(links);
        }
    }
}
