/*
 * Packages a recall request: the activity instance, a read-only snapshot of the recipients to
 * recall from, and the callback to run, all exposed through IRecallMessageOperationContext.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Activities.Operations;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Forms.Activities.Operations
{
	public sealed class RecallTaskOperationContext : ActivityOperationContext, IRecallMessageOperationContext
	{
		private ReadOnlyCollection<Recipient> recipients;
		public ReadOnlyCollection<Recipient> Recipients
		{
			get { return recipients; }
		}
		
		private RecallMessageCallBack recallCallback;
		public RecallMessageCallBack RecallCallback
		{
			get { return recallCallback; }
		}

		internal RecallTaskOperationContext(IOperationHandler handler, ActivityInstance activityInstance, IEnumerable<Recipient> recipients, RecallMessageCallBack recallCallback) : base(handler, activityInstance)
		{
			// The copy detaches the collection from the caller's sequence; passing null makes the
			// List constructor throw ArgumentNullException.
			this.recipients = new List<Recipient>(recipients).AsReadOnly();
			this.recallCallback = recallCallback;
		}
	}
}
