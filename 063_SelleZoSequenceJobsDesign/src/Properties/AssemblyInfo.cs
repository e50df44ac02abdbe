using System.Runtime.CompilerServices;

// The tests list a job definition data provider of their own.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
