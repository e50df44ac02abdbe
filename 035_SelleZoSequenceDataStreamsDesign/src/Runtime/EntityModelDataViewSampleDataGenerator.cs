/*
 * Builds a sample DataTable for a named query of an entity model data source.
 * GenerateSampleDataAsync resolves the query through the data source's model factory for the given
 * workspace and wraps it in a typed list whose property descriptors mirror the query's element
 * members. The ASP.NET design-time helper then derives the table's columns from those descriptors.
 * The typed list enumerates no rows, so nothing about the table comes from real data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web.UI.Design;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	sealed class EntityModelDataViewSampleDataGenerator : IDataViewSampleDataGenerator
	{
		private string queryName;
		private EntityModelDataSource dataSource;
		private IEntityModelWorkspace modelWorkspace;

		/// <summary>
		/// Initializes a new instance of the EntityModelDataViewSampleDataGenerator class.
		/// </summary>
		public EntityModelDataViewSampleDataGenerator(string queryName, EntityModelDataSource dataSource, IEntityModelWorkspace modelWorkspace)
		{
			// An empty name is rejected here too, still as ArgumentNullException.
			if (string.IsNullOrEmpty(queryName))
			{
				throw new ArgumentNullException("queryName");
			}

			if (dataSource == null)
			{
				throw new ArgumentNullException("dataSource");
			}

            if (modelWorkspace == null)
            {
                throw new ArgumentNullException("modelWorkspace");
            }

			this.queryName = queryName;
			this.dataSource = dataSource;
            this.modelWorkspace = modelWorkspace;
		}

		async Task<DataTable> IDataViewSampleDataGenerator.GenerateSampleDataAsync()
		{
			var queryType = await GetDataViewQuery();

			// Passing false makes the helper build the table from the ITypedList schema instead of
			// from enumerated items.
			DataTable table = DesignTimeData.CreateSampleDataTable(new EntityModelDataViewSample(queryType), false);
			// Five is the minimum row count passed to the design-time helper; the table object
			// itself is what the caller receives.
			DesignTimeData.GetDesignTimeDataSource(table, 5);

			return table;
		}

		/// <summary>
		/// The model lookup is synchronous, so its result is wrapped in a completed task and the
		/// await above finishes without yielding.
		/// </summary>
		private Task<EntityQuery> GetDataViewQuery()
		{
			var model = dataSource.DataModel.EntityModelFactory.GetModel(modelWorkspace);
			return Task.FromResult(model.GetQuery(queryName));
		}

		class EntityModelDataViewSample : ITypedList, IEnumerable
		{
			private EntityQuery queryType;

			public EntityModelDataViewSample(EntityQuery queryType)
			{
				this.queryType = queryType;
			}

			/// <summary>
			/// The list accessors are ignored; one descriptor is produced per member of the query's
			/// element type, in member order.
			/// </summary>
			public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
			{
				List<EntityPropertyDescriptor> descriptors = new List<EntityPropertyDescriptor>();

				foreach (EntityProperty member in queryType.ElementType.Members)
				{
					descriptors.Add(new EntityPropertyDescriptor(member));
				}

				return new PropertyDescriptorCollection(descriptors.ToArray());
			}

			public string GetListName(PropertyDescriptor[] listAccessors)
			{
				return queryType.Name;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return EmptyEnumerator.Instance;
			}
			private class EntityPropertyDescriptor : PropertyDescriptor
			{
				private EntityProperty member;

				internal EntityPropertyDescriptor(EntityProperty member)
					: base(member.Name, null)
				{
					this.member = member;
				}

				public override Type ComponentType
				{
					get
					{
						return member.DeclaringType.ClrType;
					}
				}

				public override bool IsReadOnly
				{
					get
					{
						return false;
					}
				}

				public override Type PropertyType
				{
					get
					{
						// An association member becomes a string column, and Nullable<T> is
						// unwrapped, so an int? member becomes an int column, because DataColumn
						// does not accept Nullable<T> types.
						if (member.IsAssociation)
						{
							return typeof(string);
						}
						else if (IsNullableType(member.ClrType))
						{
							return member.ClrType.GetGenericArguments()[0];
						}
						else
						{
							return member.ClrType;
						}
					}
				}

				public override bool CanResetValue(object component)
				{
					return false;
				}

				/// <summary>
				/// Values are never read or written through these descriptors; they only describe
				/// columns, so GetValue gives null and SetValue does nothing.
				/// </summary>
				public override object GetValue(object component)
				{
					return null;
				}

				public override void ResetValue(object component)
				{
				}

				public override void SetValue(object component, object value)
				{
				}

				public override bool ShouldSerializeValue(object component)
				{
					return false;
				}

				public override string ToString()
				{
					return base.ToString();
				}

				private static bool IsNullableType(Type type)
				{
					return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
				}
			}

			class EmptyEnumerator : IEnumerator
			{
				/// <summary>
				/// A single shared instance is enough because the enumerator has no state: MoveNext
				/// always returns false, and Current therefore throws.
				/// </summary>
				private static IEnumerator instance = new EmptyEnumerator();

				private EmptyEnumerator()
				{
				}

				public object Current
				{
					get
					{
						throw new InvalidOperationException();
					}
				}

				public static IEnumerator Instance
				{
					get
					{
						return instance;
					}
				}

				public bool MoveNext()
				{
					return false;
				}

				public void Reset()
				{
				}
			}
		}
	}
}
