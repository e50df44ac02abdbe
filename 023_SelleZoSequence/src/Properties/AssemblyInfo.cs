using System.Runtime.CompilerServices;

// Part 033 (SelleZo.Sequence.Data) overrides internal members of the data managers and uses internal attachment types.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Data")]
// Part 041 (SelleZo.Sequence.Extensions) uses the core's internal helpers (Guard, TypeUtil, ThrowUtil, RsUtil, Rs),
// the data-source cache monitor and the internal WorkflowElement members (AttachContext, SetAsOwner).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Extensions")]
// Part 024 (SelleZo.Sequence.Activities), the built-in activities, uses the core's internal helpers (TypeUtil, WfUtil)
// and the form-activity expression normalizer.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Activities")]
