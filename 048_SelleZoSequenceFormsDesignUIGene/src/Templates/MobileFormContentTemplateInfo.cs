/*
 * Describes the mobile form's content template. Its generator writes one table row for each
 * enabled property that has a generator, and adds a caption row before it unless the property uses
 * a hidden field.
 */
namespace SelleZo.Sequence.Forms.Design.UIGeneration.Templates
{
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using System;

    public class MobileFormContentTemplateInfo : TemplateUIGeneratorInfo<MobileFormContentTemplate>
    {
        public MobileFormContentTemplateInfo(string templateName, UIGenerationMode mode)
            : base(templateName, mode)
        { }

        public override Guid Id
        {
            get { return Constants.MobileFormContentTemplate; }
        }

        public override Type ControlType
        {
            get { return null; }
        }

        /// <summary>
        /// Accepts every query; the mobile form itself is limited to Normal queries.
        /// </summary>
        public override bool IsApplicable(EntityQuery entityQuery)
        {
            return true;
        }
    }
}
