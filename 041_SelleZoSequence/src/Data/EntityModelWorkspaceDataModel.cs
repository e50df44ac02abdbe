/*
 * Serializable data model that marks itself as owner when constructed, re-exposes SetAsOwner
 * internally, and casts its inherited EntityModelNamespace to EntityNamespace.
 */
using System;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Data
{
	[Serializable]
	internal class EntityModelWorkspaceDataModel : EntityDataModel
	{
		public EntityModelWorkspaceDataModel()
		{
			base.SetAsOwner();
		}

		internal new void SetAsOwner()
		{
			base.SetAsOwner();
		}

		internal EntityNamespace Namespace
		{
			get
			{
				return (EntityNamespace)EntityModelNamespace;
			}
		}
	}
}
