using System.Runtime.CompilerServices;

// The design studio (SelleZo.Sequence.Studio, part 002): its lookup table grid reads a row's entity property
// descriptors to bind association columns.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Studio")]
