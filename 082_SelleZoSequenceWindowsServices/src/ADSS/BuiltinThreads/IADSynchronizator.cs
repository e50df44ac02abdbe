/*
 * Contracts for Active Directory synchronization: one method runs a synchronization pass, and a
 * separate interface exposes events around each cycle.
 */
using System;
using SelleZo.Sequence;
using SelleZo.Sequence.WindowsServices.ADSS;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using System.DirectoryServices;

namespace SelleZo.Sequence.WindowsServices.ADSS.BuiltinThreads
{
	public interface IADSynchronizator
	{
		/// <summary>
		/// uniqueKey is a flags value, where Both (3) combines objectGuid (1) and domainUserName
		/// (2).
		/// </summary>
		void Synchronize(IWorkflowEngine engine, string configDomain, string computerName, int pageSize, double serverPageTimeLimit, UniqueKeyProperty uniqueKey, string apostrophe);
	}

	public interface IADSynchronizatorEx
	{
		event EventHandler BeforeSynchronizationCycleStarted;
		event EventHandler AfterSynchronizationCycleCompleted;
	}
}
