namespace SelleZo.Sequence.SAPConnector {
	using System;


	/// <summary>
	/// Provides an custom attribute that can be applied to the custom generated functions and query methods in order to identity them.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class SAPOperationAttribute : Attribute {
		/// <summary>
		/// Compared by exact string: the reflector treats only "Function" as a remote function
		/// call.
		/// </summary>
		private readonly string operationType;


		/// <summary>
		/// Initializes a new instance of the SAPOperationAttribute class.
		/// </summary>
		public SAPOperationAttribute(string operationType) {
			this.operationType = operationType;
		}


		/// <summary>
		/// Gets the sap operation type.
		/// </summary>
		public string OperationType {
			get {
				return this.operationType;
			}
		}
	}
}
