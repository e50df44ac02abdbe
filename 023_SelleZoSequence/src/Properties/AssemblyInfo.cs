using System.Runtime.CompilerServices;

// Part 033 (SelleZo.Sequence.Data) overrides internal members of the data managers and uses internal attachment types.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Data")]
// Part 041 (SelleZo.Sequence.Extensions) uses the core's internal helpers (Guard, TypeUtil, ThrowUtil, RsUtil, Rs),
// the data-source cache monitor and the internal WorkflowElement members (AttachContext, SetAsOwner).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Extensions")]
// Part 040 (SelleZo.Sequence.Diagrams) uses the core's internal helpers (WfUtil, TypeUtil).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Diagrams")]
// Part 049 (SelleZo.Sequence.Forms.HtmlView) reads the form field type ids (WfUtil.GetFormFieldTypeId).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Forms.HtmlView")]
// The system database's stand-in (stubs/SystemDatabase, kept in memory) implements the internal provider
// contracts (IWorkflowDefinitionDataProvider, IWorkflowExecutionDataProvider) over the internal metadata types.
[assembly: InternalsVisibleTo("SystemDatabase")]
// Part 012 (SelleZo.Sequence.Flowtime.Services) asks which activities can start a workflow by hand (WfUtil).
[assembly: InternalsVisibleTo("SelleZo.Sequence.Flowtime.Services")]
// Part 082 (SelleZo.Sequence.WindowsServices) turns its reminders into the core's task reminder metadata.
[assembly: InternalsVisibleTo("SelleZo.Sequence.WindowsServices")]
// Part 084 (SelleZo.Sequence.WindowsServices.BRS) sends the messages through the core's internal messaging service, template invoker and helpers.
[assembly: InternalsVisibleTo("SelleZo.Sequence.WindowsServices.BRS")]
// The file writer step (SelleZo.Sequence.Files.Data) hands its source rows to expressions through the core's method data reader.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Files.Data")]
