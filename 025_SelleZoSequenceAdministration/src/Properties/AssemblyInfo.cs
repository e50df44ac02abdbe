using System.Runtime.CompilerServices;

// Part 026 (SelleZo.Sequence.Administration.Data) implements the internal data-provider contracts of this service.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Administration.Data")]
