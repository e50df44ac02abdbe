/*
 * Adds a trace extension that writes one Information event, with its text taken from the
 * resources, when message instances are being created.
 */
using System.Diagnostics;

using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Runtime.Internal.Interception;

namespace SelleZo.Sequence.Forms.Diagnostics {
	internal static class DiagnosticUtilityExtensions {
		internal static void MessageInstanceCreating( this SelleZo.Sequence.Diagnostics.WorkflowRuntimeTrace trace,
			ActivityInstance activityInstance ) {

			trace.TraceEvent( TraceEventType.Information, Rs.TraceCreatingMessageInstances );
		}
	}
}
