using System;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// Writes rows of named field values to a file, page by page.
    /// </summary>
    public interface IDataWriter : IDisposable
    {
        void BeginPage();

        void BeginRow();

        void Write(string fieldName, object value);

        void EndRow();

        void EndPage();

        void Flush();
    }
}
