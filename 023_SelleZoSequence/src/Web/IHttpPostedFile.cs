using System.IO;

namespace SelleZo.Sequence.Web
{
    /// <summary>
    /// A file uploaded with the request, under the form key <see cref="Key"/>.
    /// </summary>
    public interface IHttpPostedFile
    {
        string Key { get; }

        int ContentLength { get; }

        string ContentType { get; }

        string FileName { get; }

        Stream InputStream { get; }

        void SaveAs(string filename);
    }
}
