using System.Runtime.CompilerServices;

// The tests reach the designer's internal type descriptors (the property grid's view of entity members).
[assembly: InternalsVisibleTo("SelleZo.Tests")]
