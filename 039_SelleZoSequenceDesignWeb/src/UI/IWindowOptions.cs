/*
 * Declares window options: a settable URL and a query string collection.
 */
namespace SelleZo.Sequence.Design.Web.UI
{
    using System.Collections.Specialized;

    public interface IWindowOptions
    {
        // Properties
        string Url { get; set; }
        NameValueCollection QueryString { get; }
    }
}
