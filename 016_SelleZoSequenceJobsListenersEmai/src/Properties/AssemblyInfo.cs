using System.Runtime.CompilerServices;

// The tests check an account through the designer's account services.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
