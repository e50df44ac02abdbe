/*
 * Empty serializable base for view requests such as ListViewRequest.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public class ViewRequest
    {
    }
}
