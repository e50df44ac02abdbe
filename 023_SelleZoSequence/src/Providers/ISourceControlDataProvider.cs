using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.SourceControl;

namespace SelleZo.Sequence.Providers
{
	/// <summary>
	/// Storage contract for source control: who has each element of a workflow checked out, and the
	/// versions checked in, each with the element's definition as XML. Versions count from 1 per
	/// element.
	/// </summary>
	internal interface ISourceControlDataProvider : IDataProvider
	{
		/// <summary>
		/// The user who has the element checked out, 0 when nobody has.
		/// </summary>
		int GetCheckedOutByUserId(Guid workflowId, Guid workflowElementId);

		/// <summary>
		/// Checks the element out to the user; user 0 ends the check-out.
		/// </summary>
		void SetCheckedOutByUserId(Guid workflowId, Guid workflowElementId, int userId);

		/// <summary>
		/// Keeps a new version of the element; returns its number.
		/// </summary>
		int AddVersion(Guid workflowId, Guid workflowElementId, SourceControlVersion version, string definition);

		IList<SourceControlVersion> GetVersions(Guid workflowId, Guid workflowElementId);

		/// <summary>
		/// The definition kept with the version, null when there is no such version.
		/// </summary>
		string GetVersionDefinition(Guid workflowId, Guid workflowElementId, int versionId);
	}
}
