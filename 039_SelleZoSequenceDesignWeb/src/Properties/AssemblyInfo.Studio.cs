using System.Runtime.CompilerServices;

// The design studio (SelleZo.Sequence.Studio, part 002) hosts the designer's editors and saves through them
// (the workflow stages editor's Save).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Studio")]
