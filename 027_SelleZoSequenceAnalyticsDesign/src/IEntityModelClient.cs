/*
 * Exposes a web control for client value input and a client update callback string.
 */
using System.Web.UI;

namespace SelleZo.Sequence.Analytics.Design
{
    internal interface IEntityModelClient
    {
        Control ClientValueInputControl { get; }
        string ClientUpdateCallback { get; }
    }
}
