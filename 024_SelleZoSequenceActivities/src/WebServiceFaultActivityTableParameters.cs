/*
 * Holds the named values for inserting one fault row. Each property reads and writes an entry of
 * the base Parameters collection under a column name, and EnsureParametersKey sets the starting
 * entries.
 */
using System;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Activities
{
	internal sealed class WebServiceFaultActivityTableParameters : TableParameters
	{
		#region Constants
		internal const string FaultStringField = "fldFaultString";
		#endregion

		#region Properties
		internal object ActivityInstanceId
		{
			get { return Parameters[AssemblyInfo.WebServiceFaultActivityTableFieldActId]; }
			set { Parameters[AssemblyInfo.WebServiceFaultActivityTableFieldActId] = value; }
		}

		internal object FaultString
		{
			get { return Parameters[FaultStringField]; }
			set { Parameters[FaultStringField] = value; }
		}

		internal object ResponseField
		{
			get { return Parameters[AssemblyInfo.WebServiceFaultActivityTableFieldResponse]; }
			set { Parameters[AssemblyInfo.WebServiceFaultActivityTableFieldResponse] = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Both keys start as DBNull.Value. A property that is never assigned therefore goes into
		/// the insert as a database null rather than being left out.
		/// </summary>
		protected override void EnsureParametersKey()
		{
			Parameters.Add(AssemblyInfo.WebServiceFaultActivityTableFieldActId, DBNull.Value);
			Parameters.Add(FaultStringField, DBNull.Value);
		}
        #endregion

	}
}
