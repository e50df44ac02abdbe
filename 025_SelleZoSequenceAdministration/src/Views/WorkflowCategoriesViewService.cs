using System;
using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Administration.Views
{
	/// <summary>
	/// The workflow categories (the portal's category filter and its web parts' category lists):
	/// the category tree the administration service shows the current user, read level by level
	/// from the root through its read-only category sub-tree (rows of fldType 1 are categories,
	/// fldNumber their id, fldName their name). One record per category with CategoryId,
	/// CategoryName and ParentId (Guid.Empty for a root), each level after the one above it. A
	/// category's workflow spaces are the rows of fldType 2 of its sub-tree. A host lists it under
	/// sequence.engine/services beside the administration service.
	/// </summary>
	public class WorkflowCategoriesViewService : WorkflowEngineService, IWorkflowCategoriesViewService
	{
		public IDataReader GetAllCategories()
		{
			var administration = Engine.GetServiceWithCheck<IAdministrationService>();
			int userId = Engine.GetCurrentUserWithCheck().UserId;

			var categories = new DataTable("Categories");
			categories.Columns.Add("CategoryId", typeof(Guid));
			categories.Columns.Add("CategoryName", typeof(string));
			categories.Columns.Add("ParentId", typeof(Guid));

			var parents = new Queue<Guid>();
			parents.Enqueue(Guid.Empty);
			while (parents.Count > 0)
			{
				Guid parentId = parents.Dequeue();
				using (IDataReader reader = administration.GetCategorySubTree(userId, parentId, true))
				{
					while (reader.Read())
					{
						if (reader.Get<int>("fldType") != 1)
							continue;

						Guid categoryId = reader.Get<Guid>("fldNumber");
						categories.Rows.Add(categoryId, reader.Get<string>("fldName"), parentId);
						parents.Enqueue(categoryId);
					}
				}
			}

			return categories.CreateDataReader();
		}

		public ICollection<Guid> GetWorkflowSpaceIds(Guid categoryId)
		{
			var administration = Engine.GetServiceWithCheck<IAdministrationService>();
			var spaces = new HashSet<Guid>();
			using (IDataReader reader = administration.GetCategorySubTree(Engine.GetCurrentUserWithCheck().UserId, categoryId, true))
			{
				while (reader.Read())
				{
					if (reader.Get<int>("fldType") == 2)
						spaces.Add(reader.Get<Guid>("fldNumber"));
				}
			}
			return spaces;
		}
	}
}
