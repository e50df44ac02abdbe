using System.Runtime.CompilerServices;

// Part 033 (SelleZo.Sequence.Data) overrides internal members of the data managers and uses internal attachment types.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Data")]
