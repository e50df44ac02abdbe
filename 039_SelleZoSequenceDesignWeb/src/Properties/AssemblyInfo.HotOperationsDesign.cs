using System.Runtime.CompilerServices;

// The hot operations designer (005) builds its pages on the designer's page hosts and window options.
[assembly: InternalsVisibleTo("SelleZo.Sequence.HotOperations.Design")]
