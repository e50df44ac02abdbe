/*
 * Describes one entity property as a design-time data source field by adapting EntityProperty to
 * IDataSourceFieldSchema. Several answers are derived rather than copied: key, identity and
 * uniqueness follow the primary-key flag. The explicit IEntityDataSourceFieldSchema member hands
 * back the wrapped property for code that needs the full model.
 */
using System;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Web.UI.Design
{
    sealed class EntityDataSourceFieldSchema: IDataSourceFieldSchema, IEntityDataSourceFieldSchema
    {
        private EntityProperty property;

        public EntityDataSourceFieldSchema(EntityProperty property)
        {
            this.property = property;
        }

        public string Name
        {
            get { return this.property.Name; }
        }

        public Type DataType
        {
            // Nullable CLR types are reported as their underlying type, so an int? column appears
            // as Int32; nullability is reported separately by Nullable.
            get { return TypeUtil.GetNonNullableType(this.property.ClrType); }
        }

        public bool PrimaryKey
        {
            get { return this.property.IsPrimaryKey; }
        }

        public bool Identity
        {
            // Identity needs both flags: a generated non-key property reports false.
            get { return this.property.IsPrimaryKey && this.property.IsGenerated; }
        }

        public bool IsReadOnly
        {
            get { return !this.property.IsUpdatable; }
        }

        public bool IsUnique
        {
            // Only the primary key is reported unique; other unique constraints are not reflected.
            get { return this.property.IsPrimaryKey; }
        }

        public int Length
        {
            get 
            {
                // Zero or negative MaxLength means no known length and is reported as -1. For
                // example, MaxLength 50 gives 50 and MaxLength 0 gives -1.
                if (this.property.MaxLength > 0)
                    return this.property.MaxLength;

                return -1;
            }
        }

        public bool Nullable
        {
            get { return this.property.Nullable; }
        }

        public int Precision
        {
            // Precision and Scale are always -1, meaning not specified, for every field type.
            get { return -1; }
        }

        public int Scale
        {
            get { return -1; }
        }

        EntityProperty IEntityDataSourceFieldSchema.Property
        {
            get { return this.property; }
        }
    }
}
