/*
 * Exposes values from the current HTTP request to expressions. Culture and UI culture come from
 * request headers, and the solution and group ids come from the query string. Each value is read
 * from HttpContext.Current at get time and is null when absent.
 */
using System;
using System.Web;

namespace SelleZo.Sequence.Runtime.Web.UI.Commands.Expressions
{
    public class ContextView
    {
        public ContextView()
        {
        }

        public String Culture
        {
            get { return HttpContext.Current.Request.Headers["culture"]; }
        }

        public String UiCulture
        {
            get { return HttpContext.Current.Request.Headers["uiculture"]; }
        }

        public String SolutionId
        {
            get { return HttpContext.Current.Request.QueryString["solutionId"]; }
        }

        public String GroupId
        {
            get { return HttpContext.Current.Request.QueryString["groupId"]; }
        }
    }
}
