/*
 * Offers the link-button generator for a property. For attachment properties, the emitted button
 * carries the DownloadAttachment command and does not trigger validation.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using System;

    public class LinkButtonTemplateInfo :
        PropertyUIGeneratorInfo<LinkButtonTemplate>
    {
        public override Guid Id
        {
            get { return Constants.LinkButtonTemplateId; }
        }

        public override string DisplayName
        {
            get { return "LinkButton"; }
        }

        public override Type ControlType
        {
            get { return typeof(System.Web.UI.WebControls.LinkButton); }
        }

        /// <summary>
        /// Applicable only in Read-mode templates; Read-mode GridView columns also pick this
        /// generator by default for attachments.
        /// </summary>
        public override bool IsApplicable(EntityProperty property, ITemplateUIGeneratorInfo templateInfo)
        {
            return templateInfo.Mode == UIGenerationMode.Read;
        }
    }
}
