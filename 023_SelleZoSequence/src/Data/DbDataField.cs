/*
 * Describes one database column: its name, DbType, optional size, nullability, default value, key
 * kind, clustering and identity settings. Every setter is private, so these values are set once at
 * construction. The ten constructors differ only in which values the caller supplies, and each
 * fills the rest with fixed defaults: no identity, seed and increment 0, DbKeyType.None, not
 * clustered. Instances are read through the IDbDataField and IDbExtendedDataField interfaces.
 */
using System.Data;

namespace SelleZo.Sequence.Data
{
    public sealed class DbDataField : IDbDataField, IDbExtendedDataField
    {
        /// <summary>
        /// Shortest form: the field name doubles as its id, and every key, clustering and identity
        /// setting takes its default.
        /// </summary>
        public DbDataField(string dbFieldName, DbType dbType, int? dbFieldSize, bool dbFieldNullable)
        {
            DbFieldId = dbFieldName;
            DbFieldName = dbFieldName;
            DbFieldType = dbType;
            DbFieldSize = dbFieldSize;
            DbFieldIsNullable = dbFieldNullable;
            DbIdentity = false;
            DbIdentityIncrement = 0;
            DbIdentitySeed = 0;
            DbKeyType = DbKeyType.None;
            DbClustered = false;
        }

        /// <summary>
        /// Same as the shortest form, but the caller chooses the key type; clustering still
        /// defaults to false.
        /// </summary>
        public DbDataField(string dbFieldName, DbType dbType, int? dbFieldSize, bool dbFieldNullable, DbKeyType dbKeyType)
        {
            DbFieldId = dbFieldName;
            DbFieldName = dbFieldName;
            DbFieldType = dbType;
            DbFieldSize = dbFieldSize;
            DbFieldIsNullable = dbFieldNullable;
            DbIdentity = false;
            DbIdentityIncrement = 0;
            DbIdentitySeed = 0;
            DbKeyType = dbKeyType;
            DbClustered = false;
        }

        /// <summary>
        /// Adds clustering on top of the key type; identity stays off.
        /// </summary>
        public DbDataField(string dbFieldName, DbType dbType, int? dbFieldSize, bool dbFieldNullable, DbKeyType dbKeyType, bool dbClustered)
        {
            DbFieldId = dbFieldName;
            DbFieldName = dbFieldName;
            DbFieldType = dbType;
            DbFieldSize = dbFieldSize;
            DbFieldIsNullable = dbFieldNullable;
            DbIdentity = false;
            DbIdentityIncrement = 0;
            DbIdentitySeed = 0;
            DbKeyType = dbKeyType;
            DbClustered = dbClustered;
        }

        /// <summary>
        /// The parameter order puts increment before seed, the reverse of the properties below; for
        /// example (…, true, 1, 100) gives increment 1 and seed 100.
        /// </summary>
        public DbDataField(string dbFieldName, DbType dbType, int? dbFieldSize, bool dbFieldNullable, DbKeyType dbKeyType, bool dbClustered, bool dbIdentity, long dbIdentityIncrement, long dbIdentitySeed)
        {
            DbFieldId = dbFieldName;
            DbFieldName = dbFieldName;
            DbFieldType = dbType;
            DbFieldSize = dbFieldSize;
            DbFieldIsNullable = dbFieldNullable;
            DbIdentity = dbIdentity;
            DbIdentityIncrement = dbIdentityIncrement;
            DbIdentitySeed = dbIdentitySeed;
            DbKeyType = dbKeyType;
            DbClustered = dbClustered;
        }

        /// <summary>
        /// The constructors taking defaultValue mirror the ones above one for one; only these set
        /// DbFieldDefaultValue.
        /// </summary>
        public DbDataField(string dbFieldName, DbType dbType, int? dbFieldSize, bool dbFieldNullable, object defaultValue)
        {
            DbFieldId = dbFieldName;
            DbFieldName = dbFieldName;
            DbFieldType = dbType;
            DbFieldSize = dbFieldSize;
            DbFieldIsNullable = dbFieldNullable;
            DbFieldDefaultValue = defaultValue;
            DbIdentity = false;
            DbIdentityIncrement = 0;
            DbIdentitySeed = 0;
            DbKeyType = DbKeyType.None;
            DbClustered = false;
        }

        public DbDataField(string dbFieldName, DbType dbType, int? dbFieldSize, bool dbFieldNullable, object defaultValue, DbKeyType dbKeyType)
        {
            DbFieldId = dbFieldName;
            DbFieldName = dbFieldName;
            DbFieldType = dbType;
            DbFieldSize = dbFieldSize;
            DbFieldIsNullable = dbFieldNullable;
            DbFieldDefaultValue = defaultValue;
            DbIdentity = false;
            DbIdentityIncrement = 0;
            DbIdentitySeed = 0;
            DbKeyType = dbKeyType;
            DbClustered = false;
        }

        public DbDataField(string dbFieldName, DbType dbType, int? dbFieldSize, bool dbFieldNullable, object defaultValue, DbKeyType dbKeyType, bool dbClustered)
        {
            DbFieldId = dbFieldName;
            DbFieldName = dbFieldName;
            DbFieldType = dbType;
            DbFieldSize = dbFieldSize;
            DbFieldIsNullable = dbFieldNullable;
            DbFieldDefaultValue = defaultValue;
            DbIdentity = false;
            DbIdentityIncrement = 0;
            DbIdentitySeed = 0;
            DbKeyType = dbKeyType;
            DbClustered = dbClustered;
        }

        public DbDataField(string dbFieldName, DbType dbType, int? dbFieldSize, bool dbFieldNullable, object defaultValue, DbKeyType dbKeyType, bool dbClustered, bool dbIdentity, long dbIdentityIncrement, long dbIdentitySeed)
        {
            DbFieldId = dbFieldName;
            DbFieldName = dbFieldName;
            DbFieldType = dbType;
            DbFieldSize = dbFieldSize;
            DbFieldIsNullable = dbFieldNullable;
            DbFieldDefaultValue = defaultValue;
            DbIdentity = dbIdentity;
            DbIdentityIncrement = dbIdentityIncrement;
            DbIdentitySeed = dbIdentitySeed;
            DbKeyType = dbKeyType;
            DbClustered = dbClustered;
        }

        /// <summary>
        /// The two constructors with a separate id let the id differ from the column name; a null
        /// id falls back to the name, so DbFieldId is null only when both are null.
        /// </summary>
        public DbDataField(string dbFieldId, string dbFieldName, DbType dbType, int? dbFieldSize, bool dbFieldNullable)
        {
            this.DbFieldId = dbFieldId ?? dbFieldName;
            this.DbFieldName = dbFieldName;
            this.DbFieldType = dbType;
            this.DbFieldSize = dbFieldSize;
            this.DbFieldIsNullable = dbFieldNullable;
            this.DbIdentity = false;
            this.DbIdentityIncrement = 0;
            this.DbIdentitySeed = 0;
            this.DbKeyType = DbKeyType.None;
            this.DbClustered = false;
        }

        public DbDataField(string dbFieldId, string dbFieldName, DbType dbType, int? dbFieldSize, bool dbFieldNullable, object defaultValue)
        {
            this.DbFieldId = dbFieldId ?? dbFieldName;
            this.DbFieldName = dbFieldName;
            this.DbFieldType = dbType;
            this.DbFieldSize = dbFieldSize;
            this.DbFieldIsNullable = dbFieldNullable;
            this.DbFieldDefaultValue = defaultValue;
            this.DbIdentity = false;
            this.DbIdentityIncrement = 0;
            this.DbIdentitySeed = 0;
            this.DbKeyType = DbKeyType.None;
            this.DbClustered = false;
        }

        /// <summary>
        /// Set equal to DbFieldName by every constructor except the two that accept an explicit id.
        /// </summary>
        public string DbFieldId { get; private set; }

        public string DbFieldName { get; private set; }

        public DbType DbFieldType { get; private set; }

        /// <summary>
        /// Null when no size was given; DbDataFieldNameAndTypeComparer skips the size check when
        /// either field's size is null.
        /// </summary>
        public int? DbFieldSize { get; private set; }

        /// <summary>
        /// Left null by the constructors without a defaultValue parameter, so that case cannot be
        /// told apart from an explicit null default.
        /// </summary>
        public object DbFieldDefaultValue { get; private set; }

        public bool DbFieldIsNullable { get; private set; }

        public override string ToString()
        {
            // Produces "<type name>, <field name>", for example
            // "SelleZo.Sequence.Data.DbDataField, OrderId".
            return string.Format("{0}, {1}", GetType(), this.DbFieldName);
        }

        /// <summary>
        /// Only the two longest constructors can set DbIdentity true; all the others leave it
        /// false, with seed and increment 0.
        /// </summary>
        public bool DbIdentity { get; private set; }
        public long DbIdentitySeed { get; private set; }
        public long DbIdentityIncrement { get; private set; }

        /// <summary>
        /// DbKeyType.None unless a constructor taking dbKeyType supplied another value.
        /// </summary>
        public DbKeyType DbKeyType { get; private set; }

        /// <summary>
        /// Only the constructors with a dbClustered parameter can make this true.
        /// </summary>
        public bool DbClustered { get; private set; }

    }
}
