using System.Runtime.CompilerServices;

// The designer's web UI (SelleZo.Sequence.Design, part 039) keeps its designer options in the extensions' LRU cache.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Design")]
