using System.Reflection;

// The version the forms name this assembly under ("SelleZo.Sequence.Forms.Validation, Version=8.0.0.0").
[assembly: AssemblyVersion("8.0.0.0")]
