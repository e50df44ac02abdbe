using System;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.WindowsServices.Subscription.Data;

namespace SelleZo.Sequence.WindowsServices.ADSS.Data.Sql
{
	/// <summary>
	/// Subscriber DataProvider for SQL Server
	/// </summary>
	public class SqlSubscriberDataProvider : SubscriberDataProvider
	{
		#region Overrides

		/// <summary>
		/// Subscribes (sets values in the database) for instance indetified with instanceId parameter.
		/// </summary>
		/// <param name="instanceId">
		/// Id of the item instance in the database
		/// </param>
		/// <param name="timeout">
		/// Additional timeout value to extend subscription timer form standard to custom length
		/// </param>
		/// <param name="output">
		/// Out parameter collection passed to the SP. 
		/// Currently used to retrive information about the operation result e.g. item wasn’t already subscribed
		/// </param>
		public override void Subscribe(Guid instanceId, int timeout, out object[] output)
		{
			// The stored procedure result is reported to the caller through this one-element
			// array; callers read index 0 as a bool.
			output = new object[1];

			// Subscription goes through a stored procedure so marking and timestamp extension are
			// done by the database in one call.
			var command = Provider.CreateCommandByCommandType(
				CommandType.StoredProcedure,
				"spADSS_SubscribeADSSInstance"
			);

			// The configured database command timeout is applied so a slow procedure call follows
			// the same limit as other database work.
			command.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
			command.AddInParameter("@instanceId", DbType.Guid, instanceId);
			// The timeout is added by the procedure to the current timestamp, extending how long
			// this service owns the marked instance.
			command.AddInParameter("@timeout", DbType.Int32, timeout);

			// The cast throws if the procedure returns null or a non-bool value, so the procedure
			// must always select a bit result.
			output[0] = (bool)Provider.ExecuteScalar(command);
		}

		/// <summary>
		/// Unsubscribes item by its Id.
		/// </summary>
		/// <param name="instanceId">
		/// Id of the item instance in the database
		/// </param>
		/// <param name="output">
		/// Out parameter collection passed to the SP. 
		/// Currently not used in ADSS case.
		/// </param>
		public override void Unsubscribe(Guid instanceId, out object[] output)
		{
			// Unsubscribe returns no output, so callers must not index into this array.
			output = null;
			var command = Provider.CreateCommandByCommandType(
				CommandType.StoredProcedure,
				"spADSS_UnsubscribeADSSInstance"
			);

			command.CommandTimeout = ConfigUtil.GetDatabase().CommandTimeout;
			command.AddInParameter("@instanceId", DbType.Guid, instanceId);

			// No result is read; a failure surfaces only as an exception from the provider.
			Provider.ExecuteNonQuery(command);
		}

		#endregion
	}
}
