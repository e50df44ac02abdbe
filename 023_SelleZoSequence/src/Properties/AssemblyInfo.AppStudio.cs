using System.Runtime.CompilerServices;

// The workflow designer (SelleZo.Sequence.AppStudio, part 028) uses the core's internal helpers (WfUtil, Guard,
// TypeUtil) and the workflow's diagram manager.
[assembly: InternalsVisibleTo("SelleZo.Sequence.AppStudio")]
