using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Studio.Controls
{
    public class EntityQueryGridViewColumnGenerator : IAutoFieldGenerator
    {
        private SelleZo.Sequence.Data.Modeling.EntityQuery query;

        public EntityQueryGridViewColumnGenerator(SelleZo.Sequence.Data.Modeling.EntityQuery query)
        {
            this.query = query;
        }

        public ICollection GenerateFields(Control control)
        {
            SelleZo.Sequence.Data.Modeling.EntityType entity = query.ElementType;

            List<DataControlField> fields = new List<DataControlField>();
            Dictionary<string, SelleZo.Sequence.Data.Modeling.EntityProperty> members = new Dictionary<string, SelleZo.Sequence.Data.Modeling.EntityProperty>();
            foreach (SelleZo.Sequence.Data.Modeling.EntityProperty member in entity.Members)
            {
                if (member.IsAssociation || member.DependsOn == null)
                {
                    // A repeated property name overwrites the earlier entry, leaving one column
                    // per name.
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
                // Alternating rows share the normal rows' template instance, so both render
                // identically.
                f.AlternatingItemTemplate = f.ItemTemplate;

                fields.Add(f);
            }

            return fields;
        }
    }
}
