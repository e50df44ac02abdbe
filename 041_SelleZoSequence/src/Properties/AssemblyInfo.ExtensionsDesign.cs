using System.Runtime.CompilerServices;

// The data model designer (SelleZo.Sequence.Extensions.Design, part 042) uses the design-time entity model
// helper (query names) and the entity model factory's CreateBuilder.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Extensions.Design")]
