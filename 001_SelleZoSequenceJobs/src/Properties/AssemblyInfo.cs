using System.Runtime.CompilerServices;

// The jobs data providers implement the runtime's internal data contract (listener step rows).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Jobs.Data")]
[assembly: InternalsVisibleTo("SelleZo.Tests")]
