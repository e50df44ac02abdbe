using System.Runtime.CompilerServices;

// The tests reach the designer's engine service through its contract (IDataStreamDesigntimeService), which is
// internal to this assembly.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
