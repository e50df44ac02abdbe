using System.Reflection;
using System.Runtime.CompilerServices;

// The version the grid names this assembly under ("SelleZo.Rad.Web.Design.v8, Version=2016.1.113.0").
[assembly: AssemblyVersion("2016.1.113.0")]

// The tests reach the adapters' property filter directly: the adapters themselves can't be built
// under Mono, whose Control doesn't implement IControlDesignerAccessor.UserData.
[assembly: InternalsVisibleTo("SelleZo.Tests")]
