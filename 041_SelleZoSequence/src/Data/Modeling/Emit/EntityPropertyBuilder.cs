/*
 * Presents one entity property of a type builder as designer-facing settings, each read from or
 * written directly into the EntityPropertyAttribute that the constructor also passes to
 * EntityMemberBuilder. No value is copied into the builder, so anyone holding that attribute sees
 * each change at once. Two getters report derived values: DataSourceName falls back to the member
 * name, and TypeKind reports String until the attribute marks a type kind as specified. The
 * component-model attributes only steer how a property grid shows each setting and do not change
 * what is stored.
 */
namespace SelleZo.Sequence.Data.Modeling.Emit
{
    using System;
    using System.ComponentModel;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.DataAnnotations;

    public sealed class EntityPropertyBuilder : EntityMemberBuilder
    {
        /// <summary>
        /// The same instance is given to the base class; keeping it here reaches the
        /// property-specific settings without a cast.
        /// </summary>
        private EntityPropertyAttribute attribute;

        internal EntityPropertyBuilder(EntityTypeBuilder declaringType, string name, EntityPropertyAttribute attribute)
            : base(declaringType, name, attribute)
        {
            this.attribute = attribute;
        }

        [BasicUIBrowsable(true)]
        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertyDataSourceNameDisplayName")]
        public string DataSourceName
        {
            get
            {
                // An unset or empty DataSourceName reads as the member name, so a property named
                // Title with nothing stored reports "Title". The fallback is not written back, and
                // the attribute keeps its null or empty value.
                var retval = this.attribute.DataSourceName;
                if (String.IsNullOrEmpty(retval))
                {
                    return Name;
                }
                return retval;
            }
            set
            {
                // Storing null or an empty string brings back the fallback to Name on the next
                // read.
                this.attribute.DataSourceName = value;
            }
        }

        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertyDataSourceTypeDisplayName")]
        public String DataSourceType
        {
            get
            {
                return this.attribute.DataSourceType;
            }
            set
            {
                this.attribute.DataSourceType = value;
            }
        }

        /// <summary>
        /// Browsable(false) hides this setting from property grids; code can still read and write
        /// it.
        /// </summary>
        [Browsable(false)]
        public String DataSourceExpression
        {
            get
            {
                return this.attribute.DataSourceExpression;
            }
            set
            {
                this.attribute.DataSourceExpression = value;
            }
        }

        [BasicUIBrowsable(true)]
        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertyIsPrimaryKeyDisplayName")]
        public bool IsPrimaryKey
        {
            get
            {
                return this.attribute.IsPrimaryKey;
            }
            set
            {
                this.attribute.IsPrimaryKey = value;
            }
        }

        /// <summary>
        /// ReadOnly(true) only blocks editing in a designer; the public setter still writes the
        /// attribute.
        /// </summary>
        [ReadOnly(true)]
        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertyIsSystemDisplayName")]
        public bool IsSystem
        {
            get
            {
                return this.attribute.IsSystem;
            }
            set
            {
                this.attribute.IsSystem = value;
            }
        }

        [Browsable(false)]
        public bool IsComputed
        {
            get
            {
                return this.attribute.IsComputed;
            }
            set
            {
                this.attribute.IsComputed = value;
            }
        }

        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertyIsIdentityDisplayName")]
        public bool IsIdentity
        {
            get
            {
                return this.attribute.IsIdentity;
            }
            set
            {
                this.attribute.IsIdentity = value;
            }
        }

        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertyIsVersionDisplayName")]
        public bool IsVersion
        {
            get
            {
                return this.attribute.IsVersion;
            }
            set
            {
                this.attribute.IsVersion = value;
            }
        }

        [Browsable(false)]
        public bool IsPersistent
        {
            get
            {
                return this.attribute.IsPersistent;
            }
            set
            {
                this.attribute.IsPersistent = value;
            }
        }

        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertyIsGeneratedDisplayName")]
        public bool IsGenerated
        {
            get
            {
                return this.attribute.IsGenerated;
            }
            set
            {
                this.attribute.IsGenerated = value;
            }
        }

        [DefaultValue(EntityTypeKind.String)]
        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertyTypeKindDisplayName")]
        public override EntityTypeKind TypeKind
        {
            get
            {
                // Until TypeKindSpecified is set, String is reported whatever the base holds,
                // matching the DefaultValue attribute above so a designer shows String as the
                // unchanged value.
                if (this.attribute.TypeKindSpecified)
                {
                    return base.TypeKind;
                }
                return EntityTypeKind.String;
            }
            set
            {
                // The value goes to the base member rather than straight to the attribute field
                // used by the other setters.
                base.TypeKind = value;
            }
        }

        [BasicUIBrowsable(true)]
        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertyNullableDisplayName")]
        public bool Nullable
        {
            get
            {
                return this.attribute.Nullable;
            }
            set
            {
                this.attribute.Nullable = value;
            }
        }

        /// <summary>
        /// The editor type is named by an assembly-qualified string, so the design assembly is
        /// resolved only when a designer asks for the editor and is not a compile-time reference.
        /// </summary>
        [DefaultValueTypeValidationRule]
        [BasicUIBrowsable(true)]
        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertyDefaultValueDisplayName")]
        [Editor("SelleZo.Sequence.Design.Web.UI.Editors.WorkflowExpressionWebUITypeEditor, SelleZo.Sequence.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1", typeof(IWebUITypeEditor))]
        public String DefaultValue
        {
            get
            {
                return this.attribute.DefaultValue;
            }
            set
            {
                this.attribute.DefaultValue = value;
            }
        }

        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertyMaxLengthDisplayName")]
        public int MaxLength
        {
            get
            {
                return this.attribute.MaxLength;
            }
            set
            {
                this.attribute.MaxLength = value;
            }
        }

        [RsCategoryEx("CmEntityBuilderGeneralCategory")]
        [RsDisplayNameEx("CmPropertySyncModeDisplayName")]
        public EntityPropertySyncMode SyncMode
        {
            get
            {
                return this.attribute.SyncMode;
            }
            set
            {
                this.attribute.SyncMode = value;
            }
        }


        [Browsable(false)]
        public String DependsOn
        {
            get
            {
                return this.attribute.DependsOn;
            }
            set
            {
                this.attribute.DependsOn = value;
            }
        }

        /// <summary>
        /// Gives the assembly direct access to the attribute, the same object every property above
        /// reads and writes.
        /// </summary>
        internal EntityPropertyAttribute Attribute
        {
            get
            {
                return this.attribute;
            }
        }
    }
}
