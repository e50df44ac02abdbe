/*
 * Holds one entity data model together with three import choices: whether to import its structure,
 * whether to import its data, and whether existing items are overwritten.
 */
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Deployment.Data
{
	class EntityDataModelImportInfo
	{
		public EntityDataModelImportInfo(EntityDataModel dataModel, bool importStructure, bool importData, bool overwrite)
		{
			DataModel = dataModel;
			ImportStructure = importStructure;
			ImportData = importData;
			Overwrite = overwrite;
		}

		public EntityDataModel DataModel
		{
			get;
			set;
		}

		public bool ImportStructure
		{
			get;
			set;
		}

		public bool ImportData
		{
			get;
			set;
		}

		public bool Overwrite
		{
			get;
			set;
		}
	}
}
