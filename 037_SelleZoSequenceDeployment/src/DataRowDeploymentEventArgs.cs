/*
 * Event data that carries a table name and one DataRow, both settable only within this assembly.
 */
using System;
using System.Data;

namespace SelleZo.Sequence.Deployment
{
	public sealed class DataRowDeploymentEventArgs : EventArgs
	{
		public DataRowDeploymentEventArgs()
		{
		}

		public string TableName { get; internal set; }

		public DataRow Row { get; internal set; }
	}
}
