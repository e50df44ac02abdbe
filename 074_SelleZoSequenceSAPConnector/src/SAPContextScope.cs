/*
 * Sets the behaviors for opening and closing SAP contexts on the current thread. Scopes are
 * stacked by linking each one to the scope active when it was created.
 */
namespace SelleZo.Sequence.SAPConnector {
	using System;


	internal class SAPContextScope : IDisposable {
		[ThreadStatic]
		private static SAPContextScope currentScope;

		private SAPContextScope priorScope;
		private SAPContextOpenBehavior openBehavior;
		private SAPContextCloseBehavior closeBehavior;


		internal SAPContextScope(SAPContextOpenBehavior openBehavior, SAPContextCloseBehavior closeBehavior) {
			this.priorScope = currentScope;
			this.openBehavior = openBehavior;
			this.closeBehavior = closeBehavior;
			currentScope = this;
		}


		internal SAPContextOpenBehavior OpenBehavior {
			get {
				return this.openBehavior;
			}
		}


		internal SAPContextCloseBehavior CloseBehavior {
			get {
				return this.closeBehavior;
			}
		}


		internal static SAPContextScope Current {
			get {
				return currentScope;
			}
		}


		/// <summary>
		/// Restores the scope that was current at construction. Nested scopes must therefore be
		/// disposed in reverse order of creation for Current to stay correct.
		/// </summary>
		public void Dispose() {
			currentScope = this.priorScope;
		}
	}
}
