/*
 * A manual workflow activity with no database data source, whose Message is fetched through
 * GetOrCreate under the key "Message" and whose blocking flag is simply that message's Popup
 * setting. On execution it either re-issues an already completed instance or runs the base
 * activity logic. Then, if the input carries popup-message arguments, it creates message instances
 * for the current activity instance, marking the instance modified if that fails before
 * rethrowing.
 */
namespace SelleZo.Sequence.Activities
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.Resources;

	using SelleZo.Sequence.Cmn;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.Messaging;

	/// <summary>
	/// A MessageActivity is a manual activity, which sends processdata related messages to another users in predefined situations.
	/// </summary>
	[Serializable]
	[ActivityMetadata("{dbd19103-99c6-4324-aa76-da8c0586fb2b}")]
	[DebuggingTypeDescriptionProvider("SelleZo.Sequence.Diagnostics.ComponentModel.MessageActivityDebuggingTypeDescriptionProvider, SelleZo.Sequence.Debugger, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
	[RsDisplayName("CmMessageActivityDisplayName")]
	[RsDescription("CmMessageActivityDescription")]
	[ActivityImage("Message.png")]
	[TypeDescriptionProvider(typeof(MessageActivityTypeDescriptionProvider))]
	[Designer("SelleZo.Sequence.Design.Web.UI.Activities.Message.MessageActivityDesigner, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebWorkflowElementDesigner))]
	[RsCategory("CmHumanActivitiesSection")]
	[ToolboxBitmap(typeof(MessageActivity), "Toolbox.Bitmaps.MessageActivity.bmp")]
	public sealed class MessageActivity : OperationalActivity, IMessageActivity, IBlockingActivity
	{
		public MessageActivity()
			: base()
		{ }

		[Browsable(false)]
		[IgnoreValidation]
		public override DbDataSourceDefinition DataSource
		{
			get
			{
				// Returning null here, as CreateDataSource also does, leaves the activity without
				// any database data source.
				return null;
			}
		}

		[BasicUIBrowsable(true)]
		public Message Message
		{
			get
			{
				return GetOrCreate<Message>("Message");
			}
		}

		[Browsable(false)]
		public bool IsBlocking
		{
			get
			{
				// IsBlocking has no storage of its own, so reading or setting it goes straight to
				// Message.Popup.
				return Message.Popup;
			}
			set
			{
				Message.Popup = value;
			}
		}

		protected override DbDataSourceDefinition CreateDataSource()
		{
			return null;
		}

		protected override void Execute(ActivityExecutionContext ctx)
		{
			// A completed instance is put back to EventIssued (its data acquired) instead of
			// running the base execution again.
			if (ctx.CurrentInstance.Status == ActivityInstanceStatus.Completed)
			{
				ctx.CurrentInstance.SetStatus(ActivityInstanceStatus.EventIssued);
			}
			else
			{
				base.Execute(ctx);
			}

			// The "as" cast yields null for any other input type, so message instances are created
			// only for popup-message arguments.
			MessageSendPopupMessageArguments args = ctx.InputData as MessageSendPopupMessageArguments;
			if (args != null)
			{
				ActivityInstance ai = ctx.CurrentInstance;

				try
				{
					args.Message.CreateMessageInstances(ai);
				}
				catch
				{
					// Marks the instance modified before rethrowing; the bare throw keeps the
					// original exception and stack trace.
					ai.SetModified();
					throw;
				}
			}
		}
	}
}
