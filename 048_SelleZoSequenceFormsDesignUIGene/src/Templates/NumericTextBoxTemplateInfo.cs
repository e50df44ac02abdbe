/*
 * Decides which properties get a numeric text box and names the generator used for them. Any of
 * the seven numeric kinds qualifies, but an association property qualifies only in RelatedDetails
 * mode.
 */
using System;
using SelleZo.Sequence.Data.Modeling;


namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using System.Linq;

    public class NumericTextBoxTemplateInfo : PropertyUIGeneratorInfo<NumericTextBoxTemplate>
    {
        /// <summary>
        /// Currency is included, and the generated markup adds Type="Currency" for it.
        /// </summary>
        private readonly EntityTypeKind[] types = { EntityTypeKind.Double, EntityTypeKind.Int16, EntityTypeKind.Int32, EntityTypeKind.Int64, EntityTypeKind.Single, EntityTypeKind.Decimal, EntityTypeKind.Currency };

        public override Guid Id
        {
            get { return Constants.NumericTextBoxTemplateId; }
        }

        public override string DisplayName
        {
            get { return "NumericTextBox"; }
        }

        public override Type ControlType
        {
            get { return typeof(SelleZo.Sequence.Forms.Web.UI.Controls.NumericTextBox); }
        }

        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
			// && binds tighter than ||, so for example an Int32 association still passes in
			// RelatedDetails mode.
			if (!this.types.Contains(property.TypeKind) ||
				templateInfo.Mode != UIGenerationMode.RelatedDetails && property.IsAssociation)
				return false;

			return true;
        }
    }
}
