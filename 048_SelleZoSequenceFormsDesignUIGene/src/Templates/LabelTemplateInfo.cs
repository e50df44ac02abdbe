/*
 * Offers the label generator for a property. The emitted Label carries the "sqf-text-readonly" CSS
 * class and binds to the property's data field.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class LabelTemplateInfo : 
        PropertyUIGeneratorInfo<LabelTemplate>
    {
        public override Guid Id
        {
            get { return Constants.LabelTemplateId; }
        }

        public override string DisplayName
        {
            get { return "Label"; }
        }

        public override Type ControlType
        {
            get { return typeof(SelleZo.Sequence.Forms.Web.UI.Controls.Label); }
        }

        /// <summary>
        /// Refuses association properties outside Read mode. In Read mode every property qualifies,
        /// and in Write mode non-association properties do too.
        /// </summary>
        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            if (templateInfo.Mode != UIGenerationMode.Read && property.IsAssociation)
                return false;

            return true;
        }
    }
}
