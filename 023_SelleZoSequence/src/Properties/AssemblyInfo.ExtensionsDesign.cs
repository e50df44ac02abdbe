using System.Runtime.CompilerServices;

// The data model designer (SelleZo.Sequence.Extensions.Design, part 042) uses the core's internal helpers
// (TypeUtil, ThrowUtil, WfUtil, RsUtil and Rs, DummyWorkflowContext, the method data readers and type filter).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Extensions.Design")]
