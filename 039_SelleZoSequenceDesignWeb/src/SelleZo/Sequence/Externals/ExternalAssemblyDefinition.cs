/*
 * Holds one uploaded assembly (id, name, file name, bytes and an optional behavior name) and reads
 * all of them from the system table selected by TableDataSourceGuid, through the workflow
 * definition service's data manager. GetExternalServices builds a new definition for each row on
 * every call, and the lookups by id or name filter that list. Saving goes the other way: the
 * explicit converter copies the fields into the private bindable row class, whose DataBinding
 * attributes tie them to the table's columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Externals
{
	/// <summary>
	/// A .NET assembly uploaded for the external service consumer activity, stored in
	/// tblExternalAssemblies (name, file name, the assembly's bytes).
	/// </summary>
	[Serializable]
	public sealed class ExternalAssemblyDefinition : ICloneable, ISystemDefinitionObjectConverter
	{
		/// <summary>
		/// The id of the table, the designer's own.
		/// </summary>
		internal static readonly Guid TableDataSourceGuid = new Guid("3c7d9e21-58b4-4f0a-a6e2-91d4b0c8f573");

		/// <summary>
		/// Set only by the constructors: the public one draws a new Guid, and the internal one
		/// takes the id stored in a row.
		/// </summary>
		private Guid id;
		private string name;
		private string fileName;
		private byte[] assemblyData;
		/// <summary>
		/// Comes from fldBehaviorName when the table has that column, otherwise null; new
		/// definitions start with null, and it has no public accessor, so it only reaches the table
		/// through the converter.
		/// </summary>
		private string behaviorName;

		public ExternalAssemblyDefinition(string name, string fileName, byte[] assemblyData)
			: this(Guid.NewGuid(), name, fileName, assemblyData, null)
		{
		}

		/// <summary>
		/// Used by GetExternalServices to rebuild a stored row; the values, including the byte
		/// array, are stored as given without checks.
		/// </summary>
		internal ExternalAssemblyDefinition(Guid id, string name, string fileName, byte[] assemblyData, string behaviorName)
		{
			this.id = id;
			this.name = name;
			this.fileName = fileName;
			this.assemblyData = assemblyData;
			this.behaviorName = behaviorName;
		}

		public Guid Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string FileName
		{
			get { return fileName; }
		}

		public byte[] AssemblyData
		{
			get { return assemblyData; }
		}

		/// <summary>
		/// MD5 of the assembly's bytes; a designer compares it with the one an activity was built
		/// against.
		/// </summary>
		public string HashString
		{
			get
			{
				// Without bytes the result is an empty string, the same value the assemblies list
				// reports as its hash when nothing is selected.
				if (assemblyData == null)
					return string.Empty;
				using (MD5 md5 = MD5.Create())
				{
					// The 16-byte MD5 digest becomes a 24-character Base64 string, recomputed on
					// every read.
					return Convert.ToBase64String(md5.ComputeHash(assemblyData));
				}
			}
		}

		/// <summary>
		/// Replaces the assembly with a newly uploaded file.
		/// </summary>
		public void SetAssembly(string fileName, byte[] assemblyData)
		{
			// Only the bytes are checked; a null file name is accepted.
			Guard.ArgumentNotNull("assemblyData", assemblyData);
			this.fileName = fileName;
			this.assemblyData = assemblyData;
		}

		public object Clone()
		{
			// A shallow copy, so the clone and the original share the same byte array.
			return MemberwiseClone();
		}

		ISystemDefinitionObject ISystemDefinitionObjectConverter.ToSystemDefinitionObject()
		{
			return new ExternalAssemblySystemDefinitionObject
			{
				Id = id,
				Name = name,
				FileName = fileName,
				AssemblyData = assemblyData,
				BehaviorName = behaviorName
			};
		}

		public static ExternalAssemblyDefinition GetExternalService(IServiceProvider provider, Guid id)
		{
			// Null when no row has this id; each call reloads and rebuilds the whole list.
			return GetExternalServices(provider).FirstOrDefault(d => d.Id == id);
		}

		public static ExternalAssemblyDefinition GetExternalService(IServiceProvider provider, string name)
		{
			Guard.ArgumentNotNullOrEmpty("name", name);
			// Names match case-insensitively, so "Tools" finds "tools"; if several rows share a
			// name, the first in name order wins.
			return GetExternalServices(provider).FirstOrDefault(d => string.Compare(d.Name, name, true) == 0);
		}

		/// <summary>
		/// The external assemblies, sorted by name.
		/// </summary>
		public static IEnumerable<ExternalAssemblyDefinition> GetExternalServices(IServiceProvider provider)
		{
			Guard.ArgumentNotNull("provider", provider);
			var definitionService = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
			// A missing service or data manager raises InvalidOperationException instead of giving
			// an empty list.
			if (definitionService == null || definitionService.DataManager == null)
				throw new InvalidOperationException("The workflow definition service is required.");
			DataSet dataSet = definitionService.DataManager.GetData(TableDataSourceGuid);
			if (dataSet == null || dataSet.Tables.Count == 0)
				throw new InvalidOperationException("The external assemblies table is required.");
			// Only the first table is read; ToList builds the definitions once, so the result can
			// be enumerated again without reading the rows again.
			return dataSet.Tables[0].AsEnumerable()
				.OrderBy(r => r.Field<string>("fldName"))
				.Select(r => new ExternalAssemblyDefinition(
					r.Field<Guid>("fldGuid"),
					r.Field<string>("fldName"),
					r.Field<string>("fldFileName"),
					r.Field<byte[]>("fldAssemblyData"),
					r.Table.Columns.Contains("fldBehaviorName") ? r.Field<string>("fldBehaviorName") : null))
				.ToList();
		}

		/// <summary>
		/// One row of tblExternalAssemblies; the DataBinding attributes name its columns.
		/// </summary>
		private sealed class ExternalAssemblySystemDefinitionObject : ISystemDefinitionObject
		{
			[DataBinding("fldGuid")]
			public Guid Id { get; set; }

			[DataBinding("fldName")]
			public string Name { get; set; }

			[DataBinding("fldFileName")]
			public string FileName { get; set; }

			[DataBinding("fldAssemblyData")]
			public byte[] AssemblyData { get; set; }

			[DataBinding("fldBehaviorName")]
			public string BehaviorName { get; set; }
		}
	}
}
