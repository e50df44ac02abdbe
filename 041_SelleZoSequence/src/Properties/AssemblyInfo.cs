using System.Runtime.CompilerServices;

// The LINQ data source executor (assembly SelleZo.Sequence.Linq, named by LinqDataSourceExecutorFactory) reads
// the internal execution context and builds rows, factories and load options with this assembly's internals.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Linq")]

// Part 046 (SelleZo.Sequence.Forms): its FormControl implements the internal IExpressionEvaluatorAccessor that
// SqExpressionBuilder looks for.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Forms")]

// Part 081 (SelleZo.Sequence.Web.UI.RadControls.v8): its control adapters override the protected internal members of
// BindableControlAdapter and BoundControlAdapter as they are declared.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Web.UI.RadControls.v8")]

// Part 052 (SelleZo.Sequence.Forms.Web.v8): its file upload adapter overrides the protected internal binding members,
// and its grid reads entity rows and their property descriptors.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Forms.Web.v8")]

// Part 025 (SelleZo.Sequence.Administration): its service announces a table's field changes with the internal
// entity-model workspace notification.
[assembly: InternalsVisibleTo("SelleZo.Sequence.Administration")]
