/*
 * Produces a sample DataTable whose columns describe the aggregated fields of an entity model data
 * view, for design-time display. The constructor captures the view, its query name, the data
 * source and the workspace. GenerateSampleDataAsync resolves the named query from the model, then
 * wraps view and query in an ITypedList that yields one column per aggregation field and no items.
 * It hands that list to DesignTimeData to build the table. Each column is described by an
 * AggregationEntityProperty exposed through EntityPropertyDescriptor.
 */
using SelleZo.Sequence.Data.Modeling;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using System.Web.UI.Design;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.DataStreams.Design.Views.Visuals;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
	internal sealed class EntityModelDataViewAggregationSampleDataGenerator : IDataViewSampleDataGenerator
	{
		private string queryName;
		private EntityModelDataView dataview;
		private EntityModelDataSource dataSource;
		private IEntityModelWorkspace modelWorkspace;

		/// <summary>
		/// All four inputs are required. A view with a null or empty QueryName is rejected with
		/// ArgumentNullException, just like a null argument.
		/// </summary>
		public EntityModelDataViewAggregationSampleDataGenerator(EntityModelDataView dataview, EntityModelDataSource dataSource, IEntityModelWorkspace modelWorkspace)
		{
			if (dataSource == null)
				throw new ArgumentNullException(nameof(dataSource));
			if (modelWorkspace == null)
				throw new ArgumentNullException(nameof(modelWorkspace));
			if (dataview == null)
				throw new ArgumentNullException(nameof(dataview));
			if (String.IsNullOrEmpty(dataview?.QueryName))
				throw new ArgumentNullException(nameof(queryName));

			this.queryName = dataview.QueryName;
			this.dataview = dataview;
			this.dataSource = dataSource;
			this.modelWorkspace = modelWorkspace;
		}

		/// <summary>
		/// The query is awaited first because the sample's columns depend on it.
		/// CreateSampleDataTable builds the table from the sample's item properties.
		/// GetDesignTimeDataSource is then asked for design-time data with a minimum of 5 rows over
		/// that same table, and the table is returned.
		/// </summary>
		async Task<DataTable> IDataViewSampleDataGenerator.GenerateSampleDataAsync()
		{
			var query = await this.GetDataViewQuery();

			var dataSet = DesignTimeData.CreateSampleDataTable(new EntityModelDataViewSample(this.dataview, query), false);
			DesignTimeData.GetDesignTimeDataSource(dataSet, 5);

			return dataSet;
		}

		/// <summary>
		/// Completes synchronously. The model is obtained from the data source's factory for this
		/// workspace, and the query is looked up by the captured name cast to EntityName.
		/// </summary>
		private Task<EntityQuery> GetDataViewQuery()
		{
			return Task.FromResult(this.dataSource.DataModel.EntityModelFactory.GetModel(this.modelWorkspace).GetQuery((EntityName)this.queryName));
		}

		/// <summary>
		/// Acts as a list with a schema but no items: GetItemProperties supplies the columns and
		/// the enumerator is always empty.
		/// </summary>
		private class EntityModelDataViewSample : ITypedList, IEnumerable
		{
			private EntityModelDataView dataview;
			private EntityQuery queryType;

			public EntityModelDataViewSample(EntityModelDataView dataview, EntityQuery queryType)
			{
				this.queryType = queryType;
				this.dataview = dataview;
			}

			/// <summary>
			/// listAccessors is ignored, so only the top-level aggregation columns are ever
			/// described.
			/// </summary>
			public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
			{
				var memberList = new List<EntityModelDataViewAggregationSampleDataGenerator.EntityModelDataViewSample.EntityPropertyDescriptor>();
				EntityModelDataViewAggregatedFieldsFinder fieldsFinder = EntityModelDataViewAggregatedFieldsFinder.Find(dataview,queryType);
				EntityType type = queryType.ElementType;
				
				foreach( var member in fieldsFinder.AggregationFields )
				{

					// A "*" field contributes no suffix, so a whole-row aggregate is named by its
					// title-cased Item2 alone. Otherwise the name is Item2 followed by Item1, both
					// title-cased.
					string Name = String.Equals(member.Item1, "*")?string.Empty:member.Item1;
					string memberName = member.Item2.ToTitleCase() + Name.ToTitleCase();
					// AggregationEntityProperty reports TypeKind Decimal but ClrType int. The
					// descriptor takes its PropertyType from ClrType, so each sample column is
					// typed Int32.
					var dummy  = new AggregationEntityProperty(memberName,memberName,EntityTypeKind.Decimal);
					memberList.Add( new EntityPropertyDescriptor(dummy) );
				}
				return new PropertyDescriptorCollection(memberList.ToArray());
			}

			public string GetListName(PropertyDescriptor[] listAccessors)
			{
				return (string)this.queryType.Name;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return EmptyEnumerator.Instance;
			}

			/// <summary>
			/// Adapts an EntityProperty to component-model metadata. Name and type come from the
			/// property, while values are never read or stored.
			/// </summary>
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
					get { return member.DeclaringType.ClrType; }
				}

				public override Boolean IsReadOnly
				{
					get { return false; }
				}

				/// <summary>
				/// Associations are exposed as strings, Nullable&lt;T&gt; is unwrapped to T so a
				/// column holds the underlying type, and any other type is used as is. For
				/// aggregation properties this yields int.
				/// </summary>
				public override Type PropertyType
				{
					get
					{
						if (member.IsAssociation)
						{
							return typeof(String);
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

				public override Boolean CanResetValue(Object component)
				{
					return false;
				}

				/// <summary>
				/// No item object stands behind these descriptors, so every value reads as null and
				/// writes and resets do nothing.
				/// </summary>
				public override Object GetValue(Object component)
				{
					return null;
				}

				public override void ResetValue(Object component)
				{
				}

				public override void SetValue(Object component, Object value)
				{
				}

				public override Boolean ShouldSerializeValue(Object component)
				{
					return false;
				}

				public override String ToString()
				{
					return base.ToString();
				}

				/// <summary>
				/// True only for a closed Nullable&lt;T&gt;; a null type returns false instead of
				/// throwing.
				/// </summary>
				private static Boolean IsNullableType(Type type)
				{
					return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
				}
			}

			/// <summary>
			/// Shared singleton enumerator over nothing: MoveNext always returns false and Current
			/// always throws.
			/// </summary>
			private class EmptyEnumerator : IEnumerator
			{
				private static IEnumerator instance = new EmptyEnumerator();

				private EmptyEnumerator()
				{
				}

				public Object Current
				{
					get { throw new InvalidOperationException(); }
				}

				public static IEnumerator Instance
				{
					get { return instance; }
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

        /// <summary>
        /// Minimal EntityProperty describing one aggregation column. Only the name and display name
        /// vary. The kind is fixed to Decimal and the CLR type to int, and it has no declaring
        /// type, data source or association.
        /// </summary>
        private class AggregationEntityProperty : EntityProperty
        {

            private string name  = "test";
            private string displayName;
            private EntityTypeKind typeKind;
            public AggregationEntityProperty(string Name, string DisplayName, EntityTypeKind TypeKind )
            {
                this.name = Name;
                this.displayName = DisplayName;
                // The TypeKind argument is not used, so every instance reports Decimal.
                this.typeKind = EntityTypeKind.Decimal;

            }

            public override EntityType DeclaringType
            {
                get { return null; }
            }

            public override String Name
            {
                get { return this.name; }
            }

            public override String DisplayName
            {
                get { return this.displayName; }
            }

            public override EntityTypeKind TypeKind
            {
                get { return typeKind; }
            }

            public override String DataSourceName
            {
                get { return String.Empty; }
            }

            public override System.Reflection.MemberInfo ClrMember
            {
                get { return null; }
            }

            public override Type ClrType
            {
                get { return typeof(int); }
            }

            public override Boolean IsPrimaryKey
            {
                get { return false; }
            }

            public override Boolean IsInsertable
            {
                get { return false; }
            }

            public override Boolean IsUpdatable
            {
                get { return false; }
            }

            public override Boolean IsAssociation
            {
                get { return false; }
            }

            public override Boolean IsSystem
            {
                get { return false; }
            }

            public override Boolean IsIdentity
            {
                get { return false; }
            }
            public override Boolean IsVersion
            {
                get { return false; }
            }

            public override Boolean IsGenerated
            {
                get { return false; }
            }

            public override Boolean IsPersistent
            {
                get { return false; }
            }

            public override Boolean IsComputed
            {
                get { return false; }
            }

            /// <summary>
            /// Reported as nullable and as neither persistent, insertable nor updatable. MaxLength
            /// is fixed at 255.
            /// </summary>
            public override Boolean Nullable
            {
                get { return true; }
            }

            public override String DefaultValueExpression
            {
                get { return null; }
            }

            public override EntityPropertySyncMode SyncMode
            {
                get { return EntityPropertySyncMode.Never; }
            }

            public override String DataSourceType
            {
                get { return null; }
            }

            public override String DataSourceExpression
            {
                get { return null; }
            }

            public override Int32 MaxLength
            {
                get { return 255; }
            }

            public override EntityProperty DependsOn
            {
                get { return null; }
            }

            public override EntityAssociation Association
            {
                get { return null; }
            }
        }


    }
}
