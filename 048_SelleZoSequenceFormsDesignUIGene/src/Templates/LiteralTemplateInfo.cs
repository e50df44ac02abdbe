/*
 * Offers the literal generator, which emits an HTML-encoding ASP.NET Literal bound to the
 * property's data field. Read-mode GridView columns default to it for non-attachment properties.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using System;

    public class LiteralTemplateInfo : 
        PropertyUIGeneratorInfo<LiteralTemplate>
    {
        public override Guid Id
        {
            get { return Constants.LiteralTemplateId; }
        }

        public override string DisplayName
        {
            get { return "Literal"; }
        }

        public override Type ControlType
        {
            get { return typeof(System.Web.UI.WebControls.Literal); }
        }

        /// <summary>
        /// Same rule as the label: association properties are refused outside Read mode, and
        /// everything else is accepted.
        /// </summary>
        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            if (templateInfo.Mode != UIGenerationMode.Read && property.IsAssociation)
                return false;

            return true;
        }
    }
}
