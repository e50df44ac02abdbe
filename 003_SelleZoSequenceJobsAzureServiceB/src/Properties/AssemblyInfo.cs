using System.Runtime.CompilerServices;

// The tests reach the listener, which the job handler uses from inside this assembly.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
