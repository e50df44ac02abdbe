using System;

namespace SelleZo.Sequence.Expressions
{
	/// <summary>
	/// The context of a set of assignments: the values are evaluated against ValueParameter and
	/// written to the target of ToParameter (through OperationContext where the target needs it).
	/// Disposing raises <see cref="Disposing"/>, where targets save what they wrote.
	/// </summary>
	public sealed class AssignContext : IDisposable
	{
		private bool disposed;

		public AssignContext(RuntimeExpression toParameter, object operationContext)
			: this(toParameter, toParameter, operationContext)
		{
		}

		public AssignContext(RuntimeExpression toParameter, RuntimeExpression valueParameter, object operationContext)
		{
			ToParameter = toParameter;
			ValueParameter = valueParameter;
			OperationContext = operationContext;
		}

		public RuntimeExpression ToParameter { get; }

		public RuntimeExpression ValueParameter { get; }

		public object OperationContext { get; }

		public event EventHandler Disposing;

		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			var handler = Disposing;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
