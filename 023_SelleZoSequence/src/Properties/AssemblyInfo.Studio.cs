using System.Runtime.CompilerServices;

// The design studio (SelleZo.Sequence.Studio, part 002) implements the core's licence provider interface in its
// application class and reads the organisation's licensed counts through IObsInternalService.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Studio")]
