using System.Runtime.CompilerServices;

// The e-mail designer (071) creates new e-mail templates (EmailTemplateDefinition's constructors are internal).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Net.Email.Design")]
