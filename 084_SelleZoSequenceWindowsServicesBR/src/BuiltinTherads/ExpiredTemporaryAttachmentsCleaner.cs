using System;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Deletes the uploaded files kept in the system's TemporaryAttachments table (the forms' upload
	/// control stores them there, stamped with their UTC creation date) once they are older than
	/// the expiration period.
	/// </summary>
	public class ExpiredTemporaryAttachmentsCleaner : IExpiredTemporaryAttachmentsCleaner
	{
		private const string AttachmentsDataModel = "sys.internal:Attachments";

		public void DeleteExpiredTemporaryAttachments(IWorkflowEngine engine, TimeSpan expirationPeriod, ref bool bAbort)
		{
			try
			{
				DateTime expiredBefore = DateTime.UtcNow - expirationPeriod;
				var model = engine.GetServiceWithCheck<IEntityDataModelService>().GetDataModel(AttachmentsDataModel);

				using (var context = DataContextManager.CreateDataContext(model, engine))
				{
					IDataTable table = context.GetDataTable("TemporaryAttachments");

					foreach (var row in table.Where(r => r.Field<DateTime>("CreationDate") < expiredBefore).ToList())
					{
						if (bAbort)
						{
							break;
						}

						table.DeleteOnSubmit(row);
					}

					context.SubmitChanges();
				}
			}
			catch (Exception ex)
			{
				string exceptionMessage = "SEQUENCE Background Runtime Service.\nDeleting expired temporary attachments.";
				DiagnosticUtility.Runtime.TraceException(exceptionMessage, ex);
				DiagnosticUtility.EventLog.LogError(exceptionMessage, ex);
			}
		}
	}
}
