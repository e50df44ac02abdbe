/*
 * Builds the rows of a DetailsView for an entity query by turning members of the query's element
 * type into template fields. Only association members and members with no DependsOn value become
 * fields, one per member name. Each field shows the value through EntityQueryItemTemplate. It gets
 * an EntityQueryEditItemTemplate for insert mode when the property is insertable, and for edit
 * mode when it is updatable.
 */
using SelleZo.Sequence.Data.Modeling;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using AspNetField = System.Web.UI.WebControls.TemplateField;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
    public class EntityQueryDetailsViewRowGenerator : IAutoFieldGenerator
    {
        private EntityQuery query;

        public EntityQueryDetailsViewRowGenerator(EntityQuery query)
        {
            this.query = query;
        }

        public ICollection GenerateFields(Control control)
        {
            var entityType = query.ElementType;
            var aspNetFields = new List<DataControlField>();
            var members = new Dictionary<string, EntityProperty>();

            foreach (var property in entityType.Members)
            {
                if (property.IsAssociation || property.DependsOn is null)
                {
                    // Keyed by name, so a later member with the same name replaces the earlier one
                    // and only one field is made per name.
                    members[property.Name] = property;
                }
            }

            foreach (var entityProperty in members.Values)
            {
                var field = new AspNetField();
                field.ItemTemplate = new EntityQueryItemTemplate(entityProperty);
                // The same template instance is reused so alternating rows render exactly like
                // ordinary rows.
                field.AlternatingItemTemplate = field.ItemTemplate;

                field.ShowHeader = false;
                if (entityProperty.IsInsertable)
                {
                    field.InsertItemTemplate = new EntityQueryEditItemTemplate(entityProperty);
                }
                else
                {
                    // With no insert template, the field is hidden from the insert form rather
                    // than shown without an editor.
                    field.InsertVisible = false;
                }

                if (entityProperty.IsUpdatable)
                {
                    field.EditItemTemplate = new EntityQueryEditItemTemplate(entityProperty);
                }
                
                aspNetFields.Add(field);
            }

            return aspNetFields;
        }
    }
}
