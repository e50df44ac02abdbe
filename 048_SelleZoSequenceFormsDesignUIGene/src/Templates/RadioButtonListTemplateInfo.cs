using System;
using SelleZo.Sequence.Data.Modeling;

namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    public class RadioButtonListTemplateInfo : PropertyUIGeneratorInfo<RadioButtonListTemplate>
    {
        public override Guid Id
        {
            get { return Constants.RadioButtonListTemplateId; }
        }

        public override string DisplayName
        {
            get { return "RadioButton"; }
        }

        public override Type ControlType
        {
            get { return typeof(SelleZo.Sequence.Forms.Web.UI.Controls.RadioButtonList); }
        }

        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
			// Only Value kinds qualify. In every mode the property must be an
			// association, because the template casts its Association to EntityAssociation.
			if (property.TypeKind != EntityTypeKind.Value ||
				!property.IsAssociation)
				return false;

			return true;
        }
    }
}
