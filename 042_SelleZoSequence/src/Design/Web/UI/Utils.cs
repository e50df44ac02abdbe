namespace SelleZo.Sequence.Design.Web.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Web.UI;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Data.Modeling.Emit;

    /// <summary>
    /// The data model designer's helpers (its pages, wizards and editors, and the dashboards' and files'
    /// designers): a data model kept in view state or a hidden field as LOS text, an enum value's display
    /// text and browsability, and the properties that hold an association's keys.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Writes the data model as LOS text; no model gives an empty string.
        /// </summary>
        public static string DataModelSerializer(EntityDataModel dataModel)
        {
            if (dataModel == null)
            {
                return String.Empty;
            }
            LosFormatter serializer = new LosFormatter();
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, dataModel);
            return writer.ToString();
        }

        /// <summary>
        /// Reads a data model written by <see cref="DataModelSerializer"/>; a state that is already a
        /// model is given back, no state gives null.
        /// </summary>
        public static EntityDataModel DataModelDeserializer(object state)
        {
            EntityDataModel dataModel = state as EntityDataModel;
            if (dataModel != null)
            {
                return dataModel;
            }
            string text = state as string;
            if (String.IsNullOrEmpty(text))
            {
                return null;
            }
            return (EntityDataModel)new LosFormatter().Deserialize(text);
        }

        /// <summary>
        /// The text of the value's <see cref="DescriptionAttribute"/>, else its name.
        /// </summary>
        public static string GetEnumValueDescription(Enum value)
        {
            DescriptionAttribute description = GetEnumValueAttribute<DescriptionAttribute>(value);
            return description != null && !String.IsNullOrEmpty(description.Description) ? description.Description : value.ToString();
        }

        /// <summary>
        /// Whether the value is offered at all: a value marked <c>[Browsable(false)]</c> is not.
        /// </summary>
        public static bool GetBrowsableValue(Enum value)
        {
            BrowsableAttribute browsable = GetEnumValueAttribute<BrowsableAttribute>(value);
            return browsable == null || browsable.Browsable;
        }

        /// <summary>
        /// Whether the value is offered in the advanced designer (any browsable value) or in the basic
        /// one (only those marked <c>[BasicUIBrowsable(true)]</c>).
        /// </summary>
        public static bool GetBrowsableValue(Enum value, bool advancedMode)
        {
            if (!GetBrowsableValue(value))
            {
                return false;
            }
            if (advancedMode)
            {
                return true;
            }
            BasicUIBrowsableAttribute basic = GetEnumValueAttribute<BasicUIBrowsableAttribute>(value);
            return basic != null && basic.Browsable;
        }

        /// <summary>
        /// The properties of the association's entity that depend on it (they hold its keys).
        /// </summary>
        public static IEnumerable<EntityPropertyBuilder> GetDependsProperties(EntityAssociationBuilder association)
        {
            return association.DeclaringType.Properties.Where(p => p.DependsOn == association.Name);
        }

        /// <summary>
        /// The association the property depends on; null when it depends on none.
        /// </summary>
        public static EntityAssociationBuilder GetAssociationProperty(EntityPropertyBuilder property)
        {
            if (String.IsNullOrEmpty(property.DependsOn))
            {
                return null;
            }
            return property.DeclaringType.GetAssociation(property.DependsOn);
        }

        private static T GetEnumValueAttribute<T>(Enum value) where T : Attribute
        {
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return null;
            }
            return (T)Attribute.GetCustomAttribute(field, typeof(T));
        }
    }
}
