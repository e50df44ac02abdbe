using System.Runtime.CompilerServices;

// The designer's web UI (SelleZo.Sequence.Design, part 039) uses the core's internal helpers and caches
// (LruCache, RsCategoryAttribute, the workflow element internals).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Design")]
