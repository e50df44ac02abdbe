/*
 * Generates grid columns for an entity query: one template column per member of the query's
 * element type, keeping associations and members without a DependsOn. Each column renders values
 * through EntityQueryItemTemplate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using EntityModel=SelleZo.Sequence.Data.Modeling;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Design.Web.UI.Tables
{
	public class EntityQueryGridViewColumnGenerator : IAutoFieldGenerator
	{
		private EntityQuery query;

		public EntityQueryGridViewColumnGenerator(EntityQuery query)
		{
			this.query = query;
		}

		#region IAutoFieldGenerator Members

		public ICollection GenerateFields(System.Web.UI.Control control)
        {
			EntityModel.EntityType entity = query.ElementType;

			List<DataControlField> columns = new List<DataControlField>();

            Dictionary<string, EntityProperty> properties = new Dictionary<string, EntityProperty>();

            // Keyed by name, so a later member with the same name replaces an earlier one. Columns
            // follow the dictionary's Values order.
            foreach (EntityProperty item in entity.Members)
            {
				if ((item.IsAssociation) || (item.DependsOn == null))
				{
					properties[item.Name] = item;
				}
            }

            foreach (EntityProperty item in properties.Values)
            {
                TemplateField markupField = new TemplateField();
				markupField.HeaderText = item.DisplayName;
				markupField.AccessibleHeaderText = item.DisplayName;
				
				markupField.ItemTemplate = new EntityQueryItemTemplate(item);
				// Alternating rows reuse the item template instance, so they render the same way
				// as ordinary rows.
				markupField.AlternatingItemTemplate = markupField.ItemTemplate;

				columns.Add(markupField);
            }

            return columns;
        }

        #endregion
    }
}
