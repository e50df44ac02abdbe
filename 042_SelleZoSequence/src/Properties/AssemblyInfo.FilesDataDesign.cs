using System.Runtime.CompilerServices;

// The file data designer (SelleZo.Sequence.Files.Data.Design, part 043) reaches the data model page's
// entity model factory through the data model designer's internal IDataModel.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Files.Data.Design")]
