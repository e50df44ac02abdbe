using System.Runtime.CompilerServices;

// The forms web controls (part 052) derive from these controls and override their internal members
// (the grid's resolved data source and export helper, the upload handler's setup and processing).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Forms.Web.v8")]
// The design library (part 008) uses the controls' internal helpers (the chart wizard's random sample
// values).
[assembly: InternalsVisibleTo("SelleZo.Rad.Web.Design")]
// The forms controls' designers (051) read the grid's runtime skin, as 008's column converters do.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Forms.Web.UI.Design.v8")]
