using System.Runtime.CompilerServices;

// The tests read the forms runtime's virtual files (the form templates it serves).
[assembly: InternalsVisibleTo("SelleZo.Tests")]
