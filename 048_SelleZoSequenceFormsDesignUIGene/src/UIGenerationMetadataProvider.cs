/*
 * Keeps a shared static registry, built once in the static constructor, of query-level and
 * property-level UI generators keyed by the Guid ids in Constants. It also holds three tables that
 * pick a default property generator from an entity type kind: one for Edit, one for Insert and one
 * for every other mode. Instance methods only read these shared tables: they list generators,
 * filter them by each generator's IsApplicable, look one up by id and choose defaults. For a
 * property default, system fields and properties with DependsOn get none, a template's own default
 * wins, and otherwise the template's Mode picks the table that maps the property's TypeKind.
 * Construction order matters because the three tables read their entries out of the property
 * registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Forms.Design.UIGeneration.Templates;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Design.UIGeneration;

namespace SelleZo.Sequence.Forms.Design.UIGeneration
{
    /// <summary>
    /// Instances hold no fields of their own; every instance reads the same static tables, so all
    /// providers return the same registered generators.
    /// </summary>
    public class UIGenerationMetadataProvider : IUIGenerationMetadataProvider
    {
        /// <summary>
        /// Query generators by id; GetDefaultQueryGenerator requires the two responsive form ids to
        /// be present, and IsQueryGeneratorApplicable treats a generator as registered only when
        /// its Id equals one of these keys.
        /// </summary>
        private static IDictionary<Guid, IQueryUIGeneratorInfo> queryGenerators;
        /// <summary>
        /// Property generators by id; this must be filled before the three type-kind tables, whose
        /// entries are read out of it by indexer.
        /// </summary>
        private static IDictionary<Guid, IPropertyUIGeneratorInfo> propertyGenerators;
        /// <summary>
        /// Fallback generator per entity type kind when the template's Mode is Edit; a kind missing
        /// here yields no default.
        /// </summary>
        private static IDictionary<EntityTypeKind, IPropertyUIGeneratorInfo> propertyToEditGeneratorMap;
        /// <summary>
        /// Same role for Insert mode.
        /// </summary>
        private static IDictionary<EntityTypeKind, IPropertyUIGeneratorInfo> propertyToInsertGeneratorMap;
        /// <summary>
        /// Used for every Mode other than Edit and Insert, not only for a read-only mode.
        /// </summary>
        private static IDictionary<EntityTypeKind, IPropertyUIGeneratorInfo> propertyToReadOnlyGeneratorMap;
        /// <summary>
        /// Property names that never get a default generator; List.Contains uses ordinal,
        /// case-sensitive string equality, so "fldId" is excluded but "FLDID" is not.
        /// </summary>
        private static List<string> SystemFields = new List<string>()
        {
            "fldId",
            "fldIWfId",
            "fldIActId",
            "fldAIId",
            "fldMasterIWfId"
        };

        /// <summary>
        /// Runs once before the type is first used; if any Add meets a duplicate key or an indexer
        /// misses, the exception surfaces as TypeInitializationException and the type stays
        /// unusable afterwards.
        /// </summary>
        static UIGenerationMetadataProvider()
        {
            CreateQueryGenerators();
            // Must come before the three map builders below, which index propertyGenerators and
            // would fail on a null dictionary otherwise.
            CreatePropertyGenerators();
            CreatePropertyToEditGeneratorMap();
            CreatePropertyToInsertGeneratorMap();
            CreatePropertyToReadOnlyGeneratorMap();

        }

        #region IUIGenerationMetadataProvider Implementation

        public IQueryUIGeneratorInfo[] GetQueryGenerators()
        {
            // Builds a new array on each call, so callers may change it without touching the
            // registry; Dictionary makes no promise about the order of its values.
            return queryGenerators.Values.ToArray();
        }

        public IQueryUIGeneratorInfo[] GetApplicableQueryGenerators(EntityQuery entityQuery)
        {
            // Asks each registered generator whether it fits the query; a generator that keeps the
            // base IsApplicable of QueryUIGeneratorInfo passes for any query, so only overrides
            // narrow the result.
            return this.GetQueryGenerators()
                .Where(g => g.IsApplicable(entityQuery))
                .ToArray();
        }

        /// <summary>
        /// Gets a value indicating whether or not the query generator is registered and applicable to the given query.
        /// </summary>
        /// <param name="queryGeneratorInfo"></param>
        /// <param name="entityQuery"></param>
        /// <returns></returns>
        public bool IsQueryGeneratorApplicable(IQueryUIGeneratorInfo queryGeneratorInfo, EntityQuery entityQuery)
        {
            // The null test comes first so a null argument returns false instead of throwing on
            // .Id; registration is judged by Id, so a different instance whose Id matches a key
            // also counts.
            return queryGeneratorInfo != null
                && queryGenerators.ContainsKey(queryGeneratorInfo.Id)
                && queryGeneratorInfo.IsApplicable(entityQuery);
        }

        public IQueryUIGeneratorInfo GetQueryGenerator(Guid queryGeneratorId)
        {
            IQueryUIGeneratorInfo gi;
            // On a miss TryGetValue leaves gi null, so an unknown id returns null rather than
            // throwing.
            queryGenerators.TryGetValue(queryGeneratorId, out gi);
            return gi;
        }

        public IQueryUIGeneratorInfo GetDefaultQueryGenerator(EntityQuery entityQuery)
        {
            // Data queries get the responsive editable form and every other TypeKind gets the
            // responsive read-only form; the indexer would throw KeyNotFoundException if either id
            // were dropped from CreateQueryGenerators, and a null entityQuery throws on TypeKind.
            if(entityQuery.TypeKind == EntityQueryTypeKind.Data)
                return queryGenerators[Constants.ResponsiveFormTemplateId];
            else
                return queryGenerators[Constants.ResponsiveReadOnlyFormTemplateId];
        }

        public IPropertyUIGeneratorInfo[] GetPropertyGenerators()
        {
            return propertyGenerators.Values.ToArray();
        }

        public IPropertyUIGeneratorInfo[] GetApplicablePropertyGenerators(EntityProperty entityProperty, ITemplateUIGeneratorInfo templateGeneratorInfo)
        {
            // Filters every registered property generator through IsApplicable with the property
            // and template pair; the base PropertyUIGeneratorInfo version accepts all, and
            // templateGeneratorInfo is passed through even when null.
            return this.GetPropertyGenerators()
                .Where(g => g.IsApplicable(entityProperty, templateGeneratorInfo))
                .ToArray();
        }

        /// <summary>
        /// Gets a value indicating whether or not the property generator is registered and applicable to the given property.
        /// </summary>
        /// <param name="propertyGeneratorInfo"></param>
        /// <param name="entityProperty"></param>
        /// <param name="templateGeneratorInfo"></param>
        /// <returns></returns>
        public bool IsPropertyGeneratorApplicable(IPropertyUIGeneratorInfo propertyGeneratorInfo, EntityProperty entityProperty, ITemplateUIGeneratorInfo templateGeneratorInfo)
        {
            // Works like IsQueryGeneratorApplicable: null gives false, then the Id must be a
            // registered key, then the generator must accept this property and template.
            return propertyGeneratorInfo != null
                && propertyGenerators.ContainsKey(propertyGeneratorInfo.Id)
                && propertyGeneratorInfo.IsApplicable(entityProperty, templateGeneratorInfo);
        }

        public IPropertyUIGeneratorInfo GetPropertyGenerator(Guid propertyGeneratorId)
        {
            IPropertyUIGeneratorInfo gi;
            // Unknown ids return null, as in GetQueryGenerator.
            propertyGenerators.TryGetValue(propertyGeneratorId, out gi);
            return gi;
        }

        public IPropertyUIGeneratorInfo GetDefaultPropertyGenerator(EntityProperty entityProperty, ITemplateUIGeneratorInfo templateGeneratorInfo)
        {
            // Properties with DependsOn set, and the fixed system field names, get no generator at
            // all; callers receive null before the template is consulted.
            if (entityProperty.DependsOn != null
                || SystemFields.Contains(entityProperty.Name))
                return null;

            // gi starts null so it is returned unchanged when templateGeneratorInfo is null:
            // without a template there is no Mode to pick a table, and no default is produced.
            IPropertyUIGeneratorInfo gi = null;

            // When the template's TryGetDefaultPropertyGenerator returns true, its out value is
            // returned as is and the tables are skipped; the base TemplateUIGeneratorInfo version
            // returns false, which falls through to the tables.
            if(templateGeneratorInfo != null
                && !templateGeneratorInfo.TryGetDefaultPropertyGenerator(entityProperty, out gi))
            {
                //If the template does not have a default property generator, get one based on the type of generation...
                var generatorDictionary = default(IDictionary<EntityTypeKind, IPropertyUIGeneratorInfo>);

                // Example: a Date property gets the date picker under Edit or Insert but a label
                // under any other Mode, while a Boolean gets the check box in all three tables.
                switch (templateGeneratorInfo.Mode)
                {
                    case UIGenerationMode.Edit:
                        generatorDictionary = propertyToEditGeneratorMap;
                        break;
                    case UIGenerationMode.Insert:
                        generatorDictionary = propertyToInsertGeneratorMap;
                        break;
                    default:
                        generatorDictionary = propertyToReadOnlyGeneratorMap;
                        break;
                }

                // A type kind not listed in the chosen table leaves gi null, so the method returns
                // null for it; TryGetValue also overwrites whatever the template's call put in gi.
                generatorDictionary.TryGetValue(entityProperty.TypeKind, out gi);
            }

            return gi;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Registers fourteen property generators, each under its Constants id; HiddenField,
        /// RadioButtonList, Literal and HyperLink appear in none of the three type-kind tables, so
        /// the tables never choose them as a fallback.
        /// </summary>
        private static void CreatePropertyGenerators()
        {

            propertyGenerators = new Dictionary<Guid, IPropertyUIGeneratorInfo>();
            propertyGenerators.Add(Constants.TextBoxTemplateId, new TextBoxTemplateInfo());
            propertyGenerators.Add(Constants.LabelTemplateId, new LabelTemplateInfo());
            propertyGenerators.Add(Constants.CheckBoxTemplateId, new CheckBoxTemplateInfo());
            propertyGenerators.Add(Constants.HiddenFieldTemplateId, new HiddenFieldTemplateInfo());
            propertyGenerators.Add(Constants.DropDownListTemplateId, new DropDownListTemplateInfo());
            propertyGenerators.Add(Constants.RadioButtonListTemplateId, new RadioButtonListTemplateInfo());
            propertyGenerators.Add(Constants.DatePickerTemplateId, new DatePickerTemplateInfo());
            propertyGenerators.Add(Constants.DateTimePickerTemplateId, new DateTimePickerTemplateInfo());
            propertyGenerators.Add(Constants.TimePickerTemplateId, new TimePickerTemplateInfo());
            propertyGenerators.Add(Constants.NumericTextBoxTemplateId, new NumericTextBoxTemplateInfo());
            propertyGenerators.Add(Constants.FileUploadTemplateId, new FileUploadTemplateInfo());
            propertyGenerators.Add(Constants.LiteralTemplateId, new LiteralTemplateInfo());
            propertyGenerators.Add(Constants.HyperLinkTemplateId, new HyperLinkTemplateInfo());
            propertyGenerators.Add(Constants.LinkButtonTemplateId, new LinkButtonTemplateInfo());
        }

        /// <summary>
        /// Editing maps whole-number and fractional kinds, Currency included, to the numeric text
        /// box, and maps text kinds and the EnumByte, EnumInt16, EnumInt32 and EnumInt64 kinds to a
        /// plain text box; a property of kind Unknown also gets a text box, so it still receives an
        /// editable field.
        /// </summary>
        private static void CreatePropertyToEditGeneratorMap()
        {
            propertyToEditGeneratorMap = new Dictionary<EntityTypeKind, IPropertyUIGeneratorInfo>();
            propertyToEditGeneratorMap.Add(EntityTypeKind.String, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Int16, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Decimal, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Int64, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Int32, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Byte, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Currency, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Memo, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.MemoFormatted, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.AnsiText, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Boolean, propertyGenerators[Constants.CheckBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Single, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Double, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Date, propertyGenerators[Constants.DatePickerTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.DateTime, propertyGenerators[Constants.DateTimePickerTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.Time, propertyGenerators[Constants.TimePickerTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.EnumByte, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.UInt16, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.EnumInt16, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.EnumInt32, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.EnumInt64, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.UInt32, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.UInt64, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToEditGeneratorMap.Add(EntityTypeKind.SByte, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            // EnumBoolean is the only kind that gets a drop-down list; the other Enum kinds use a
            // text box.
            propertyToEditGeneratorMap.Add(EntityTypeKind.EnumBoolean, propertyGenerators[Constants.DropDownListTemplateId]);
            // HyperLink maps to the file upload generator here and in the insert table, but to the
            // link button in the read-only table.
            propertyToEditGeneratorMap.Add(EntityTypeKind.HyperLink, propertyGenerators[Constants.FileUploadTemplateId]);            
            propertyToEditGeneratorMap.Add(EntityTypeKind.Unknown, propertyGenerators[Constants.TextBoxTemplateId]);
        }

        /// <summary>
        /// Holds exactly the same kind-to-generator pairs as the edit table, so Insert and Edit
        /// give identical defaults; changing a default in one method does not change the other, so
        /// both must be edited if the two modes should stay alike.
        /// </summary>
        private static void CreatePropertyToInsertGeneratorMap()
        {
            propertyToInsertGeneratorMap = new Dictionary<EntityTypeKind, IPropertyUIGeneratorInfo>();
            propertyToInsertGeneratorMap.Add(EntityTypeKind.String, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Int16, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Decimal, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Int64, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Int32, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Byte, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Currency, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Memo, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.MemoFormatted, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.AnsiText, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Boolean, propertyGenerators[Constants.CheckBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Single, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Double, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Date, propertyGenerators[Constants.DatePickerTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.DateTime, propertyGenerators[Constants.DateTimePickerTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Time, propertyGenerators[Constants.TimePickerTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.EnumByte, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.UInt16, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.EnumInt16, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.EnumInt32, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.EnumInt64, propertyGenerators[Constants.TextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.UInt32, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.UInt64, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.SByte, propertyGenerators[Constants.NumericTextBoxTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.EnumBoolean, propertyGenerators[Constants.DropDownListTemplateId]);
            propertyToInsertGeneratorMap.Add(EntityTypeKind.HyperLink, propertyGenerators[Constants.FileUploadTemplateId]);            
            propertyToInsertGeneratorMap.Add(EntityTypeKind.Unknown, propertyGenerators[Constants.TextBoxTemplateId]);
        }

        /// <summary>
        /// Read-only defaults are mostly labels, but Boolean stays a check box and HyperLink uses
        /// a link button.
        /// </summary>
        private static void CreatePropertyToReadOnlyGeneratorMap()
        {
            // Each indexer call throws KeyNotFoundException if CreatePropertyGenerators did not
            // register that id, and the static constructor's call order ensures the ids used here
            // are already present.
            propertyToReadOnlyGeneratorMap = new Dictionary<EntityTypeKind, IPropertyUIGeneratorInfo>();
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.String, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Int16, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Decimal, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Int64, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Int32, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Byte, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Currency, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Memo, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.MemoFormatted, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.AnsiText, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Boolean, propertyGenerators[Constants.CheckBoxTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Single, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Double, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Date, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.DateTime, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Time, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.EnumByte, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.UInt16, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.EnumInt16, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.EnumInt32, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.EnumInt64, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.UInt32, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.UInt64, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.SByte, propertyGenerators[Constants.LabelTemplateId]);
            // Unlike edit and insert, where EnumBoolean gets a drop-down list, here it shows as a
            // label.
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.EnumBoolean, propertyGenerators[Constants.LabelTemplateId]);
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.HyperLink, propertyGenerators[Constants.LinkButtonTemplateId]);
            // Unknown also falls back to a label, so every kind listed in the edit and insert
            // tables has a read-only entry too.
            propertyToReadOnlyGeneratorMap.Add(EntityTypeKind.Unknown, propertyGenerators[Constants.LabelTemplateId]);
        }

        /// <summary>
        /// Registers five query generators; only the two responsive ones are fixed defaults in
        /// GetDefaultQueryGenerator, while FormTemplateInfo, GridViewTemplateInfo and
        /// ReadOnlyFormTemplateInfo are reached by id or through the applicability filter.
        /// </summary>
        private static void CreateQueryGenerators()
        {
            queryGenerators = new Dictionary<Guid, IQueryUIGeneratorInfo>();
            queryGenerators.Add(Constants.ResponsiveFormTemplateId, new SelleZo.Sequence.Forms.Design.UIGeneration.Templates.ResponsiveFormTemplateInfo());
            queryGenerators.Add(Constants.ResponsiveReadOnlyFormTemplateId, new SelleZo.Sequence.Forms.Design.UIGeneration.Templates.ResponsiveReadOnlyFormTemplateInfo());
            queryGenerators.Add(Constants.FormTemplateId, new SelleZo.Sequence.Forms.Design.UIGeneration.Templates.FormTemplateInfo());
            queryGenerators.Add(Constants.GridViewTemplateId, new SelleZo.Sequence.Forms.Design.UIGeneration.Templates.GridViewTemplateInfo());
            queryGenerators.Add(Constants.ReadOnlyFormTemplateId, new SelleZo.Sequence.Forms.Design.UIGeneration.Templates.ReadOnlyFormTemplateInfo());
        }
        #endregion
    }
}
