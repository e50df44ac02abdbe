using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Web
{
    /// <summary>
    /// The files uploaded with a request.
    /// </summary>
    public class HttpPostedFileCollection : ReadOnlyCollection<IHttpPostedFile>
    {
        public HttpPostedFileCollection(IList<IHttpPostedFile> files)
            : base(files)
        {
        }
    }
}
