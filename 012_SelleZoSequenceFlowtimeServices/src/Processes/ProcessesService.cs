/*
 * Serves the processes grid, a category tree and workflow start. GetCategories reads every
 * category row into private Category objects. GetItems then recursively nests them under a
 * synthetic All node whose id is Guid.Empty, and CategoryItem serializes them with the JSON names
 * value, text and items.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Flowtime.Services.Views.Export;
using SelleZo.Sequence.Flowtime.Services.Views.Processes;
using System.Data;
using SelleZo.Sequence.Views;
using System.IO;
using SelleZo.Sequence.ServiceModel.Security;
using System.Runtime.Serialization;
using System.Linq;

namespace SelleZo.Sequence.Flowtime.Services.Processes
{
	public class WorkflowStage
	{
	}

	[DataContract]
	public class CategoryItem
	{
		public CategoryItem()
		{
		}

		public CategoryItem(Guid id, string text)
		{
			this.Id = id;
			this.Text = text;
		}

		/// <summary>
		/// The DataMember names fix the JSON keys as value, text and items, whatever the property
		/// names are.
		/// </summary>
		[DataMember(Name = "value")]
		public Guid Id { get; set; }
		
		[DataMember(Name = "text")]
		public String Text { get; set; }
		
		[DataMember(Name = "items")]
		public CategoryItem[] Items { get; set; }
	}

	public class ProcessesService: ConfigurableService, IProcessesService, IGridService
	{
		[XsrfTokenOperationBehavior]
		public ViewResponse GetData(ProcessesViewRequest request)
		{
			var service = new ProcessesViewService(this, request);
			return service.GetData();
		}

		[XsrfTokenOperationBehavior]
		public ViewColumnsCollection GetColumns()
		{
			return Columns;
		}

		[XsrfTokenOperationBehavior]
		public CategoryItem[] GetCategories()
		{
			var viewService = Engine.GetService<IWorkflowCategoriesViewService>();

			var list = new List<Category>();

			using (IDataReader reader = viewService.GetAllCategories())
			{
				while (reader.Read())
				{
					// The reader must expose CategoryId, CategoryName and ParentId columns;
					// top-level rows are those whose ParentId is Guid.Empty.
					list.Add(new Category(reader.GetGuid(reader.GetOrdinal("CategoryId")),
										   reader.GetString(reader.GetOrdinal("CategoryName")),
										   reader.GetGuid(reader.GetOrdinal("ParentId"))));
				}
			}

			// Example: A with an empty parent and B under A give All{A{B}}, where B has null
			// items; the All node always keeps an array, even an empty one.
			return new[] { new CategoryItem(Guid.Empty, ResourceManager.GetString("All")) { Items = GetItems(list, Guid.Empty) } };
		}

		private CategoryItem[] GetItems(List<Category> categories, Guid parentId)
		{
			var list = new List<CategoryItem>();

			// Each call scans the whole list for children of parentId, then recurses on each
			// child.
			foreach (var definition in categories.Where(i => i.ParentId == parentId))
			{
				var items = GetItems(categories, definition.Id);

				// Leaves get null instead of an empty array, so their items member serializes as
				// null.
				list.Add(new CategoryItem { Id = definition.Id, Text = definition.Name, Items = items.Length == 0 ? null : items });
			}

			return list.ToArray();
		}

		public Stream ExportToExcel(Stream data)
		{
			return ExcelExport.DownloadExcelFile<ProcessesViewRequest>(this, data);
		}

		[XsrfTokenOperationBehavior]
		public long StartWorkflow(Guid workflowId, Dictionary<string, object> variablesValues)
		{
			// Returns only the id of the instance that the execution service starts.
			return Engine.GetService<IWorkflowExecutionService>().StartWorkflow(workflowId, variablesValues).Id;
        }

		ViewResponse IGridService.GetData(ListViewRequest request)
		{
			var processesRequest = request as ProcessesViewRequest;

			if (processesRequest == null)
			{
				// Requests that are not a ProcessesViewRequest, or null, produce a null response.
				return null;
			}

			return GetData(processesRequest);
		}

		ViewColumnsCollection IGridService.GetColumns()
		{
			return GetColumns();
		}

        private class Category
        {
            public Category()
            {
            }

            public Category(Guid id, string name, Guid parentId)
            {
                Id = id;
                Name = name;
                ParentId = parentId;
            }

            public Guid Id
            {
                get;
                set;
            }

            public string Name
            {
                get;
                set;
            }

            public Guid ParentId
            {
                get;
                set;
            }
        }
    }
}
