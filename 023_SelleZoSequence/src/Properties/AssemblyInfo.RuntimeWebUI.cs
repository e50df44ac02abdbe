using System.Runtime.CompilerServices;

// The runtime portal (073) draws diagrams and forms with the core's workflow helpers (WfUtil).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Runtime.Web.UI")]
