/*
 * Offers the hidden-field generator for one entity property, which emits an ASP.NET HiddenField
 * bound to the property's data field.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class HiddenFieldTemplateInfo :
        PropertyUIGeneratorInfo<HiddenFieldTemplate>
    {
        public override Guid Id
        {
            get { return Constants.HiddenFieldTemplateId; }
        }

        public override string DisplayName
        {
            get { return "HiddenField"; }
        }

        public override Type ControlType
        {
            get { return typeof(System.Web.UI.WebControls.HiddenField); }
        }

        /// <summary>
        /// Never offered inside a GridView column template, and association properties are excluded
        /// outside Read mode. Anything else qualifies, e.g. a plain property in a Write-mode form
        /// template.
        /// </summary>
        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            if (templateInfo.Id == Constants.GridViewTemplateColumnId)
                return false;

            if (templateInfo.Mode != UIGenerationMode.Read && property.IsAssociation)
                return false;

            return true;
        }
    }
}
