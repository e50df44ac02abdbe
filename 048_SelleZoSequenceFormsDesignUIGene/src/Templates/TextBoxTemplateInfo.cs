/*
 * Registers the TextBox property generator, offered for every property except associations outside
 * RelatedDetails mode.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class TextBoxTemplateInfo : PropertyUIGeneratorInfo<TextBoxTemplate>
    {
        public override Guid Id
        {
            get { return Constants.TextBoxTemplateId; }
        }

        public override string DisplayName
        {
            get { return "TextBox"; }
        }

        public override Type ControlType
        {
            get { return typeof(SelleZo.Sequence.Forms.Web.UI.Controls.TextBox); }
        }

        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            // For example, an association property gives false in Read mode but true in
            // RelatedDetails mode. A property that is not an association is always accepted.
            if (templateInfo.Mode != UIGenerationMode.RelatedDetails && property.IsAssociation)
                return false;
            return true;
        }
    }
}
