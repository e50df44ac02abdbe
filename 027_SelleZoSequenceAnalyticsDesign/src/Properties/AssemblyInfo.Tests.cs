using System.Runtime.CompilerServices;

// The tests drive the designer's editors (internal) as its pages drive them.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
