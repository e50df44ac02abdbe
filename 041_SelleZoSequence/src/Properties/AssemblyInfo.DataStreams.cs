using System.Runtime.CompilerServices;

// Part 034 (SelleZo.Sequence.DataStreams) runs its entity model data views through the dynamic query
// extensions (Where, GroupBy, Select, OrderBy over an entity query's rows).
[assembly: InternalsVisibleTo("SelleZo.Sequence.DataStreams")]
