/*
 * Offers the hyperlink generator for a property, which emits the library's HyperLink control bound
 * to the property's data field.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using System;

    public class HyperLinkTemplateInfo :
        PropertyUIGeneratorInfo<HyperLinkTemplate>
    {
        public override Guid Id
        {
            get { return Constants.HyperLinkTemplateId; }
        }

        public override string DisplayName
        {
            get { return "HyperLink"; }
        }

        public override Type ControlType
        {
            get { return typeof(HyperLink); }
        }

        /// <summary>
        /// Only Read-mode templates qualify, regardless of the property's kind or whether it is an
        /// association.
        /// </summary>
        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            return templateInfo.Mode == UIGenerationMode.Read;
        }
    }
}
