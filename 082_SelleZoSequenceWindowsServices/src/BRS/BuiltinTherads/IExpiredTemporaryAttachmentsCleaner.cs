using System;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads
{
	/// <summary>
	/// Expired temporary attachments cleaner interface.
	/// </summary>
	public interface IExpiredTemporaryAttachmentsCleaner
	{
		/// <summary>
		/// Deletes expired temporary attachments.
		/// </summary>
		void DeleteExpiredTemporaryAttachments(IWorkflowEngine engine, TimeSpan expirationPeriod, ref bool bAbort);
	}	
}
