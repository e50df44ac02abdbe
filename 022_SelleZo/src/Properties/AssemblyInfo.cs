using System.Runtime.CompilerServices;

// The forms web controls (part 052) derive from these controls and override their internal members
// (the grid's resolved data source and export helper, the upload handler's setup and processing).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Forms.Web.v8")]
