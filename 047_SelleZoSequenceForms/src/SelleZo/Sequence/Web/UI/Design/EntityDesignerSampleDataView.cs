/*
 * Presents an entity schema as a typed list that has columns but no rows: one property descriptor
 * per schema field, and an enumerator that is empty from the start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data;
using System.Collections;


namespace SelleZo.Sequence.Web.UI.Design
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;

	using SelleZo.Sequence.Data.Modeling;

	// EntityDesignerSampleDataView is a way to surface EntityDataSource schema information to the infrastructure
	// in order to generate a list of "fake" data rows based on the schema rather than the actual data.
	// This is the target of a call to the DesignTimeData.CreateSampleDataTable method in EntityDesignTimeData.
	internal sealed class EntityDesignerSampleDataView : ITypedList, IEnumerable
	{
		private IEntityDataSourceViewSchema schema;

		internal EntityDesignerSampleDataView(IEntityDataSourceViewSchema schema)
		{
			this.schema = schema;
		}

		/// <summary>
		/// Builds a fresh descriptor for each schema field on every call, in the schema's field
		/// order; the listAccessors argument is ignored.
		/// </summary>
		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			IEnumerable<IEntityDataSourceFieldSchema> properties = schema.GetProperties();
			List<EntityDesignerSampleDataView.EntityPropertyDescriptor> list = new List<EntityDesignerSampleDataView.EntityPropertyDescriptor>();
			foreach (IEntityDataSourceFieldSchema property in properties)
			{
				list.Add(new EntityDesignerSampleDataView.EntityPropertyDescriptor(property.Property));
			}
			return new PropertyDescriptorCollection(list.ToArray());
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return schema.Name;
		}

		/// <summary>
		/// Returns the shared empty enumerator, so consumers see column metadata only.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return EmptyEnumerator.Instance;
		}

		/// <summary>
		/// A descriptor carrying only a field's name, declaring type and value type. Reading
		/// returns null, and writing, resetting and serializing do nothing, since the list never
		/// holds rows.
		/// </summary>
		private class EntityPropertyDescriptor : PropertyDescriptor
		{
			private EntityProperty property;

			internal EntityPropertyDescriptor(EntityProperty member)
				: base(member.Name.ToString(), (Attribute[])null)
			{
				this.property = member;
			}

			public override bool CanResetValue(object component)
			{
				return false;
			}

			public override Type ComponentType
			{
				get
				{
					return this.property.DeclaringType.ClrType;
				}
			}

			public override Object GetValue(object component)
			{
				return null;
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
					// Association fields are reported as string columns; every other field reports
					// its own CLR type.
					if (property.IsAssociation)
					{
						return typeof(string);
					}
					return property.ClrType;
				}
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
		}

		/// <summary>
		/// A single shared instance serves every caller. MoveNext always returns false and Current
		/// always throws, as for an enumerator positioned before any element.
		/// </summary>
		internal class EmptyEnumerator : IEnumerator
		{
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
