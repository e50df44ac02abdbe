using System.Reflection;

// The version the web controls name this assembly under ("SelleZo.Sequence.Web.UI.RadControls.v8, Version=8.0.0.0").
[assembly: AssemblyVersion("8.0.0.0")]
