/*
 * Builds one template row per property of an entity query's element type, so a details view can
 * show, insert and edit records without hand-written fields. GenerateFields first filters the
 * properties and keeps one per name. It then wraps each in a TemplateField whose display template
 * is an EntityQueryItemTemplate. Insert and edit templates are added only when the property's
 * flags allow them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Studio.Controls
{
    public class EntityQueryDetailsViewRowGenerator : IAutoFieldGenerator
    {
        private SelleZo.Sequence.Data.Modeling.EntityQuery query;

        public EntityQueryDetailsViewRowGenerator(SelleZo.Sequence.Data.Modeling.EntityQuery query)
        {
            this.query = query;
        }

        public ICollection GenerateFields(Control control)
        {
            SelleZo.Sequence.Data.Modeling.EntityType entity = query.ElementType;

            List<DataControlField> fields = new List<DataControlField>();
            // Keyed by property name: a later property with the same name replaces the earlier
            // one, so each name yields at most one row.
            Dictionary<string, SelleZo.Sequence.Data.Modeling.EntityProperty> members = new Dictionary<string, SelleZo.Sequence.Data.Modeling.EntityProperty>();
            foreach (SelleZo.Sequence.Data.Modeling.EntityProperty member in entity.Members)
            {
                // Non-association properties that depend on another member are dropped;
                // associations are kept whether or not they have a dependency.
                if (member.IsAssociation || member.DependsOn == null)
                {
                    members[member.Name] = member;
                }
            }

            foreach (SelleZo.Sequence.Data.Modeling.EntityProperty member in members.Values)
            {
                TemplateField f = new TemplateField();
                f.HeaderText = member.DisplayName;
                f.AccessibleHeaderText = member.DisplayName;
                EntityQueryItemTemplate iti = new EntityQueryItemTemplate(member);
                f.ItemTemplate = iti;
                // Alternating rows reuse the very same template instance, so they render exactly
                // like normal rows.
                f.AlternatingItemTemplate = f.ItemTemplate;

                // Build insert item template.
                if (member.IsInsertable)
                {
                    EntityQueryEditItemTemplate iet = new EntityQueryEditItemTemplate(member);
                    f.InsertItemTemplate = iet;
                }
                else
                {
                    // Hide insert field
                    f.InsertVisible = false;
                }

                // Build edit item template.
                if (member.IsUpdatable)
                {
                    EntityQueryEditItemTemplate iet = new EntityQueryEditItemTemplate(member);
                    f.EditItemTemplate = iet;
                }

                fields.Add(f);
            }

            return fields;
        }
    }
}
