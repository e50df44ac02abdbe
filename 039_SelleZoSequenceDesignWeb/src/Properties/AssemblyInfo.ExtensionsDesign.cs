using System.Runtime.CompilerServices;

// The data model designer (SelleZo.Sequence.Extensions.Design, part 042) uses the designer's internal
// members: the wizard pages' content and footer containers, the open-window options' modal opener,
// the expression builder's text box.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Extensions.Design")]
