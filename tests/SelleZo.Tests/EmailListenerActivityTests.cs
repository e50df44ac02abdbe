using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Jobs.Activities;
using SelleZo.Sequence.Jobs.Listeners.Email.Activities;
using SelleZo.Sequence.Linq;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The e-mail listener step (009). Storing a message needs the activity's tables, which the core creates and fills
	/// only through its fixed SQL Server/Oracle/OLE DB/ODBC table managers and executors: these tests take what runs
	/// without them, the step's data model from its embedded schema and its message handler.
	/// </summary>
	public class EmailListenerActivityTests
	{
		[Fact]
		public void DataModelFromTheEmbeddedSchemaHoldsTheColumnsTheStepStores()
		{
			var listener = new EmailListenerActivity { Name = "Mailbox" };
			var model = (DataModel)listener.DataModel;

			var tables = model.DataSources.Cast<LinqDataSourceDefinition>().ToList();
			Assert.Equal(new[] { "EmailMessages", "EmailMessageAttachments" }, tables.Select(t => t.Name));
			Assert.All(tables, t => Assert.Contains(listener.Id.ToString("N"), t.TableName));
			// Each instance of the step reads back its own rows.
			Assert.All(tables, t => Assert.True(t.IsKeyExists("fldIActId")));

			var expected = new Dictionary<string, string>
			{
				{ "EmailMessages", "MessageId:String EnvelopeId:String Subject:String BodyHtml:String BodyText:String To:String CC:String Bcc:String"
					+ " From:String ReplyTo:String Sender:String Date:DateTime? Headers:String Priority:Int32 ReceivedDate:DateTime?"
					+ " InReplyTo:String MessageContent:AttachmentEntity" },
				{ "EmailMessageAttachments", "MessageId:String AttachmentType:Byte AttachmentContentId:String AttachmentContentLocation:String"
					+ " Attachment:AttachmentEntity" },
			};
			using (DataContext context = DataContextManager.CreateDataContext(model, null))
			{
				context.CommandTimeout = 30; // no engine configuration here to read the default from
				foreach (var table in expected)
				{
					Dictionary<string, Type> columns = context.GetDataTable(table.Key).CreateRow().GetProperties()
						.Cast<PropertyDescriptor>().ToDictionary(p => p.Name, p => p.PropertyType);
					foreach (string column in table.Value.Split(' '))
					{
						string[] nameAndType = column.Split(':');
						Type type = columns[nameAndType[0]];
						Assert.Equal(nameAndType[1], Nullable.GetUnderlyingType(type) != null ? Nullable.GetUnderlyingType(type).Name + "?" : type.Name);
					}
				}
			}
		}

		/// <summary>
		/// Counts the checks a message's execution makes, one before each step it runs.
		/// </summary>
		sealed class CountingToken : ICancellationToken
		{
			public int Checks;
			public bool IsCancellationRequested { get { return false; } }
			public void ThrowIfCancellationRequested() { Checks++; }
		}

		/// <summary>
		/// A binding as the jobs runtime adds one (the acknowledgement's): its step notes how many steps ran before it
		/// and ends the message's execution there.
		/// </summary>
		sealed class StopBinding : JobListenerActivityExecutionStep, IJobListenerActivityExecutionBinding
		{
			readonly CountingToken token;
			public int StepsBefore = -1;

			public StopBinding(CountingToken token) : base("Stop") { this.token = token; }

			public void RegisterSteps(JobListenerActivityExecutionBindingContext context) { context.RegisterStep(this); }

			protected override void Execute(JobListenerActivityExecutionContext context, ref JobListenerActivityMessage message)
			{
				StepsBefore = token.Checks - 1;
			}
		}

		static int StepsBeforeTheRuntimesOwn(EmailListenerActivity listener, bool requiresDuplicateDetection)
		{
			var token = new CountingToken();
			var stop = new StopBinding(token);
			var settings = new JobListenerActivityMessageHandlerSettings { CancellationToken = token, RequiresDuplicateDetection = requiresDuplicateDetection };
			settings.Bindings.Add(stop);
			JobListenerActivityMessageHandler handler = JobListenerActivityMessageHandlerFactory.GetHandler(listener, settings);
			handler.OnMessageInternal(null);
			return stop.StepsBefore;
		}

		[Fact]
		public void HandlerPutsDuplicateDetectionFirstOnlyWhenTheJobAsksForIt()
		{
			var listener = new EmailListenerActivity { Name = "Mailbox" };

			Assert.Equal(1, StepsBeforeTheRuntimesOwn(listener, true));
			Assert.Equal(0, StepsBeforeTheRuntimesOwn(listener, false));
		}
	}
}
