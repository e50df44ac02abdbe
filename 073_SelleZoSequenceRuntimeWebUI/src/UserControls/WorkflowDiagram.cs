/*
 * Draws a workflow instance's diagram in the browser. Before rendering, it builds an mxGraph model
 * from the workflow's diagram elements and links, encodes it as XML and emits it with an edge
 * style number as JavaScript variables for GraphControl.js, which it registers. Swimlanes,
 * activities, comments, links and labels are inserted in that order inside one model update.
 * Activity cells are recorded by id so links can find their ends. Activities also get a first-line
 * description, a type icon and a status icon taken from the instance's activity results.
 */
using System;
using com.mxgraph;
using SelleZo.Sequence;
using SelleZo.Sequence.Diagrams;
using System.Drawing;
using System.Web.Configuration;
using SelleZo.Sequence.ComponentModel;
using System.Collections.Generic;
using SelleZo.Sequence.Utility;
using System.Linq;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Runtime.Web.UI.UserControls
{
    public class WorkflowDiagram : UserControl
    {
        /// <summary>
        /// Must be set before pre-render, because OnPreRender and CreateActivityElement read it
        /// without a null check.
        /// </summary>
        private WorkflowInstance workflowInstance;
        /// <summary>
        /// Filled while activities are inserted and read while links are inserted. Keys are
        /// activity GUIDs in upper-case D format, so links must come after activities.
        /// </summary>
        private Dictionary<string, mxCell> diagramActivities;

        public WorkflowInstance WorkflowInstance
        {
            get { return workflowInstance; }
            set
            {
                workflowInstance = value;
            }
        }

        protected virtual string ImageUrl
        {
            // Resolved against the application root and ending in a slash, so image file names are
            // appended directly.
            get { return VirtualPathUtility.ToAbsolute("~/Shared Resources/images/Diagram/"); }
        }

        protected virtual int EdgeStyle
        {
            get
            {
                // The query string is used when present, otherwise the app setting. TryParse sets
                // its out value to 0 on failure, so ?linkstyle=3 gives 3 while ?linkstyle=x, or a
                // missing setting, gives 0.
                int edgeStyle = 5;
                if (Request.QueryString["linkstyle"] != null)
                {
                    Int32.TryParse(Request.QueryString["linkstyle"], out edgeStyle);
                }
                else
                {
                    Int32.TryParse(WebConfigurationManager.AppSettings["linkstyle"], out edgeStyle);
                }
                if (edgeStyle == 2)
                {
                    return 2;
                }
                return edgeStyle;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Reuses the page's ScriptManager if there is one, otherwise adds one to this control,
            // so the script reference registers either way.
            var scriptManager = ScriptManager.GetCurrent(Page);
            if (scriptManager == null)
            {
                scriptManager = new ScriptManager();
                Controls.Add(scriptManager);
            }
            scriptManager.Scripts.Add(new ScriptReference("~/Shared Resources/Components/mxGraph/js/GraphControl.js"));

            var graph = new mxGraph();
            var parent = graph.GetDefaultParent();

            var workflow = WorkflowInstance.Workflow;
            var diagramElements = workflow.Diagram.Elements;

            diagramActivities = new Dictionary<string, mxCell>();

            // All insertions are batched in one update, and finally ends the update even if an
            // element throws.
            graph.Model.BeginUpdate();
            try
            {
                // Insertion order is the model's child order. Swimlanes go in first, activities
                // precede links so their cells are in diagramActivities, and labels go in last.
                foreach (var diagramSwinlane in diagramElements.OfType<SwimlaneWorkflowDiagramElement>())
                {
                    CreateSwimlaneElement(diagramSwinlane, graph, parent);
                }

                foreach (var diagramActivity in diagramElements.OfType<ActivityWorkflowDiagramElement>())
                {
                    CreateActivityElement(diagramActivity, graph, parent);
                }

                foreach (var diagramComment in diagramElements.OfType<CommentWorkflowDiagramElement>())
                {
                    CreateCommentElement(diagramComment, graph, parent);
                }

                foreach (var link in workflow.Links)
                {
                    CreateLinkElement(link, graph, parent);
                }

                foreach (var diagramLabel in diagramElements.OfType<LabelWorkflowDiagramElement>())
                {
                    CreateLabelElement(diagramLabel, graph, parent);
                }
            }
            finally
            {
                graph.Model.EndUpdate();
            }

            var codec = new mxCodec();
            var encoder = codec.Encode(graph.Model);
            // JavaScriptStringEncode escapes quotes and line breaks so the XML fits inside the
            // single-quoted literal. The edge style is emitted as a quoted string, such as '3'.
            var xmlString = mxUtils.GetXml(encoder);
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "xmlGrpah",
                "var edgeStyle ='" + EdgeStyle + "';\nvar xmlGrpah = '" + HttpUtility.JavaScriptStringEncode(xmlString) + "';", true);
        }

        private void CreateLinkElement(Link link, mxGraph graph, object parent)
        {
            // Every link is 2 wide, and links with redirect disabled are dashed. From an if/else
            // activity the true branch is green and the else branch red; a link matching neither
            // gets no colour, and all other links are grey.
            var style = link.RedirectMode == WorkflowRedirectMode.Disabled ? "stroke-dasharray=10,2;" + "strokeWidth=2;" + "dashed=1;" : "strokeWidth=2;";
            if (link.SourceActivity is Activities.IfElseActivity)
            {
                var ifActivity = (Activities.IfElseActivity)link.SourceActivity;
                if (ifActivity.IfTrueLink != null && ifActivity.IfTrueLink.Link == link)
                {
                    style += "strokeColor=#5DD78D;";
                }
                else if (ifActivity.ElseLink != null && ifActivity.ElseLink.Link == link)
                {
                    style += "strokeColor=#EA5641;";
                }
            }
            else
            {
                style += "strokeColor=#A1A1A2;";
            }
            // The link is not drawn if either end activity was skipped because its activity
            // reference was null.
            mxCell sourceCell, targetCell;
            if (!this.diagramActivities.TryGetValue(link.SourceActivityId.ToString("D").ToUpper(), out sourceCell) ||
                !this.diagramActivities.TryGetValue(link.TargetActivityId.ToString("D").ToUpper(), out targetCell))
            {
                return;
            }
            // The edge id is the link GUID in upper case, and the label is empty.
            graph.InsertEdge(parent, link.Id.ToString("D").ToUpper(), string.Empty,
                sourceCell,
                targetCell, style);
        }

        private void CreateCommentElement(CommentWorkflowDiagramElement diagramElement, mxGraph graph, object parent)
        {
            var value = String.IsNullOrEmpty(diagramElement.Text) ? String.Empty : diagramElement.Text;

            int x = diagramElement.PointX;
            int y = diagramElement.PointY;
            int width = diagramElement.Width;
            int height = diagramElement.Height;
            // ToArgb as hex puts alpha first, so opaque red gives fillColor=#FFFF0000.
            string style = "comment;" + "gradientColor=none;" + "fillColor=#" + diagramElement.Color.ToArgb().ToString("X");

            var vertex = graph.InsertVertex(parent, diagramElement.Id.ToString("D").ToUpper(), value, x, y, width, height,
                style);
        }

        private void CreateLabelElement(LabelWorkflowDiagramElement diagramElement, mxGraph graph, object parent)
        {
            var value = String.IsNullOrEmpty(diagramElement.Text) ? String.Empty : diagramElement.Text;

            int x = diagramElement.PointX;
            int y = diagramElement.PointY;
            int width = diagramElement.Width;
            int height = diagramElement.Height;
            // ShowBorder chooses between the bordered and borderless label styles.
            string style = (diagramElement.ShowBorder ? "label" : "labelnoborder") + ";" + "gradientColor=none;";
            // A colour whose ARGB equals Transparent's gets fillColor=none; any other colour gets
            // its hex ARGB fill.
            if (diagramElement.Color.ToArgb() != System.Drawing.Color.Transparent.ToArgb())
            {
                style += ";" + "fillColor=#" + diagramElement.Color.ToArgb().ToString("X");
            }
            else
            {
                style += ";" + "fillColor=none";
            }

            var vertex = graph.InsertVertex(parent, diagramElement.Id.ToString("D").ToUpper(), value, x, y, width, height,
                style);
        }

        private void CreateSwimlaneElement(SwimlaneWorkflowDiagramElement diagramElement, mxGraph graph, object parent)
        {
            var value = String.IsNullOrEmpty(diagramElement.Text) ? String.Empty : diagramElement.Text;

            int x = diagramElement.PointX;
            int y = diagramElement.PointY;
            int width = diagramElement.Width;
            int height = diagramElement.Height;
            string style = "swimlane;" +
                "gradientColor=none;" +
                "fillColor=#" + diagramElement.Color.ToArgb().ToString("X");

            var vertex = graph.InsertVertex(parent, diagramElement.Id.ToString("D").ToUpper(), value, x, y, width, height,
                style);
        }

        private void CreateActivityElement(ActivityWorkflowDiagramElement diagramElement, mxGraph graph, object parent)
        {
            // Elements whose activity reference resolves to null are skipped and never enter
            // diagramActivities, so links touching them are dropped.
            var activity = diagramElement.ActivityRef.Activity;
            if (activity == null)
            {
                return;
            }
            var activityTypeName = WfUtil.GetActivityDisplayName(activity);
            var activityType = activity.GetType();

            // The cell id joins the activity id and the activity type id with '|', both in upper
            // case, while the dictionary key is the activity id alone.
            var id = string.Format("{0}|{1}", activity.Id.ToString("D").ToUpper(), WfUtil.GetActivityTypeId(activity).ToString("D").ToUpper());
            double x = diagramElement.PointX;
            double y = diagramElement.PointY;
            int width = diagramElement.Width;
            int height = diagramElement.Height;
            // If/else activities get no description or type icon, and their status icon is centred
            // rather than placed at the right.
            bool isIfElse = activity is Activities.IfElseActivity;

            var style = diagramElement.StyleName + ";";
            style += "gradientColor=none;" + "fillColor=white;" + "strokeWidth=2;" + "strokeColor=#"
                     + diagramElement.Color.ToArgb().ToString("X") + ";";

            var vertex = (mxCell)graph.InsertVertex(parent, id, activity.Alias,
                x, y, width, height, style);

            // Dictionary.Add throws if two diagram elements refer to the same activity.
            diagramActivities.Add(activity.Id.ToString("D").ToUpper(), vertex);

            if (!isIfElse)
            {
                // Only the first line of the description is shown, so "Approve\nby manager" shows
                // "Approve".
                var shortDesc = activity.Description == null ? "" : activity.Description.Split('\n')[0];
                ActivityImageAttribute imgAttr = null;
                // If the image attribute cannot be read, the activity simply has no type icon.
                try
                {
                    imgAttr = WfUtil.GetActivityImageAttribute(activity);
                }
                catch (Exception)
                {
                }

                if (shortDesc != String.Empty)
                {
                    var shortDescVertex =
                    (mxCell)
                        graph.InsertVertex(vertex, null, shortDesc, 0.5, 1.2, 0, 0,
                            "fontColor=#747475;" + "fontFamily='Segoe UI';");
                    // Relative geometry places the description at half the width and 1.2 times the
                    // height, centred just below the activity.
                    shortDescVertex.Geometry.Relative = true;
                }

                if (imgAttr != null)
                {
                    // The image name from the attribute is appended to ImageUrl, and the icon sits
                    // at (-15, -13) so it overlaps the top-left corner.
                    var imgUrl = this.ImageUrl + imgAttr.GetImage(activity);

                    var img = (mxCell)
                         graph.InsertVertex(vertex, null, string.Empty, -15, -13, 38, 32,
                             "icon;" + mxConstants.STYLE_IMAGE + "=" + imgUrl);
                }
            }

            // Only the first activity instance for this activity decides the status icon.
            var actInstance = WorkflowInstance.ActivityInstances.FirstOrDefault(ai => ai.ActivityId == activity.Id);

            string iconResult = String.Empty;

            if (actInstance != null)
            {
                // Succeeded or None shows Succeeded.png once the status is Completed or Executed
                // and Pending.png before that. Faulted shows Faulted.png. Other results, or no
                // instance at all, show no icon.
                switch (actInstance.Result)
                {
                    case ActivityInstanceResult.Succeeded:
                    case ActivityInstanceResult.None:

                        iconResult = (actInstance.Status == ActivityInstanceStatus.Completed || actInstance.Status == ActivityInstanceStatus.Executed ? "Succeeded.png" : "Pending.png");
                        break;
                    case ActivityInstanceResult.Faulted:
                        iconResult = "Faulted.png";
                        break;
                }
            }

            if (iconResult != String.Empty)
            {
                var imgUrl = this.ImageUrl + "status/" + iconResult;
                // For example, a 120-wide activity puts the 18×21 icon at x 110, overhanging the
                // right edge, and an 80-wide if/else puts it at x 35. In both cases the icon sits
                // 8 above the top.
                x = isIfElse ? vertex.Geometry.Width / 2 - 5 : vertex.Geometry.Width - 10;
                y = -8;
                var img = (mxCell)
                 graph.InsertVertex(vertex, null, string.Empty, x, y, 18, 21,
                     "icon;" + mxConstants.STYLE_IMAGE + "=" + imgUrl);
            }
        }
    }
}
