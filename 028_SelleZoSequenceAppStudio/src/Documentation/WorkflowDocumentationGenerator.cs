/*
 * Renders a workflow as an HTML fragment: style sheet links first, then a div with the name as
 * heading, the description when there is one, a table of activities sorted by name and a table of
 * links in their stored order. Every value goes through HTML encoding, and null texts become empty
 * cells.
 */
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web;

namespace SelleZo.Sequence.Documentation
{
    /// <summary>
    /// For the designer's documentation page: the HTML documentation of a workflow,
    /// its name and description, its activities (name, kind, description) and its links (from, to), after
    /// links to the context's style sheets. Every text is HTML-encoded.
    /// </summary>
    public class WorkflowDocumentationGenerator
    {
        /// <summary>
        /// The workflow read on each Generate call; the generator keeps no other state, so one
        /// instance can render the same workflow again.
        /// </summary>
        private readonly Workflow workflow;

        public WorkflowDocumentationGenerator(Workflow workflow)
        {
            this.workflow = workflow;
        }

        public string Generate(WorkflowDocumentationContext context)
        {
            var html = new StringBuilder();

            foreach (var styleLink in context.StyleLinks)
            {
                // Attribute encoding keeps a quote in a link address from closing the href value.
                html.AppendFormat("<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\" />\n", HttpUtility.HtmlAttributeEncode(styleLink));
            }

            html.Append("<div class=\"workflow-documentation\">\n");
            html.AppendFormat("<h1>{0}</h1>\n", Encode(this.workflow.Name));
            if (!string.IsNullOrEmpty(this.workflow.Description))
            {
                html.AppendFormat("<p class=\"description\">{0}</p>\n", Encode(this.workflow.Description));
            }

            html.Append("<h2>Activities</h2>\n<table class=\"activities\">\n<tr><th>Name</th><th>Type</th><th>Description</th></tr>\n");
            // Sorted by name with the default string comparer, so the table order does not follow
            // the workflow's own order.
            foreach (var activity in this.workflow.Activities.OrderBy(a => a.Name))
            {
                html.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>\n",
                    Encode(activity.Name), Encode(GetTypeName(activity)), Encode(activity.Description));
            }
            html.Append("</table>\n");

            html.Append("<h2>Links</h2>\n<table class=\"links\">\n<tr><th>From</th><th>To</th></tr>\n");
            foreach (var link in this.workflow.Links)
            {
                // A link without a source or target activity still gets its row, with an empty
                // cell in place of the missing name.
                html.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>\n",
                    Encode(link.SourceActivity == null ? null : link.SourceActivity.Name),
                    Encode(link.TargetActivity == null ? null : link.TargetActivity.Name));
            }
            html.Append("</table>\n</div>\n");

            return html.ToString();
        }

        private static string GetTypeName(Activity activity)
        {
            // For a class that declares no DisplayNameAttribute, the AttributeCollection indexer
            // can return the attribute's default instance, whose name is empty; the empty check
            // then falls back to the class's short type name.
            var displayName = (DisplayNameAttribute)TypeDescriptor.GetAttributes(activity)[typeof(DisplayNameAttribute)];
            return displayName == null || string.IsNullOrEmpty(displayName.DisplayName) ? activity.GetType().Name : displayName.DisplayName;
        }

        private static string Encode(string text)
        {
            return HttpUtility.HtmlEncode(text ?? string.Empty);
        }
    }
}
