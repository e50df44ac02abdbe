using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SelleZo.Tests")]
