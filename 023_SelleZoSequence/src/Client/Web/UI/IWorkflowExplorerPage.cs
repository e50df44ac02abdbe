/*
 * Declares page settings for document type, IE user-agent compatibility and stylesheets.
 */
using System.Collections.Generic;

namespace SelleZo.Sequence.Client.Web.UI
{
    public interface IWorkflowExplorerPage
    {
        string DocumentType { get; set; }

        string IEUserAgentCompatibility { get; set; }

        ICollection<string> StyleSheets { get; }
    }
}
