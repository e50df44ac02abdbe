using System.Reflection;
using System.Runtime.CompilerServices;

// The version the forms runtime names this assembly under ("SelleZo.Sequence.Forms.Design, Version=8.0.0.0").
[assembly: AssemblyVersion("8.0.0.0")]

// The parts that build on the designer's internal services (the form designer's validation, the UI
// generators, the designer extensions and the studio), and the tests.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Forms.Validation")]
[assembly: InternalsVisibleTo("SelleZo.Sequence.Forms.Design.UIGeneration")]
[assembly: InternalsVisibleTo("SelleZo.Sequence.Extensions.Design")]
[assembly: InternalsVisibleTo("SelleZo.Sequence.UXStudio")]
// The Rad controls' form designer adapters (080) read data keys through the designer helper.
[assembly: InternalsVisibleTo("SelleZo.Rad.Web.Design.v8")]
// The forms controls' designers (051) derive from the adapters and override their internal members.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Forms.Web.UI.Design.v8")]
[assembly: InternalsVisibleTo("SelleZo.Tests")]
