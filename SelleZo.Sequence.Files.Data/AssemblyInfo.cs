using System.Runtime.CompilerServices;

// The file formats override the definition's internal reader, writer and validation members.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Files.Data.Csv")]
[assembly: InternalsVisibleTo("SelleZo.Tests")]
