/*
 * Describes a GridView column template for UI generation. It reports a shared column-template id
 * and no control type. It decides which queries fit its template name, and which default property
 * generator to use in each mode.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class GridViewColumnTemplateInfo : TemplateUIGeneratorInfo<GridViewColumnTemplate>
    {
        public GridViewColumnTemplateInfo(string templateName, UIGenerationMode mode)
            : base(templateName, mode)
        { }

        public override Guid Id
        {
            get { return Constants.GridViewTemplateColumnId; }
        }

        public override Type ControlType
        {
            get { return null; }
        }

        /// <summary>
        /// "EditItemTemplate" and "InsertItemTemplate" apply only to Normal queries; any other
        /// name, such as "ItemTemplate", accepts every query.
        /// </summary>
        public override bool IsApplicable(EntityQuery entityQuery)
        {
            if (TemplateName == "EditItemTemplate" || TemplateName == "InsertItemTemplate")
            {
                if (entityQuery.TypeKind != EntityQueryTypeKind.Normal)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// In Read mode a generator is always supplied: a LinkButton for attachments, a Literal
        /// otherwise. In any other mode gi is null and false is returned.
        /// </summary>
        public override bool TryGetDefaultPropertyGenerator(EntityProperty entityProperty, out IPropertyUIGeneratorInfo gi)
        {
            if (Mode == UIGenerationMode.Read)
            {
                if (entityProperty.TypeKind == EntityTypeKind.Attachment)
                { 
                    gi = new LinkButtonTemplateInfo();
                }
                else
                {
                    gi = new LiteralTemplateInfo();
                }

                return true;
            }
            else
            {
                gi = null;

                return false;
            }
        }
    }
}
