using System;

namespace SelleZo.Sequence.Design.Web.UI
{
	/// <summary>
	/// The authorization a new workflow space starts with, before the new-workflow wizard writes the
	/// chosen mode into the space's <see cref="WorkflowSpaceAuthorization"/>; a new definition has no
	/// mode chosen (<see cref="WorkflowSpaceAuthorizationMode.NotDefined"/>), so the wizard offers the
	/// choice.
	/// </summary>
	[Serializable]
	public sealed class WorkflowSpaceAuthorizationDefinition
	{
		private WorkflowSpaceAuthorizationMode authorizationMode = WorkflowSpaceAuthorizationMode.NotDefined;

		public WorkflowSpaceAuthorizationMode AuthorizationMode
		{
			get { return this.authorizationMode; }
			set { this.authorizationMode = value; }
		}
	}
}
