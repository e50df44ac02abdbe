using System.Runtime.CompilerServices;

// Part 010 (SelleZo.Sequence.HotOperations): its solutions read their default entity model and write and
// delete their case and task rows with the internal query extensions; its ThrowUtil reads RsEx.
[assembly: InternalsVisibleTo("SelleZo.Sequence.HotOperations")]
