/*
 * Single shared debug service, reached through Instance, that writes design-time messages to the
 * "sequence.forms.designtime" trace source. Fail traces an error event and Trace an information
 * event without the category; Assert does nothing and IndentLevel always reads 0.
 */
using System;
using System.Diagnostics;

using System.ComponentModel.Design;

using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Forms.Design.Services
{
	internal sealed class ComponentDesignerDebugService : IComponentDesignerDebugService
	{
		/// <summary>
		/// Stays null if creating the trace source threw; the error then goes to the event log, and
		/// Listeners returns null.
		/// </summary>
		private TraceSource traceSource;
		private static IComponentDesignerDebugService instance = new ComponentDesignerDebugService();

		static ComponentDesignerDebugService()
		{ }

		private ComponentDesignerDebugService()
		{
			try
			{
				traceSource = new TraceSource("sequence.forms.designtime");
			}
			catch (Exception e)
			{
				DiagnosticUtility.EventLog.LogError("Host", null, e);
			}
		}

		internal static IComponentDesignerDebugService Instance
		{
			get { return ComponentDesignerDebugService.instance; }
		}

		#region IComponentDesignerDebugService Members

		TraceListenerCollection IComponentDesignerDebugService.Listeners
		{
			get { return traceSource != null ? traceSource.Listeners : null; }
		}

		int IComponentDesignerDebugService.IndentLevel
		{
			get { return 0; }
			set { }
		}

		void IComponentDesignerDebugService.Assert(bool condition, string message)
		{
		}

		void IComponentDesignerDebugService.Fail(string message)
		{
			traceSource.TraceEvent(TraceEventType.Error, 0, message);
		}

		void IComponentDesignerDebugService.Trace(string message, string category)
		{
			traceSource.TraceInformation(message);
		}

		#endregion
	}
}
